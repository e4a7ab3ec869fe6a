/*
 * Shows a workspace's maps in a carousel and draws beacon markers on the visible map at positions
 * stored as percentages of the map image. The constructor builds the view model from the workspace
 * and listens for its "AddPinsWorkspace" message, which triggers AddPins. AddPins clears the
 * previous markers, then adds an icon, an optional count label and a tooltip for each beacon of
 * the current map. Appearing and disappearing start and stop the view model's timer.
 */
using System;
using System.Threading;
using Xamarin.Forms;
using Zennelix.ViewModels;
using Zennelix.Models;
using System.Threading.Tasks;
using System.Linq;
using Zennelix.CustomControls;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;

namespace Zennelix.Views
{
    public partial class WorkspacePositioningPage : GenericPage
    {
        public WorkspacePositioningPage(CAN_Cantiere workspace)
        {
            InitializeComponent();

            this.BindingContext = new WorkspacePositioningPageViewModel(workspace);

            // This page's view model sends this message when pins must be redrawn for the current map.
            MessagingCenter.Subscribe<WorkspacePositioningPageViewModel>(this, "AddPinsWorkspace", (sender) =>
            {
                AddPins(sender);
            }, (WorkspacePositioningPageViewModel)BindingContext);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Shown again, e.g. back from the full-size map: the pins are refreshed every 10 s again.
            ((WorkspacePositioningPageViewModel)BindingContext).timer.Change(10000, 10000);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Covered by the full-size map, which reads its own pins, or left: the refresh stops.
            ((WorkspacePositioningPageViewModel)BindingContext).timer.Change(Timeout.Infinite, Timeout.Infinite);
            GC.Collect();
        }

        protected void AddMaps(WorkspacePositioningPageViewModel sender)
        {
            var scroll = ((ScrollView)((StackLayout)((StackLayout)carousel.VisibleViews[0]).GetChildren()[1]).GetChildren()[0]).GetChildren()[0];
        }

        protected async void AddPins(WorkspacePositioningPageViewModel sender)
        {
            var position = TooltipPosition.Top;
            var align = TooltipAlign.Center;
            try
            {
                // The casts expect this layout in the visible carousel item: a StackLayout whose
                // second child is a StackLayout, whose first child is a ScrollView holding a
                // RelativeLayout with the map image first. Any other shape throws, and the catch
                // at the end ends the redraw.
                var scroll = (ScrollView)((StackLayout)((StackLayout)carousel.VisibleViews[0]).GetChildren()[1]).GetChildren()[0];
                var relLayout = (RelativeLayout)scroll.GetChildren()[0];
                var workspacePhoto = (Image)relLayout.GetChildren()[0];

                Device.BeginInvokeOnMainThread(() => {
                    // Keeps only child 0, the map image, so old icons and count labels are removed
                    // while the photo stays.
                    while (relLayout.Children.Count() > 1)
                    {
                        relLayout.Children.RemoveAt(relLayout.Children.Count() - 1);
                    }
                });
                // The pause separates the clearing from the redraw, which are both queued on the
                // main thread.
                await Task.Delay(200);
                Device.BeginInvokeOnMainThread(async () => {
                    int i = 0;
                    foreach (var bea in sender.ListaMaps[sender.Position].BEA_Beacon.Distinct())//trovati i beacon associati alla mappa corrente
                    {
                        //dalla lista completa dei beacon, si prende quello con lo stesso id dell'altra lista
                        var current = sender.listBea.Where(x => x.Bea.BEA_Id == bea.BEA_Id).FirstOrDefault();
                        var image = new Image { Source = current.Icon };
                        image.HeightRequest = current.Marker.MarkerHeight;
                        image.WidthRequest = current.Marker.MarkerWidth;

                        // These map-space coordinates are used only for the first scroll below.
                        // For example, a map 2000 wide with BEA_Perc_X 25 gives coordX 500.
                        double coordX = sender.ListaMaps[sender.Position].Width * bea.BEA_Perc_X / 100;
                        double coordY = sender.ListaMaps[sender.Position].Height * bea.BEA_Perc_Y / 100;

                        // The constraints are recomputed from the image's laid-out size on each
                        // layout pass, so a marker stays on its point. For example, with width 800
                        // and 25%, posX is 200 and the icon's left edge is at 190.
                        relLayout.Children.Add(image,
                          Constraint.RelativeToView(workspacePhoto, (parent, view) => {
                              double posX = view.Width * bea.BEA_Perc_X / 100;
                              if (posX > view.Width - 150)
                              {
                                  align = TooltipAlign.Center;
                              }
                              return posX - 10;
                          }),
                          Constraint.RelativeToView(workspacePhoto, (parent, view) => {
                              double posY = view.Height * bea.BEA_Perc_Y / 100;
                              return  posY - 37;
                          }));


                        // A count label is drawn only when more than one item shares the beacon.
                        // Its offsets of -3 and -34 place it over the icon.
                        if(current.MccCount > 1)
                        {
                            var label = new Label
                            {
                                Text = current.MccCount.ToString(),
									FontSize = 14,
									FontAttributes = FontAttributes.Bold
							};                               
                            relLayout.Children.Add(label,
                  Constraint.RelativeToView(workspacePhoto, (parent, view) => {
                      double posX = view.Width * bea.BEA_Perc_X / 100;
                      if (posX > view.Width - 150)
                      {
                          align = TooltipAlign.Center;
                      }
                      return posX - 3;
                  }),
                  Constraint.RelativeToView(workspacePhoto, (parent, view) => {
                      double posY = view.Height * bea.BEA_Perc_Y / 100;
                      return posY - 34;
                  }));


                            // The label sits on top of the icon, so it gets the same tooltip text.
                            TooltipEffect.SetPosition(label, position);
                            TooltipEffect.SetAlign(label, align);
                            TooltipEffect.SetBackgroundColor(label, Color.White);
                            TooltipEffect.SetTextColor(label, Color.Black);
                            TooltipEffect.SetText(label, current.Description);
                            TooltipEffect.SetHasTooltip(label, true);
                        }

                        TooltipEffect.SetPosition(image, position);
                        TooltipEffect.SetAlign(image, align);
                        TooltipEffect.SetBackgroundColor(image, Color.White);
                        TooltipEffect.SetTextColor(image, Color.Black);
                        TooltipEffect.SetText(image, current.Description);
                        TooltipEffect.SetHasTooltip(image, true);

                        if (i == 0 && sender.ListaMaps[sender.Position].Zoom)//l'ordine è importante perche una volta applicato il tooltip nessun tap/click passa più perche sopra passa il blocco.
                        {
                            // Only the first beacon, and only on maps with Zoom set, scrolls the
                            // view to centre on its marker.
                            double width = scroll.Width;
                            double height = scroll.Height;
                            // Worked example: coordX 500 and scroll width 400 give 500 - 10 - 200
                            // = 290. The upper bound is 2000 - 200 = 1800 and the lower bound is
                            // 0, so x is 290.
                            var x = Math.Max(0, Math.Min((coordX - 10) - width / 2, sender.ListaMaps[sender.Position].Width - width / 2));
                            var y = Math.Max(0, Math.Min((coordY - 37) - height / 2, sender.ListaMaps[sender.Position].Height - height / 2));

                            await scroll.ScrollToAsync(x, y, true);
                            // i grows only here, so the view scrolls at most once per redraw.
                            i++;
                        }

                    }
                });
            }
            catch (Exception e)
            {
            }
        }        
    }
}
