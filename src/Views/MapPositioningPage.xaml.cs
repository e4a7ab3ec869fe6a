/*
 * Shows beacon markers on a workspace map image inside a scroll view and centres the view on the
 * markers one at a time. The view model is built from the constructor arguments and drives the
 * page through two messages: "AddPins" redraws every marker with its tooltip and optional count
 * label, and "Move" scrolls to the next marker. Markers are placed by percentages of the map
 * image's size. Both methods sort beacons by the same key, so markerIndex points at the same
 * marker in each. The view model's timer is stopped when the page disappears and restarted when it
 * reappears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Zennelix.ViewModels;
using Zennelix.Models;
using Zennelix.CustomControls;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPositioningPage : GenericPage
    {
        private MapPositioningViewModel vm;
        /// <summary>
        /// Index, in the sorted beacon list, of the next marker Move centres on; AddMaps resets it
        /// to 0 and leaves it at 1 after scrolling to the first marker.
        /// </summary>
        private int markerIndex;
        /// <summary>
        /// Set on the first disappearance, so OnAppearing restarts the timer only on a later
        /// showing and not on the first one.
        /// </summary>
        private bool left;

        public MapPositioningPage(CAN_Cantiere workspace, CMA_CantiereMappe map, List<BeaconMapClass> listBeaCurrent)
        {
            InitializeComponent();

            vm = new MapPositioningViewModel(workspace, map, listBeaCurrent);
            BindingContext = vm;

            // Passing vm as the source means only messages sent by this page's own view model are
            // handled.
            MessagingCenter.Subscribe<MapPositioningViewModel>(this, "AddPins", (sender) =>
            {
                AddMaps(sender);
            }, vm);

            MessagingCenter.Subscribe<MapPositioningViewModel>(this, "Move", (sender) =>
            {
                Move();
            }, vm);

            // The view model sends "AddPins" only when the beacons differ from the ones it was
            // given, so the markers shown on the previous page are drawn here once at the start.
            AddMaps(vm);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Shown again (e.g. after the app slept): the pins are read again, every 10 s.
            if (left) vm.timer.Change(200, 10000);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Not shown: the pins are no longer read.
            left = true;
            vm.timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            GC.Collect();
        }

        protected async void Move()
        {
            // Returning here also keeps the modulo below from dividing by zero.
            if (vm.listBeaCurrent.Count == 0)
                return;


            // The sort key matches the one in AddMaps, so the index walks the markers in the order
            // they were drawn and wraps to the first after the last.
            var beacon = vm.listBeaCurrent.OrderBy(x => x.Bea.BEA_Perc_X * x.Bea.BEA_Perc_X + x.Bea.BEA_Perc_X * x.Bea.BEA_Perc_Y).ToList()[markerIndex % vm.listBeaCurrent.Count];
            markerIndex = (markerIndex + 1) % vm.listBeaCurrent.Count;

            double posX = vm.MapWidth * beacon.Bea.BEA_Perc_X / 100;
            double posY = vm.MapHeight * beacon.Bea.BEA_Perc_Y / 100;
            // The scroll view's size is read here and captured for the main-thread callback.
            double scrollWidth = scroll.Width;
            double scrollHeight = scroll.Height;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Centres the marker, using the same 10 and 37 offsets the markers are drawn with,
                // and clamps at 0 and at the map size minus half the viewport. Example: MapWidth
                // 1000, viewport 400, posX 100 gives 100-10-200 = -110, clamped to 0; posX 900
                // gives 690, below the cap of 800, so 690 is used.
                double scrollPosX = Math.Max(0, Math.Min(posX - 10 - scrollWidth / 2, vm.MapWidth - scrollWidth / 2));
                double scrollPosY = Math.Max(0, Math.Min(posY - 37 - scrollHeight / 2, vm.MapHeight - scrollHeight / 2));

                await scroll.ScrollToAsync(scrollPosX, scrollPosY, true);
            });
        }

        protected async void AddMaps(MapPositioningViewModel sender)
        {
            try
            {
                var position = TooltipPosition.Top;
                var align = TooltipAlign.Center;

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Keeps the first child and removes everything an earlier call added, so
                    // markers don't pile up on a redraw.
                    while (relLayout.Children.Count() > 1)
                        relLayout.Children.RemoveAt(relLayout.Children.Count() - 1);
                });

                // With the index at 0, the first marker in the loop below triggers the initial
                // scroll.
                markerIndex = 0;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    foreach (var beaMap in sender.listBeaCurrent.OrderBy(x => x.Bea.BEA_Perc_X * x.Bea.BEA_Perc_X + x.Bea.BEA_Perc_X * x.Bea.BEA_Perc_Y))
                    {
                        var img = new Image
                        {
                            Source = beaMap.Icon,
                            HeightRequest = beaMap.Marker.MarkerHeight,
                            WidthRequest = beaMap.Marker.MarkerWidth
                        };

                        double posX = sender.MapWidth * beaMap.Bea.BEA_Perc_X / 100;
                        double posY = sender.MapHeight * beaMap.Bea.BEA_Perc_Y / 100;

                        relLayout.Children.Add(img,
                            Constraint.RelativeToView(photoWorkspace, (parent, view) =>
                            {
                                // The position is worked out again at every layout from the
                                // image's current size, so markers follow the map when it is
                                // resized.
                                var lato1 = view.Width * beaMap.Bea.BEA_Perc_X / 100;

                                // A marker within 150 units of the right edge gets a right-aligned
                                // tooltip. Example: width 1000 at 90 % gives 900, which is more
                                // than 850, so Right is set.
                                if (lato1 > view.Width - 150)
                                {
                                    align = TooltipAlign.Right;
                                    TooltipEffect.SetAlign(img, align);
                                }

                                return lato1 - 10;
                            }),
                            Constraint.RelativeToView(photoWorkspace, (parent, view) =>
                            {
                                return view.Height * beaMap.Bea.BEA_Perc_Y / 100 - 37;
                            }));

                        // A number is drawn on the marker only when it stands for more than one
                        // item.
                        if (beaMap.MccCount > 1)
                        {
                            var label = new Label
                            {
                                Text = beaMap.MccCount.ToString(),
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Color.Black
                            };

                            relLayout.Children.Add(label,
                                Constraint.RelativeToView(photoWorkspace, (parent, view) =>
                                {
                                    var lato1 = view.Width * beaMap.Bea.BEA_Perc_X / 100;

                                    if (lato1 > view.Width - 150)
                                    {
                                        align = TooltipAlign.Center;
                                    }

                                    return lato1 - 3;
                                }),
                                Constraint.RelativeToView(photoWorkspace, (parent, view) =>
                                {
                                    return view.Height * beaMap.Bea.BEA_Perc_Y / 100 - 34;
                                }));
                        }

                        TooltipEffect.SetPosition(img, position);
                        // The align value is read here once per marker, before layout; a marker near
                        // the right edge is set to Right by its layout callback, which runs later.
                        TooltipEffect.SetAlign(img, align);
                        TooltipEffect.SetBackgroundColor(img, Color.White);
                        TooltipEffect.SetTextColor(img, Color.Black);
                        TooltipEffect.SetText(img, beaMap.Description);
                        TooltipEffect.SetHasTooltip(img, true);

                        // Only the first marker drawn scrolls the view; the index then moves on so
                        // Move continues from the second marker.
                        if (markerIndex == 0)
                        {
                            double scrollWidth = scroll.Width;
                            double scrollHeight = scroll.Height;

                            double scrollPosX = Math.Max(0, Math.Min(posX - 10 - scrollWidth / 2, sender.MapWidth - scrollWidth / 2));
                            double scrollPosY = Math.Max(0, Math.Min(posY - 37 - scrollHeight / 2, sender.MapHeight - scrollHeight / 2));

                            await scroll.ScrollToAsync(scrollPosX, scrollPosY, true);
                            markerIndex++;
                        }
                    }
                });
            }
            catch (Exception)
            {
            }
        }
    }
}
