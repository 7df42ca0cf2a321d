/*
 * Defines an attached property that lets XAML attach an image to any element, intended for toggle
 * buttons. The static getter and setter read and write that value directly on the target object,
 * and the default value is null.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace LanmeRex.UI.AttachedProperties
{
    public class ToggleButtonImageSource
    {
        /// <summary>
        /// Registered as an attached property, so XAML can set it on an element of any type, not
        /// only on this class.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonImageProperty =
            DependencyProperty.RegisterAttached("ToggleButtonImage",
            typeof(ImageSource), typeof(ToggleButtonImageSource),
            new PropertyMetadata(null));

        public static ImageSource GetToggleButtonImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ToggleButtonImageProperty);
        }

        public static void SetToggleButtonImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ToggleButtonImageProperty, value);
        }
    }
}
