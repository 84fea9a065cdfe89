/*
 * Runs an animal search screen: an on-screen numeric keyboard types into the search field, and the
 * view model's matching results appear in a popup list. Picking a result runs AddAnimalCommand,
 * which adds the animal and closes the popup; the selected animals fill a list whose rows each
 * have a delete button. The Next button replaces this fragment with the send fragment, which gets
 * the same view model. Every subscription made for the view goes into _viewDisposables and ends in
 * OnDestroyView, which also drops Layout so that the next OnCreateView inflates and binds a new
 * view.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content;
using Android.InputMethodServices;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using BradaRio.Models;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using BradaRio.Views;
using DynamicData;
using ReactiveUI;
using ReactiveUI.AndroidX;

namespace BradaRio.Activities
{
    /// <summary>
    /// Also serves as the item click listener of the search popup, so OnItemClick receives the taps
    /// on search results.
    /// </summary>
    public class FindMyCowNewCommandsSelectFragment : ViewModelAwareFragment<FindMyCowNewCommandsViewModel>, AdapterView.IOnItemClickListener
    {
        public View Layout { get; set; }
        public  Button NextButton { get; set; }

        /// <summary>
        /// position indexes SearchResults because that collection is the popup adapter's source.
        /// The clicked animal is wrapped in a one-item observable so that InvokeCommand runs
        /// AddAnimalCommand with it once, and only if the command can execute at that moment.
        /// </summary>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            new[] { ViewModel.SearchResults[position] }
                .ToObservable()
                .InvokeCommand(ViewModel.AddAnimalCommand)
                .DisposeWith(_viewDisposables);
        }

        public ListPopupWindow SearchPopupWindow { get; set; }

        private RecyclerView RecyclerView { get; set; }
        public ImageButton ClearView { get; set; }
        public EditText SearchView { get; set; }
        private LocateListViewAdapter Adapter { get; set; }
        private MyKeyboardView KeyboardView { get; set; }
        /// <summary>
        /// Key codes read by HandleKeyboardKey. The two negative values match the delete and cancel
        /// codes of Android's Keyboard class; any code not listed here is inserted into the text as
        /// a character.
        /// </summary>
        public const int CodeDelete = -5;
        public const int CodeCancel = -3;
        public const int CodePrev = 55000;
        public const int CodeAllLeft = 55001;
        public const int CodeLeft = 55002;
        public const int CodeRight = 55003;
        public const int CodeAllRight = 55004;
        public const int CodeNext = 55005;
        public const int CodeClear = 55006;

        /// <summary>
        /// Holds the subscriptions of one view's lifetime; it is created in OnCreateView and
        /// disposed in OnDestroyView.
        /// </summary>
        CompositeDisposable _viewDisposables;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Keeps a view model that was assigned before creation; otherwise takes it from the
            // hosting activity if that activity is a view for the same type. If neither applies,
            // ViewModel stays null.
            ViewModel ??= (Activity as IViewFor<FindMyCowNewCommandsViewModel>)?.ViewModel;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A new container is needed on every view creation, because the previous one was
            // disposed in OnDestroyView and a disposed CompositeDisposable disposes anything added
            // to it at once.
            _viewDisposables = new CompositeDisposable();

            // OnDestroyView drops the layout, so each view is inflated and bound anew. A layout
            // still held is detached here: a view with a parent cannot be added again.
            if (Layout != null)
            {
                var parent = (ViewGroup) Layout.Parent;
                parent?.RemoveView(Layout);
            }
            else
            { 
                Layout = inflater.Inflate(Resource.Layout.FindMyCowLocateFragment, container, false);

                SearchView = Layout.FindViewById<EditText>(Resource.Id.searchViewInput);
                KeyboardView = Layout.FindViewById<MyKeyboardView>(Resource.Id.keyboardView);
                KeyboardView.KeyboardXmlId = Resource.Xml.numeric_keyboard_six;
                KeyboardView.PreviewEnabled = false;
                KeyboardView.Key += HandleKeyboardKey;
                KeyboardView.LayoutChange += HandleKeyboardLayoutChange;
                // Hiding the system soft input and setting InputType to 0 stops the EditText from
                // opening the system keyboard, so text reaches it only through the custom
                // keyboard.
                Activity.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
                SearchView.InputType = 0;
                // Focus decides whether the keyboard is shown, so moving focus with the Prev or
                // Next keys hides it once the field loses focus.
                SearchView.FocusChange += (sender, args) =>
                {
                    if (args.HasFocus)
                        ShowKeyboard((View)sender);
                    else
                        HideKeyboard();
                };
                // Tapping the field shows the keyboard again after Cancel hid it, which focus
                // alone would not do while the field still holds focus.
                SearchView.Click += (sender, args) => { ShowKeyboard((View) sender); };
                SearchView.RequestFocus();

                SearchPopupWindow = new ListPopupWindow(Activity);

                // One SearchResultView is built for each result row. The row's subscriptions go
                // into _viewDisposables, so they last as long as the fragment's view, not as long
                // as the row.
                var adapter = new SourceListAdapter<AnimalModel>(
                    ViewModel.SearchResults,
                    (model, group) => new SearchResultView(this, model, Activity, group,
                        _viewDisposables));
                // ReSharper disable once PossibleNullReferenceException
                adapter.DisposeWith(_viewDisposables);
                SearchPopupWindow.SetAdapter(adapter);
                SearchPopupWindow.AnchorView = SearchView;
                SearchPopupWindow.SetOnItemClickListener(this);
                ViewModel.AddAnimalCommand
                    .Subscribe(unit => SearchPopupWindow.Dismiss())
                    .DisposeWith(_viewDisposables);

                // Two-way binding: each TextChanged event from the field pushes the text into
                // SearchText, and changes to SearchText are written back into the field.
                this.Bind(ViewModel, model => model.SearchText, fragment => fragment.SearchView.Text, SearchView.Events().TextChanged)
                    .DisposeWith(_viewDisposables);

                // The event args are ignored; after every change the current Count decides whether
                // the popup is shown (one or more results) or dismissed (zero).
                Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                        h => ((INotifyCollectionChanged) ViewModel.SearchResults).CollectionChanged += h,
                        h => ((INotifyCollectionChanged) ViewModel.SearchResults).CollectionChanged -= h)
                    .Subscribe(count =>
                    {
                        if (ViewModel.SearchResults.Count > 0)
                            SearchPopupWindow.Show();
                        else
                            SearchPopupWindow.Dismiss();
                    })
                    .DisposeWith(_viewDisposables);

                ClearView = Layout.FindViewById<ImageButton>(Resource.Id.clearViewInput);

                this.BindCommand(ViewModel, model => model.ClearSearchCommand, fragment => fragment.ClearView)
                    .DisposeWith(_viewDisposables);

                RecyclerView = Layout.FindViewById<RecyclerView>(Resource.Id.selectedAnimals);
                // Stable ids come from GetItemId, which returns each animal's Id, so the
                // RecyclerView can match rows to animals across changes.
                Adapter = new LocateListViewAdapter(this, ViewModel.SelectedAnimalsSourceList)
                {
                    HasStableIds = true
                };
                RecyclerView.HasFixedSize = true;
                RecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
                RecyclerView.SetAdapter(Adapter);

                var placeHolder = Layout.FindViewById<TextView>(Resource.Id.placeholder);
                placeHolder.Text = Translations.Translations.SelectCowsToAdd;

                // The placeholder is shown while the selection is empty and hidden once it has
                // entries; the count follows each change of the selection.
                this.WhenAnyValue(fragment => fragment.ViewModel.SelectedAnimals.Count)
                    .Select(count => count == 0)
                    .Subscribe(b => { placeHolder.Visibility = b ? ViewStates.Visible : ViewStates.Invisible; })
                    .DisposeWith(_viewDisposables);

                NextButton = Layout.FindViewById<Button>(Resource.Id.findMyCowLocateNextButton);
                NextButton.Text = Translations.Translations.NextCow;
                this.BindCommand(ViewModel, model => model.GoToNextPageCommand, fragment => fragment.NextButton)
                    .DisposeWith(_viewDisposables);

                // Each run of GoToNextPageCommand replaces the fragment container with a send
                // fragment that uses this ViewModel. Adding the transaction to the back stack
                // means Back returns here, and a new view is then inflated because OnDestroyView
                // cleared Layout.
                ViewModel.GoToNextPageCommand.Subscribe(_ =>
                {
                    var transaction = FragmentManager.BeginTransaction();
                    transaction.AddToBackStack(null);
                    transaction.SetCustomAnimations(Resource.Animation.animation_enter, Resource.Animation.animation_leave,
                        Resource.Animation.animation_pop_enter, Resource.Animation.animation_pop_leave);
                    transaction.Replace(Resource.Id.fragmentView, new FindMyCowNewCommandsSendFragment()
                    {
                        ViewModel = ViewModel
                    });
                    transaction.Commit();
                }).DisposeWith(_viewDisposables);
            }

            return Layout;
        }

        /// <summary>
        /// Sizes the popup to fill the gap between the bottom of the search field and the top of
        /// the keyboard. For example, a field at Y 100 that is 60 high ends at 160; with the
        /// keyboard at Y 700 the popup is 540 high. If the gap is zero or negative, the popup wraps
        /// its content instead.
        /// </summary>
        private void HandleKeyboardLayoutChange(object sender, View.LayoutChangeEventArgs e)
        {
            var searchY = (int) (SearchView.GetY() + SearchView.Height);
            var keyboardY = (int) KeyboardView.GetY();
            var popupHeight = keyboardY - searchY;
            if (popupHeight > 0)
                SearchPopupWindow.Height = popupHeight;
            else
                SearchPopupWindow.Height = ViewGroup.LayoutParams.WrapContent;
        }

        /// <summary>
        /// The target field is the window's focused view if it is an EditText; otherwise it is the
        /// focused EditText inside this fragment's view. Keys are ignored when neither exists, and
        /// all editing works at the selection start.
        /// </summary>
        private void HandleKeyboardKey(object sender, MyKeyboardView.KeyEventArgs e)
        {
            if (!(Activity.Window.CurrentFocus is EditText focusCurrent))
                focusCurrent = View?.FindFocus() as EditText;

            var edittext = focusCurrent;
            if (edittext == null) return;

            var editable = edittext.EditableText;
            var start = edittext.SelectionStart;

            switch (e.PrimaryCode)
            {
                case CodeCancel:
                    HideKeyboard();
                    break;
                case CodeDelete:
                    // Removes the character before the cursor; with "1234" and the cursor at 4,
                    // the range 3 to 4 is deleted, leaving "123". Nothing happens when the cursor
                    // is at 0.
                    if (editable != null && start > 0) editable.Delete(start - 1, start);
                    break;
                case CodeClear:
                    editable?.Clear();
                    break;
                case CodeLeft:
                    // Left and Right stop at the text bounds, so the cursor never moves below 0 or
                    // past Length().
                    if (start > 0) edittext.SetSelection(start - 1);
                    break;
                case CodeRight:
                    if (start < edittext.Length()) edittext.SetSelection(start + 1);
                    break;
                case CodeAllLeft:
                    edittext.SetSelection(0);
                    break;
                case CodeAllRight:
                    edittext.SetSelection(edittext.Length());
                    break;
                case CodePrev:
                    // Moves focus to the nearest focusable view in that direction, if there is
                    // one; focus handlers such as the search field's may then hide the keyboard.
                    var previous = edittext.FocusSearch(FocusSearchDirection.Backward);
                    previous?.RequestFocus();
                    break;
                case CodeNext:
                    var next = edittext.FocusSearch(FocusSearchDirection.Forward);
                    next?.RequestFocus();
                    break;
                default:
                    // Any other code becomes the character with that value and is inserted at the
                    // cursor; for example, code 55 inserts '7'.
                    editable?.Insert(start, Java.Lang.Character.ToString((char) e.PrimaryCode));
                    break;
            }
        }

        public void HideKeyboard()
        {
            // Gone, rather than Invisible, takes the keyboard out of the layout, which fires its
            // layout change and so resizes the popup.
            KeyboardView.Visibility = ViewStates.Gone;
            KeyboardView.Enabled = false;
        }

        /// <summary>
        /// Shows the custom keyboard and, when a view is given, closes any system soft keyboard
        /// open for that view's window.
        /// </summary>
        public void ShowKeyboard(View v)
        {
            KeyboardView.Visibility = ViewStates.Visible;
            KeyboardView.Enabled = true;
            if (v != null)
                ((InputMethodManager) Context.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(
                    v.WindowToken, 0);
        }

        public bool IsCustomKeyboardVisible()
        {
            // True only for Visible; after HideKeyboard the keyboard is Gone, so this returns
            // false.
            return KeyboardView.Visibility == ViewStates.Visible;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Ends the popup, keyboard and command subscriptions made in OnCreateView when the
            // fragment's view is torn down, and drops the layout so that OnCreateView binds a new
            // one when the fragment comes back from the back stack.
            _viewDisposables.Dispose();
            Layout = null;
        }

        /// <summary>
        /// A popup row for one search result, built on the platform's two-line list item layout.
        /// Both lines are rebuilt whenever the animal's fields or the parent's SearchText change,
        /// so the highlight follows the current query.
        /// </summary>
        private class SearchResultView : ReactiveViewHost<AnimalModel>
        {
            public SearchResultView(FindMyCowNewCommandsSelectFragment vmparent, AnimalModel animal, Context ctx,
                ViewGroup parent, CompositeDisposable viewDisposable) : base(ctx, Android.Resource.Layout.SimpleListItem2,
                parent, false, false)
            {
                ViewModel = animal;
                VmParent = vmparent;
                Text1 = View.FindViewById<TextView>(Android.Resource.Id.Text1);
                Text2 = View.FindViewById<TextView>(Android.Resource.Id.Text2);

                this.WhenAnyValue(resultView => resultView.ViewModel.AnimalNr,
                        resultView => resultView.ViewModel.PhysicalGroupName,
                        resultView => resultView.VmParent.ViewModel.SearchText,
                        (i, s, _) =>
                        {
                            // Joins the animal number and group name: 12 and "North" give "12
                            // (North)", 12 alone gives "12", a group alone gives the group name,
                            // and neither gives an empty string. The result is then highlighted
                            // where it matches SearchText, ignoring case.
                            return i == null && string.IsNullOrWhiteSpace(s)
                                ? ""
                                : i != null && !string.IsNullOrWhiteSpace(s)
                                    ? $"{i} ({s})"
                                    : i != null
                                        ? $"{i}"
                                        : s;
                        })
                    .Subscribe(i => Text1.SetText(i.ToHighlightedString(vmparent.ViewModel.SearchText, StringComparison.InvariantCultureIgnoreCase), TextView.BufferType.Spannable))
                    .DisposeWith(viewDisposable);

                this.WhenAnyValue(resultView => resultView.ViewModel.DeviceId,
                        resultView => resultView.VmParent.ViewModel.SearchText,
                        (s, _) => s)
                    .Select(s => string.IsNullOrEmpty(s) ? "" : s)
                    .Subscribe(i => Text2.SetText(i.ToHighlightedString(vmparent.ViewModel.SearchText, StringComparison.InvariantCultureIgnoreCase), TextView.BufferType.Spannable))
                    .DisposeWith(viewDisposable);
            }

            public FindMyCowNewCommandsSelectFragment VmParent { get; set; }

            public TextView Text2 { get; set; }
            public TextView Text1 { get; set; }
        }

        /// <summary>
        /// The base adapter gets one connection to the SourceList and turns its changes into
        /// RecyclerView updates. A second connection keeps _listObservable in step with the same
        /// list, so item ids can be read by position.
        /// </summary>
        private class LocateListViewAdapter : ReactiveRecyclerViewAdapter<AnimalModel>
        {
            private readonly FindMyCowNewCommandsSelectFragment _parent;
            private readonly SourceList<AnimalModel> _list;
            private readonly ReadOnlyObservableCollection<AnimalModel> _listObservable;

            public LocateListViewAdapter(FindMyCowNewCommandsSelectFragment parent,
                SourceList<AnimalModel> backingList) : base(backingList.Connect())
            {
                _parent = parent;
                _list = backingList;

                _list.Connect()
                    .Bind(out _listObservable)
                    .DisposeMany()
                    .Subscribe();
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var view = LayoutInflater.From(parent.Context)
                    .Inflate(Resource.Layout.FindMyCowLocateListItem, parent, false);
                return new LocateListViewHolder(_parent, view);
            }

            public override long GetItemId(int position)
            {
                // Reads the id from the mirrored collection, so the position must index the same
                // order in which the adapter shows the items.
                return _listObservable[position].Id;
            }
        }

        /// <summary>
        /// A row of the selected animals list: number and group on the first line, device id on the
        /// second, and a button that removes the animal.
        /// </summary>
        private class LocateListViewHolder : ReactiveRecyclerViewViewHolder<AnimalModel>
        {
            public LocateListViewHolder(FindMyCowNewCommandsSelectFragment parent, View view) : base(view)
            {
                Parent = parent;
                Text1 = View.FindViewById<TextView>(Resource.Id.text1);
                Text2 = View.FindViewById<TextView>(Resource.Id.text2);
                ImageButton = View.FindViewById<ImageButton>(Resource.Id.locateListDelete);

                // The tag lets the click handler find this holder, and the Where step skips clicks
                // on a row that has no animal bound. A click passes the bound animal to the
                // parent's RemoveAnimalCommand.
                ImageButton.Tag = this;
                this.WhenAnyValue(holder => holder.ViewModel.AnimalNr,
                        holder => holder.ViewModel.PhysicalGroupName,
                        (i, s) =>
                        {
                            // Same number and group format as the popup rows, but without
                            // highlighting.
                            return i == null && string.IsNullOrWhiteSpace(s)
                                ? ""
                                : i != null && !string.IsNullOrWhiteSpace(s)
                                    ? $"{i} ({s})"
                                    : i != null
                                        ? $"{i}"
                                        : s;
                        })
                    .Subscribe(s => Text1.Text = s);

                this.WhenAnyValue(holder => holder.ViewModel.DeviceId)
                    .Subscribe(s => Text2.Text = s);

                ImageButton.Events().Click
                    .Select(args => ImageButton.Tag as LocateListViewHolder)
                    .Where(holder => holder.ViewModel != null)
                    .Select(holder => holder.ViewModel)
                    .InvokeCommand(this, holder => holder.Parent.ViewModel.RemoveAnimalCommand);
            }

            public FindMyCowNewCommandsSelectFragment Parent { get; set; }

            public TextView Text2 { get; set; }
            public TextView Text1 { get; set; }
            public ImageButton ImageButton { get; set; }
        }
    }
}
