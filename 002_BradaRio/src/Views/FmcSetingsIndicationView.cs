using Android.Content;
using Android.Graphics;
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

        /// <summary>
        /// Seven rings around the middle, drawn from the outside in: ring n reaches Green plus n steps
        /// of Sensitivity, so rings 1-2 (green) make the found area, 3-4 are yellow, 5-6 orange, 7 red.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // Pixels per unit; the largest example, 2.0 + 7 * 0.3, reaches 164.
            const float unit = 40;
            string[] colors = { "#FF00FF00", "#FF00FF00", "#FFFFFF00", "#FFFFFF00", "#FFFF7F00", "#FFFF7F00", "#FFFF0000" };
            var paint = new Paint();
            for (int ring = 7; ring >= 1; ring--)
            {
                paint.Color = Color.ParseColor(colors[ring - 1]);
                canvas.DrawCircle(Width / 2f, Height / 2f, (float)(_green + ring * _sensitivity) * unit, paint);
            }
        }
    }
}
