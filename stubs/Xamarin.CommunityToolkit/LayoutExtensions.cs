// Stand-in for Xamarin.CommunityToolkit's LayoutExtensions (Xamarin.CommunityToolkit.UI.Views).
using System.Collections.Generic;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public static class LayoutExtensions
    {
        /// <summary>The layout's children in layout order, for any layout (StackLayout, ScrollView, RelativeLayout…).</summary>
        public static IReadOnlyList<Element> GetChildren(this ILayoutController source) => source.Children;
    }
}
