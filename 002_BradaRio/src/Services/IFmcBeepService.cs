/*
 * Declares one synchronous, parameterless Beep method with internal visibility.
 */
namespace BradaRio.Services
{
    internal interface IFmcBeepService
    {
        void Beep();
    }
}
