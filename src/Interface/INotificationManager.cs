/*
 * Declares notification handling: an initialize step, sending with an optional time, receiving,
 * and a NotificationReceived event.
 */
using System;

namespace Zennelix.Interface
{
    public interface INotificationManager
    {
        event EventHandler NotificationReceived;
        void Initialize();
        void SendNotification(string title, string message, DateTime? notifyTime = null);
        void ReceiveNotification(string title, string message);
    }
}
