/*
 * Supplies a fixed palette of half-transparent WPF colors and matching solid brushes.
 */
using System.Windows.Media;

namespace SccmManager.Loader.Model
{
    public static class DevExpressColors
    {
        /// <summary>
        /// Alpha 127 out of 255 makes each color roughly half opaque, so it tints rather than
        /// covers what lies beneath.
        /// </summary>
        public static Color Red => Color.FromArgb(127, 208, 77, 47);
        public static Color Green => Color.FromArgb(127, 77, 174, 137);
        public static Color Blue => Color.FromArgb(127, 55, 122, 181);
        public static Color Yellow => Color.FromArgb(127, 238, 183, 100);
        public static Color Grey => Color.FromArgb(127, 200, 200, 200);

        /// <summary>
        /// Each read builds a new brush through GetBrush, so callers never share one instance.
        /// </summary>
        public static SolidColorBrush RedBrush => GetBrush(Red);
        public static SolidColorBrush GreenBrush => GetBrush(Green);
        public static SolidColorBrush BlueBrush => GetBrush(Blue);
        public static SolidColorBrush YellowBrush => GetBrush(Yellow);
        public static SolidColorBrush GreyBrush => GetBrush(Grey);

        public static SolidColorBrush GetBrush(Color color)
        {
            return new SolidColorBrush(color);
        }

    }
}
