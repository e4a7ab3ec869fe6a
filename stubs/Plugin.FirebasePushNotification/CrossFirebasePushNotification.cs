// Stand-in for the Plugin.FirebasePushNotification package: tokens and push messages come from the phone stand-in.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) { Token = token; }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }

        public IDictionary<string, object> Data { get; }
    }

    public class CrossFirebasePushNotification
    {
        public static CrossFirebasePushNotification Current { get; } = new CrossFirebasePushNotification();

        EventHandler<FirebasePushNotificationTokenEventArgs> tokenRefresh;
        bool tokenGiven;

        /// <summary>The first subscriber hears a freshly generated registration token, as after a first app start.</summary>
        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh
        {
            add
            {
                tokenRefresh += value;
                if (!tokenGiven)
                {
                    tokenGiven = true;
                    Task.Run(() => RaiseTokenRefresh(Guid.NewGuid().ToString("N")));
                }
            }
            remove { tokenRefresh -= value; }
        }

        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        /// <summary>Hook for the phone stand-in: the push service hands out a new token.</summary>
        public void RaiseTokenRefresh(string token) => tokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));

        /// <summary>Hook for the phone stand-in: a push message arrives.</summary>
        public void RaiseNotificationReceived(IDictionary<string, object> data) => OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
    }
}
