/*
 * Adds an attached IsFocused property so a binding can move keyboard focus: when the value changes
 * to true, the element calls Focus(). Setting false does nothing, and the callback runs only on a
 * change, so the value must return to false before another true can refocus.
 */
using System.Windows;

namespace Lornetec.CompareTool.CustomControls
{
    public static class FocusExtension
    {
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusExtension),
                new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Throws InvalidCastException if the property is set on a DependencyObject that is not
            // a UIElement.
            var uie = (UIElement) d;
            if ((bool) e.NewValue) uie.Focus();
        }
    }
}
