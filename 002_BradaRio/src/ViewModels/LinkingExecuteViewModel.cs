/*
 * Links a cow to a sensor device through the remote API and reports the outcome through
 * IsLinkingSucceeded and ErrorMessage. The LinkCowToSensor command clears both, gets a service
 * from the factory in the locator, and sends CowId and DeviceId. On success, the subscriber writes
 * the device id into the local animal row unless demo mode is on, then marks success. Failures
 * reach a handler through ThrownExceptions; it picks a message and marks failure. CowId and
 * DeviceId must be set before the command runs.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using BradaRio.Demo;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Refit;
using Splat;

namespace BradaRio.ViewModels
{
    public class LinkingExecuteViewModel : ReactiveObject
    {
        public LinkingExecuteViewModel()
        {
            Title = Translations.Translations.Linking;
            Icon = "List.png";

            LinkCowToSensor = ReactiveCommand.CreateFromTask(async _ =>
            {
                // These are cleared before each attempt, so a view bound to IsLinkingSucceeded
                // sees null while the call is pending instead of the previous result.
                IsLinkingSucceeded = null;
                ErrorMessage = null;

                IBradaRioApiServiceFactory serviceFactory = Locator.Current.GetService<IBradaRioApiServiceFactory>();
                IIBradaRioService service = await serviceFactory.GetInstance();

                // ConfigureAwait(false) lets the command complete off the UI thread, which is why
                // the result subscription below observes on the main scheduler.
                await service.LinkCowToSensor(CowId, DeviceId).ConfigureAwait(false);
            });

            // Handle the result
            LinkCowToSensor.ObserveOn(RxApp.MainThreadScheduler)
                           .Subscribe(_ =>
                           {
                               // In demo mode the local database is left untouched, but success is
                               // still reported.
                               if (!DemoState.DemoMode)
                               {
                                   UpdateLocalDb();
                               }

                               IsLinkingSucceeded = true;
                           });

            LinkCowToSensor.ThrownExceptions.Subscribe(HandleException());
        }

        private Action<Exception> HandleException()
        {
            return exception => 
            {
                if (exception is ApiException apiException)
                {
                    // The API error's own message is preferred. Only when it is blank do the
                    // shared handler and the generic LinkingFailed text apply.
                    ErrorMessage = apiException.ToErrorMessage();

                    if (string.IsNullOrWhiteSpace(ErrorMessage))
                    {
                        this.Log().Warn("ApiException in LinkCowToSensor " );

                        ApiExceptionHandler.HandleException(exception);
                        ErrorMessage = Translations.Translations.LinkingFailed;
                    }
                }
                else
                {
                    this.Log().Warn("Exception in LinkCowToSensor" );

                    ApiExceptionHandler.HandleException(exception);
                    ErrorMessage = Translations.Translations.LinkingFailed;
                }

                // This is set last because ErrorMessage raises no change notification. Views that
                // react to IsLinkingSucceeded then read a message that is already current.
                IsLinkingSucceeded = false;
            };
        }

        private void UpdateLocalDb()
        {
            // This request will succeed, no need to handle the response
            // If for some reason a response fails and results in an exception
            // ThrownExceptions will occur which will set IsLinkingSucceeded to false

            // Update the local database
            try
            {
                // Any failure to load or update this row is caught below, so it never turns a
                // successful link into a reported failure.
                AnimalModel animal = Database.Connection.Get<AnimalModel>(CowId);
                animal.DeviceId = DeviceId;

                // ReSharper disable once L4S036
                Database.Connection.Update(animal);
            }
            catch (Exception e)
            {
                // Don't interrupt the response to the user about the linking; still show it has succeeded
                this.Log().Warn(e, "Unexcpected exception in LinkCowToSensor.UpdateLocalDb");
            }
        }

        [Reactive]
        public string Title { get; set; }

        [Reactive]
        public string Icon { get; set; }
        
        public int CowId { get; set; }

        public string PreviousMacAddress { get; set; }

        [Reactive]
        public string AnimalNrOrName { get; set; }

        [Reactive]
        public string DeviceId { get; set; }

        public ReactiveCommand<Unit, Unit> LinkCowToSensor { get; private set; }

        [Reactive]
        public bool? IsLinkingSucceeded { get; private set; }

        public string ErrorMessage { get; private set; }
    }
}
