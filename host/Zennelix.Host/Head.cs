// The head for this machine, standing where the Android head would: starts Forms on the phone stand-in, registers
// the app's platform services and runs the app, driven by typed commands on stdin.
using System;
using System.IO;
using Headless;
using Xamarin.Forms;
using Zennelix.CustomControls;
using Zennelix.Interface;

namespace Zennelix.Host
{
    public static class Head
    {
        /// <summary>Starts the app on a new phone that prints to <paramref name="output"/>; the calling thread becomes the UI thread.</summary>
        public static Phone Start(TextWriter output)
        {
            var phone = new Phone(output);
            var data = Path.GetFullPath(Environment.GetEnvironmentVariable("ZENNELIX_DATA") ?? "zennelix-data");
            Directory.CreateDirectory(data);
            DependencyService.RegisterSingleton<IDatabaseConnection>(new DatabaseConnection(Path.Combine(data, "zennelix.db3")));
            DependencyService.RegisterSingleton<IFileManager>(new FileManager(data));
            DependencyService.Register<IImageManager, ImageManager>();
            DependencyService.Register<INotificationManager, NotificationManager>();
            DependencyService.Register<IBLEUtil, BLEUtil>();
            App.IP = Environment.GetEnvironmentVariable("ZENNELIX_BOARD_IP") ?? "127.0.0.1";
            App.PORT = int.Parse(Environment.GetEnvironmentVariable("ZENNELIX_BOARD_PORT") ?? "5555");
            App.initializeApp();
            // What the platform's tooltip effect shows next to a view.
            Phone.Tooltip = element => TooltipEffect.GetHasTooltip(element) ? TooltipEffect.GetText(element) : null;
            phone.Start(() =>
            {
                var serverUrl = Environment.GetEnvironmentVariable("ZENNELIX_SERVER_URL");
                // A later start calls the server inside new App() (LoadingPage), and the API client keeps the address
                // it is made with: so it is made here, with the setting, before the App reads config.json.
                if (!string.IsNullOrEmpty(serverUrl))
                {
                    Connection.urlAPI = serverUrl;
                    _ = API.Instance;
                }
                var app = new App();
                if (!string.IsNullOrEmpty(serverUrl))
                    Connection.urlAPI = serverUrl;
                return app;
            });
            return phone;
        }

        public static void Main() => Start(Console.Out).Loop(Console.In);
    }
}
