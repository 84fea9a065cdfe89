using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Android.Views;
using Android.Widget;

namespace BradaRio.Utilities
{
    /// <summary>
    /// List and spinner adapter over a bound collection, refreshed whenever the collection changes.
    /// Without a bind action every row is created for its item; with one, rows are reused and
    /// bound to the item they show.
    /// </summary>
    public class SourceListAdapter<T> : BaseAdapter<T>
    {
        private readonly ReadOnlyObservableCollection<T> _list;
        private readonly Func<T, ViewGroup, View> _create;
        private readonly Action<T, View> _bind;

        public SourceListAdapter(ReadOnlyObservableCollection<T> list, Func<T, ViewGroup, View> create)
            : this(list, create, null)
        {
        }

        public SourceListAdapter(ReadOnlyObservableCollection<T> list, Func<T, ViewGroup, View> create, Action<T, View> bind)
        {
            _list = list;
            _create = create;
            _bind = bind;
            ((INotifyCollectionChanged)_list).CollectionChanged += OnCollectionChanged;
        }

        public override T this[int position] => _list[position];

        public override int Count => _list.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = _list[position];
            var view = convertView != null && _bind != null ? convertView : _create(item, parent);
            _bind?.Invoke(item, view);
            return view;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ((INotifyCollectionChanged)_list).CollectionChanged -= OnCollectionChanged;
            }

            base.Dispose(disposing);
        }
    }
}
