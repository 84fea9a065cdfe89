/*
 * Contract for a host that can swap the fragment it displays for a given one.
 */
using AndroidX.Fragment.App;

namespace BradaRio.Activities
{
    public interface IReplacesFragment
    {
        void ReplaceFragment(Fragment newFragment);
    }
}
