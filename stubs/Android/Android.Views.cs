// Stand-in for Mono.Android's Android.Views (View, ViewGroup, LayoutInflater building views from the
// app's layout XML, menus from its menu XML, Window, MotionEvent) and Android.Views.InputMethods.
// Views hold their state (text, children, visibility, focus); the device reads them and taps them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using AndroidHost.Device;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        CenterHorizontal = 1,
        Center = 17,
    }

    [Flags]
    public enum SoftInput
    {
        StateAlwaysHidden = 3,
        AdjustResize = 16,
        AdjustPan = 32,
    }

    public enum FocusSearchDirection
    {
        Backward = 1,
        Forward = 2,
    }

    public interface IViewParent : Android.Runtime.IJavaObject
    {
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs)
            : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context)
        {
        }

        public Context Context { get; }

        public int Id { get; set; } = -1;

        public Java.Lang.Object Tag { get; set; }

        public string ContentDescription { get; set; }

        public ViewStates Visibility { get; set; }

        public virtual bool Enabled { get; set; } = true;

        public float Alpha { get; set; } = 1;

        public Drawable Background { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public IViewParent Parent { get; internal set; }

        // Nothing is laid out on this device: every view has no size and sits at 0.
        public int Width => 0;

        public int Height => 0;

        public float GetY() => 0;

        public IBinder WindowToken => Window?.Token;

        /// <summary>The window of the activity the view belongs to.</summary>
        internal Window Window => (Context as Activity)?.Window;

        public event EventHandler Click;

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        /// <summary>A tap on the view: raises Click as Android's performClick does.</summary>
        public virtual bool PerformClick()
        {
            if (Click == null)
            {
                return false;
            }
            Click(this, EventArgs.Empty);
            return true;
        }

        public virtual bool PerformLongClick()
        {
            var args = new LongClickEventArgs(false);
            LongClick?.Invoke(this, args);
            return args.Handled;
        }

        protected void RaiseScrollChange(int scrollY, int oldScrollY) =>
            ScrollChange?.Invoke(this, new ScrollChangeEventArgs(0, scrollY, 0, oldScrollY));

        internal void RaiseLayoutChange() => LayoutChange?.Invoke(this, new LayoutChangeEventArgs());

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : new Drawable(resid);

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        public T FindViewById<T>(int id)
            where T : View => (T)FindViewTraversal(id);

        public View FindViewById(int id) => FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        /// <summary>This view and all views below it, in layout order.</summary>
        internal virtual IEnumerable<View> Descendants()
        {
            yield return this;
        }

        public View FindFocus()
        {
            var focus = Window?.CurrentFocus;
            return focus != null && Descendants().Contains(focus) ? focus : null;
        }

        /// <summary>
        /// Any visible view of an activity's window can take focus here, even a plain View.
        /// Android's requestFocus returns false for views that are not focusable.
        /// </summary>
        public bool RequestFocus()
        {
            var window = Window;
            if (window == null || Visibility != ViewStates.Visible)
            {
                return false;
            }
            var old = window.CurrentFocus;
            if (old != this)
            {
                window.CurrentFocus = this;
                old?.FocusChange?.Invoke(old, new FocusChangeEventArgs(false));
                FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            }
            return true;
        }

        /// <summary>The previous or next text field of the window, in layout order.</summary>
        public View FocusSearch(FocusSearchDirection direction)
        {
            View root = this;
            while (root.Parent is View parent)
            {
                root = parent;
            }
            // Only visible EditText fields are searched, in tree order, unlike Android, whose
            // focus search can land on any focusable view, such as a button.
            var fields = root.Descendants().OfType<Android.Widget.EditText>().Where(v => v.Visibility == ViewStates.Visible).ToList();
            int index = fields.IndexOf(this as Android.Widget.EditText) + (direction == FocusSearchDirection.Forward ? 1 : -1);
            return index >= 0 && index < fields.Count ? fields[index] : null;
        }

        public bool Post(Action action)
        {
            UiThread.Post(action);
            return true;
        }

        /// <summary>
        /// Does nothing, so OnDraw never runs from here, while Android schedules a redraw.
        /// </summary>
        public void Invalidate()
        {
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public virtual void Draw(Canvas canvas) => OnDraw(canvas);

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) => Handled = handled;

            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) => HasFocus = hasFocus;

            public bool HasFocus { get; }
        }

        public class LayoutChangeEventArgs : EventArgs
        {
        }

        public class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(int scrollX, int scrollY, int oldScrollX, int oldScrollY)
            {
                ScrollX = scrollX;
                ScrollY = scrollY;
                OldScrollX = oldScrollX;
                OldScrollY = oldScrollY;
            }

            public int ScrollX { get; }

            public int ScrollY { get; }

            public int OldScrollX { get; }

            public int OldScrollY { get; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context)
            : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null)
            {
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            _children.Insert(index < 0 ? _children.Count : index, child);
            child.Parent = this;
            // LayoutChange is raised once when the child is added, not after a layout pass that
            // changes its bounds as on Android.
            child.RaiseLayoutChange();
        }

        public virtual void RemoveView(View view)
        {
            if (_children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in _children.ToList())
            {
                RemoveView(child);
            }
        }

        internal override View FindViewTraversal(int id) =>
            id == Id ? this : _children.Select(c => c.FindViewTraversal(id)).FirstOrDefault(v => v != null);

        internal override IEnumerable<View> Descendants() => base.Descendants().Concat(_children.SelectMany(c => c.Descendants()));

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public int TopMargin { get; set; }
        }
    }

    /// <summary>Builds views from the app's layout XML (Resources/layout/name.xml).</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        LayoutInflater(Context context) => Context = context;

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public static LayoutInflater FromContext(Context context) => From(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = FrameworkLayout(resource) ?? Build(AppResources.Load("layout", resource).Root);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        View Build(XElement element)
        {
            var attrs = new AttributeSet(element);
            var view = (View)Activator.CreateInstance(AppResources.ViewType(element.Name.LocalName), Context, attrs);
            if (attrs.GetAttributeValue(AndroidNs.NamespaceName, "id") is string id)
            {
                view.Id = AppResources.IdOf(id);
            }
            if (view is Android.Widget.TextView text)
            {
                text.Text = (string)element.Attribute(AndroidNs + "text") ?? "";
                text.Hint = (string)element.Attribute(AndroidNs + "hint");
            }
            if ((string)element.Attribute(AndroidNs + "background") is string color && color.StartsWith("#"))
            {
                view.Background = new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.ParseColor(color));
            }
            view.Visibility = (string)element.Attribute(AndroidNs + "visibility") switch
            {
                "gone" => ViewStates.Gone,
                "invisible" => ViewStates.Invisible,
                _ => ViewStates.Visible,
            };
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                {
                    group.AddView(Build(child));
                }
            }
            return view;
        }

        /// <summary>The framework's own list item layouts (android.R.layout).</summary>
        View FrameworkLayout(int resource)
        {
            Android.Widget.TextView Text(int id) => new Android.Widget.TextView(Context) { Id = id };
            switch (resource)
            {
                case Resource.Layout.SimpleListItem1:
                    return Text(Resource.Id.Text1);
                case Resource.Layout.SimpleListItem2:
                    var item = new Android.Widget.TwoLineListItem(Context);
                    item.AddView(Text(Resource.Id.Text1));
                    item.AddView(Text(Resource.Id.Text2));
                    return item;
                default:
                    return null;
            }
        }

        class AttributeSet : Java.Lang.Object, IAttributeSet
        {
            readonly XElement _element;

            public AttributeSet(XElement element) => _element = element;

            public string GetAttributeValue(string namespaceUri, string name) =>
                (string)_element.Attribute(XName.Get(name, namespaceUri ?? ""));
        }
    }

    public interface IMenuItem : Android.Runtime.IJavaObject
    {
        int ItemId { get; }

        string TitleFormatted { get; }

        bool IsEnabled { get; }

        IMenuItem SetTitle(string title);

        IMenuItem SetEnabled(bool enabled);

        IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);
    }

    public interface IMenuItemOnMenuItemClickListener : Android.Runtime.IJavaObject
    {
        bool OnMenuItemClick(IMenuItem item);
    }

    public interface IMenu : Android.Runtime.IJavaObject
    {
        int Size();

        IMenuItem GetItem(int index);

        IMenuItem Add(string title);

        IMenuItem Add(int groupId, int itemId, int order, string title);

        IMenuItem FindItem(int id);

    }

    /// <summary>An options or popup menu: its items, which the device shows and taps.</summary>
    public class Menu : Java.Lang.Object, IMenu
    {
        readonly List<Item> _items = new List<Item>();

        public int Size() => _items.Count;

        public IMenuItem GetItem(int index) => _items[index];

        public IMenuItem Add(string title) => Add(0, 0, 0, title);

        /// <summary>
        /// The group and order are ignored, so items stay in the order they were added, unlike
        /// Android, which sorts them by order.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new Item(itemId, title);
            _items.Add(item);
            return item;
        }

        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);

        /// <summary>The item's own click listener handles the tap first, as on Android.</summary>
        internal static bool InvokeListener(IMenuItem item) => ((Item)item).Listener?.OnMenuItemClick(item) == true;

        class Item : Java.Lang.Object, IMenuItem
        {
            public Item(int id, string title)
            {
                ItemId = id;
                TitleFormatted = title;
            }

            public int ItemId { get; }

            public string TitleFormatted { get; private set; }

            public bool IsEnabled { get; private set; } = true;

            public IMenuItemOnMenuItemClickListener Listener { get; private set; }

            public IMenuItem SetTitle(string title)
            {
                TitleFormatted = title;
                return this;
            }

            public IMenuItem SetEnabled(bool enabled)
            {
                IsEnabled = enabled;
                return this;
            }

            public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener)
            {
                Listener = menuItemClickListener;
                return this;
            }

            public override string ToString() => TitleFormatted;
        }
    }

    /// <summary>Fills a menu from the app's menu XML (Resources/menu/name.xml).</summary>
    public class MenuInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public MenuInflater(Context context)
        {
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var item in AppResources.Load("menu", menuRes).Root.Elements("item"))
            {
                string id = (string)item.Attribute(AndroidNs + "id");
                // Only the id and the raw title text are read. An @string title is not resolved,
                // and attributes such as enabled or visible are ignored, unlike Android's menu
                // inflater.
                menu.Add(0, id == null ? 0 : AppResources.IdOf(id), 0, (string)item.Attribute(AndroidNs + "title"));
            }
        }
    }

    /// <summary>The activity's window: its views, focus and soft input mode.</summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Context context) => DecorView = new Android.Widget.FrameLayout(context);

        internal IBinder Token { get; } = new Binder();

        /// <summary>The root of the window's views, holding the content view.</summary>
        public ViewGroup DecorView { get; }

        public View CurrentFocus { get; internal set; }

        public SoftInput SoftInputMode { get; private set; }

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action) => Action = action;

        public MotionEventActions Action { get; }

        public int ActionIndex => 0;

        /// <summary>
        /// Leaves the coordinates untouched, so X and Y keep whatever they held, while Android
        /// fills in the pointer's position.
        /// </summary>
        public void GetPointerCoords(int pointerIndex, PointerCoords outPointerCoords)
        {
        }

        public class PointerCoords : Java.Lang.Object
        {
            public float X { get; set; }

            public float Y { get; set; }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0,
    }

    /// <summary>The soft keyboard: this device has none, so hiding it always finds it hidden.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;

        public bool HideSoftInputFromWindow(IBinder windowToken, int flags) => false;
    }
}

