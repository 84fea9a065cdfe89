/*
 * Draws a ContentView clipped to a rounded rectangle and passes the first pointer's touch events
 * on to the element. OnElementChanged converts the element's corner radius to pixels once.
 * OnSizeChanged then rebuilds the clip path from the view bounds and that radius. Draw clips to
 * the path before the base drawing runs. OnTouchEvent maps the down, move, up and cancel actions
 * to TouchAction values, calls the element's OnTouch, and reports those events as handled.
 */
using System;
using BradaRio.CustomControls;
using Android.Content;
using ContentView = Xamarin.Forms.ContentView;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Android.Util;

namespace BradaRio.CustomRenderers
{
    class ContentViewRoundedCornersRenderer : VisualElementRenderer<ContentView>
    {
        private float _cornerRadius;
        /// <summary>
        /// Holds the last size seen, with its origin at the view's own top-left corner.
        /// OnSizeChanged builds the clip path from it.
        /// </summary>
        private RectF _bounds;
        private Path _path;

        public ContentViewRoundedCornersRenderer(Context context) : base(context)
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            var view = (ContentViewRoundedCorners)Element;
            if (view == null)
                return false;

            // Events for any pointer other than index 0 are reported as unhandled and never reach
            // the element.
            if (e.ActionIndex != 0)
                return false;

            var point = new MotionEvent.PointerCoords();
            e.GetPointerCoords(e.ActionIndex, point);

            switch (e.Action)
            {
                // A pointer-down for a second finger has its own action value, so it falls through
                // to the default branch.
                case MotionEventActions.Down:
                    view.OnTouch(new TouchEventArgs(TouchAction.Down));
                    return true;
                case MotionEventActions.Move:
                    view.OnTouch(new TouchEventArgs(TouchAction.Move));
                    return true;
                case MotionEventActions.Up:
                    view.OnTouch(new TouchEventArgs(TouchAction.Up));
                    return true;
                case MotionEventActions.Cancel:
                    view.OnTouch(new TouchEventArgs(TouchAction.Cancel));
                    return true;
                default:
                    return false;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ContentView> e)
        {
            base.OnElementChanged(e);

            // When one element replaces another, this returns early and the radius computed for
            // the earlier element is kept.
            if (e.OldElement != null)
                return;

            var view = (ContentViewRoundedCorners)Element;
            // Converts the element's radius from density-independent pixels to pixels. For
            // example, 8 dp at a density of 2.0 gives 16 px.
            _cornerRadius = TypedValue.ApplyDimension(ComplexUnitType.Dip, view.CornerRadius, Context.Resources.DisplayMetrics);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            // Bounds are replaced when either the width or the height changes.
            if (w != oldw || h != oldh)
            {
                _bounds = new RectF(0, 0, w, h);
            }

            // A new path is built on every size callback. It uses the same radius on both axes, so
            // every corner is a circular arc.
            _path = new Path();
            _path.Reset();
            _path.AddRoundRect(_bounds, _cornerRadius, _cornerRadius, Path.Direction.Cw);
            _path.Close();
        }

        public override void Draw(Canvas canvas)
        {
            // Saving before clipping and restoring afterwards keeps the clip from affecting
            // anything drawn on the canvas after this view.
            canvas.Save();
            canvas.ClipPath(_path);
            base.Draw(canvas);
            canvas.Restore();
        }
    }
}
