/*
 * Shows the group alerts list bound to the supplied view model and exposes a command that opens a
 * group's nutrition chart on the detail navigation stack, but only when the security model holds
 * the matching permission. Errors from that command are logged, and each tapped row is deselected.
 */
using System;
using System.Reactive;
using BradaRio.Models;
using BradaRio.ViewModels;
using ReactiveUI;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class GroupAlertsListPage : ContentPage, IEnableLogger
{
    GroupAlertsListViewModel ViewModel { get; }
    public ReactiveCommand<GroupAlertButton, Unit> NavigateToNutritionChart { get; private set; }


    public GroupAlertsListPage(GroupAlertsListViewModel viewModel, SecurityPageModel security)
    {
        ViewModel = viewModel;
        // The binding context is set before the XAML loads, so its bindings resolve against the
        // view model.
        BindingContext = ViewModel;
        InitializeComponent();

        this.NavigateToNutritionChart = ReactiveCommand.CreateFromTask<GroupAlertButton>(async (button) =>
        {
            // Without the permission, the command completes without navigating.
            if (security.ContainsPermission(Enums.Permissions.VoedingGroepsoverzicht))
                await (Application.Current.MainPage as MasterDetailHomePage).Detail.Navigation.PushAsync(new NutritionChartCollectionPage(button.GroupAlert.Group), true).ConfigureAwait(true);
        }, outputScheduler: RxApp.MainThreadScheduler);

        // Subscribing here keeps command failures from reaching ReactiveUI's default exception
        // handler.
        this.NavigateToNutritionChart.ThrownExceptions
            .Subscribe(exception =>
            {
                this.Log().Error(exception, "Error in NavigateToGroupOverviewChart");
            });

        GroupAlertsList.ItemTapped += GroupAlertsList_ItemTapped;
    }

    /// <summary>
    /// Clearing the selection keeps the tapped row from staying highlighted.
    /// </summary>
    private void GroupAlertsList_ItemTapped(object sender, ItemTappedEventArgs e) => GroupAlertsList.SelectedItem = null;
}