namespace Android.InputMethodServices
{
    /// <summary>A keyboard layout read from the app's keyboard XML (Resources/xml): its keys' codes and labels.</summary>
    public class Keyboard : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public Keyboard(Context context, int xmlLayoutResId)
        {
            // Only the first of a key's codes is kept. A key without android:codes throws while
            // parsing, whereas Android's Keyboard keeps every code and takes the first character
            // of the label when codes are missing.
            Keys = AppResources.Load("xml", xmlLayoutResId).Root.Descendants("Key")
                .Select(k => new Key(int.Parse(((string)k.Attribute(AndroidNs + "codes")).Split(',')[0]), (string)k.Attribute(AndroidNs + "keyLabel")))
                .ToList();
        }

        public IList<Key> Keys { get; }

        public class Key : Java.Lang.Object
        {
            public Key(int code, string label)
            {
                Codes = new[] { code };
                Label = label;
            }

            public int[] Codes { get; }

            public string Label { get; }
        }
    }

    /// <summary>An on-screen keyboard: the device shows its keys and presses them.</summary>
    public class KeyboardView : Android.Views.View
    {
        public KeyboardView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public Keyboard Keyboard { get; set; }

        public bool PreviewEnabled { get; set; }

        public event EventHandler<KeyEventArgs> Key;

        /// <summary>The user pressed the key with the code.</summary>
        public void Press(int primaryCode) => Key?.Invoke(this, new KeyEventArgs(primaryCode, new[] { primaryCode }));

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(int primaryCode, int[] keyCodes)
            {
                PrimaryCode = primaryCode;
                KeyCodes = keyCodes;
            }

            public int PrimaryCode { get; }

            public int[] KeyCodes { get; }
        }
    }
}
