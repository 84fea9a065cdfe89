/*
 * Builds a settings screen from the current security object that the authorization service
 * supplies. The view model is created from that object and bound to the page, and then the XAML is
 * loaded. The constructor fills ManagementSettingsSection with one bold header cell per group,
 * followed by a two-column row for each key/value pair. It keeps the temperature picker and the
 * view model's FahrenheitEnabled flag in step in both directions. It also opens a notification
 * settings page each time NavigateToNotificationSettings emits.
 */
using System;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using BradaRio.Services;
using System.Reactive;
using System.Reactive.Linq;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPageViewModel ViewModel { get; set; }

        /// <summary>
        /// The same service is handed on to each PushNotificationSettingsPage opened from this
        /// page.
        /// </summary>
        public SettingsPage(IAuthorizationService authorizationService)
        {
            ViewModel = new SettingsPageViewModel(authorizationService.CurrentSecurity);
            // Setting the binding context before InitializeComponent means bindings declared in
            // the XAML resolve against ViewModel as they are created.
            BindingContext = ViewModel;
            // Must run before the code below, because ManagementSettingsSection and
            // temperaturePicker are fields created from the XAML.
            InitializeComponent();

            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> managementSetting in ViewModel.ManagementSettings)
            {
                ManagementSettingsSection.Add(new ViewCell
                {
                    View = new ContentView
                    {
                        Padding = new Thickness(10, 5, 5, 5),
                        Content = new Label()
                        {
                            Text = managementSetting.Key,
                            TextColor = Color.Black,
                            FontAttributes = FontAttributes.Bold
                        }
                    }
                });

                foreach (KeyValuePair<string, string> keyValuePair in managementSetting.Value)
                {
                    var grid = new Grid
                    {
                        Padding = new Thickness(10, 5, 5, 5),
                        ColumnDefinitions =
                        {
                            new ColumnDefinition
                            {
                                // A 4:1 star split gives the key column four fifths of the space.
                                // A 315-unit grid minus 15 units of padding leaves 300 units, so
                                // the key gets 240 and the value 60.
                                Width = new GridLength(4, GridUnitType.Star)
                            },
                            new ColumnDefinition
                            {
                                Width = new GridLength(1, GridUnitType.Star)
                            }
                        },
                        RowDefinitions =
                        {
                            new RowDefinition()
                        }
                    };

                    // Word wrap lets long keys grow the row's height instead of being cut off in
                    // the narrower layout.
                    var labelKey = new Label
                    {
                        Text = keyValuePair.Key,
                        TextColor = Color.DarkSlateGray,
                        VerticalTextAlignment = TextAlignment.Center,
                        LineBreakMode = LineBreakMode.WordWrap
                    };
                    Grid.SetColumn(labelKey, 0);
                    grid.Children.Add(labelKey);

                    var label = new Label
                    {
                        Text = keyValuePair.Value,
                        TextColor = Color.Black
                    };
                    Grid.SetColumn(label, 1);
                    grid.Children.Add(label);

                    ManagementSettingsSection.Add(new ViewCell { View = grid });
                }
            }

            // Index 1 stands for Fahrenheit enabled and index 0 for disabled, matching the handler
            // below.
            if (ViewModel.FahrenheitEnabled)
                temperaturePicker.SelectedIndex = 1;
            else
                temperaturePicker.SelectedIndex = 0;
            temperaturePicker.SelectedIndexChanged += (sender, args) =>
             {
                 // Any other index, such as -1 when nothing is selected, leaves the flag
                 // unchanged.
                 if (temperaturePicker.SelectedIndex == 0)
                 {
                     ViewModel.FahrenheitEnabled = false;
                 }
                 else if (temperaturePicker.SelectedIndex == 1)
                 {
                     ViewModel.FahrenheitEnabled = true;
                 }
             };


            // Each emission pushes a new page instance onto this page's navigation stack.
            ViewModel.NavigateToNotificationSettings
                .Subscribe(_ => Navigation.PushAsync(new PushNotificationSettingsPage(authorizationService)));
        }
    }
}
