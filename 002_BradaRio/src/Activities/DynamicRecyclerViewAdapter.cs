/*
 * Mirrors a read-only backing collection into a private copy that a RecyclerView displays, and
 * turns that copy's change events into adapter notifications. Each change to the backing list is
 * replayed onto the copy through inserts, moves and removals. When enabled, items that stay on
 * screen are kept at their visible positions. The copy's own events then trigger
 * NotifyDataSetChanged or NotifyItemChanged and push the new count to CountChanged subscribers.
 * Dispose detaches both handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using DynamicData.Binding;
using AndroidX.RecyclerView.Widget;
using System.Threading;
using System.Collections.ObjectModel;
using ReactiveUI;
using Splat;

namespace BradaRio.Activities
{
    /// <summary>
    /// Provides a dynamic adapter for a sorted list of objects.
    /// The backing list must be manipulated on the UI-Thread.
    /// </summary>
    public abstract class DynamicRecyclerViewAdapter<TViewModel, TKey> : RecyclerView.Adapter, IEnableLogger
        where TViewModel : class
    {
        /// <summary>
        /// Mutable copy the adapter reconciles; only HandleInnerChanges writes to it.
        /// </summary>
        private readonly ObservableCollectionExtended<TViewModel> _target;
        private readonly ReadOnlyObservableCollection<TViewModel> _result;
        private readonly ReadOnlyObservableCollection<TViewModel> _innerlist;
        /// <summary>
        /// Emits the item count after every Reset, Add or Remove of the copy, but not after moves
        /// or replacements.
        /// </summary>
        private Subject<int> _countchanged = new Subject<int>();
        LinearLayoutManager _layoutManager;

        /// <summary>
        /// Read-only view over _target. Binding and ItemCount read positions from here, so they see
        /// the reconciled order rather than the backing order.
        /// </summary>
        public ReadOnlyObservableCollection<TViewModel> List => _result;

        public IObservable<int> CountChanged => _countchanged.AsObservable();

        /// <summary>
        /// When true, reconciliation swaps back items that would otherwise move around inside the
        /// visible range.
        /// </summary>
        public bool VisuallyStableSortEnabled { get; set; }

        protected DynamicRecyclerViewAdapter(ReadOnlyObservableCollection<TViewModel> backingList, LinearLayoutManager layoutManager)
        {
            _layoutManager = layoutManager;

            // Starts with the items already in the backing list; later changes are applied below.
            _target = new ObservableCollectionExtended<TViewModel>(backingList);
            _result = new ReadOnlyObservableCollection<TViewModel>(_target);
            _innerlist= backingList;
            ((INotifyCollectionChanged)_innerlist).CollectionChanged += HandleInnerChanges;
            ((INotifyCollectionChanged)_result).CollectionChanged += HandleChanges;
        }

        /// <summary>
        /// Rebuilds _target to follow the backing list in three steps. It copies the new order,
        /// optionally undoes visible reorderings, then moves or inserts each item to its index and
        /// drops what is gone.
        /// </summary>
        private void HandleInnerChanges(object sender, NotifyCollectionChangedEventArgs e)
        {

            // These positions come from the layout, which shows _target, so they index _target and
            // not the new list; the layout manager returns -1 when nothing is shown.
            int firstVisible = _layoutManager.FindFirstVisibleItemPosition();
            int lastVisible = _layoutManager.FindLastVisibleItemPosition();
            ObservableCollectionExtended<TViewModel> newList = new ObservableCollectionExtended<TViewModel>(_innerlist);

            if (VisuallyStableSortEnabled)
            {
                List<TViewModel> visibleTargetItems = new List<TViewModel>();

                if (firstVisible >= 0 && lastVisible >= 0)
                {
                    visibleTargetItems = _target.Skip(firstVisible).Take(lastVisible - firstVisible+1).ToList();
                }

                foreach (TViewModel item in visibleTargetItems)
                {
                    int oldIndex = _target.IndexOf(item);
                    int newIndex = newList.IndexOf(item);

                    // Example: visible range 0..2, _target [A,B,C,D], new list [B,A,C,D]. For A,
                    // old 0 and new 1 are both visible, so slots 0 and 1 swap, giving [A,B,C,D]. B
                    // and C then find equal indices and swap with themselves, so nothing on screen
                    // moves. Items entering or leaving the visible window keep their new
                    // positions.
                    if (newIndex >= 0 && oldIndex >= 0 && newIndex >= firstVisible && newIndex <= lastVisible && oldIndex >= firstVisible && oldIndex <= lastVisible && oldIndex < newList.Count && newIndex < newList.Count)
                    {
                        TViewModel temp = newList[oldIndex];
                        newList[oldIndex] = newList[newIndex];
                        newList[newIndex] = temp;
                    }
                }
            }

            // With distinct items, after step i _target[0..i] equals newList[0..i]. A missing item
            // is inserted at i, and a present one sits further down and is moved up. Whatever
            // remains past the new count is no longer in the list.
            for (int i = 0; i < newList.Count; i++)
            {
                TViewModel item = newList[i];

                if (i >= _target.Count || !_target[i].Equals(item))
                {
                    if (!_target.Contains(item))
                    {
                        _target.Insert(i, item);
                    }
                    else
                    {
                        int oldIndex = _target.IndexOf(item);
                        if (oldIndex != i)
                        {
                            _target.Move(oldIndex, i);
                        }
                    }
                }
            }

            // Walks backwards so removals do not shift indices still to be checked; each insert,
            // move and removal raises its own event on _result.
            for (int i = _target.Count - 1; i >= 0; i--)
            {
                if (!newList.Contains(_target[i]))
                {
                    _target.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Reacts to each single change of _target. Inserts, removals, resets and moves all redraw
        /// the whole list; only a replacement refreshes a single row.
        /// </summary>
        private void HandleChanges(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    NotifyDataSetChanged();
                    _countchanged.OnNext(List.Count);
                    break;
                case NotifyCollectionChangedAction.Add:
                    NotifyDataSetChanged();
                    _countchanged.OnNext(List.Count);
                    break;
                // A move keeps the count, so no count is pushed.
                case NotifyCollectionChangedAction.Move:
                    NotifyDataSetChanged();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    NotifyDataSetChanged();
                    _countchanged.OnNext(List.Count);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    NotifyItemChanged(e.OldStartingIndex);
                    this.Log().Debug($"{e.Action} item with index {e.OldStartingIndex}");
                    break;
            }
        }

        /// <summary>
        /// Holders created by subclasses must implement IViewFor, or this cast throws. The view
        /// model at the position becomes the row's data.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ((IViewFor)holder).ViewModel = List[position];
        }

        public override int ItemCount => List.Count;

        /// <summary>
        /// Detaches from both collections so the backing list no longer reaches this adapter
        /// through its handler.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            ((INotifyCollectionChanged)_innerlist).CollectionChanged -= HandleInnerChanges;
            ((INotifyCollectionChanged)_result).CollectionChanged -= HandleChanges;
        }
    }
    
}
