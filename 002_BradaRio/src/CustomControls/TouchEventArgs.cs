/*
 * Event arguments carrying the TouchAction of a touch, settable after construction.
 */
using System;

namespace BradaRio.CustomControls
{
    public class TouchEventArgs : EventArgs
    {
        public TouchEventArgs(TouchAction action)
        {
            Action = action;
        }

        public TouchAction Action { get; set; }
    }
}
