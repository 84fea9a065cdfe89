/*
 * Keeps the soft keyboard from opening when an entry gains focus. On Android 8.0 and 8.1 it also
 * watches the element's PropertyChanged event and hides the keyboard each time the Text property
 * changes.
 */
using System.ComponentModel;
using Android.Content;
using Android.OS;
using BradaRio.CustomControls;
using Android.Views.InputMethods;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BradaRio.CustomRenderers
{
    public class SoftkeyboardDisabledEntryRenderer : EntryRenderer
    {
        public SoftkeyboardDisabledEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Build.VERSION.SdkInt == BuildVersionCodes.O || Build.VERSION.SdkInt == BuildVersionCodes.OMr1)
            {
                // The elements must be SoftkeyboardDisabledEntry instances, because the cast
                // throws for any other Entry. The handler is moved from the old element to the new
                // one, so a replaced element no longer triggers hiding.
                if (e.NewElement != null)
                    ((SoftkeyboardDisabledEntry)e.NewElement).PropertyChanged += OnPropertyChanged;
                if (e.OldElement != null)
                    ((SoftkeyboardDisabledEntry)e.OldElement).PropertyChanged -= OnPropertyChanged;

            }
            // This applies on every Android version, not only the two versions handled above.
            Control.ShowSoftInputOnFocus = false;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "Text")
            {
                var inputMethodManager = (InputMethodManager)this.Context.GetSystemService(Context.InputMethodService);
                // Hides whatever keyboard is attached to the window that holds this entry's native
                // control.
                inputMethodManager.HideSoftInputFromWindow(Control.WindowToken, HideSoftInputFlags.None);
            }
        }
    }
}
