/*
 * Builds a list-row template in which each item's Name shows as text beside a switch that only
 * displays its IsSelected value.
 */
using Xamarin.Forms;
using BradaRio.ViewModels;

namespace BradaRio.Views
{
    public partial class PushNotificationSettingsPage : ContentPage
    {
        private DataTemplate CreateItemTemplate()
        {
            // The factory lambda runs once per created cell, so every row gets its own label and
            // switch rather than sharing instances.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    FontSize = 18,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var selectedSwitch = new Switch
                {
                    HorizontalOptions = LayoutOptions.End
                };
                selectedSwitch.SetBinding(Switch.IsToggledProperty, "IsSelected");
                // Disabled, the switch cannot be toggled by touch, so IsSelected changes only from
                // the item side and the switch just mirrors it.
                selectedSwitch.IsEnabled = false;

                return new ViewCell
                {
                    View = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(12),
                        Children = { nameLabel, selectedSwitch }
                    }
                };
            });
        }
    }
}
