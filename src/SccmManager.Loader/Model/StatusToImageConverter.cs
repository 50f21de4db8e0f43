/*
 * Turns a status value into one of four preloaded images for WPF data binding; unknown statuses
 * yield no image.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace SccmManager.Loader.Model
{
    public class StatusToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Matching uses ToString and is case-sensitive; a null value or any text other than
            // the four names falls to the default and returns null.
            switch (value?.ToString())
            {
                case "Running":
                    return RunImage;

                case "Succeeded":
                    return OkImage;

                case "Failed":
                    return ErrorImage;

                case "Ignored":
                    return IgnoredImage;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Images are never turned back into statuses; the bound value is passed through unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        private readonly BitmapImage RunImage;
        private readonly BitmapImage OkImage;
        private readonly BitmapImage ErrorImage;
        private readonly BitmapImage IgnoredImage;

        /// <summary>
        /// All four bitmaps load once per converter instance from the Img folder of the
        /// SccmManager.Loader assembly, so each Convert call reuses them.
        /// </summary>
        public StatusToImageConverter()
        {
            RunImage = new BitmapImage(new Uri(@"pack://application:,,,/SccmManager.Loader;component/Img/Buffer56.png"));
            OkImage = new BitmapImage(new Uri(@"pack://application:,,,/SccmManager.Loader;component/Img/StatusOK56.png"));
            ErrorImage = new BitmapImage(new Uri(@"pack://application:,,,/SccmManager.Loader;component/Img/StatusWarning56.png"));
            IgnoredImage = new BitmapImage(new Uri(@"pack://application:,,,/SccmManager.Loader;component/Img/BullseyeByDay56.png"));
        }

    }
}
