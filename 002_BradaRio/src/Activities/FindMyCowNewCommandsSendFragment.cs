/*
 * Drives the screen for sending new commands: the user picks a start date and time, a duration in
 * hours and a reason, then presses send. View state lives in a shared view model, normally taken
 * from the host activity, and the controls are tied to it through ReactiveUI bindings and Rx
 * subscriptions. Those subscriptions belong to a per-view disposable set that OnDestroyView
 * disposes. An options-menu dialog edits the list of reasons, and its own subscriptions are
 * released when the dialog is dismissed.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BradaRio.Models;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using ReactiveUI;
using UsbSerial.Extensions;
using Object = Java.Lang.Object;

namespace BradaRio.Activities
{
	using Translations = BradaRio.Translations.Translations;

	public class FindMyCowNewCommandsSendFragment : ViewModelAwareFragment<FindMyCowNewCommandsViewModel>
	{
		private CompositeDisposable _viewDisposables;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			HasOptionsMenu = true;

			// A view model supplied before creation is kept; otherwise the host activity's one is
			// shared, and it stays null if the host is of another type.
			if (ViewModel == null)
			{
				ViewModel = (Activity as FindMyCowNewCommandsActivity)?.ViewModel;
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Created fresh on every call; OnDestroyView disposes it and drops the layout, so each
			// new view is inflated and bound again.
			_viewDisposables = new CompositeDisposable();

			// An inflated layout that is still held must be detached from its old parent before
			// being returned, or adding it to the new container throws.
			if (Layout != null)
			{
				var parent = (ViewGroup)Layout.Parent;

				if (parent != null)
				{
					parent.RemoveView(Layout);
				}
			}
			else
			{
				Layout = inflater.Inflate(Resource.Layout.fragment_client_fmc_send, container, false);

				Layout.FindViewById<TextView>(Resource.Id.FindMyCowSendTextViewStartDate).Text = Translations.StartDate;
				Layout.FindViewById<TextView>(Resource.Id.FindMyCowSendTextViewStartTime).Text = Translations.StartTime;
				// The label shows the allowed range by filling the view model's minimum and
				// maximum hours into the translated format.
				Layout.FindViewById<TextView>(Resource.Id.FindMyCowSendTextViewDuration).Text = string.Format(Translations.DurationInHours, ViewModel.MinDurationInHours, ViewModel.MaxDurationInHours);
				Layout.FindViewById<TextView>(Resource.Id.FindMyCowSendTextViewReason).Text = Translations.Reason;

				Layout.FindViewById<Button>(Resource.Id.FindMyCowSendButtonSend).Text = Translations.Send;

				SelectDateButton = Layout.FindViewById<Button>(Resource.Id.FindMyCowSendButtonStartDate);
				SelectTimeButton = Layout.FindViewById<Button>(Resource.Id.FindMyCowSendButtonStartTime);

				DurationText = Layout.FindViewById<EditText>(Resource.Id.FindMyCowSendEditTextDuration);

				ReasonSpinner = Layout.FindViewById<Spinner>(Resource.Id.FindMyCowSendSpinnerReason);
				SendButton = Layout.FindViewById<Button>(Resource.Id.FindMyCowSendButtonSend);

				// Each StartAt change rewrites both picker buttons, converted to local time, so
				// the buttons always show the current value, including one set by the dialogs
				// below.
				this.WhenAnyValue(fragment => fragment.ViewModel.StartAt)
					.Subscribe(time =>
					{
						var localTime = time.ToLocalTimeWrapper();

						SelectDateButton.Text = localTime.ToShortDateString();
						SelectTimeButton.Text = localTime.ToShortTimeString();
					})
					.DisposeWith(_viewDisposables);

				// Two-way: the view model's value fills the field, and every TextChanged event
				// writes the text back to DurationInHours.
				this.Bind(ViewModel,
					model => model.DurationInHours,
					fragment => fragment.DurationText.Text,
					DurationText.Events().TextChanged)
					.DisposeWith(_viewDisposables);

				// Each new Reasons value becomes a fresh adapter whose rows are the platform's
				// one-line item showing the reason's text.
				this.OneWayBind(ViewModel,
						model => model.Reasons,
						fragment => fragment.ReasonSpinner.Adapter,
						x => new SourceListAdapter<FmcReasonDto>(x, (item, parent) =>
						{
							return LayoutInflater.FromContext(parent.Context).Inflate(Android.Resource.Layout.SimpleListItem1, null);
						}, (item, view) => view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = item.Reason))
					.DisposeWith(_viewDisposables);

				// The spinner position is used directly as an index into Reasons, so the adapter
				// must list items in the same order.
				ReasonSpinner.ItemSelected += (sender, args) => ViewModel.SelectedReason = ViewModel.Reasons[args.Position];
				ReasonSpinner.NothingSelected += (sender, args) => ViewModel.SelectedReason = null;

				// When Reasons changes, the spinner is moved back to SelectedReason; IndexOf gives
				// -1 if it is null or no longer in the list.
				Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
						h => ((INotifyCollectionChanged)ViewModel.Reasons).CollectionChanged += h,
						h => ((INotifyCollectionChanged)ViewModel.Reasons).CollectionChanged -= h)
					.Subscribe(count => ReasonSpinner.SetSelection(ViewModel.Reasons.IndexOf(ViewModel.SelectedReason)))
					.DisposeWith(_viewDisposables);

				// Set once from the current count, then kept in step by CountChanged, so an empty
				// list leaves the spinner disabled.
				ReasonSpinner.Enabled = ViewModel.Reasons.Count > 0;
				ViewModel.ReasonsSourceList.CountChanged.Subscribe(count => ReasonSpinner.Enabled = count > 0).DisposeWith(_viewDisposables);

				this.BindCommand(ViewModel, model => model.SendCommandsCommand, fragment => fragment.SendButton)
					.DisposeWith(_viewDisposables);

				// Only a successful run of the send command reaches here: a toast confirms it and
				// the activity closes.
				ViewModel.SendCommandsCommand.Subscribe(unit =>
				{
					Toast.MakeText(Activity, Translations.CommandsSentSuccessfully, ToastLength.Short).Show();
					Activity.Finish();
				}).DisposeWith(_viewDisposables);

				// The date dialog opens on today, not on StartAt. Android months are zero-based,
				// hence the -1 and +1: picking March gives Month 2, stored as 3. The hour, minute
				// and second of StartAt are kept.
				SelectDateButton.Events().Click.Subscribe(args =>
				{
					DateTime today = DateTime.Now;
					var dialog = new DatePickerDialog(Activity, (sender, dateSetArgs) =>
					{
						ViewModel.StartAt = new DateTime(dateSetArgs.Year, dateSetArgs.Month + 1, dateSetArgs.DayOfMonth, ViewModel.StartAt.Hour, ViewModel.StartAt.Minute, ViewModel.StartAt.Second, DateTimeKind.Local);
					}, today.Year, today.Month - 1, today.Day);

					dialog.Show();
				}).DisposeWith(_viewDisposables);

				// A 24-hour dialog opening on the current time; the chosen hour and minute replace
				// those of StartAt, seconds become 0, and the date is kept.
				SelectTimeButton.Events().Click.Subscribe(args =>
				{
					DateTime now = DateTime.Now;
					var dialog = new TimePickerDialog(Activity, (sender, dateSetArgs) =>
					{
						ViewModel.StartAt = new DateTime(ViewModel.StartAt.Year, ViewModel.StartAt.Month, ViewModel.StartAt.Day, dateSetArgs.HourOfDay, dateSetArgs.Minute, 0, DateTimeKind.Local);
					}, now.Hour, now.Minute, true);

					dialog.Show();
				}).DisposeWith(_viewDisposables);
			}

			return Layout;
		}


		/// <summary>
		/// Releases every binding made for this view, and clearing Layout makes the next
		/// OnCreateView inflate and bind a new one.
		/// </summary>
		public override void OnDestroyView()
		{
			base.OnDestroyView();

			_viewDisposables.Dispose();
			Layout = null;
		}

		/// <summary>
		/// The edit item's title comes from translations rather than from the menu resource.
		/// </summary>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.client_fmc_send, menu);
			var indexMenuItem = menu.FindItem(Resource.Id.menu_fmc_edit_reasons);
			indexMenuItem.SetTitle(Translations.EditReasons);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.menu_fmc_edit_reasons:
					// Owned by this dialog only and disposed in its DismissEvent, so the adapter
					// and bindings live exactly as long as the popup.
					var disposables = new CompositeDisposable();

					var popupView = LayoutInflater.Inflate(Resource.Layout.popup_select_list_with_input, null);
					var builder = new AlertDialog.Builder(Context)
						.SetTitle(Translations.EditReasons)
						.SetView(popupView)
						.SetNegativeButton(Translations.Cancel, (sender, args) => { });

					var dialog = builder.Create();
					// Cancel, back and a successful save all end here, so this one handler does
					// all cleanup and leaves NewReason empty for the next opening.
					dialog.DismissEvent += (sender, args) =>
					{
						disposables.Dispose();

						PopupListView = null;
						PopupEditText = null;

						ViewModel.NewReason = string.Empty;
					};

					PopupListView = popupView.FindViewById<ListView>(Resource.Id.PopupListView);
					PopupListView.Adapter = new SourceListAdapter<FmcReasonDto>(ViewModel.Reasons, (reason, parent) =>
					{
						var view = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.list_item_fmc_reason, null);
						// The delete click reads the row's Tag at click time, so a reused row
						// deletes the reason it currently shows.
						view.FindViewById<ImageButton>(Resource.Id.DeleteFmcReasonButton).Events().Click.Select(x => (long)view.Tag).InvokeCommand(ViewModel, x => x.DeleteReasonCommand);

						return view;
					}, (reason, view) =>
					{
						// The Tag is reset on every bind, which keeps it matched to the reason on
						// screen.
						view.Tag = reason.Id;
						view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = reason.Reason;
					}).DisposeWith(disposables);

					PopupEditText = popupView.FindViewById<EditText>(Resource.Id.PopupEditText);
					PopupEditText.Hint = Translations.Input;

					this.Bind(ViewModel, x => x.NewReason, x => x.PopupEditText.Text, PopupEditText.Events().TextChanged)
						.DisposeWith(disposables);

					PopupSaveButton = popupView.FindViewById<Button>(Resource.Id.DeleteFmcReasonButton);
					PopupSaveButton.Text = Translations.Ok;

					this.BindCommand(ViewModel, x => x.SaveNewReasonCommand, x => x.PopupSaveButton)
						.DisposeWith(disposables);

					// A successful save closes the dialog, which in turn runs the dismiss cleanup.
					ViewModel.SaveNewReasonCommand.Subscribe(_ => dialog.Dismiss()).DisposeWith(disposables);

					dialog.Show();

					break;

				default:

					return base.OnOptionsItemSelected(item);
			}

			// True marks the edit item as handled; any other item goes to the base class.
			return true;
		}

		/// <summary>
		/// The binding expressions above reach the controls through these properties.
		/// </summary>
		public View Layout { get; set; }

		public Button SendButton { get; set; }

		public Spinner ReasonSpinner { get; set; }

		public EditText DurationText { get; set; }

		public Button SelectTimeButton { get; set; }

		public Button SelectDateButton { get; set; }

		/// <summary>
		/// Set only while the reasons dialog is open and cleared again on dismiss.
		/// </summary>
		public ListView PopupListView { get; set; }

		public EditText PopupEditText { get; set; }

		public Button PopupSaveButton { get; set; }
	}
}
