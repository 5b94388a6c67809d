// Stand-in for the Windows CE imaging library (imaging.dll and its IImagingFactory / IImage COM
// interfaces). Only the calls the program makes are here, done with System.Drawing: images are fed
// from the JPEG (or other GDI+ readable) files and byte buffers the program passes in, and they
// draw onto the Graphics behind the device context they are given. These images are not COM
// objects.

using System;
using System.Drawing;
using System.IO;

namespace MidaDor.Drawing
{
    /// <summary>
    /// Who frees a buffer handed to CreateImageFromBuffer. Here the buffer is only read, so the
    /// flag changes nothing.
    /// </summary>
    public enum BufferDisposalFlag
    {
        BufferDisposalFlagGlobalFree
    }

    /// <summary>
    /// Size of an image in pixels.
    /// </summary>
    public struct ImageInfo
    {
        public uint Width;
        public uint Height;
    }

    /// <summary>
    /// A decoded image.
    /// </summary>
    public interface IImage
    {
        /// <summary>
        /// Makes a copy scaled to fit width x height, keeping the aspect.
        /// </summary>
        void GetThumbnail(uint width, uint height, out IImage image);

        void GetImageInfo(out ImageInfo imageInfo);

        /// <summary>
        /// Draws the whole image scaled into dstRect on the device context hdc. srcRect is not
        /// read: the callers pass IntPtr.Zero, meaning the whole image.
        /// </summary>
        void Draw(IntPtr hdc, ref Rectangle dstRect, IntPtr srcRect);
    }

    /// <summary>
    /// Makes images from files and buffers.
    /// </summary>
    public interface IImagingFactory
    {
        /// <summary>
        /// Throws when the file is missing or is not an image.
        /// </summary>
        void CreateImageFromFile(string fileName, out IImage image);

        /// <summary>
        /// Decodes the first size bytes of buffer. Throws when they are not an image.
        /// </summary>
        void CreateImageFromBuffer(byte[] buffer, uint size, BufferDisposalFlag disposalFlag, out IImage image);
    }

    /// <summary>
    /// Entry point of the imaging library.
    /// </summary>
    public static class ImagingFactory
    {
        public static IImagingFactory GetImaging()
        {
            return new BitmapImagingFactory();
        }
    }

    /// <summary>
    /// Decodes with System.Drawing.
    /// </summary>
    internal class BitmapImagingFactory : IImagingFactory
    {
        /// <summary>
        /// The file is read whole before decoding, so it is not held open by the image.
        /// </summary>
        public void CreateImageFromFile(string fileName, out IImage image)
        {
            byte[] bytes = File.ReadAllBytes(fileName);
            image = Decode(bytes, bytes.Length);
        }

        public void CreateImageFromBuffer(byte[] buffer, uint size, BufferDisposalFlag disposalFlag, out IImage image)
        {
            image = Decode(buffer, (int)size);
        }

        /// <summary>
        /// A Bitmap made straight from a stream needs the stream for as long as it lives, so the
        /// decoded picture is copied into a Bitmap of its own.
        /// </summary>
        private static IImage Decode(byte[] bytes, int count)
        {
            using (MemoryStream stream = new MemoryStream(bytes, 0, count))
            using (Image decoded = Image.FromStream(stream))
            {
                return new BitmapImage(new Bitmap(decoded));
            }
        }
    }

    /// <summary>
    /// An image held as a Bitmap.
    /// </summary>
    internal class BitmapImage : IImage
    {
        private readonly Bitmap m_Bitmap;

        public BitmapImage(Bitmap bitmap)
        {
            this.m_Bitmap = bitmap;
        }

        /// <summary>
        /// The copy is never smaller than 1 x 1. A 640 x 480 image asked for 28 x 28 gives 28 x 21.
        /// </summary>
        public void GetThumbnail(uint width, uint height, out IImage image)
        {
            double scale = Math.Min((double)width / m_Bitmap.Width, (double)height / m_Bitmap.Height);
            int thumbWidth = Math.Max(1, (int)Math.Round(m_Bitmap.Width * scale));
            int thumbHeight = Math.Max(1, (int)Math.Round(m_Bitmap.Height * scale));

            Bitmap thumb = new Bitmap(thumbWidth, thumbHeight);
            using (Graphics g = Graphics.FromImage(thumb))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(m_Bitmap, 0, 0, thumbWidth, thumbHeight);
            }
            image = new BitmapImage(thumb);
        }

        public void GetImageInfo(out ImageInfo imageInfo)
        {
            imageInfo = new ImageInfo();
            imageInfo.Width = (uint)m_Bitmap.Width;
            imageInfo.Height = (uint)m_Bitmap.Height;
        }

        public void Draw(IntPtr hdc, ref Rectangle dstRect, IntPtr srcRect)
        {
            using (Graphics g = Graphics.FromHdc(hdc))
            {
                g.DrawImage(m_Bitmap, dstRect);
            }
        }
    }
}
