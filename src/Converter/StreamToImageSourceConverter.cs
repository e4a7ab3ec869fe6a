/*
 * Decodes base64 image data from a CMA_CantiereMappe, a MAP_Workspace or a plain string. The
 * parameter decides the result: "Height" or "Width" returns a size, and anything else returns an
 * ImageSource. Raster sizes are half the pixel size reported by the platform IImageManager. SVG
 * maps are not measured and report a fixed size. Any other value type, or null, gives null.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using Zennelix.Interface;
using Zennelix.Models;
using Xamarin.Forms;

namespace Zennelix.Converter
{
    public class StreamToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Decoding happens before the parameter is checked, so each size binding decodes the whole
        /// image again. Malformed base64 throws a FormatException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CMA_CantiereMappe)
            {
                CMA_CantiereMappe model = (CMA_CantiereMappe)value;
                byte[] ImageFotoBase64 = System.Convert.FromBase64String(model.CMA_CMI.CMI_ImageBase64);

                // Matches any MIME type containing "svg", e.g. "image/svg+xml". Both dimensions
                // are a fixed 600 and are not halved.
                if (model.CMA_MimeType.Contains("svg"))
                {
                    if (parameter is string stringParameter)
                    {
                        if (stringParameter == "Height")
                        {
                            return 600;
                        }
                        else if (stringParameter == "Width")
                        {
                            return 600;
                        }
                    }
                    // The factory opens a new stream over the same bytes on each call, so the
                    // source can be loaded more than once.
                    return ImageSource.FromStream(() => new MemoryStream(ImageFotoBase64));
                }
                else
                {
                    System.Drawing.Size dimensionImage = DependencyService.Get<IImageManager>().GetDimensionsFrom(ImageFotoBase64);
                    if (parameter is string stringParameter)
                    {
                        if (stringParameter == "Height")
                        {
                            // Integer division rounds down: a height of 1001 pixels gives 500.
                            return dimensionImage.Height / 2;
                        }
                        else if (stringParameter == "Width")
                        {
                            return dimensionImage.Width / 2;
                        }
                    }
                    return ImageSource.FromStream(() => new MemoryStream(ImageFotoBase64));
                }
            }

            if (value is MAP_Workspace)
            {
                MAP_Workspace model = (MAP_Workspace)value;
                byte[] ImageFotoBase64 = System.Convert.FromBase64String(model.png);
                System.Drawing.Size dimensionImage = DependencyService.Get<IImageManager>().GetDimensionsFrom(ImageFotoBase64);
                if (parameter is string stringParameter)
                {
                    if (stringParameter == "Height")
                    {
                        return dimensionImage.Height / 2;
                    }
                    else if (stringParameter == "Width")
                    {
                        return dimensionImage.Width / 2;
                    }
                }
                return ImageSource.FromStream(() => new MemoryStream(ImageFotoBase64));
            }

            // A string value is taken to be the base64 image data itself.
            if (value is string)
            {
                byte[] ImageFotoBase64 = System.Convert.FromBase64String((string)value);
                System.Drawing.Size dimensionImage = DependencyService.Get<IImageManager>().GetDimensionsFrom(ImageFotoBase64);
                if (parameter is string stringParameter)
                {
                    if (stringParameter == "Height")
                    {
                        return dimensionImage.Height / 2;
                    }
                    else if (stringParameter == "Width")
                    {
                        return dimensionImage.Width / 2;
                    }
                }
                return ImageSource.FromStream(() => new MemoryStream(ImageFotoBase64));
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
