/*
 * Page that hands its injected view model to the XAML bindings and wraps two of its commands in
 * page commands. Each page command skips a null parameter, forwards the rest and logs its own
 * exceptions.
 */
using System;
using BradaRio.ViewModels;
using BradaRio.Views;
using BradaRio.Models;
using Splat;
using ReactiveUI;
using System.Reactive;
using Xamarin.Forms.Xaml;
using BradaRio.Translations;
using Xamarin.Forms;

namespace BradaRio.Views {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class RemovedAlertsListPage : global::Xamarin.Forms.ContentPage, global::Splat.IEnableLogger {

        public ReactiveUI.ReactiveCommand<BradaRio.Models.AnimalModel, System.Reactive.Unit> NavigateToCowDetailCommand { get; set; }

        public ReactiveUI.ReactiveCommand<AlertButton, System.Reactive.Unit> NavigateToChartCommand { get; set; }

        private RemovedAlertsListViewModel ViewModel { get; }

        public RemovedAlertsListPage(RemovedAlertsListViewModel viewModel) {
            ViewModel = viewModel;
            // Set before InitializeComponent, so bindings built from the XAML resolve against the
            // view model.
            BindingContext = this.ViewModel;
            this.InitializeComponent();

            this.NavigateToCowDetailCommand = ReactiveCommand.Create<BradaRio.Models.AnimalModel>(animal => {
                if (animal is not null) {
                    // Execute alone is lazy in ReactiveUI; the Subscribe call is what runs the
                    // view model command.
                    ViewModel!.AnimalSelectionCommand.Execute(animal).Subscribe(x => { }, x =>
                    {
                        });
                }
            });

            // Without this subscriber, exceptions from the command body would go to ReactiveUI's
            // default handler rather than the log.
            this.NavigateToCowDetailCommand.ThrownExceptions.Subscribe(exception => {
                    this.Log().Error(exception, "Error in NavigateToCowDetailCommand");
                });

            this.NavigateToChartCommand = ReactiveCommand.Create<AlertButton>(button => {
                if (button is not null)
                {
                    // The view model command takes the animal and the button's current alert type
                    // as one tuple.
                    ViewModel!.NavigateToChartCommand.Execute((button.Animal, button.CurrentAlertType)).Subscribe(x => { }, x =>
                    {
                    });
                }
            });

            this.NavigateToChartCommand.ThrownExceptions.Subscribe(exception => {
                this.Log().Error(exception, "Error in NavigateToChartCommand");
            });
        }
    }
}
