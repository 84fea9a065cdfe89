/*
 * Keeps a second attached value, SafeSelectedItem, on a Picker and writes it back into
 * SelectedItem when the picker's binding context, its ItemsSource or the contents of that source
 * change, so a selection dropped during a reload can come back. Each non-null user selection is
 * copied into the attached value before Refresh runs. OnAttachedTo subscribes to three picker
 * events, and AttachINotifyCollectionChangedHandler moves a collection subscription to each new
 * ItemsSource. OnDetachingFrom removes all of these handlers.
 */
using System;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace BradaRio.Behaviours
{
    public class SafeSelectedItemBehavior : Behavior<Picker>
    {
        /// <summary>
        /// Attached value that holds the last non-null selection. Its default is null, so Refresh
        /// does nothing until a selection is made or the value is bound.
        /// </summary>
        public static BindableProperty SafeSelectedItemProperty = BindableProperty.CreateAttached(
            "SafeSelectedItem",
            typeof(object),
            typeof(Picker),
            null);

        public static object GetSafeSelectedItem(BindableObject view)
        {
            return view.GetValue(SafeSelectedItemProperty);
        }

        public static void SetSafeSelectedItem(BindableObject view, object value)
        {
            view.SetValue(SafeSelectedItemProperty, value);
        }

        /// <summary>
        /// Set in OnAttachedTo and read by every handler, so one instance serves a single picker at
        /// a time.
        /// </summary>
        private Picker _Picker;
        /// <summary>
        /// Collection the handler is currently subscribed to, kept so that handler can be removed
        /// when ItemsSource changes or on detach.
        /// </summary>
        private INotifyCollectionChanged _NotifyCollectionChanged;

        protected override void OnDetachingFrom(Picker bindable)
        {
            _Picker.BindingContextChanged -= Picker_BindingContextChanged;
            _Picker.PropertyChanged -= Bindable_PropertyChanged;
            _Picker.SelectedIndexChanged -= _Picker_SelectedIndexChanged;

            // ItemsSource may never have held a notifying collection, so there may be nothing to
            // unsubscribe.
            if (_NotifyCollectionChanged != null)
            {
                _NotifyCollectionChanged.CollectionChanged -= NotifyCollectionChanged_CollectionChanged;
            }

            base.OnDetachingFrom(bindable);
        }

        protected override void OnAttachedTo(Picker bindable)
        {
            base.OnAttachedTo(bindable);

            _Picker = bindable;

            _Picker.BindingContextChanged += Picker_BindingContextChanged;
            _Picker.PropertyChanged += Bindable_PropertyChanged;
            _Picker.SelectedIndexChanged += _Picker_SelectedIndexChanged;
        }

        private void _Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Null selections, such as those left when the items are replaced, are not stored, so
            // the remembered value survives the reload.
            if (_Picker.SelectedItem != null)
            {
                SetSafeSelectedItem(_Picker, _Picker.SelectedItem);

                // This fixes the UI and prevents the Picker from being null, even though it's wrong.
                // https://github.com/xamarin/Xamarin.Forms/issues/4692
                Refresh();
            }
        }

        private void Picker_BindingContextChanged(object sender, EventArgs e)
        {
            // A new binding context can bring a new ItemsSource, so the collection subscription is
            // rebuilt before the selection is restored.
            AttachINotifyCollectionChangedHandler();

            Refresh();
        }

        private void Bindable_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a swap of the whole list arrives here; changes inside the list arrive through
            // NotifyCollectionChanged_CollectionChanged.
            if (e.PropertyName == "ItemsSource")
            {
                AttachINotifyCollectionChangedHandler();

                Refresh();
            }
        }

        private void NotifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// The old collection is unsubscribed first, so a list that has been replaced no longer
        /// triggers Refresh. A non-notifying source gets no subscription.
        /// </summary>
        private void AttachINotifyCollectionChangedHandler()
        {
            if (_NotifyCollectionChanged != null)
            {
                _NotifyCollectionChanged.CollectionChanged -= NotifyCollectionChanged_CollectionChanged;
            }

            if (_Picker.ItemsSource is INotifyCollectionChanged notifyCollectionChanged)
            {
                _NotifyCollectionChanged = notifyCollectionChanged;
                _NotifyCollectionChanged.CollectionChanged += NotifyCollectionChanged_CollectionChanged;
            }
        }

        /// <summary>
        /// Reassigns SelectedItem only when the stored value is non-null, is found by
        /// ItemsSource.Contains and does not Equals the current SelectedItem. If the items are
        /// reloaded and still contain an equal object, the selection is restored; if the stored
        /// item is gone, the picker is left unchanged. The inequality check stops a needless
        /// assignment.
        /// </summary>
        private void Refresh()
        {
            var safeValue = GetSafeSelectedItem(_Picker);
            if (safeValue == null)
            {
                return;
            }

            if (_Picker.ItemsSource != null &&
                _Picker.ItemsSource.Contains(safeValue) &&
                !safeValue.Equals(_Picker.SelectedItem))
            {
                _Picker.SelectedItem = safeValue;
            }
        }
    }
}
