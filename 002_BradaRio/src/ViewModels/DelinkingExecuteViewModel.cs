/*
 * Sends a request to unlink the device from the animal CowId and reports the outcome through
 * IsDelinkingSucceeded and ErrorMessage. On success it also clears the animal's DeviceId in the
 * local database on the main thread, unless demo mode is on. Every failure goes through
 * ThrownExceptions to the handler from HandleException, which chooses the message and sets the
 * flag to false.
 */
using BradaRio.Demo;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Refit;
using Splat;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace BradaRio.ViewModels
{
    public class DelinkingExecuteViewModel : ReactiveObject
    {
        [ReactiveUI.Fody.Helpers.Reactive]
        public string Title { get; set; }

        [ReactiveUI.Fody.Helpers.Reactive]
        public string Icon { get; set; }

        public int CowId { get; set; }

        [ReactiveUI.Fody.Helpers.Reactive]
        public string AnimalNrOrName { get; set; }

        [ReactiveUI.Fody.Helpers.Reactive]
        public string DeviceId { get; set; }

        public ReactiveCommand<Unit, Unit> DelinkCow { get; private set; }

        /// <summary>
        /// Null before any run and while a request is running; true after success; false after any
        /// failure.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive]
        public bool? IsDelinkingSucceeded { get; private set; }

        /// <summary>
        /// Not reactive. It is written before IsDelinkingSucceeded becomes false, so observers of
        /// that flag already see the message.
        /// </summary>
        public string ErrorMessage { get; private set; }

        public DelinkingExecuteViewModel()
        {
            Title = Translations.Translations.Delinking;
            Icon = "List.png";

            DelinkCow = ReactiveCommand.CreateFromTask(async _ =>
                {
                    // Reset so a repeated run does not keep showing the previous outcome while the
                    // request is pending.
                    IsDelinkingSucceeded = null;

                    var factory = Locator.Current.GetService<IBradaRioApiServiceFactory>();
                    var service = await factory.GetInstance();

                    await service.DelinkCow(CowId).ConfigureAwait(false);
                }
            );

            DelinkCow.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    if (!DemoState.DemoMode)
                    {
                        UpdateLocalDb();
                    }

                    IsDelinkingSucceeded = true;
                });

            // Handling ThrownExceptions here keeps failures away from ReactiveUI's default
            // exception handler.
            DelinkCow.ThrownExceptions.Subscribe(HandleException());
        }

        private Action<Exception> HandleException()
        {
            return exception =>
            {
                // If the API error yields a message, it is shown as-is without logging. Only a
                // blank message falls back to the generic text and the shared handler.
                if (exception is ApiException apiException)
                {
                    ErrorMessage = apiException.ToErrorMessage();
                    if (string.IsNullOrWhiteSpace(ErrorMessage))
                    {
                        this.Log().Warn($"ApiException in DelinkCow");
                        ApiExceptionHandler.HandleException(exception);
                        ErrorMessage = Translations.Translations.DelinkingFailed;
                    }
                }
                else
                {
                    this.Log().Warn($"Exception in DelinkCow");
                    ApiExceptionHandler.HandleException(exception);
                    ErrorMessage = Translations.Translations.DelinkingFailed;
                }

                IsDelinkingSucceeded = false;
            };
        }

        /// <summary>
        /// Keeps the local record in step with the server. A failure here is only logged, and the
        /// run still counts as succeeded.
        /// </summary>
        private void UpdateLocalDb()
        {
            try
            {
                var animal = Database.Connection.Get<AnimalModel>(CowId);
                animal.DeviceId = null;
                Database.Connection.Update(animal);
            }
            catch (Exception exception)
            {
                this.Log().Warn(exception, "Unexcpected exception in DelinkCow.UpdateLocalDb");
            }
        }
    }
}
