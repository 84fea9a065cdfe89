// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init (platform services, system resources,
// renderer registrations, alerts and action sheets shown on the device screen), FormsAppCompatActivity
// (LoadApplication: the app's pages on the activity, modal navigation, life cycle, back key), the
// renderer bases and ExportRenderer, and the extensions CreateSupportFragment, ToAndroid, GetActivity.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidHost.Device;
using AndroidX.AppCompat.App;
using AndroidX.SwipeRefreshLayout.Widget;
using Xamarin.Forms.Internals;
using AColor = Android.Graphics.Color;
using AListView = Android.Widget.ListView;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Xamarin.Forms.Platform.Android
{
    public static class Forms
    {
        static readonly object Subscriber = new object();

        public static bool IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
            {
                return;
            }
            Device.PlatformServices = new DevicePlatformServices();
            // The idiom is fixed to Phone here. Xamarin.Forms sets Tablet on a screen whose
            // smallest width is at least 600 dp.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, DeviceSystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) =>
            {
                var dialog = new DeviceDialog { Title = args.Title, Message = args.Message };
                dialog.Buttons.AddRange(new[] { args.Accept, args.Cancel }.Where(b => b != null));
                dialog.Answered = button => args.SetResult(button != null && button == args.Accept);
                DeviceScreen.Show(dialog);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                var dialog = new DeviceDialog { Title = args.Title };
                dialog.Buttons.AddRange(new[] { args.Destruction }.Concat(args.Buttons ?? Enumerable.Empty<string>()).Append(args.Cancel).Where(b => b != null));
                dialog.Answered = button => args.SetResult(button ?? args.Cancel);
                DeviceScreen.Show(dialog);
            });
            IsInitialized = true;
        }
    }

    /// <summary>The root view of a Forms page on the device: the device shows the page it holds.</summary>
    public class PlatformRenderer : AViewGroup
    {
        readonly Func<Page> _page;

        internal PlatformRenderer(Context context, Func<Page> page)
            : base(context)
        {
            _page = page;
        }

        public Page Page => _page();
    }

    /// <summary>Shows a Forms application on an activity, as the Android platform does.</summary>
    public class FormsAppCompatActivity : AppCompatActivity
    {
        readonly List<Page> _modals = new List<Page>();
        readonly Dictionary<Element, IVisualElementRenderer> _renderers = new Dictionary<Element, IVisualElementRenderer>();
        Application _application;
        List<Page> _shown = new List<Page>();
        bool _started;
        bool _stopped;

        public static int ToolbarResource { get; set; }

        public static int TabLayoutResource { get; set; }

        /// <summary>The page on top: the last modal page, else the main page.</summary>
        Page Top => _modals.LastOrDefault() ?? _application?.MainPage;

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            _application.NavigationProxy.Inner = new ModalNavigation(this);
            _application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
                {
                    _modals.Clear();
                    Show();
                }
            };
            _application.DescendantAdded += (sender, e) => Enable(e.Element);
            Enable(_application);
            SetContentView(new PlatformRenderer(this, () => Top));
            Show();
        }

        /// <summary>The pages on the screen: the top page and, within it, the current page of each
        /// navigation or tabbed page and a flyout page's flyout and detail.</summary>
        static IEnumerable<Page> Visible(Page page)
        {
            if (page == null)
            {
                yield break;
            }
            yield return page;
            var children = page switch
            {
                FlyoutPage flyout => new[] { flyout.Flyout, flyout.Detail },
                IPageContainer<Page> container => new[] { container.CurrentPage },
                _ => new Page[0],
            };
            foreach (var visible in children.SelectMany(Visible))
            {
                yield return visible;
            }
        }

        /// <summary>Pages that left the screen disappear, pages that came on it appear (while the activity is resumed).</summary>
        void Show()
        {
            var visible = IsResumed ? Visible(Top).ToList() : new List<Page>();
            foreach (var page in _shown.Except(visible).Reverse().ToList())
            {
                page.SendDisappearing();
            }
            foreach (var page in visible.Except(_shown).ToList())
            {
                Enable(page);
                page.SendAppearing();
            }
            _shown = visible;
        }

        /// <summary>Marks the element and all below it as shown by the platform, giving each its exported renderer.</summary>
        void Enable(Element element)
        {
            foreach (var item in new[] { element }.Concat(element.Descendants()))
            {
                if (item is VisualElement visual && !visual.IsPlatformEnabled)
                {
                    visual.IsPlatformEnabled = true;
                    if (item is Page page)
                    {
                        page.PropertyChanged += (sender, e) =>
                        {
                            if (e.PropertyName is "CurrentPage" or "Detail" or "Flyout")
                            {
                                Show();
                            }
                        };
                    }
                    if (!_renderers.ContainsKey(item)
                        && Registrar.Registered.GetHandlerTypeForObject(item) is Type handler
                        && typeof(IVisualElementRenderer).IsAssignableFrom(handler))
                    {
                        var renderer = (IVisualElementRenderer)Activator.CreateInstance(handler, this);
                        _renderers[item] = renderer;
                        renderer.SetElement(visual);
                    }
                }
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_started)
            {
                _started = true;
                _application?.SendStart();
            }
            else if (_stopped)
            {
                _application?.SendResume();
            }
            _stopped = false;
        }

        protected override void OnResume()
        {
            base.OnResume();
            Show();
        }

        protected override void OnPause()
        {
            base.OnPause();
            Show();
        }

        protected override void OnStop()
        {
            base.OnStop();
            _stopped = true;
            _application?.SendSleep();
        }

        /// <summary>The back key goes to the top page first (a navigation page pops); a modal page is popped; else the activity closes.</summary>
        public override void OnBackPressed()
        {
            var top = Top;
            if (top != null && top.SendBackButtonPressed())
            {
                return;
            }
            if (_modals.Count > 0)
            {
                _application.MainPage.Navigation.PopModalAsync();
                return;
            }
            base.OnBackPressed();
        }

        /// <summary>The platform's side of Application's modal navigation.</summary>
        class ModalNavigation : INavigation
        {
            readonly FormsAppCompatActivity _activity;

            public ModalNavigation(FormsAppCompatActivity activity) => _activity = activity;

            public IReadOnlyList<Page> ModalStack => _activity._modals.ToList();

            public IReadOnlyList<Page> NavigationStack => new List<Page>();

            public Task PushModalAsync(Page page) => PushModalAsync(page, true);

            public Task PushModalAsync(Page page, bool animated)
            {
                _activity._modals.Add(page);
                _activity.Show();
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                var page = _activity._modals.LastOrDefault();
                if (page != null)
                {
                    _activity._modals.Remove(page);
                    _activity.Show();
                }
                return Task.FromResult(page);
            }

            public void InsertPageBefore(Page page, Page before) => throw NotGlobal();

            public Task<Page> PopAsync() => throw NotGlobal();

            public Task<Page> PopAsync(bool animated) => throw NotGlobal();

            public Task PopToRootAsync() => throw NotGlobal();

            public Task PopToRootAsync(bool animated) => throw NotGlobal();

            public Task PushAsync(Page page) => throw NotGlobal();

            public Task PushAsync(Page page, bool animated) => throw NotGlobal();

            public void RemovePage(Page page) => throw NotGlobal();

            static Exception NotGlobal() => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        }
    }

    public class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target)
            : base(handler, target)
        {
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs
        where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }

        AViewGroup ViewGroup { get; }

        void SetElement(VisualElement element);
    }

    /// <summary>The native view of a Forms element: told when its element changes and when the element's properties change.</summary>
    public class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer
        where TElement : VisualElement
    {
        public VisualElementRenderer(Context context)
            : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public AViewGroup ViewGroup => this;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null)
            {
                old.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = (TElement)element;
            if (Element != null)
            {
                Element.PropertyChanged += OnElementPropertyChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
            }
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View
        where TNativeView : AView
    {
        protected ViewRenderer(Context context)
            : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
            {
                RemoveView(Control);
            }
            Control = control;
            AddView(control);
        }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context)
            : base(context)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
            {
                // Only the edit text is created here, and text, placeholder and other Entry
                // properties are not carried to it or back. The Xamarin.Forms renderer keeps them
                // in step.
                SetNativeControl(new FormsEditText(Context));
            }
        }
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, global::Android.Widget.SearchView>
    {
        public SearchBarRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
            {
                // Only the search view is created here, and SearchBar text and search commands are
                // not wired to it. The Xamarin.Forms renderer wires both.
                SetNativeControl(new global::Android.Widget.SearchView(Context));
            }
        }
    }

    public class ListViewRenderer : ViewRenderer<ListView, AListView>
    {
        SwipeRefreshLayout _refresh;

        public ListViewRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
            {
                var list = new AListView(Context);
                _refresh = new SwipeRefreshLayout(Context);
                // Pull to refresh stays enabled here whatever IsPullToRefreshEnabled says. The
                // Xamarin.Forms renderer enables the layout only while pulling is allowed.
                _refresh.Refresh += (sender, args) => Element.BeginRefresh();
                SetNativeControl(list);
                RemoveView(list);
                _refresh.AddView(list);
                AddView(_refresh);
                UpdateIsRefreshing(true);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == ListView.IsRefreshingProperty.PropertyName)
            {
                UpdateIsRefreshing();
            }
        }

        void UpdateIsRefreshing(bool isInitialValue = false)
        {
            if (_refresh != null)
            {
                _refresh.Refreshing = Element.IsRefreshing;
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>
    /// Draws nothing and builds no toolbar or fragments, unlike the Xamarin.Forms renderer.
    /// </summary>
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationPageRenderer(Context context)
            : base(context)
        {
        }
    }

    /// <summary>
    /// Draws nothing and builds no tabs or fragments, unlike the Xamarin.Forms renderer.
    /// </summary>
    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        public TabbedPageRenderer(Context context)
            : base(context)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>A Forms page in a fragment: shown while the fragment has its view, appearing while it is resumed.</summary>
    class FormsFragment : Fragment
    {
        readonly Page _page;

        public FormsFragment(Page page) => _page = page;

        public override AView OnCreateView(global::Android.Views.LayoutInflater inflater, AViewGroup container, Bundle savedInstanceState) =>
            new PlatformRenderer(Context, () => _page);

        public override void OnResume()
        {
            base.OnResume();
            _page.SendAppearing();
        }

        public override void OnPause()
        {
            _page.SendDisappearing();
            base.OnPause();
        }
    }

    public static class PageExtensions
    {
        public static Fragment CreateSupportFragment(this ContentPage view, Context context)
        {
            if (!Forms.IsInitialized)
            {
                throw new InvalidOperationException("call Forms.Init() before this");
            }
            if (!(view.RealParent is Application))
            {
                view.Parent = Application.Current;
            }
            foreach (var item in new Element[] { view }.Concat(view.Descendants()).OfType<VisualElement>())
            {
                item.IsPlatformEnabled = true;
            }
            return new FormsFragment(view);
        }
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            new AColor((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
    }

    public static class ContextExtensions
    {
        /// <summary>
        /// Gives an activity only for a context that is itself an Activity. Xamarin.Forms also
        /// unwraps ContextWrapper base contexts to reach the activity.
        /// </summary>
        public static Activity GetActivity(this Context self) => self as Activity;
    }
}
