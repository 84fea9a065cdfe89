/*
 * Shows the view model's sorted list of pinging sensors in a RecyclerView, with a floating button
 * that scrolls back to the top and a grey placeholder text shown when the list is empty. The
 * layout is built in code in OnCreateView, which also wires Rx subscriptions. These subscriptions
 * fade the button in as the list scrolls, record pending scroll-to-top requests when the list
 * count changes or a manual sort fires, and carry those requests out on later resorts. A nested
 * adapter creates row holders, and each holder listens to its ping view model's PropertyChanged
 * and pushes only the changed property into its row view. Long-pressing a row offers a done action
 * while the view model's DisableSortCounter is raised, and tapping a row opens that animal's
 * details.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

using BradaRio.Models;
using BradaRio.ViewModels;

using Google.Android.Material.FloatingActionButton;

using ReactiveUI;
using ReactiveUI.AndroidX;

using Splat;

using Application = Xamarin.Forms.Application;
using FmcOrderTypes = BradaRio.Utilities.FindMyCowOrderTypes;

namespace BradaRio.Activities
{
    public class FmcLocateListFragment : ReactiveFragment<FindMyCowLocateViewModel>, IEnableLogger
    {
        /// <summary>
        /// Pending scroll-to-top count, set to 1 when the list count changes and to 2 on a manual
        /// sort trigger; each ResortWhen emission jumps to position 0 and decrements it, so a
        /// manual sort scrolls to the top on the next two resorts. Assignments overwrite rather
        /// than add, so a count change right after a manual sort lowers it back to 1.
        /// </summary>
        int                    _scheduleScrollToTop;
        /// <summary>
        /// Created fresh for every view in OnCreateView and disposed in OnDestroyView.
        /// </summary>
        CompositeDisposable    _viewDisposables;
        private LocateListViewAdapter Adapter { get; set; }
        private RecyclerView RecyclerView { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without an assigned view model, the fragment borrows the hosting activity's when
            // that activity is an IViewFor of the same type; otherwise ViewModel stays null and
            // OnCreateView fails on its first ViewModel access.
            if (ViewModel == null)
                ViewModel = (Activity as IViewFor<FindMyCowLocateViewModel>)?.ViewModel;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            RelativeLayout    rl = new RelativeLayout(Activity);
            LinearLayoutManager layoutManager = new LinearLayoutManager(Activity);

            _viewDisposables = new CompositeDisposable();

            RecyclerView = (RecyclerView)inflater.Inflate(Resource.Layout.LocateListViewLayout, container, false);
            // The adapter gets the same layout manager instance that is set on the RecyclerView
            // below.
            Adapter = new LocateListViewAdapter(this, ViewModel.SortedPingingSensorsList, layoutManager);
            // Item ids come from GetItemId, which derives them from each row's IeeeAddress, so a
            // row keeps its id while the list re-sorts.
            Adapter.HasStableIds = true;

            // Visually stable sorting is on only when the setting is enabled and the order type is
            // Distance; the subscription below repeats this rule whenever either setting changes.
            Adapter.VisuallyStableSortEnabled = ViewModel.Settings.VisuallyStableSort &&
                                                ViewModel.Settings.OrderType == FmcOrderTypes.Distance;

            this.WhenAnyValue(x => x.ViewModel.Settings.VisuallyStableSort, x => x.ViewModel.Settings.OrderType)
                .Subscribe(b => Adapter.VisuallyStableSortEnabled = b.Item1 && b.Item2 == FmcOrderTypes.Distance)
                .DisposeWith(_viewDisposables);

            RecyclerView.HasFixedSize = true;
            RecyclerView.SetLayoutManager(layoutManager);
            RecyclerView.SetAdapter(Adapter);
            // With no item animator, re-sorts and row updates are drawn immediately without move
            // or change animations.
            RecyclerView.SetItemAnimator(null);
            // This handler only writes the scroll position to the debug log.
            RecyclerView.ScrollChange += RecyclerView_ScrollChange;
            rl.AddView(RecyclerView);

            var fab = new FloatingActionButton(Activity);

            // Both -2 values mean wrap content, so the button takes its own size; it is centered
            // horizontally at the top with a top margin of 16 pixels.
            var layoutParams = new RelativeLayout.LayoutParams(-2, -2);
            layoutParams.AddRule(LayoutRules.AlignParentTop);
            layoutParams.AddRule(LayoutRules.CenterHorizontal);
            layoutParams.TopMargin = 16;
            fab.LayoutParameters = layoutParams;
            // Hidden until the list is scrolled away from the top; the scroll subscription below
            // controls it from then on.
            fab.Visibility = ViewStates.Gone;

            fab.SetImageResource(Resource.Drawable.ic_keyboard_arrow_up_white_24dp);
            rl.AddView(fab);

            RecyclerView.Events().ScrollChange.Subscribe(args =>
            {
                // Fades the button in with the scroll offset: for example, an offset of 51 gives
                // alpha 51/255 = 0.2, 300 or more gives full opacity, and an offset of 0 hides the
                // button again.
                var verticalScrollOffset = RecyclerView.ComputeVerticalScrollOffset();
                if (verticalScrollOffset > 0)
                {
                    fab.Visibility = ViewStates.Visible;
                    if (verticalScrollOffset < 255)
                    {
                        fab.Alpha = verticalScrollOffset / 255f;
                    }
                    else
                    {
                        fab.Alpha = 1.0f;
                    }
                }
                else
                {
                    fab.Visibility = ViewStates.Gone;
                }
            });

            fab.Events().Click.Subscribe(args =>
                                         {
                                             // Animated scroll, unlike ScrollToTop, which jumps.
                                             RecyclerView.SmoothScrollToPosition(0);
                                         });

            // Any change in the item count requests one scroll to the top, carried out on the next
            // resort.
            this.WhenAnyValue(x => x.ViewModel.SortedPingingSensorsList.Count)
                .Subscribe(_ =>
                 {
                     _scheduleScrollToTop = 1;
                 });

            // A manual sort requests a scroll to the top on each of the next two resorts.
            ViewModel.ManualSortTrigger
                .Subscribe(_ =>
                 {
                     _scheduleScrollToTop = 2;
                 });

            // Observed on the main thread because it moves the RecyclerView's layout manager.
            ViewModel.ResortWhen.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                 {
                     if (_scheduleScrollToTop > 0)
                     {
                         ScrollToTop(RecyclerView.GetLayoutManager());
                         _scheduleScrollToTop--;
                     }
                 });
            
            // Placeholder uses the medium text appearance; both spans cover the whole string,
            // making it bold italic and grey.
            TextView placeHolder = new TextView(Activity, null, Android.Resource.Attribute.TextAppearanceMedium);

            SpannableString ss = new SpannableString(Translations.Translations.NoFindMyCowCommandsAreActiveYes);
            ss.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, ss.Length(), 0);
            ss.SetSpan(new ForegroundColorSpan(Color.ParseColor("#AAAAAA")), 0, ss.Length(), 0);
            placeHolder.SetText(ss, TextView.BufferType.Spannable);
            rl.AddView(placeHolder);
            // Initial visibility comes from the current item count; after that the adapter's
            // CountChanged keeps it current on the main thread.
            placeHolder.Visibility = GetVisibility(Adapter.ItemCount);
            Adapter.CountChanged
                   .ObserveOn(RxApp.MainThreadScheduler)
                   .Subscribe(count =>
                              {
                                  placeHolder.Visibility = GetVisibility(count);
                              });

            return rl;
        }

        private void RecyclerView_ScrollChange(object sender, View.ScrollChangeEventArgs e)
        {
            this.Log().Debug("ScrollChange: ScrollX: {0}, ScrollY: {1}", e.ScrollX, e.ScrollY);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Subscriptions are disposed and the adapter is detached from the RecyclerView before
            // the adapter itself is disposed, so the view no longer references it.
            _viewDisposables.Dispose();
            RecyclerView.SetAdapter(null);
            Adapter.Dispose();
            Adapter = null;
        }

        private void ScrollToTop(RecyclerView.LayoutManager layoutManager)
        {
            // Jumps straight to the first item without animation.
            layoutManager.ScrollToPosition(0);
        }

        private ViewStates GetVisibility(int count)
        {
            // The placeholder is visible only for zero items; for example, a count of 3 gives
            // Invisible.
            return count == 0 ? ViewStates.Visible : ViewStates.Invisible;
        }

        /// <summary>
        /// Adapter over the sorted ping list. It builds one FindMyCowRowView per holder and
        /// supplies numeric ids for the stable-id mode set in OnCreateView.
        /// </summary>
        class LocateListViewAdapter : DynamicRecyclerViewAdapter<FindMyCowPingViewModel, string>
        {
            private readonly FmcLocateListFragment _parent;

            public LocateListViewAdapter(FmcLocateListFragment parent,
                                         System.Collections.ObjectModel.ReadOnlyObservableCollection<FindMyCowPingViewModel> backingList,
                                         LinearLayoutManager layoutManager)
                : base(backingList, layoutManager)
            {
                _parent = parent;
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Each holder gets the fragment so its long-press menu can reach the fragment's
                // view model.
                return new LocateListViewHolder(_parent, new FindMyCowRowView(parent.Context));
            }

            public override long GetItemId(int position)
            {
                // Ids come from the IeeeAddress read as hexadecimal, for example "1A2B" gives
                // 6699. Text that does not parse as hex, including more than 16 hex digits, falls
                // back to the string's hash code.
                var parsed = long.TryParse(List[position].IeeeAddress, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var result);
                if(parsed)
                    return result;

                return List[position].IeeeAddress.GetHashCode();
            }
        }

        /// <summary>
        /// Binds one FindMyCowPingViewModel to its row view. Setting ViewModel moves the
        /// PropertyChanged subscription to the new model and refreshes every displayed field.
        /// </summary>
        class LocateListViewHolder : RecyclerView.ViewHolder, INotifyPropertyChanged, IViewFor<FindMyCowPingViewModel>
        {
            private FindMyCowPingViewModel _viewModel;

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Each read builds a new observable that attaches to PropertyChanged when subscribed
            /// and detaches on disposal, emitting only the changed property names.
            /// </summary>
            public IObservable<string> WhenPropertyChanged
            {
                get
                {
                    return
                        Observable.FromEventPattern<System.ComponentModel.PropertyChangedEventHandler, System.ComponentModel.PropertyChangedEventArgs>( h => PropertyChanged += h, h => PropertyChanged -= h).Select( x => x.EventArgs.PropertyName);
                }
            }

            protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs eventArgs)
            {
                PropertyChanged?.Invoke(this, eventArgs);
            }

            public FindMyCowPingViewModel ViewModel
            {
                get => _viewModel;
                set
                {
                    // Reassigning the same instance does nothing; otherwise the change is
                    // announced and OnViewModelChanged rewires the handlers.
                    if (value != _viewModel)
                    {
                        FindMyCowPingViewModel oldViewModel = _viewModel;
                        _viewModel = value;
                        OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(ViewModel)));
                        OnViewModelChanged(oldViewModel, _viewModel);
                    }
                }
            }

            object IViewFor.ViewModel
            {
                get => ViewModel;
                // A value of any other type throws InvalidCastException.
                set => ViewModel = (FindMyCowPingViewModel)value;
            }

            private BradaRio.Models.FmcCommandDatabaseModel _command;

            private Drawable OutOfRangeDrawable { get; set; }
            private Drawable NotConfirmedDrawable { get; set; }
            private Drawable WaitingDrawable { get; set; }

            /// <summary>
            /// Builds the row images once per holder. In each level list, level n from 0 to 5 shows
            /// frame n, because the lookup takes the first range containing the level, so level 2
            /// skips ranges 0..0 and 0..1 and matches 0..2. NotConfirmed shows the first waiting
            /// frame as a fixed image.
            /// </summary>
            private void CreateDrawables(Context context)
            {
                if (OutOfRangeDrawable == null)
                {
                    LevelListDrawable drawable = new LevelListDrawable();
                    drawable.AddLevel(0, 0, ContextCompat.GetDrawable(context, Resource.Drawable.fmc_out_of_range_0));
                    drawable.AddLevel(0, 1, ContextCompat.GetDrawable(context, Resource.Drawable.fmc_out_of_range_1));
                    drawable.AddLevel(0, 2, ContextCompat.GetDrawable(context, Resource.Drawable.fmc_out_of_range_2));
                    drawable.AddLevel(0, 3, ContextCompat.GetDrawable(context, Resource.Drawable.fmc_out_of_range_3));
                    drawable.AddLevel(0, 4, ContextCompat.GetDrawable(context, Resource.Drawable.fmc_out_of_range_4));
                    drawable.AddLevel(0, 5, ContextCompat.GetDrawable(context, Resource.Drawable.fmc_out_of_range_5));
                    OutOfRangeDrawable = drawable;
                }

                if (WaitingDrawable == null)
                {
                    LevelListDrawable drawable = new LevelListDrawable();
                    drawable.AddLevel(0, 0, ContextCompat.GetDrawable(context, Resource.Drawable.fmc_waiting_0));
                    drawable.AddLevel(0, 1, ContextCompat.GetDrawable(context, Resource.Drawable.fmc_waiting_1));
                    drawable.AddLevel(0, 2, ContextCompat.GetDrawable(context, Resource.Drawable.fmc_waiting_2));
                    drawable.AddLevel(0, 3, ContextCompat.GetDrawable(context, Resource.Drawable.fmc_waiting_3));
                    drawable.AddLevel(0, 4, ContextCompat.GetDrawable(context, Resource.Drawable.fmc_waiting_4));
                    drawable.AddLevel(0, 5, ContextCompat.GetDrawable(context, Resource.Drawable.fmc_waiting_5));
                    WaitingDrawable = drawable;
                }

                if (NotConfirmedDrawable == null)
                {
                    NotConfirmedDrawable = ContextCompat.GetDrawable(context, Resource.Drawable.fmc_waiting_0);
                }
            }

            private FindMyCowRowView _view;

            public LocateListViewHolder(FmcLocateListFragment parent, FindMyCowRowView view)
                : base(view)
            {
                _view = view;
                var context = view.Context;
                CreateDrawables(context);

                view.Events().LongClick.Subscribe(lcargs =>
                                                  {
                                                      // Marks the long press as consumed, so it does not
                                                      // also count as a click.
                                                      lcargs.Handled = true;
                                                      PopupMenu popup = new PopupMenu(context, view, GravityFlags.Right | GravityFlags.CenterVertical);
                                                      var doneItem = popup.Menu.Add(Translations.Translations.Done);

                                                      // Only the done item runs DoneCommand, with the
                                                      // model bound when the menu item is clicked; the
                                                      // empty handlers ignore both the result and any
                                                      // error.
                                                      popup.MenuItemClick += (sender, args) =>
                                                                             {
                                                                                 args.Handled = true;
                                                                                 if (args.Item == doneItem)
                                                                                 {
                                                                                     parent.ViewModel.DoneCommand.Execute(ViewModel)
                                                                                           .Subscribe(_ =>
                                                                                                      {
                                                                                                      }, _ => {});
                                                                                 }
                                                                             };
                                                      // The current background is saved before
                                                      // highlighting, so dismissing the menu restores it.
                                                      var oldBackground = view.Background;
                                                      popup.DismissEvent += (sender, args) =>
                                                                            {
                                                                                // Balances the increment made before the menu is
                                                                                // shown, so each menu raises and lowers
                                                                                // DisableSortCounter exactly once.
                                                                                parent.ViewModel.DisableSortCounter--;
                                                                                view.Background = oldBackground;
                                                                            };

                                                      parent.ViewModel.DisableSortCounter++;
                                                      // Tints the row with black at alpha 33 of 255 (about
                                                      // 13% opacity) while the menu is open.
                                                      view.SetBackgroundColor(new Color(0,0,0,33));
                                                      popup.Show();
                                                  });

                view.Events().Click.Subscribe(args =>
                                              {
                                                  // Defensive null check
                                                  if (ViewModel?.Device?.Animal == null) return;

                                                  // Opens the details screen for this one animal,
                                                  // passing its id both as a single value and as a
                                                  // one-element array, plus a flag set to true.
                                                  Bundle data = new Bundle();
                                                  data.PutInt("ANIMAL_NUMBER_EXTRA", ViewModel.Device.Animal.Id);
                                                  data.PutIntArray("ANIMAL_NUMBERS_EXTRA", new[] { ViewModel.Device.Animal.Id });
                                                  data.PutBoolean("WITH_FIND_MY_COW_ROW_EXTRA", true);
                                                  Intent i = new Intent(view.Context, typeof(CowDetailsCollectionActivity));
                                                  i.PutExtras(data);
                                                  view.Context.StartActivity(i);
                                              });
            }

            /// <summary>
            /// Releases the current model's PropertyChanged handler. Setting ViewModel to null also
            /// runs OnViewModelChanged, which removes the handler again; removing a handler that is
            /// already removed has no effect.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);

                if (disposing)
                {
                    if (ViewModel != null)
                    {
                        ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                        ViewModel = null;
                    }
                }
            }

            void OnViewModelChanged(FindMyCowPingViewModel oldViewModel,
                                    FindMyCowPingViewModel newViewModel)
            {
                // The old model is detached before the new one is attached, so a recycled holder
                // stops reacting to the row it showed before.
                if (oldViewModel != null)
                    oldViewModel.PropertyChanged -= OnViewModelPropertyChanged;

                if (newViewModel != null)
                {
                    newViewModel.PropertyChanged += OnViewModelPropertyChanged;

                    // A new model refreshes every field at once, because property-change events
                    // only report later changes.
                    UpdateImageLevel();
                    UpdateText();
                    UpdateText2();
                    UpdateImage();
                    UpdateBlock1BackgroundColor();
                    UpdateBlock2BackgroundColor();
                    UpdateBlock3BackgroundColor();
                    UpdateBlock4BackgroundColor();
                    UpdateBlock5BackgroundColor();
                    UpdateBlock6BackgroundColor();
                    UpdateBlock7BackgroundColor();

                    UpdateReason();
                }
            }

            private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                FindMyCowPingViewModel viewModel = (FindMyCowPingViewModel)sender;
                // Each property name updates only its own field; names not listed here are
                // ignored. Range colours map in reverse order, so Range7Color goes to block 1 and
                // Range1Color to block 7.
                if (e.PropertyName == nameof(FindMyCowPingViewModel.Counter))
                    UpdateImageLevel();
                else if (e.PropertyName == nameof(FindMyCowPingViewModel.Name))
                    UpdateText();
                else if (e.PropertyName == nameof(FindMyCowPingViewModel.LabelText))
                    UpdateText2();
                else if (e.PropertyName == nameof(FindMyCowPingViewModel.Image))
                    UpdateImage();
                else if (e.PropertyName == nameof(FindMyCowPingViewModel.Range7Color))
                    UpdateBlock1BackgroundColor();
                else if (e.PropertyName == nameof(FindMyCowPingViewModel.Range6Color))
                    UpdateBlock2BackgroundColor();
                else if (e.PropertyName == nameof(FindMyCowPingViewModel.Range5Color))
                    UpdateBlock3BackgroundColor();
                else if (e.PropertyName == nameof(FindMyCowPingViewModel.Range4Color))
                    UpdateBlock4BackgroundColor();
                else if (e.PropertyName == nameof(FindMyCowPingViewModel.Range3Color))
                    UpdateBlock5BackgroundColor();
                else if (e.PropertyName == nameof(FindMyCowPingViewModel.Range2Color))
                    UpdateBlock6BackgroundColor();
                else if (e.PropertyName == nameof(FindMyCowPingViewModel.Range1Color))
                    UpdateBlock7BackgroundColor();
                else if(e.PropertyName == nameof(FindMyCowPingViewModel.Command))
                    UpdateReason();
            }

            private void UpdateReason()
            {
                // Reason is null when the model has no command.
                _view.Reason = ViewModel.Command?.Reason;
            }

            /// <summary>
            /// Blocks are filled in reverse range order: block 1 shows Range7Color.
            /// </summary>
            private void UpdateBlock1BackgroundColor()
            {
                _view.Block1BackgroundColor = ViewModel.Range7Color;
            }
            private void UpdateBlock2BackgroundColor()
            {
                _view.Block2BackgroundColor = ViewModel.Range6Color;
            }
            private void UpdateBlock3BackgroundColor()
            {
                _view.Block3BackgroundColor = ViewModel.Range5Color;
            }
            private void UpdateBlock4BackgroundColor()
            {
                _view.Block4BackgroundColor = ViewModel.Range4Color;
            }
            private void UpdateBlock5BackgroundColor()
            {
                _view.Block5BackgroundColor = ViewModel.Range3Color;
            }
            private void UpdateBlock6BackgroundColor()
            {
                _view.Block6BackgroundColor= ViewModel.Range2Color;
            }
            private void UpdateBlock7BackgroundColor()
            {
                _view.Block7BackgroundColor = ViewModel.Range1Color;
            }



            private void UpdateImage()
            {
                // The image state selects one of the holder's drawables, and None clears the
                // image.
                switch (ViewModel.Image)
                {
                    case FindMyCowPingViewModel.ImageState.None:
                        _view.Image = null;
                        break;
                    case FindMyCowPingViewModel.ImageState.OutOfRange:
                        _view.Image = OutOfRangeDrawable;
                        break;
                    case FindMyCowPingViewModel.ImageState.NotConfirmed:
                        _view.Image = NotConfirmedDrawable;
                        break;
                    case FindMyCowPingViewModel.ImageState.Waiting:
                        _view.Image = WaitingDrawable;
                        break;
                    default:
                        // An image state not listed above throws.
                        throw new ArgumentOutOfRangeException(nameof(ViewModel.Image), ViewModel.Image, null);
                }
            }

            private void UpdateText2()
            {
                _view.Text2 = ViewModel.LabelText;
            }

            private void UpdateText()
            {
                _view.Text = ViewModel.Name;
            }

            private void UpdateImageLevel()
            {
                // For a non-negative counter, the animation frame advances every third count and
                // wraps after six frames: Counter 0 to 2 gives level 0, 3 to 5 gives 1, 17 gives 5
                // and 18 gives 0 again.
                _view.ImageLevel = (int)((ViewModel.Counter / 3) % 6);
            }
        }
    }
}
