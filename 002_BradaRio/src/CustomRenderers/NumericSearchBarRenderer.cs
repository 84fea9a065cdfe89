/*
 * Makes a search bar accept numbers, by switching its native input field to numeric input once the
 * base renderer has created it.
 */
using Android.Content;
using Android.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BradaRio.CustomRenderers
{
    public class NumericSearchBarRenderer : SearchBarRenderer
    {
        public NumericSearchBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            // The plain number class, without sign or decimal flags, offers digits only.
            Control.SetInputType(InputTypes.ClassNumber);
        }
    }
}
