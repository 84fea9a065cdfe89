/*
 * A list row built in code: it inflates list_item_fmc_row, adds it as its single child and exposes
 * write-only text setters, an icon and seven colored blocks. Each block gets its own
 * GradientDrawable in Initialize, so later color changes only restyle that drawable and no view
 * lookup is repeated.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace BradaRio.Activities
{
	public class FindMyCowRowView : FrameLayout
	{
		private TextView _text;
		private TextView _reason;
		private TextView _text2;
		private ImageView _image;
		private View _block1;
		private View _block2;
		private View _block3;
		private View _block4;
		private View _block5;
		private View _block6;
		private View _block7;

		private int _imageLevel;

		private readonly GradientDrawable _block1Background = new GradientDrawable();
		private readonly GradientDrawable _block2Background = new GradientDrawable();
		private readonly GradientDrawable _block3Background = new GradientDrawable();
		private readonly GradientDrawable _block4Background = new GradientDrawable();
		private readonly GradientDrawable _block5Background = new GradientDrawable();
		private readonly GradientDrawable _block6Background = new GradientDrawable();
		private readonly GradientDrawable _block7Background = new GradientDrawable();

		public FindMyCowRowView(Context context) : base(context)
		{
			Initialize();
		}

		private void Initialize()
		{
			// Full width and as tall as its content, matching a row in a vertical list.
			LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

			var inflater = (LayoutInflater)Context.GetSystemService("layout_inflater");

			// Inflated unattached, then added by AddView at the end; lookups before that work
			// because they search the inflated tree directly.
			var view = inflater.Inflate(Resource.Layout.list_item_fmc_row, this, false);

			_text = view.FindViewById<TextView>(Resource.Id.FmcRowTextView);
			_reason = view.FindViewById<TextView>(Resource.Id.FindMyCowSendSpinnerReason);
			_text2 = view.FindViewById<TextView>(Resource.Id.FmcRowTextView2); 
			_image = view.FindViewById<ImageView>(Resource.Id.FmcRowIconImageView);
			_block1 = view.FindViewById<View>(Resource.Id.Block1);
			_block2 = view.FindViewById<View>(Resource.Id.Block2);
			_block3 = view.FindViewById<View>(Resource.Id.Block3);
			_block4 = view.FindViewById<View>(Resource.Id.Block4);
			_block5 = view.FindViewById<View>(Resource.Id.Block5);
			_block6 = view.FindViewById<View>(Resource.Id.Block6);
			_block7 = view.FindViewById<View>(Resource.Id.Block7);

			// Each block holds its own drawable instance, so recoloring one block never affects
			// another or another row.
			_block1.Background = _block1Background;
			_block2.Background = _block2Background;
			_block3.Background = _block3Background;
			_block4.Background = _block4Background;
			_block5.Background = _block5Background;
			_block6.Background = _block6Background;
			_block7.Background = _block7Background;

			AddView(view);
		}

		public string Block1BackgroundColor
		{
			set => SetBackgroundColor(_block1Background, value);
		}

		public string Block2BackgroundColor
		{
			set => SetBackgroundColor(_block2Background, value);
		}

		public string Block3BackgroundColor
		{
			set => SetBackgroundColor(_block3Background, value);
		}

		public string Block4BackgroundColor
		{
			set => SetBackgroundColor(_block4Background, value);
		}

		public string Block5BackgroundColor
		{
			set => SetBackgroundColor(_block5Background, value);
		}

		public string Block6BackgroundColor
		{
			set => SetBackgroundColor(_block6Background, value);
		}

		public string Block7BackgroundColor
		{
			set => SetBackgroundColor(_block7Background, value);
		}

		/// <summary>
		/// Fills the block with the parsed color and draws a one-pixel black border. The exact
		/// string "#00000000", fully transparent, gets a zero-width border so an empty block is
		/// invisible; a transparent value written any other way still gets the border.
		/// </summary>
		private static void SetBackgroundColor(GradientDrawable blockBackground, string color)
		{
			blockBackground.SetColor((int)Color.ParseColor(color));
			blockBackground.SetStroke(color == "#00000000" ? 0 : 1, Color.Black);
			// Asks the drawable to redraw so the new fill and stroke appear without relaying out
			// the row.
			blockBackground.InvalidateSelf();
		}

		public string Text
		{
			set => _text.Text = value;
		}

		public string Reason
		{
			set => _reason.Text = value;
		}

		public string Text2
		{
			set => _text2.Text = value;
		}

		/// <summary>
		/// The only readable member: it returns whatever drawable the icon now holds.
		/// </summary>
		public Drawable Image
		{
			get => _image.Drawable;
			set => _image.SetImageDrawable(value);
		}

		/// <summary>
		/// The level is only passed on when it differs from the cached one. The cache starts at 0,
		/// so setting 0 on a new row never reaches the image view.
		/// </summary>
		public int ImageLevel
		{
			set
			{
				if (_imageLevel != value)
				{
					_imageLevel = value;
					_image.SetImageLevel(value);
				}
			}
		}
	}
}
