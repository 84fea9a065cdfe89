/*
 * Supplies pages to a fragment pager from three lists of fragments, titles and icon resource ids
 * that are kept aligned by index. Each add or remove changes all three lists together and then
 * notifies the pager, which reads Count, GetItem and the page title by position.
 */
using Android.Text;
using Android.Content;
using AndroidX.Fragment.App;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace BradaRio.Utilities
{
	public class GenericFragmentPagerAdapter : FragmentPagerAdapter
	{
		/// <summary>
		/// The three lists must keep equal length and order; a single position indexes all of them.
		/// </summary>
		private readonly IList<AndroidX.Fragment.App.Fragment> _fragments;
		private readonly IList<string> _labels;
		private readonly IList<int> _icons;
		private Context _context;
		

		public GenericFragmentPagerAdapter(Context ctx, FragmentManager fm) : base(fm)
		{
			this._context = ctx;
			this._fragments = new List<AndroidX.Fragment.App.Fragment>();
			this._labels = new List<string>();
			this._icons = new List<int>();
		}

		public void AddFragment(AndroidX.Fragment.App.Fragment fragment, string name, int iconResource)
		{
			this._fragments.Add(fragment);
			this._labels.Add(name);
			this._icons.Add(iconResource);
			this.NotifyDataSetChanged();
		}

		public void RemoveFragment(AndroidX.Fragment.App.Fragment fragment)
		{
			int index = this._fragments.IndexOf(fragment);
			// IndexOf returns -1 for a fragment that was never added, and RemoveAt then throws, so
			// the fragment must be present.
			this._fragments.RemoveAt(index);
			this._labels.RemoveAt(index);
			this._icons.RemoveAt(index);

			this.NotifyDataSetChanged();
		}

		public void RemoveFragmentsWhere(System.Func<AndroidX.Fragment.App.Fragment, bool> expression)
		{
			// The matches are copied with ToList before any removal, so the list is not changed
			// while the query still enumerates it.
			List<AndroidX.Fragment.App.Fragment> removeFragments = this._fragments.Where(expression).ToList();
			foreach (AndroidX.Fragment.App.Fragment f in removeFragments)
			{
				this.RemoveFragment(f);
			}
		}

		public override int Count => this._fragments.Count;

		public override AndroidX.Fragment.App.Fragment GetItem(int position)
		{
			return this._fragments[position];
		}

		public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
		{
			return new SpannableString(this._labels[position]);
		}

		/// <summary>
		/// Unlike the overrides, this is not called by the pager itself.
		/// </summary>
		public int GetIcon(int position)
		{
			return this._icons[position];
		}
	}
}
