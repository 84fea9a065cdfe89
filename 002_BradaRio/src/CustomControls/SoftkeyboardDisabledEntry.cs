/*
 * An Entry subclass that declares no members of its own.
 */
using Xamarin.Forms;

namespace BradaRio.CustomControls
{
    public class SoftkeyboardDisabledEntry : Entry
    {
    }
}
