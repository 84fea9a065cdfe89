/*
 * Turns an Android menu item click into a .NET Click event, passing the item as the sender.
 */
using Android.Views;
using System;

namespace BradaRio.Utilities
{
    public class GenericMenuItemOnMenuItemClickListener : Java.Lang.Object, IMenuItemOnMenuItemClickListener
    {
        public event EventHandler Click;

        public bool OnMenuItemClick(IMenuItem item)
        {
            this.Click?.Invoke(item, EventArgs.Empty);
            // Returning true reports the click as handled to Android.
            return true;
        }
    }
}
