// Stand-in for Mono.Android's Android.Widget: the widgets and adapters the app uses. Text views hold
// their text, compound buttons their checked state, adapter views the item views their adapter gives,
// popups and toasts go to the device screen.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using AndroidHost.Device;

namespace Android.Widget
{
    public class TextView : View
    {
        Java.Lang.ICharSequence _text = new Java.Lang.String("");

        public TextView(Context context)
            : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get => _text.ToString();
            set => TextFormatted = new Java.Lang.String(value);
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => _text;
            set
            {
                var before = _text.ToString();
                _text = value ?? new Java.Lang.String("");
                OnTextChanged(before);
            }
        }

        public string Hint { get; set; }

        public InputTypes InputType { get; set; }

        public void SetText(Java.Lang.ICharSequence text, BufferType type) => TextFormatted = text;

        public void SetInputType(InputTypes type) => InputType = type;

        public int Length() => _text.Length();

        protected virtual void OnTextChanged(string before)
        {
            string after = Text;
            // Raises TextChanged only when the text differs. Android's TextView notifies its text
            // watchers on every setText, even when the new text equals the old.
            if (before != after)
            {
                TextChanged?.Invoke(this, new TextChangedEventArgs(_text, 0, before.Length, after.Length));
            }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public int SelectionStart { get; private set; }

        public bool ShowSoftInputOnFocus { get; set; } = true;

        public IEditable EditableText => new Editable(this);

        public void SetSelection(int index)
        {
            if (index < 0 || index > Length())
            {
                throw new Java.Lang.IndexOutOfBoundsException($"setSpan ({index} ... {index}) ends beyond length {Length()}");
            }
            SelectionStart = index;
        }

        /// <summary>
        /// Every text set, including SetText called from code, moves the cursor to the end here.
        /// Android's setText leaves an EditText's cursor at the start.
        /// </summary>
        protected override void OnTextChanged(string before)
        {
            // Typing leaves the cursor at the end; edits through EditableText place it themselves.
            SelectionStart = Length();
            base.OnTextChanged(before);
        }

        /// <summary>The editable text of the field: edits change the field's text and cursor.</summary>
        class Editable : Java.Lang.Object, IEditable
        {
            readonly EditText _owner;

            public Editable(EditText owner) => _owner = owner;

            public int Length() => _owner.Length();

            public char CharAt(int index) => _owner.Text[index];

            public IEditable Insert(int where, string text) => Replace(where, where, text);

            public IEditable Delete(int start, int end) => Replace(start, end, "");

            public void Clear() => Replace(0, Length(), "");

            /// <summary>
            /// Spans are dropped here. Android's Editable keeps them with the text.
            /// </summary>
            public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
            {
            }

            IEditable Replace(int start, int end, string text)
            {
                _owner.Text = _owner.Text.Substring(0, start) + text + _owner.Text.Substring(end);
                _owner.SelectionStart = start + text.Length;
                return this;
            }

            public override string ToString() => _owner.Text;
        }
    }

    public class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public class CompoundButton : Button
    {
        bool _checked;

        public CompoundButton(Context context)
            : base(context)
        {
        }

