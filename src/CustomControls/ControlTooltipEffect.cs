/*
 * Routing effect that resolves to the platform effect registered as "CrossGeeks.TooltipEffect".
 */
using Xamarin.Forms;

namespace Zennelix.CustomControls
{
    internal class ControlTooltipEffect : RoutingEffect
    {
        public ControlTooltipEffect() : base("CrossGeeks.TooltipEffect")
        {
        }
    }
}
