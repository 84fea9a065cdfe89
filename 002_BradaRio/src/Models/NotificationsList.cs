/*
 * Holds notification ids as a plain long array named Notifications.
 */
namespace BradaRio.Models
{
    public class NotificationsList
    {
        public long[] Notifications { get; set; }
    }
}