        public CompoundButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        /// <summary>A tap toggles the button, then raises Click.</summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            // Always reports the click as handled. Android returns what View.performClick
            // returned, which is false when no click listener is set.
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) => IsChecked = isChecked;

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context)
            : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context)
            : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public Drawable Drawable { get; private set; }

        public void SetImageResource(int resId) => Drawable = new Drawable(resId);

        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        public void SetImageLevel(int level)
        {
            // With no drawable, the level is dropped here. Android's ImageView keeps the level and
            // applies it to a drawable set later.
            if (Drawable != null)
            {
                Drawable.Level = level;
            }
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context)
            : base(context)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context)
            : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public class SeekBar : View
    {
        int _progress;

        public SeekBar(Context context)
            : base(context)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Lowering Max leaves a larger Progress as it is here. Android's setMax clamps the
        /// progress to the new maximum.
        /// </summary>
        public int Max { get; set; } = 100;

        public int Progress
        {
            get => _progress;
            set => SetProgress(value, false);
        }

        /// <summary>The user dragged the bar to the value.</summary>
        public void Drag(int progress) => SetProgress(progress, true);

        void SetProgress(int value, bool fromUser)
        {
            value = Math.Clamp(value, 0, Max);
            if (value != _progress)
            {
                _progress = value;
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, value, fromUser));
            }
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context)
            : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    /// <summary>A search field: its query text and input type.</summary>
    public class SearchView : LinearLayout
    {
        public SearchView(Context context)
            : base(context)
        {
        }

        public InputTypes InputType { get; private set; }

        public void SetInputType(InputTypes inputType) => InputType = inputType;
    }

    public enum LayoutRules
    {
        AlignParentTop = 10,
        CenterHorizontal = 14,
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context)
            : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            readonly List<LayoutRules> _rules = new List<LayoutRules>();

            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public void AddRule(LayoutRules verb) => _rules.Add(verb);
        }
    }

    /// <summary>The layout of android.R.layout.simple_list_item_2: two texts.</summary>
    public class TwoLineListItem : RelativeLayout
    {
        public TwoLineListItem(Context context)
            : base(context)
        {
        }
    }

    public interface IAdapter : Android.Runtime.IJavaObject
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);

        void RegisterDataSetObserver(Action observer);

        void UnregisterDataSetObserver(Action observer);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<Action> _observers = new List<Action>();

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void RegisterDataSetObserver(Action observer) => _observers.Add(observer);

        public void UnregisterDataSetObserver(Action observer) => _observers.Remove(observer);

        public void NotifyDataSetChanged()
        {
            foreach (var observer in _observers.ToList())
            {
                observer();
            }
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => null;
    }

    /// <summary>A view showing one item view per adapter item, refreshed when the adapter's data change.</summary>
    public abstract class AdapterView : ViewGroup
    {
        IAdapter _adapter;

        protected AdapterView(Context context)
            : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public IOnItemClickListener OnItemClickListener { get; set; }

        internal IAdapter RawAdapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(OnDataSetChanged);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(OnDataSetChanged);
                OnDataSetChanged();
            }
        }

        protected virtual void OnDataSetChanged()
        {
            var old = Enumerable.Range(0, ChildCount).Select(GetChildAt).ToList();
            RemoveAllViews();
            for (int i = 0; i < (_adapter?.Count ?? 0); i++)
            {
                AddView(_adapter.GetView(i, i < old.Count ? old[i] : null, this));
            }
        }

        /// <summary>Android lays the items out only when the view is first drawn: a lookup made while building the
        /// screen does not find views inside them.</summary>
        internal override View FindViewTraversal(int id) => id == Id ? this : null;

        /// <summary>A tap on the item at the position.</summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null && OnItemClickListener == null)
            {
                return false;
            }
            OnItemClickListener?.OnItemClick(this, view, position, id);
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public interface IOnItemClickListener : Android.Runtime.IJavaObject
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
                : base(parent, view, position, id)
            {
            }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context)
            : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public IListAdapter Adapter
        {
            get => (IListAdapter)RawAdapter;
            set => RawAdapter = value;
        }
    }

    /// <summary>A drop-down: shows its selected item's view; the device picks an item by position.</summary>
    public class Spinner : AdapterView
    {
        int _reported = -1;

        public Spinner(Context context)
            : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        public ISpinnerAdapter Adapter
        {
            get => (ISpinnerAdapter)RawAdapter;
            set => RawAdapter = value;
        }

        public int SelectedItemPosition { get; private set; } = -1;

        /// <summary>Selects the item; a position outside the items leaves the selection as it is.</summary>
        public void SetSelection(int position)
        {
            if (position >= 0 && position < (Adapter?.Count ?? 0))
            {
                SelectedItemPosition = position;
                CheckSelection();
            }
        }

        protected override void OnDataSetChanged()
        {
            base.OnDataSetChanged();
            CheckSelection();
        }

        /// <summary>As Spinner does on layout: keeps the selection within the items and reports a changed one.</summary>
        void CheckSelection()
        {
            int count = Adapter?.Count ?? 0;
            SelectedItemPosition = count == 0 ? -1 : Math.Clamp(SelectedItemPosition, 0, count - 1);
            UiThread.Post(() =>
            {
                int position = SelectedItemPosition;
                if (position == _reported)
                {
                    return;
                }
                _reported = position;
                if (position < 0)
                {
                    NothingSelected?.Invoke(this, new NothingSelectedEventArgs());
                }
                else
                {
                    ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(position), position, Adapter.GetItemId(position)));
                }
            });
        }
    }

    /// <summary>A list popup anchored to a view; while shown, the device shows its list and taps its items.</summary>
    public class ListPopupWindow : Java.Lang.Object
    {
        readonly ListView _list;
        DeviceDialog _dialog;

        public ListPopupWindow(Context context)
        {
            _list = new ListView(context);
            _list.ItemClick += (sender, args) => _listener?.OnItemClick(args.Parent, args.View, args.Position, args.Id);
        }

        AdapterView.IOnItemClickListener _listener;

        public View AnchorView { get; set; }

        public int Height { get; set; }

        public void SetAdapter(IListAdapter adapter) => _list.Adapter = adapter;

        public void SetOnItemClickListener(AdapterView.IOnItemClickListener clickListener) => _listener = clickListener;

        public void Show()
        {
            if (_dialog == null)
            {
                _dialog = new DeviceDialog { View = _list, Answered = _ => _dialog = null };
                DeviceScreen.Show(_dialog);
            }
        }

        public void Dismiss()
        {
            if (_dialog != null)
            {
                DeviceScreen.Answer(_dialog, null);
            }
        }
    }

    /// <summary>A popup menu: its items are the dialog's buttons; answering one taps it.</summary>
    public class PopupMenu : Java.Lang.Object
    {
        DeviceDialog _dialog;

        /// <summary>
        /// The context, anchor and gravity are ignored here. Android places the menu next to the
        /// anchor view.
        /// </summary>
        public PopupMenu(Context context, View anchor, GravityFlags gravity)
        {
        }

        public IMenu Menu { get; } = new Android.Views.Menu();

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public event EventHandler<DismissEventArgs> DismissEvent;

        public void Show()
        {
            var items = Enumerable.Range(0, Menu.Size()).Select(Menu.GetItem).ToList();
            _dialog = new DeviceDialog();
            _dialog.Buttons.AddRange(items.Select(i => i.TitleFormatted));
            _dialog.Answered = answer =>
            {
                var item = items.FirstOrDefault(i => i.TitleFormatted == answer);
                if (item != null && item.IsEnabled && !Android.Views.Menu.InvokeListener(item))
                {
                    MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(item));
                }
                _dialog = null;
                DismissEvent?.Invoke(this, new DismissEventArgs());
            };
            DeviceScreen.Show(_dialog);
        }

        public void Dismiss()
        {
            if (_dialog != null)
            {
                DeviceScreen.Answer(_dialog, null);
            }
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(IMenuItem item) => Item = item;

            public IMenuItem Item { get; }

            public bool Handled { get; set; }
        }

        public class DismissEventArgs : EventArgs
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;

        Toast(string text) => _text = text;

        /// <summary>
        /// The context and duration are ignored: the device screen gets only the text. Android
        /// shows the toast for a short or a long time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => DeviceScreen.Toast(_text);
    }
}
