/*
 * Adds a generic GetValue that casts a BindableObject's stored property value to T.
 */
using Xamarin.Forms;

namespace BradaRio.CustomControls
{
    public static class BindableObjectExtensions
    {
        public static T GetValue<T>(this BindableObject bindableObject, BindableProperty property)
        {
            return (T)bindableObject.GetValue(property);
        }
    }
}
