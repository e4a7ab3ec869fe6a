/*
 * Declares attached bindable properties that describe a tooltip on any bindable object, each with
 * a default value. Only the HasTooltip property has a change handler. That handler is the single
 * place where a ControlTooltipEffect instance is attached to or detached from a view. Text,
 * colours, position and alignment are stored on the view itself. Setting them alone does nothing
 * visible until HasTooltip becomes true.
 */
using System.Linq;
using Xamarin.Forms;

namespace Zennelix.CustomControls
{
    /// <summary>
    /// Attached properties of a view's tooltip. HasTooltip true adds a ControlTooltipEffect to the
    /// view's Effects and false removes it; the platform effect reads the other properties.
    /// </summary>
    public static class TooltipEffect
    {
        #region Properties

        /// <summary>
        /// Defaults to false, so a view gets no effect until HasTooltip is explicitly set to true.
        /// </summary>
        public static readonly BindableProperty HasTooltipProperty =
            BindableProperty.CreateAttached("HasTooltip", typeof(bool), typeof(TooltipEffect), false, propertyChanged: OnHasTooltipChanged);

        /// <summary>
        /// Defaults: empty text, white text on black, placed at Bottom and aligned Center.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.CreateAttached("Text", typeof(string), typeof(TooltipEffect), string.Empty);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.CreateAttached("TextColor", typeof(Color), typeof(TooltipEffect), Color.White);

        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(TooltipEffect), Color.Black);

        public static readonly BindableProperty PositionProperty =
            BindableProperty.CreateAttached("Position", typeof(TooltipPosition), typeof(TooltipEffect), TooltipPosition.Bottom);

        public static readonly BindableProperty AlignProperty =
            BindableProperty.CreateAttached("Align", typeof(TooltipAlign), typeof(TooltipEffect), TooltipAlign.Center);

        #endregion

        #region Get/Set

        /// <summary>
        /// Returns false for a view on which HasTooltip was never set, because that is the
        /// registered default.
        /// </summary>
        public static bool GetHasTooltip(BindableObject view) => (bool)view.GetValue(HasTooltipProperty);
        public static void SetHasTooltip(BindableObject view, bool value) => view.SetValue(HasTooltipProperty, value);

        public static string GetText(BindableObject view) => (string)view.GetValue(TextProperty);
        public static void SetText(BindableObject view, string value) => view.SetValue(TextProperty, value);

        public static void SetTextColor(BindableObject view, Color value) => view.SetValue(TextColorProperty, value);

        public static void SetBackgroundColor(BindableObject view, Color value) => view.SetValue(BackgroundColorProperty, value);

        public static void SetPosition(BindableObject view, TooltipPosition value) => view.SetValue(PositionProperty, value);

        public static void SetAlign(BindableObject view, TooltipAlign value) => view.SetValue(AlignProperty, value);

        #endregion

        /// <summary>
        /// Bindable properties call this only when the value actually changes. Setting true twice
        /// therefore adds one effect, not two.
        /// </summary>
        static void OnHasTooltipChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Bindable objects that are not Views have no Effects collection, so the flag is
            // stored on them but has no effect.
            if (!(bindable is View view))
                return;

            if ((bool)newValue)
            {
                view.Effects.Add(new ControlTooltipEffect());
            }
            else
            {
                // Removes only the first ControlTooltipEffect found. If none is present, nothing
                // happens.
                var toRemove = view.Effects.FirstOrDefault(e => e is ControlTooltipEffect);
                if (toRemove != null)
                    view.Effects.Remove(toRemove);
            }
        }
    }
}
