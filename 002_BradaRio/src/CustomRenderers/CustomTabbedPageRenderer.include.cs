/*
 * Extends the AppCompat tabbed page renderer so that, whenever a page is attached, it turns off
 * tab-switch animations and picks the tab strip's mode. Animations are switched off by writing
 * false to a non-public instance property named UseAnimations. That property is looked up by
 * reflection once per type, in the static constructor. The tab mode comes from the TabsScrollable
 * flag of a CustomTabbedPage. Other TabbedPage types keep the TabLayout's current mode.
 */
using System.Reflection;
using Android.Content;
using Google.Android.Material.Tabs;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace BradaRio.CustomRenderers
{
    /// <summary>
    /// A special <see cref="Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer"/> for Special Android.
    /// </summary>
    public class SpecialTabbedPageRendererForSpecialAndroid : Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer
    {
        #region Fields

        /// <summary>
        /// Holds the reflected property. It is null when the lookup finds no matching property, and
        /// then the animation setting is left alone.
        /// </summary>
        private static readonly PropertyInfo _useAnimationProperty;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes the static members of the <see cref="BradaRio.CustomRenderers.SpecialTabbedPageRendererForSpecialAndroid" /> class.
        /// </summary>
        static SpecialTabbedPageRendererForSpecialAndroid()
        {
            _useAnimationProperty =
                typeof(SpecialTabbedPageRendererForSpecialAndroid).GetProperty(
                    "UseAnimations",
                    BindingFlags.NonPublic | BindingFlags.Instance);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BradaRio.CustomRenderers.SpecialTabbedPageRendererForSpecialAndroid" /> class.
        /// </summary>
        /// <param name="context"><inheritdoc /></param>
        public SpecialTabbedPageRendererForSpecialAndroid(Context context)
            : base(context)
        {
        }

        #endregion Constructors

        #region Methods

        /// <inheritdoc />
        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);

            // Work happens only when a page is attached. Detaching, where NewElement is null, only
            // runs the base handling.
            if (e.NewElement != null)
            {
                if (_useAnimationProperty != null)
                {
                    _useAnimationProperty.SetValue(this, false);
                }

                SetTabsScrollableOrFixed(e);
            }
        }

        /// <summary>
        /// Sets the tabs scrollable or fixed as requested by the page.
        /// </summary>
        private void SetTabsScrollableOrFixed(ElementChangedEventArgs<TabbedPage> e)
        {
            // The TabLayout is taken to be the renderer's second child. GetChildAt returns null
            // for a missing index, and the check below covers that case.
            TabLayout tabLayout = (TabLayout)ViewGroup.GetChildAt(1);

            if (tabLayout != null)
            {
                var customTabbedPage = e.NewElement as Views.CustomTabbedPage;

                if (customTabbedPage != null)
                {
                    // Scrollable mode lets the tabs scroll sideways when they don't fit. Fixed
                    // mode divides the available width among them.
                    tabLayout.TabMode = customTabbedPage.TabsScrollable ? TabLayout.ModeScrollable : TabLayout.ModeFixed;
                }
            }
        }

        #endregion Methods
    }
}
