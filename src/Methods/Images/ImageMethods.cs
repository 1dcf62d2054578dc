using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Rvt2Json.App.Methods.Images
{
    public static class ImageMethods
    {
        /// <summary>
        /// Turns a resource bitmap into an image that the ribbon can show.
        /// </summary>
        public static ImageSource GetIconSource(Bitmap image)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage source = new BitmapImage();
                source.BeginInit();
                source.CacheOption = BitmapCacheOption.OnLoad;
                source.StreamSource = stream;
                source.EndInit();
                source.Freeze();
                return source;
            }
        }

        /// <summary>
        /// Scales an image down to the ribbon's small 16×16 size.
        /// </summary>
        public static ImageSource Thumbnail(ImageSource source)
        {
            BitmapSource bitmap = (BitmapSource)source;
            TransformedBitmap small = new TransformedBitmap(bitmap, new ScaleTransform(16.0 / bitmap.PixelWidth, 16.0 / bitmap.PixelHeight));
            small.Freeze();
            return small;
        }
    }
}
