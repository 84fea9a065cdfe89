/*
 * AndroidX ViewModel holding an untyped view model reference, so the reference outlives
 * configuration changes of its owner.
 */
using AndroidX.Lifecycle;

namespace BradaRio.Activities
{
    public class ViewModelHolder : ViewModel
    {
        public object ViewModel { get; set; }
    }
}
