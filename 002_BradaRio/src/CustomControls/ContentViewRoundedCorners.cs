using System;
using Xamarin.Forms;

namespace BradaRio.CustomControls
{
    /// <summary>
    /// A ContentView with a bindable CornerRadius that also relays touches through the Touch event.
    /// </summary>
    public class ContentViewRoundedCorners : ContentView
    {
        /// <summary>
        /// event that is triggered when The View receives a touch
        /// </summary>
        public event EventHandler<TouchEventArgs> Touch;

        /// <summary>
        /// Corner Radius Bindable Property
        /// </summary>
        public static readonly BindableProperty CornerRaidusProperty =
            BindableProperty.Create(
                nameof(CornerRadius),
                typeof(float),
                typeof(ContentViewRoundedCorners),
                propertyChanged: null,
                defaultValue: 0f,
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Corner Radius
        /// </summary>
        public float CornerRadius
        {
            // The property is registered as float with a default of 0f, so this cast holds unless
            // a value of another type is set.
            get => (float)GetValue(CornerRaidusProperty);
            set => SetValue(CornerRaidusProperty, value);
        }

        /// <summary>
        /// Public so that code outside the view can raise Touch; nothing happens when there are no
        /// subscribers.
        /// </summary>
        public void OnTouch(TouchEventArgs e)
        {
            // raise Touch event
            Touch?.Invoke(this, e);
        }
    }
}
