/*
 * Shows a machine's position as a marker on a workspace picture. The constructor builds the view
 * model and subscribes to its "AddPins" message. Each message runs AddMaps, which replaces the
 * previous marker, places the new one at percentages of the picture's size, gives it a tooltip
 * and, when the view model's zoom flag is set, scrolls to it. Leaving the page stops the view
 * model's timer, and coming back restarts it.
 */
using System;
using System.Linq;

using Zennelix.Models;
using Zennelix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Zennelix.CustomControls;
using System.Net.NetworkInformation;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPositioningPage : GenericPage
    {
        DetailPositioningViewModel vm;
        /// <summary>
        /// Set once the page has disappeared, so OnAppearing restarts only a timer that this page
        /// stopped.
        /// </summary>
        bool left;
        public DetailPositioningPage(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            InitializeComponent();
            vm = new DetailPositioningViewModel(machine, modello);
            BindingContext = vm;
            // Every "AddPins" message from this page's view model redraws the marker.
            MessagingCenter.Subscribe<DetailPositioningViewModel>(this, "AddPins", (s) => AddMaps(s), vm);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Shown again (e.g. after the app slept): the position is read again, every 10 s.
            if (left) vm.timer.Change(0, 10000);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Not shown: the position is no longer read.
            left = true;
            vm.timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

            GC.Collect();
        }

        protected async void AddMaps(DetailPositioningViewModel sender)
        {
            try
            {
                var img = new Image()
                {
                    Source = sender.bea.Icon,
                    HeightRequest = sender.bea.Marker.MarkerHeight,
                    WidthRequest = sender.bea.Marker.MarkerWidth
                };

                var tool = TooltipPosition.Top;
                var align = TooltipAlign.Left;

                // First estimate from the view model's map size, e.g. MapWidth 1000 and BEA_Perc_X
                // 40 give 400. The x constraint below overwrites it with photoWorkspace's real
                // width when it runs.
                var posX = sender.MapWidth * sender.bea.Bea.BEA_Perc_X / 100;
                var posY = sender.MapHeight * sender.bea.Bea.BEA_Perc_Y / 100;
                var ind = relLayout.Children.Count();
                // Layout changes run on the main thread, and only the first child of relLayout is
                // kept.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The marker of the previous message goes, so only the machine's current place shows.
                    while (relLayout.Children.Count() > 1)
                        relLayout.Children.RemoveAt(relLayout.Children.Count() - 1);
                    // Both constraints are recomputed from photoWorkspace's laid-out size, so the
                    // marker follows the picture when it is resized.
                    relLayout.Children.Add(img,
                        Constraint.RelativeToView(photoWorkspace, (parent, view) =>
                        {
                            posX = view.Width * sender.bea.Bea.BEA_Perc_X / 100;
                            var res = view.Width * sender.bea.Bea.BEA_Perc_X / 100;
                            // Near the right edge the tooltip is aligned right. With width 800 and
                            // BEA_Perc_X 90, res is 720, which is above 650, so align becomes
                            // Right and x is 710.
                            if (res > view.Width - 150)
                            {
                                align = TooltipAlign.Right;
                                TooltipEffect.SetAlign(img, align);
                            }
                            return res - 10;
                        }),
                        Constraint.RelativeToView(photoWorkspace, (parent, view) =>
                        {
                            posY = view.Height * sender.bea.Bea.BEA_Perc_Y / 100;
                            return view.Height * sender.bea.Bea.BEA_Perc_Y / 100 - 37;
                        }));
                });
                if (sender.zoom)
                {
                    var scrollWidth = scroll.Width;
                    var scrollHeight = scroll.Height;

                    // The scroll offset centres the marker, clamped between 0 and map size minus
                    // half the visible size. For example, posX 400, scroll width 300 and MapWidth
                    // 1000 give min(240, 850) = 240.
                    var scrollx = Math.Max(0, Math.Min(posX - 10 - scrollWidth / 2, sender.MapWidth - scrollWidth / 2));
                    var scrolly = Math.Max(0, Math.Min(posY - 37 - scrollHeight / 2, sender.MapHeight - scrollHeight / 2));
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            await scroll.ScrollToAsync(scrollx, scrolly, true);
                        }
                        catch (Exception)
                        {

                        }
                    });
                }

                // The tooltip shows above the icon. Each "(" in the description starts a new line,
                // so "Press (A1)" shows on two lines.
                TooltipEffect.SetPosition(img, tool);
                TooltipEffect.SetAlign(img, align);
                TooltipEffect.SetBackgroundColor(img, Color.White);
                TooltipEffect.SetTextColor(img, Color.Black);
                TooltipEffect.SetText(img, sender.bea.Description.Replace("(", "\n("));
                TooltipEffect.SetHasTooltip(img, true);
            }
            catch (Exception)
            {
            }
        }
    }
}
