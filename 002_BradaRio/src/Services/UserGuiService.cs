/*
 * Shows a short toast message through the shared Acr.UserDialogs instance.
 */
using Acr.UserDialogs;

namespace BradaRio.Services
{
    public class UserGuiService : IUserGuiService
    {
        public void Toast(string message)
        {
            UserDialogs.Instance.Toast(message);
        }
    }
}
