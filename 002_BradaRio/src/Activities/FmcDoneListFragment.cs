/*
 * Shows the animals already marked done in the locator as a RecyclerView list, with a grey hint
 * laid over it while the list is empty. The fragment takes the hosting activity's view model and
 * feeds its SortedDoneSensorsList to a nested adapter. Observables keep the adapter's stable-sort
 * flag and the hint's visibility up to date, and they are disposed when the view is destroyed.
 * Each row's holder binds the name, reason, done time and a seven-block done-level bar to its
 * FindMyCowPingViewModel. A long press offers Undo through the parent view model's UndoneCommand,
 * and a tap opens the animal's details.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using AndroidX.RecyclerView.Widget;
using BradaRio.Enums;
using BradaRio.Utilities;
using ReactiveUI;
using ReactiveUI.AndroidX;
using Polly;
using BradaRio.JsonConverters;
using Splat;
using static UsbSerial.Android.UsbController;
using Thread = Java.Lang.Thread;
using Acr.UserDialogs;
using LocationManager = Android.Locations.LocationManager;


namespace BradaRio.Activities;

using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using BradaRio.Models;
using BradaRio.Translations;
using BradaRio.ViewModels;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

public class FmcDoneListFragment : ReactiveFragment<FindMyCowLocateViewModel>
{
    /// <summary>
    /// Subscriptions tied to the current view. A new instance is made in each OnCreateView and
    /// disposed in OnDestroyView, so a recreated view never keeps handlers that touch the old
    /// widgets.
    /// </summary>
    private CompositeDisposable _viewDisposables;

    private RecyclerView RecyclerView { get; set; }

    private LocateListViewAdapter Adapter { get; set; }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Falls back to the hosting activity's view model when none was assigned. If the activity
        // does not implement IViewFor for this type, ViewModel stays null, and OnCreateView needs
        // it to be non-null.
        if (ViewModel == null)
        {
            ViewModel = (Activity as IViewFor<FindMyCowLocateViewModel>)?.ViewModel;
        }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        // A fresh container is needed per view because the previous one was disposed in
        // OnDestroyView and can no longer hold subscriptions.
        _viewDisposables = new CompositeDisposable();

        var layout = new FrameLayout(Activity);
        var layoutManager = new LinearLayoutManager(Activity);


        RecyclerView = new RecyclerView(Activity);
        Adapter = new LocateListViewAdapter(this, ViewModel.SortedDoneSensorsList, layoutManager);
        // Stable ids come from GetItemId below and are set before SetAdapter attaches the adapter.
        // Each row then keeps its identity when the list is re-sorted.
        Adapter.HasStableIds = true;
        // Visually stable sorting applies only when the setting is on and the order is by
        // distance; for example, VisuallyStableSort true with any other order type leaves it off.
        Adapter.VisuallyStableSortEnabled = ViewModel.Settings.VisuallyStableSort && ViewModel.Settings.OrderType == FindMyCowOrderTypes.Distance;

        // Re-evaluates the same rule whenever either setting changes, so the adapter follows edits
        // made on the settings page.
        this.WhenAnyValue(x => x.ViewModel.Settings.VisuallyStableSort, x => x.ViewModel.Settings.OrderType)
            .Subscribe(b =>
            {
                Adapter.VisuallyStableSortEnabled = b.Item1 && b.Item2 == FindMyCowOrderTypes.Distance;
            })
            .DisposeWith(_viewDisposables);

        // Tells RecyclerView that item changes never change its own size, so it can skip relayout
        // of itself on updates.
        RecyclerView.HasFixedSize = true;
        RecyclerView.SetLayoutManager(layoutManager);
        RecyclerView.SetAdapter(Adapter);
        layout.AddView(RecyclerView);

        var tv = new TextView(Activity, null, Android.Resource.Attribute.TextAppearanceMedium);
        var spannableString = new SpannableString(Translations.LongPressAnimalsInTheLocatorScreenToMarkThemAsDone);
        // Both spans cover the whole string, from 0 to its length, making the hint bold italic and
        // grey.
        spannableString.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, spannableString.Length(), 0);
        spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#AAAAAA")), 0, spannableString.Length(), 0);
        tv.SetText(spannableString, TextView.BufferType.Spannable);
        // The FrameLayout stacks the hint TextView on top of the RecyclerView instead of placing
        // it below it.
        layout.AddView(tv);

        // After a manual sort, the list jumps back to the first row so the new top of the order is
        // in view.
        this.ViewModel.ManualSortTrigger.Subscribe(_ => ScrollToTop(RecyclerView.GetLayoutManager()));

        // Sets the hint's visibility from the current count before any CountChanged notification
        // arrives.
        tv.Visibility = GetVisibility(Adapter.ItemCount);
        // Count changes are moved to the main thread because view properties may only be changed
        // on the UI thread.
        this.Adapter.CountChanged.ObserveOn(RxApp.MainThreadScheduler).Subscribe(count => { tv.Visibility = GetVisibility(count); }).DisposeWith(_viewDisposables);
        return layout;
    }

    private void ScrollToTop(RecyclerView.LayoutManager layoutManager)
    {
        layoutManager.ScrollToPosition(0);
    }

    /// <summary>
    /// The hint shows only for an empty list: a count of 0 gives Visible, and a count of 3 gives
    /// Invisible, which hides the hint but keeps its layout space.
    /// </summary>
    private ViewStates GetVisibility(int count)
    {
        if (count == 0)
        {
            return ViewStates.Visible;
        }
        else
        {
            return ViewStates.Invisible;
        }
    }

    public override void OnDestroyView()
    {
        base.OnDestroyView();
        // Disposes the per-view subscriptions after the base teardown, matching the container
        // created in OnCreateView.
        _viewDisposables.Dispose();
    }

    private class LocateListViewAdapter : DynamicRecyclerViewAdapter<FindMyCowPingViewModel, string>
    {
        private readonly FmcDoneListFragment _parent;

        public LocateListViewAdapter(FmcDoneListFragment parent, ReadOnlyObservableCollection<FindMyCowPingViewModel> backingList, LinearLayoutManager layoutManager) : base(backingList, layoutManager)
        {
            _parent = parent;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var typedValue = new TypedValue();
            // Resolves the theme's selectableItemBackground to a resource id, so each row gets the
            // theme's standard pressed feedback.
            parent.Context.Theme.ResolveAttribute(Resource.Attribute.selectableItemBackground, typedValue, true);

            // Inflated with attachToRoot false because RecyclerView adds the row view to itself.
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.layout_findmycow_list_animal_done, parent, false);
            view.SetBackgroundResource(typedValue.ResourceId);

            return new LocateListViewHolder(_parent, view);
        }

        public override long GetItemId(int position)
        {
            // The id is the device's IeeeAddress read as hexadecimal, so "00FF" gives 255. The
            // address must be hex digits that fit in a 64-bit long, or long.Parse throws.
            return long.Parse(this.List[position].IeeeAddress, NumberStyles.HexNumber);
        }
    }

    /// <summary>
    /// Implements INotifyPropertyChanged so that WhenAnyValue chains starting at holder.ViewModel
    /// are notified when the adapter binds a different item to this holder.
    /// </summary>
    private class LocateListViewHolder : RecyclerView.ViewHolder, INotifyPropertyChanged, IViewFor<FindMyCowPingViewModel>
    {
        private FindMyCowPingViewModel _viewModel;
        private View _block1;
        private View _block2;
        private View _block3;
        private View _block4;
        private View _block5;
        private View _block6;
        private View _block7;
        private TextView Text { get; }
        private TextView Reason { get; }
        private TextView Text2 { get; }

        public LocateListViewHolder(FmcDoneListFragment parent, View view) : base(view)
        {
            view.Events().LongClick.Subscribe(arg =>
            {
                // Marks the long press as consumed once the popup menu takes over.
                arg.Handled = true;
                var popupMenu = new PopupMenu(view.Context, view, GravityFlags.Right | GravityFlags.CenterVertical);

                var doneItem = popupMenu.Menu.Add(Translations.Undo);

                popupMenu.MenuItemClick += (sender, args) =>
                {
                    args.Handled = true;
                    if (args.Item == doneItem)
                    {
                        // Runs Undo for the item currently bound to this holder. The empty error
                        // handler keeps a failing command from raising an unhandled error here.
                        parent.ViewModel.UndoneCommand.Execute(this.ViewModel).Subscribe(_ => { }, _ => { });
                    }
                };

                popupMenu.Show();
            });


            view.Events().Click.Subscribe(args =>
            {
                // Taps on rows with no linked animal do nothing.
                if (this.ViewModel?.Device?.Animal == null)
                {
                    return;
                }

                var bundle = new Bundle();
                // The same animal id is passed both as a single extra and as a one-element array.
                bundle.PutInt("ANIMAL_NUMBER_EXTRA", this.ViewModel.Device.Animal.Id);
                bundle.PutIntArray("ANIMAL_NUMBERS_EXTRA", new[]
                {
                    this.ViewModel.Device.Animal.Id
                });

                var intent = new Intent(view.Context, typeof(CowDetailsCollectionActivity));
                intent.PutExtras(bundle);
                view.Context.StartActivity(intent);
            });


            Text = view.FindViewById<TextView>(Resource.Id.device_done_name_textview);
            Reason = view.FindViewById<TextView>(Resource.Id.device_done_reason_textview);
            Text2 = view.FindViewById<TextView>(Resource.Id.device_done_done_at_textview);
            _block1 = view.FindViewById<View>(Resource.Id.device_done_key1);
            _block2 = view.FindViewById<View>(Resource.Id.device_done_key2);
            _block3 = view.FindViewById<View>(Resource.Id.device_done_key3);
            _block4 = view.FindViewById<View>(Resource.Id.device_done_key4);
            _block5 = view.FindViewById<View>(Resource.Id.device_done_key5);
            _block6 = view.FindViewById<View>(Resource.Id.device_done_key6);
            _block7 = view.FindViewById<View>(Resource.Id.device_done_key7);

            // These bindings survive rebinding: when the ViewModel property changes, each chain
            // re-reads its values from the new item.
            this.WhenAnyValue(holder => holder.ViewModel.Name).Subscribe((s) => { Text.Text = s; });
            this.WhenAnyValue(holder => holder.ViewModel.Command, holder => holder.ViewModel.DoneAt, Tuple.Create).Subscribe((tuple) =>
            {
                // The reason is empty when there is no Command. The done time is converted to
                // local time and shown as yyyy-MM-dd HH:mm:ss, or N/A when DoneAt is null.
                Reason.Text = tuple.Item1?.Reason ?? "";
                Text2.Text = string.Format(Translations.DoneAtX, tuple.Item2?.ToLocalTimeWrapper().ToString("yyyy-MM-dd HH:mm:ss") ?? "N/A");
            });

            // DoneLevel fills the blocks from left to right. A level of 3 shows blocks 1–3 and
            // hides blocks 4–7, 0 or less hides all of them, and 7 or more shows all seven.
            this.WhenAnyValue(holder => holder.ViewModel.DoneLevel).Subscribe((s) =>
            {
                _block1.Visibility = s > 0 ? ViewStates.Visible : ViewStates.Invisible;
                _block2.Visibility = s > 1 ? ViewStates.Visible : ViewStates.Invisible;
                _block3.Visibility = s > 2 ? ViewStates.Visible : ViewStates.Invisible;
                _block4.Visibility = s > 3 ? ViewStates.Visible : ViewStates.Invisible;
                _block5.Visibility = s > 4 ? ViewStates.Visible : ViewStates.Invisible;
                _block6.Visibility = s > 5 ? ViewStates.Visible : ViewStates.Invisible;
                _block7.Visibility = s > 6 ? ViewStates.Visible : ViewStates.Invisible;
            });
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each subscription adds its own PropertyChanged handler and removes it on disposal, then
        /// emits only the changed property's name.
        /// </summary>
        public IObservable<string> WhenPropertyChanged =>
            Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                    h => PropertyChanged += h, h => PropertyChanged -= h)
                .Select(x => x.EventArgs.PropertyName);

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }

        #endregion

        #region IViewFor Implementation

        public FindMyCowPingViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                // Notifies only on a change of reference, so assigning the same instance again
                // does not re-run the bindings.
                if (!ReferenceEquals(value, _viewModel))
                {
                    _viewModel = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(ViewModel)));
                }
            }
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            // Non-generic access used by ReactiveUI; assigning an object of another type throws
            // InvalidCastException.
            set => ViewModel = (FindMyCowPingViewModel)value;
        }

        #endregion
    }
}
