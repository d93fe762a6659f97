// Stand-in for the ImageResizer library: re-encodes images through WPF imaging.
using System.IO;
using System.Windows.Media.Imaging;

namespace ImageResizer
{
    public class ResizeSettings
    {
        /// <summary>JPEG quality, 1 to 100.</summary>
        public int Quality { get; set; } = 90;

        /// <summary>Output format: "png", or "jpg"/"jpeg".</summary>
        public string Format { get; set; }
    }

    public class ImageBuilder
    {
        public static ImageBuilder Current { get; } = new ImageBuilder();

        /// <summary>
        /// Reads the image from source (a file path or a stream) and writes it to dest (a file
        /// path or a stream) in the format and quality of the settings.
        /// </summary>
        public void Build(object source, object dest, ResizeSettings settings)
        {
            BitmapFrame frame;
            if (source is Stream sourceStream)
            {
                frame = BitmapFrame.Create(sourceStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
            else
            {
                using FileStream file = File.OpenRead((string)source);
                frame = BitmapFrame.Create(file, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }

            BitmapEncoder encoder = string.Equals(settings.Format, "png", System.StringComparison.OrdinalIgnoreCase)
                ? new PngBitmapEncoder()
                : new JpegBitmapEncoder { QualityLevel = settings.Quality };
            encoder.Frames.Add(frame);

            if (dest is Stream destStream)
            {
                encoder.Save(destStream);
            }
            else
            {
                using FileStream file = File.Create((string)dest);
                encoder.Save(file);
            }
        }
    }
}
