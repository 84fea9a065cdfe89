// Part of the Android host stand-in: the system styles Xamarin.Forms reads through Device.Styles,
// as the Android platform's resources provider gives them.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost.Device
{
    public class DeviceSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary
            {
                [Xamarin.Forms.Device.Styles.TitleStyleKey] = LabelStyle(24),
                [Xamarin.Forms.Device.Styles.SubtitleStyleKey] = LabelStyle(16),
                [Xamarin.Forms.Device.Styles.BodyStyleKey] = LabelStyle(16),
                [Xamarin.Forms.Device.Styles.ListItemTextStyleKey] = LabelStyle(16),
                [Xamarin.Forms.Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14),
                [Xamarin.Forms.Device.Styles.CaptionStyleKey] = LabelStyle(12)
            };
        }

        static Style LabelStyle(double fontSize)
        {
            return new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } } };
        }
    }
}
