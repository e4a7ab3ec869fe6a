// Stand-in for Xamarin.Essentials' Launcher (the one Essentials call the app makes): the URI goes to the phone stand-in.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>The phone stand-in subscribes and shows the URI the app opens.</summary>
        public static event Action<Uri> Opened;

        public static Task OpenAsync(Uri uri)
        {
            Opened?.Invoke(uri);
            return Task.CompletedTask;
        }
    }
}
