/*
 * Extends the list view renderer so it drives the pull-to-refresh indicator itself. When a list is
 * attached, it calls the base class's non-public UpdateIsRefreshing with false through reflection.
 * When IsRefreshing changes, it reads the base's private SwipeRefreshLayout field and posts the
 * new state to that view's message queue. The disposal flag stops the handler and any posted
 * callbacks from touching the view once Dispose has run.
 */
using System.Reflection;
using AndroidX.SwipeRefreshLayout.Widget;
using Android.Content;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;

namespace BradaRio.CustomRenderers
{
    class FixedListViewRenderer : ListViewRenderer
    {
        /// <summary>
        /// Set in Dispose and checked by callbacks, which can run after disposal because they were
        /// queued with Post.
        /// </summary>
        private bool _disposed;

        public FixedListViewRenderer(Context context) : base(context)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (_disposed)
                return;
            _disposed = true;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var method = typeof(ListViewRenderer).GetMethod("UpdateIsRefreshing", BindingFlags.Instance | BindingFlags.NonPublic);
                method.Invoke(this, new object[] { false });
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (_disposed)
                return;

            if (e.PropertyName == Xamarin.Forms.ListView.IsRefreshingProperty.PropertyName)
            {
                // The value is captured now, so the posted callback applies the state that held
                // when the change was raised.
                var isRefreshing = Element.IsRefreshing;
                var field = typeof(Xamarin.Forms.Platform.Android.ListViewRenderer).GetField("_refresh", BindingFlags.Instance | BindingFlags.NonPublic);
                var refresh = (SwipeRefreshLayout)field.GetValue(this);
                // Post defers the update until the view's queued work has run. Invalidate then
                // forces a redraw of the indicator.
                refresh.Post(() =>
                {
                    if (_disposed)
                    {
                        return;
                    }

                    refresh.Refreshing = isRefreshing;
                    refresh.Invalidate();
                });
            }
        }
    }
}
