// Stand-in for the AndroidX libraries the app uses: AppCompat (AppCompatActivity, ActionBar, Toolbar),
// Fragment (Fragment, FragmentActivity, FragmentManager, FragmentTransaction, FragmentPagerAdapter),
// ViewPager, RecyclerView, LocalBroadcastManager, Core (NotificationCompat, ContextCompat),
// SwipeRefreshLayout and Lifecycle (ViewModel, ViewModelProvider); and Google.Android.Material
// (TabLayout, FloatingActionButton).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidHost.Device;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;

namespace AndroidX.Lifecycle
{
    public abstract class ViewModel : Java.Lang.Object
    {
        protected virtual void OnCleared()
        {
        }

        internal void Clear() => OnCleared();
    }

    public class ViewModelStore : Java.Lang.Object
    {
        internal readonly Dictionary<Type, ViewModel> Models = new Dictionary<Type, ViewModel>();

        public void Clear()
        {
            foreach (var model in Models.Values)
            {
                model.Clear();
            }
            Models.Clear();
        }
    }

    public interface IViewModelStoreOwner : Android.Runtime.IJavaObject
    {
        ViewModelStore ViewModelStore { get; }
    }

    public class ViewModelProvider : Java.Lang.Object
    {
        readonly ViewModelStore _store;

        public ViewModelProvider(IViewModelStoreOwner owner) => _store = owner.ViewModelStore;

