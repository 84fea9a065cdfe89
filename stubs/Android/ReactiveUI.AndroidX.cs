// Stand-in for ReactiveUI.AndroidX (reactive activity, fragment, recycler view adapter and view holder,
// view host), the command binding of ReactiveUI's Android platform, and the ReactiveUI.Events Events()
// extensions of Android views that the app calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Linq;
using Android.Content;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using DynamicData;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace ReactiveUI.AndroidX
{
    /// <summary>
    /// Nothing here signals Activated or Deactivated from OnResume and OnPause, while ReactiveUI's
    /// activity raises them for WhenActivated. Only ViewModel changes raise PropertyChanging and
    /// PropertyChanged.
    /// </summary>
    public class ReactiveAppCompatActivity<TViewModel> : AppCompatActivity, IViewFor<TViewModel>, IReactiveObject
        where TViewModel : class
    {
        TViewModel _viewModel;

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        public TViewModel ViewModel
        {
            get => _viewModel;
            set => this.RaiseAndSetIfChanged(ref _viewModel, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        void IReactiveObject.RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);

        void IReactiveObject.RaisePropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }

    /// <summary>
    /// As in the activity stub, nothing here signals activation from OnResume and OnPause, while
    /// ReactiveUI's fragment does.
    /// </summary>
    public class ReactiveFragment<TViewModel> : Fragment, IViewFor<TViewModel>, IReactiveObject
        where TViewModel : class
    {
        TViewModel _viewModel;

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        public TViewModel ViewModel
        {
            get => _viewModel;
            set => this.RaiseAndSetIfChanged(ref _viewModel, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        void IReactiveObject.RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);

        void IReactiveObject.RaisePropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }

    /// <summary>A recycler view adapter over a changing list: each item's holder gets the item as its view model.</summary>
    public abstract class ReactiveRecyclerViewAdapter<TViewModel> : RecyclerView.Adapter
        where TViewModel : class
    {
        readonly List<TViewModel> _list = new List<TViewModel>();
        readonly IDisposable _subscription;

        protected ReactiveRecyclerViewAdapter(IObservable<IChangeSet<TViewModel>> backingList)
        {
            _subscription = backingList.Subscribe(changes =>
            {
                _list.Clone(changes);
                // Every change set redraws the whole list here, while ReactiveUI's adapter
                // notifies each change by item (inserted, removed, moved, changed). So item
                // animations and partial rebinds don't happen.
                NotifyDataSetChanged();
            });
        }

        public override int ItemCount => _list.Count;

        public virtual TViewModel GetViewModelByPosition(int position) => _list[position];

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) =>
            ((IViewFor)holder).ViewModel = GetViewModelByPosition(position);

        protected override void Dispose(bool disposing)
        {
            _subscription.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Clicks on the item view give no Selected or LongClicked streams here, unlike ReactiveUI's
    /// view holder.
    /// </summary>
    public class ReactiveRecyclerViewViewHolder<TViewModel> : RecyclerView.ViewHolder, IViewFor<TViewModel>, IReactiveObject
        where TViewModel : class
    {
        TViewModel _viewModel;

        protected ReactiveRecyclerViewViewHolder(View view)
            : base(view)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        public View View => ItemView;

        public TViewModel ViewModel
        {
            get => _viewModel;
            set => this.RaiseAndSetIfChanged(ref _viewModel, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        void IReactiveObject.RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);

        void IReactiveObject.RaisePropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }

    /// <summary>Holds a view inflated from a layout, with a view model.</summary>
    public class ReactiveViewHost<TViewModel> : IViewFor<TViewModel>, IReactiveObject
        where TViewModel : class
    {
        TViewModel _viewModel;

        /// <summary>
        /// performAutoWireup is ignored here: child views are not wired to the host's properties by
        /// id, as ReactiveUI does when it is true.
        /// </summary>
        protected ReactiveViewHost(Context ctx, int layoutId, ViewGroup parent, bool attachToRoot = false, bool performAutoWireup = true) =>
            View = LayoutInflater.From(ctx).Inflate(layoutId, parent, attachToRoot);

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        public View View { get; }

        public TViewModel ViewModel
        {
            get => _viewModel;
            set => this.RaiseAndSetIfChanged(ref _viewModel, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        public static implicit operator View(ReactiveViewHost<TViewModel> viewHost) => viewHost.View;

        void IReactiveObject.RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);

        void IReactiveObject.RaisePropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }
}

namespace ReactiveUI.AndroidX
{
    /// <summary>As ReactiveUI binds a command to an Android view: a click runs it, the view is enabled while it can run.</summary>
    public class ViewCommandBinder : ICreatesCommandBinding
    {
        public int GetAffinityForObject(Type type, bool hasEventTarget) => !hasEventTarget && typeof(View).IsAssignableFrom(type) ? 5 : 0;

        public IDisposable BindCommandToObject(System.Windows.Input.ICommand command, object target, IObservable<object> commandParameter)
        {
            var view = (View)target;
            object parameter = null;
            var parameters = commandParameter.Subscribe(p => parameter = p);
            void Enable(object sender, EventArgs e) => view.Enabled = command.CanExecute(parameter);
            void Click(object sender, EventArgs e)
            {
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            }
            view.Click += Click;
            command.CanExecuteChanged += Enable;
            Enable(null, null);
            return System.Reactive.Disposables.Disposable.Create(() =>
            {
                view.Click -= Click;
                command.CanExecuteChanged -= Enable;
                parameters.Dispose();
            });
        }

        public IDisposable BindCommandToObject<TEventArgs>(System.Windows.Input.ICommand command, object target, IObservable<object> commandParameter, string eventName) => null;
    }
}

namespace Android.Views
{
    public static class EventExtensions
    {
        public static RxViewEvents Events(this View item) => new RxViewEvents(item);
    }

    public class RxViewEvents
    {
        readonly View _item;

        public RxViewEvents(View item) => _item = item;

        public IObservable<EventArgs> Click =>
            Observable.FromEventPattern<EventHandler, EventArgs>(h => _item.Click += h, h => _item.Click -= h).Select(x => x.EventArgs);

        public IObservable<View.LongClickEventArgs> LongClick =>
            Observable.FromEventPattern<View.LongClickEventArgs>(h => _item.LongClick += h, h => _item.LongClick -= h).Select(x => x.EventArgs);

        public IObservable<View.ScrollChangeEventArgs> ScrollChange =>
            Observable.FromEventPattern<View.ScrollChangeEventArgs>(h => _item.ScrollChange += h, h => _item.ScrollChange -= h).Select(x => x.EventArgs);
    }
}

namespace Android.Widget
{
    public static class EventExtensions
    {
        public static RxTextViewEvents Events(this TextView item) => new RxTextViewEvents(item);

        public static RxSeekBarEvents Events(this SeekBar item) => new RxSeekBarEvents(item);
    }

    public class RxTextViewEvents : Android.Views.RxViewEvents
    {
        readonly TextView _item;

        public RxTextViewEvents(TextView item)
            : base(item) => _item = item;

        public IObservable<Android.Text.TextChangedEventArgs> TextChanged =>
            Observable.FromEventPattern<Android.Text.TextChangedEventArgs>(h => _item.TextChanged += h, h => _item.TextChanged -= h).Select(x => x.EventArgs);
    }

    public class RxSeekBarEvents : Android.Views.RxViewEvents
    {
        readonly SeekBar _item;

        public RxSeekBarEvents(SeekBar item)
            : base(item) => _item = item;

        public IObservable<SeekBar.ProgressChangedEventArgs> ProgressChanged =>
            Observable.FromEventPattern<SeekBar.ProgressChangedEventArgs>(h => _item.ProgressChanged += h, h => _item.ProgressChanged -= h).Select(x => x.EventArgs);
    }
}
