/*
 * A ViewPager whose touch handlers always return false, so it neither intercepts nor consumes
 * touches, and swiping cannot change the page.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace BradaRio.Views
{
    public class NoSwipeViewPager : ViewPager
    {
        public NoSwipeViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public NoSwipeViewPager(Context context) : base(context)
        {
            Initialize();
        }

        private void Initialize()
        {            
        }

        /// <summary>
        /// Returning false here and in OnInterceptTouchEvent leaves every touch to other views.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }
    }
}
