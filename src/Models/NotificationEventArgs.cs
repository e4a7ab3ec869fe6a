/*
 * Event arguments that carry a notification title and message.
 */
using System;

namespace Zennelix.Models
{
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs() { }
       
        public string Title { get; set; }

        public string Message { get; set; }

    }
}
