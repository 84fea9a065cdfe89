/*
 * Lets shared code ask the platform layer to open either of two screens.
 */
namespace BradaRio.Services
{
    interface INativeNavigation
    {
        void OpenFindMyCow();
        void OpenMain();
    }
}
