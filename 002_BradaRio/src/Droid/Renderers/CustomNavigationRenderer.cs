/*
 * Registers this renderer for every Xamarin.Forms NavigationPage on Android; each time its element
 * changes, it runs the base setup and then hides the action bar icon.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using BradaRio.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(NavigationPage), typeof(CustomNavigationRenderer))]
namespace BradaRio.Droid.Renderers
{
    public class CustomNavigationRenderer : NavigationPageRenderer
    {
        public CustomNavigationRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.NavigationPage> e)
        {
            base.OnElementChanged(e);

            RemoveAppIconFromActionBar();
        }

        private void RemoveAppIconFromActionBar()
        {
            // The cast requires the renderer's context to be a FormsAppCompatActivity; any other
            // context type makes it throw.
            var actionBar = ((FormsAppCompatActivity)this.Context).SupportActionBar;

            // Sets a fully transparent drawable as the icon, so nothing visible is drawn there.
            actionBar.SetIcon(new ColorDrawable(Xamarin.Forms.Color.Transparent.ToAndroid()));

        }
    }
}
