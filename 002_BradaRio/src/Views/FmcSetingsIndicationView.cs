using Android.Content;
using Android.Util;
using Android.Views;

namespace BradaRio.Views
{
    /// <summary>
    /// Example of the locate rings for the current settings: the size of the green (found) area
    /// and the sensitivity, the step between the rings. A change redraws the example.
    /// </summary>
    public class FmcSetingsIndicationView : View
    {
        private double _green;
        private double _sensitivity;

        public FmcSetingsIndicationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public double Green
        {
            get => _green;
            set
            {
                _green = value;
                Invalidate();
            }
        }

        public double Sensitivity
        {
            get => _sensitivity;
            set
            {
                _sensitivity = value;
                Invalidate();
            }
        }
    }
}