        /// <summary>The owner's view model of the class, made on first use.</summary>
        public ViewModel Get(Java.Lang.Class modelClass)
        {
            if (!_store.Models.TryGetValue(modelClass.Type, out var model))
            {
                _store.Models[modelClass.Type] = model = (ViewModel)Activator.CreateInstance(modelClass.Type);
            }
            return model;
        }
    }
}

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object, IViewModelStoreOwner
    {
        internal const int Initial = 0, Created = 1, ViewCreated = 2, Started = 3, Resumed = 4;
        internal int State;
        internal int ContainerId;
        internal string FragmentTag;
        internal bool Detached;
        FragmentManager _manager;
        FragmentManager _child;
        ViewGroup _container;

        public FragmentActivity Activity => _manager?.Host;

        public Context Context => Activity;

        public View View { get; private set; }

        public bool HasOptionsMenu { get; set; }

        public bool IsAdded => _manager != null;

        public string Tag => FragmentTag;

        public FragmentManager FragmentManager => _manager;

        public FragmentManager ChildFragmentManager => _child ??= new FragmentManager(this);

        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public ViewModelStore ViewModelStore { get; } = new ViewModelStore();

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        internal void Attach(FragmentManager manager) => _manager = manager;

        /// <summary>Runs the life cycle up or down to the state, as the FragmentManager does.</summary>
        internal void MoveTo(int target)
        {
            if (Detached)
            {
                target = Math.Min(target, Created);
            }
            if (State < Created && target >= Created)
            {
                // OnCreate here, and OnCreateView and OnViewCreated below, always get null as the
                // saved state, so a fragment never sees a bundle saved earlier. AndroidX hands a
                // recreated fragment back its saved state.
                OnCreate(null);
                State = Created;
            }
            if (State < ViewCreated && target >= ViewCreated)
            {
                _container = ContainerId == 0 ? null : _manager.FindContainer(ContainerId);
                View = OnCreateView(LayoutInflater, _container, null);
                if (View != null)
                {
                    _container?.AddView(View);
                    OnViewCreated(View, null);
                }
                State = ViewCreated;
            }
            if (State < Started && target >= Started)
            {
                OnStart();
                State = Started;
            }
            if (State < Resumed && target >= Resumed)
            {
                OnResume();
                State = Resumed;
            }
            if (State == Resumed && target < Resumed)
            {
                OnPause();
                State = Started;
            }
            if (State == Started && target < Started)
            {
                OnStop();
                State = ViewCreated;
            }
            if (State == ViewCreated && target < ViewCreated)
            {
                OnDestroyView();
                if (View != null)
                {
                    _container?.RemoveView(View);
                }
                View = null;
                State = Created;
            }
            _child?.MoveAllTo(State);
            if (State == Created && target < Created)
            {
                OnDestroy();
                ViewModelStore.Clear();
                State = Initial;
            }
        }

        internal bool DispatchOptionsItemSelected(IMenuItem item) =>
            (HasOptionsMenu && OnOptionsItemSelected(item)) || (_child?.DispatchOptionsItemSelected(item) ?? false);

        internal void DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            if (HasOptionsMenu)
            {
                OnCreateOptionsMenu(menu, inflater);
            }
            _child?.DispatchCreateOptionsMenu(menu, inflater);
        }
    }

    /// <summary>The fragments of an activity (or of a fragment), their containers and back stack.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> _added = new List<Fragment>();
        readonly Stack<List<FragmentTransaction.Op>> _backStack = new Stack<List<FragmentTransaction.Op>>();
        readonly Fragment _parent;
        readonly FragmentActivity _activity;
        int _state;

        internal FragmentManager(FragmentActivity activity) => _activity = activity;

        internal FragmentManager(Fragment parent)
        {
            _parent = parent;
            _state = parent.State;
        }

        internal FragmentActivity Host => _activity ?? _parent.Activity;

        public IList<Fragment> Fragments => _added.ToList();

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.FragmentTag == tag);

        public bool PopBackStackImmediate()
        {
            if (_backStack.Count == 0)
            {
                return false;
            }
            foreach (var op in _backStack.Pop().AsEnumerable().Reverse())
            {
                op.Undo(this);
            }
            return true;
        }

        internal ViewGroup FindContainer(int id) =>
            (_parent != null ? _parent.View?.FindViewById(id) : _activity.FindViewById<View>(id)) as ViewGroup
            ?? throw new Java.Lang.IllegalArgumentException($"No view found for id 0x{id:X} for fragment");

        internal void Execute(List<FragmentTransaction.Op> ops, bool addToBackStack)
        {
            foreach (var op in ops)
            {
                op.Do(this, addToBackStack);
            }
            if (addToBackStack)
            {
                _backStack.Push(ops);
            }
        }

        internal void Add(Fragment fragment)
        {
            if (!_added.Contains(fragment))
            {
                _added.Add(fragment);
                fragment.Attach(this);
            }
            fragment.MoveTo(_state);
            InvalidateMenu(fragment);
        }

        /// <summary>A fragment with an options menu coming or going changes the activity's menu.</summary>
        void InvalidateMenu(Fragment fragment)
        {
            if (fragment.HasOptionsMenu)
            {
                Host?.InvalidateOptionsMenu();
            }
        }

        /// <summary>Takes the fragment out; kept (without its view) when the back stack may bring it back.</summary>
        internal void Remove(Fragment fragment, bool keep)
        {
            _added.Remove(fragment);
            fragment.MoveTo(keep ? Fragment.Created : Fragment.Initial);
            InvalidateMenu(fragment);
        }

        internal void MoveAllTo(int state)
        {
            _state = state;
            foreach (var fragment in _added.ToList())
            {
                fragment.MoveTo(state);
            }
        }

        internal bool DispatchOptionsItemSelected(IMenuItem item) => _added.Any(f => f.DispatchOptionsItemSelected(item));

        internal void DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            foreach (var fragment in _added.Where(f => f.State >= Fragment.Created))
            {
                fragment.DispatchCreateOptionsMenu(menu, inflater);
            }
        }

        internal void SaveInstanceState(Bundle outState)
        {
            foreach (var fragment in _added)
            {
                // Every fragment writes into the activity's own bundle here, so equal keys from
                // two fragments overwrite each other. AndroidX gives each fragment a bundle of its
                // own.
                fragment.OnSaveInstanceState(outState);
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        readonly List<Op> _ops = new List<Op>();
        bool _addToBackStack;
        bool _committed;

        internal FragmentTransaction(FragmentManager manager) => _manager = manager;

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) =>
            Do(new Op(OpKind.Add, containerViewId, fragment, tag));

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) =>
            Do(new Op(OpKind.Replace, containerViewId, fragment, tag));

        public FragmentTransaction Attach(Fragment fragment) => Do(new Op(OpKind.Attach, 0, fragment, null));

        public FragmentTransaction Detach(Fragment fragment) => Do(new Op(OpKind.Detach, 0, fragment, null));

        public FragmentTransaction AddToBackStack(string name)
        {
            _addToBackStack = true;
            return this;
        }

        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        FragmentTransaction Do(Op op)
        {
            _ops.Add(op);
            return this;
        }

        /// <summary>Runs the transaction on the UI thread, after what is already queued there.</summary>
        public int Commit()
        {
            CheckCommitted();
            UiThread.Post(() => _manager.Execute(_ops, _addToBackStack));
            // Always returns 0. AndroidX returns the back stack entry's identifier, or a negative
            // number when AddToBackStack was not called.
            return 0;
        }

        public void CommitNow()
        {
            CheckCommitted();
            _manager.Execute(_ops, _addToBackStack);
        }

        void CheckCommitted()
        {
            if (_committed)
            {
                throw new Java.Lang.IllegalStateException("commit already called");
            }
            _committed = true;
        }

        internal enum OpKind
        {
            Add,
            Replace,
            Attach,
            Detach,
        }

        internal class Op
        {
            readonly OpKind _kind;
            readonly int _container;
            readonly Fragment _fragment;
            readonly string _tag;
            List<Fragment> _replaced = new List<Fragment>();

            public Op(OpKind kind, int container, Fragment fragment, string tag)
            {
                _kind = kind;
                _container = container;
                _fragment = fragment;
                _tag = tag;
            }

            public void Do(FragmentManager manager, bool keep)
            {
                switch (_kind)
                {
                    case OpKind.Replace:
                        _replaced = manager.Fragments.Where(f => f.ContainerId == _container && f != _fragment).ToList();
                        foreach (var old in _replaced)
                        {
                            manager.Remove(old, keep);
                        }
                        goto case OpKind.Add;
                    case OpKind.Add:
                        _fragment.ContainerId = _container;
                        _fragment.FragmentTag = _tag ?? _fragment.FragmentTag;
                        manager.Add(_fragment);
                        break;
                    case OpKind.Attach:
                    case OpKind.Detach:
                        // A detached fragment stays in the added list here, so Fragments,
                        // FindFragmentByTag's added list and both options-menu dispatches still
                        // include it. AndroidX takes a detached fragment out of the added
                        // fragments until it is attached again.
                        _fragment.Detached = _kind == OpKind.Detach;
                        manager.Add(_fragment);
                        break;
                }
            }

            /// <summary>Reverses the op when its transaction is popped off the back stack.</summary>
            public void Undo(FragmentManager manager)
            {
                switch (_kind)
                {
                    case OpKind.Add:
                    case OpKind.Replace:
                        manager.Remove(_fragment, false);
                        foreach (var old in _replaced)
                        {
                            manager.Add(old);
                        }
                        break;
                    case OpKind.Attach:
                    case OpKind.Detach:
                        _fragment.Detached = _kind == OpKind.Attach;
                        manager.Add(_fragment);
                        break;
                }
            }
        }
    }

    public class FragmentActivity : Activity, IViewModelStoreOwner
    {
        FragmentManager _fragments;

        public FragmentManager SupportFragmentManager => _fragments ??= new FragmentManager(this);

        public ViewModelStore ViewModelStore { get; } = new ViewModelStore();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportFragmentManager.MoveAllTo(Fragment.Created);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SupportFragmentManager.MoveAllTo(Fragment.Started);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SupportFragmentManager.MoveAllTo(Fragment.Resumed);
        }

        protected override void OnPause()
        {
            SupportFragmentManager.MoveAllTo(Fragment.Started);
            base.OnPause();
        }

        protected override void OnStop()
        {
            SupportFragmentManager.MoveAllTo(Fragment.ViewCreated);
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            SupportFragmentManager.MoveAllTo(Fragment.Initial);
            if (IsFinishing)
            {
                ViewModelStore.Clear();
            }
            base.OnDestroy();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            SupportFragmentManager.SaveInstanceState(outState);
        }

        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
            {
                base.OnBackPressed();
            }
        }

        internal override bool PerformCreateOptionsMenu(IMenu menu)
        {
            bool show = base.PerformCreateOptionsMenu(menu);
            SupportFragmentManager.DispatchCreateOptionsMenu(menu, MenuInflater);
            return show;
        }

        internal override bool PerformOptionsItemSelected(IMenuItem item) =>
            base.PerformOptionsItemSelected(item) || SupportFragmentManager.DispatchOptionsItemSelected(item);
    }

    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly FragmentManager _manager;

        protected FragmentPagerAdapter(FragmentManager fm) => _manager = fm;

        public abstract Fragment GetItem(int position);

        public virtual long GetItemId(int position) => position;

        /// <summary>Shows the page's fragment in the pager and detaches the others, as the adapter's
        /// instantiateItem/setPrimaryItem do.</summary>
        internal override void ShowPage(AndroidX.ViewPager.Widget.ViewPager pager, int position)
        {
            string tag = $"android:switcher:{pager.Id}:{GetItemId(position)}";
            var transaction = _manager.BeginTransaction();
            // Every page but the current one is detached here. A ViewPager by default also keeps
            // the page on each side of the current one attached, with its view in place.
            foreach (var other in _manager.Fragments.Where(f => f.Tag != tag && f.Tag?.StartsWith($"android:switcher:{pager.Id}:") == true))
            {
                transaction.Detach(other);
            }
            var fragment = _manager.FindFragmentByTag(tag);
            if (fragment != null)
            {
                transaction.Attach(fragment);
            }
            else
            {
                transaction.Add(pager.Id, GetItem(position), tag);
            }
            transaction.CommitNow();
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        readonly Activity _activity;

        internal ActionBar(Activity activity) => _activity = activity;

        public string Title
        {
            get => _activity.Title;
            set => _activity.Title = value;
        }

        public bool DisplayHomeAsUp { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUp = showHomeAsUp;

        public Android.Graphics.Drawables.Drawable Icon { get; private set; }

        public void SetIcon(Android.Graphics.Drawables.Drawable icon) => Icon = icon;
    }

    public class AppCompatActivity : FragmentActivity
    {
        ActionBar _actionBar;

        public ActionBar SupportActionBar => _actionBar ??= new ActionBar(this);

        public AndroidX.AppCompat.Widget.Toolbar Toolbar { get; private set; }

        /// <summary>
        /// Only stores the toolbar. SupportActionBar keeps working on the activity's title, and
        /// Toolbar.Title stays separate. In AndroidX the toolbar becomes the action bar, so the
        /// action bar's title shows on it.
        /// </summary>
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => Toolbar = toolbar;
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context)
            : base(context)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public string Title { get; set; }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        readonly List<Action> _observers = new List<Action>();

        public abstract int Count { get; }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        public void NotifyDataSetChanged()
        {
            foreach (var observer in _observers.ToList())
            {
                observer();
            }
        }

        internal void Observe(Action observer) => _observers.Add(observer);

        internal void Unobserve(Action observer) => _observers.Remove(observer);

        internal virtual void ShowPage(ViewPager pager, int position)
        {
        }
    }

    /// <summary>Pages through its adapter's pages; the current page's fragment is the one shown.</summary>
    public class ViewPager : ViewGroup
    {
        PagerAdapter _adapter;
        int _current;

        public ViewPager(Context context)
            : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter?.Unobserve(Populate);
                _adapter = value;
                _adapter?.Observe(Populate);
                _current = 0;
                Populate();
            }
        }

        public int CurrentItem
        {
            get => _current;
            set => SetCurrentItem(value, true);
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count == 0)
            {
                return;
            }
            item = Math.Clamp(item, 0, _adapter.Count - 1);
            if (item != _current)
            {
                _current = item;
                Populate();
                PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            }
        }

        void Populate()
        {
            if (_adapter != null && _adapter.Count > 0)
            {
                _current = Math.Min(_current, _adapter.Count - 1);
                _adapter.ShowPage(this, _current);
            }
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) => Position = position;

            public int Position { get; }
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>A list of item views made and bound by its adapter; every item is laid out.</summary>
    public class RecyclerView : ViewGroup
    {
        readonly List<ViewHolder> _holders = new List<ViewHolder>();
        Adapter _adapter;
        LayoutManager _layout;

        public RecyclerView(Context context)
            : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public bool HasFixedSize { get; set; }

        public void SetAdapter(Adapter adapter)
        {
            _adapter?.Observers.Remove(Populate);
            _adapter = adapter;
            _adapter?.Observers.Add(Populate);
            _holders.Clear();
            RemoveAllViews();
            Populate();
        }

        public Adapter GetAdapter() => _adapter;

        public void SetLayoutManager(LayoutManager layout)
        {
            _layout = layout;
            layout.RecyclerView = this;
            Populate();
        }

        public LayoutManager GetLayoutManager() => _layout;

        public void SetItemAnimator(ItemAnimator animator)
        {
        }

        /// <summary>Nothing scrolls on this device's screen: the list is always at its top.</summary>
        public int ComputeVerticalScrollOffset() => 0;

        public void SmoothScrollToPosition(int position) => _layout?.ScrollToPosition(position);

        /// <summary>Makes, rebinds and drops item views so that there is one per adapter item, in order.</summary>
        void Populate()
        {
            if (_adapter == null || _layout == null)
            {
                return;
            }
            int count = _adapter.ItemCount;
            for (int position = 0; position < count; position++)
            {
                if (position == _holders.Count)
                {
                    var holder = _adapter.OnCreateViewHolder(this, 0);
                    _holders.Add(holder);
                    AddView(holder.ItemView);
                }
                _adapter.OnBindViewHolder(_holders[position], position);
            }
            while (_holders.Count > count)
            {
                RemoveView(_holders[count].ItemView);
                _holders.RemoveAt(count);
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<Action> Observers = new List<Action>();

            public abstract int ItemCount { get; }

            public bool HasStableIds { get; set; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual long GetItemId(int position) => -1;

            public void NotifyDataSetChanged() => Notify();

            public void NotifyItemChanged(int position) => Notify();

            void Notify()
            {
                foreach (var observer in Observers.ToList())
                {
                    observer();
                }
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) => ItemView = itemView;

            public View ItemView { get; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView;

            public virtual void ScrollToPosition(int position)
            {
            }
        }

        public class ItemAnimator : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }

        /// <summary>All items are laid out, so the first is visible whenever there is one.</summary>
        public int FindFirstVisibleItemPosition() => (RecyclerView?.ChildCount ?? 0) > 0 ? 0 : -1;

        public int FindLastVisibleItemPosition() => (RecyclerView?.ChildCount ?? 0) - 1;
    }
}

namespace AndroidX.LocalBroadcastManager.Content
{
    /// <summary>Broadcasts within the app: delivered on the UI thread to the receivers registered here.</summary>
    public class LocalBroadcastManager : Java.Lang.Object
    {
        static readonly LocalBroadcastManager Instance = new LocalBroadcastManager();
        readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> _receivers = new List<(BroadcastReceiver, IntentFilter)>();

        public static LocalBroadcastManager GetInstance(Context context) => Instance;

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_receivers)
            {
                _receivers.Add((receiver, filter));
            }
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_receivers)
            {
                _receivers.RemoveAll(r => r.Receiver == receiver);
            }
        }

        /// <summary>Queues the intent for its receivers; false when none is registered for it.</summary>
        public bool SendBroadcast(Intent intent)
        {
            var receivers = Matching(intent);
            if (receivers.Count == 0)
            {
                return false;
            }
            UiThread.Post(() => Deliver(intent, receivers));
            return true;
        }

        List<BroadcastReceiver> Matching(Intent intent)
        {
            lock (_receivers)
            {
                // Matches on the action alone. Android's IntentFilter matching also checks the
                // intent's type, data scheme and categories.
                return _receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
            }
        }

        void Deliver(Intent intent, List<BroadcastReceiver> receivers)
        {
            foreach (var receiver in receivers)
            {
                bool registered;
                lock (_receivers)
                {
                    registered = _receivers.Any(r => r.Receiver == receiver);
                }
                if (registered)
                {
                    receiver.OnReceive(ActivityThread.Application, intent);
                }
            }
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Drawable GetDrawable(Context context, int id) => new Drawable(id);
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            internal string Text;

            public BigTextStyle BigText(string cs)
            {
                Text = cs;
                return this;
            }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId) => _notification.ChannelId = channelId;

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetContentTitle(string title)
            {
                _notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                // Only the first content text is kept here. In AndroidX a later SetContentText
                // replaces the earlier text.
                _notification.Text ??= text;
                return this;
            }

            /// <summary>A big text style's text is what the expanded notification shows.</summary>
            public Builder SetStyle(Style style)
            {
                if (style is BigTextStyle big && big.Text != null)
                {
                    _notification.Text = big.Text;
                }
                return this;
            }

            public Builder SetNumber(int number)
            {
                _notification.Number = number;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                _notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetSound(Android.Net.Uri sound) => this;

            public Builder SetChannelId(string channelId)
            {
                _notification.ChannelId = channelId;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            public Builder AddAction(int icon, string title, PendingIntent intent)
            {
                _notification.Actions.Add((title, intent));
                return this;
            }

            public Notification Build() => _notification;
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context)
            : base(context)
        {
        }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler Refresh;

        public bool Refreshing { get; set; }

        /// <summary>The user pulled the list down.</summary>
        public void Pull()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context)
            : base(context)
        {
        }

        public FloatingActionButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}

