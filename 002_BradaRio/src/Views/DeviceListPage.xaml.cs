/*
 * Shows a list of devices bound to a view model, with a search bar and a drill-down on tap. Search
 * bar text goes straight to the view model's search term, and a toolbar item shows or hides the
 * bar. Tapping a device that is neither PC nor SensOor opens another list page for that device.
 * Tapping a SensOor device opens cow details for the animal whose DeviceId equals the device's MAC
 * address.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.ViewModels;
using ReactiveUI;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace BradaRio.Views;

using Translations = BradaRio.Translations.Translations;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DeviceListPage : ContentPage
{
    public DeviceListViewModel ViewModel { get; set; }
    private readonly IAuthorizationService _authorizationService;

    public DeviceListPage(DeviceListViewModel viewModel, IAuthorizationService authorizationService)
    {
        _authorizationService = authorizationService;
        ViewModel = viewModel;
        // Set before InitializeComponent so that the bindings created while the XAML loads already
        // have the view model as their context.
        BindingContext = ViewModel;
        InitializeComponent();
        // The named controls exist only after InitializeComponent, so the handlers are attached
        // after it.
        DeviceList.ItemTapped += ParentDevicesList_ItemTapped;
        DeviceSearchBar.TextChanged += (sender, args) =>
        {
            ViewModel.SearchTerm = args.NewTextValue;
        };
        ToolbarItems.Add
        (
            new ToolbarItem
            (
                Translations.SearchDevices,
                "search.png",
                () => 
                { 
                    DeviceSearchBar.IsVisible = !DeviceSearchBar.IsVisible;
                    if (!DeviceSearchBar.IsVisible)
                    {
                        // Hiding the bar also resets the search term, so the list is not left
                        // filtered by text the user can no longer see.
                        DeviceSearchBar.Text = string.Empty;
                        ViewModel.SearchTerm = string.Empty;
                    }
                    else
                    {
                        // The timer fires off the UI thread, so ObserveOn moves the focus call to
                        // the main thread. The 100 ms delay gives the newly shown bar time to
                        // appear first.
                        Observable.Timer(TimeSpan.FromMilliseconds(100))
                            .Take(1)
                            .ObserveOn(RxApp.MainThreadScheduler)
                            .Subscribe(_ =>
                            {
                                DeviceSearchBar.Focus();
                            });
                    }
                }
            )
        );
    }
    
    private async void ParentDevicesList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        var parentDevice = e.Item as DeviceModel;

        if (parentDevice.Type != DeviceType.PC)
        {
            if (parentDevice.Type != DeviceType.SensOor)
            {
                // The child page gets the tapped device as its parent and the same
                // ReferenceDeviceList, so each deeper level repeats this drill-down.
                await Navigation.PushAsync(new DeviceListPage(new DeviceListViewModel(parentDevice, ViewModel.ReferenceDeviceList), _authorizationService)).ConfigureAwait(true);
            }
            else
            {
                // Animals come from the devices currently listed. If none has a DeviceId equal to
                // the tapped device's MacAddress, no page is pushed.
                var animals = ViewModel.DevicesList.Where(model => model.Animal is not null).Select(model => model.Animal!).ToList();
                var selectedAnimal = animals.FirstOrDefault(animal => animal.DeviceId == parentDevice.MacAddress);
                if (selectedAnimal is not null)
                {
                    var security = _authorizationService.CurrentSecurity;
                    await Navigation.PushAsync(new CowDetailsCollectionPage(security!, animals, selectedAnimal, CurrenCollectionPage.CowDetails), true).ConfigureAwait(true);
                }
            }

        }

        // Clears the selection highlight after every tap, including taps that navigate nowhere.
        DeviceList.SelectedItem = null;
    }
}
