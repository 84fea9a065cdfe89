/*
 * Lets shared code show a short toast message through the platform UI.
 */
namespace BradaRio.Services
{
    public interface IUserGuiService
    {
        void Toast(string message);
    }
}