namespace Google.Android.Material.Tabs
{
    /// <summary>Tabs over a view pager: one per page, titled by the adapter; selecting a tab turns the page.</summary>
    public class TabLayout : ViewGroup
    {
        public const int ModeScrollable = 0;
        public const int ModeFixed = 1;
        readonly List<Tab> _tabs = new List<Tab>();
        AndroidX.ViewPager.Widget.ViewPager _pager;

        public TabLayout(Context context)
            : base(context)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public int TabMode { get; set; } = ModeFixed;

        public int TabCount => _tabs.Count;

        public int SelectedTabPosition { get; private set; } = -1;

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager)
        {
            _pager = viewPager;
            viewPager.PageSelected += (sender, args) => SelectedTabPosition = args.Position;
            // Observes only the adapter the pager has at this moment. Material's TabLayout also
            // follows an adapter set on the pager later and rebuilds its tabs from it.
            viewPager.Adapter?.Observe(Populate);
            Populate();
        }

        void Populate()
        {
            _tabs.Clear();
            var adapter = _pager.Adapter;
            for (int i = 0; i < (adapter?.Count ?? 0); i++)
            {
                _tabs.Add(new Tab(this, i) { Text = adapter.GetPageTitleFormatted(i)?.ToString() });
            }
            SelectedTabPosition = _tabs.Count == 0 ? -1 : _pager.CurrentItem;
        }

        public void SetScrollPosition(int position, float positionOffset, bool updateSelectedText)
        {
            if (updateSelectedText)
            {
                SelectedTabPosition = position;
            }
        }

        public class Tab : Java.Lang.Object
        {
            readonly TabLayout _parent;
            string _text;

            internal Tab(TabLayout parent, int position)
            {
                _parent = parent;
                Position = position;
            }

            public int Position { get; }

            /// <summary>The tab's text also serves as its content description, as the tab view sets it.</summary>
            public string Text
            {
                get => _text;
                set
                {
                    _text = value;
                    ContentDescription ??= value;
                }
            }

            public string ContentDescription { get; set; }

            public Drawable Icon { get; private set; }

            public Tab SetIcon(int resId)
            {
                Icon = new Drawable(resId);
                return this;
            }

            /// <summary>The user tapped the tab.</summary>
            public void Select()
            {
                _parent.SelectedTabPosition = Position;
                _parent._pager?.SetCurrentItem(Position, true);
            }
        }
    }
}
