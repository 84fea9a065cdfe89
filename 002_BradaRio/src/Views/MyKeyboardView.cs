using Android.Content;
using Android.InputMethodServices;
using Android.Util;

namespace BradaRio.Views
{
    /// <summary>
    /// Keyboard view whose keyboard is given as the id of its XML layout (Resources/xml), set from
    /// code after the view is inflated.
    /// </summary>
    public class MyKeyboardView : KeyboardView
    {
        public MyKeyboardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int KeyboardXmlId
        {
            set => Keyboard = new Keyboard(Context, value);
        }
    }
}
