using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace MidaDor.Drawing
{
    /// <summary>
    /// Which way a gradient runs: Horizontal goes from the left edge to the right, TopToBottom
    /// from the top edge to the bottom.
    /// </summary>
    public enum FillDirection
    {
        Horizontal,
        TopToBottom
    }

    /// <summary>
    /// The drawing helpers the forms and row painters use, on System.Drawing.
    /// </summary>
    public static class GraphicsExtension
    {
        /// <summary>
        /// Fills r as a rounded rectangle with a gradient from startColor at the top to endColor at
        /// the bottom, then outlines it in borderColor. corner is the size of the ellipse that
        /// rounds each corner, as for the Win32 RoundRect, so (8, 8) gives a radius of 4. The
        /// outline stays inside r.
        /// </summary>
        public static void DrawGradientRoundedRectangle(this Graphics g, Rectangle r, Color startColor, Color endColor, Color borderColor, Size corner)
        {
            // The pen draws on the right and bottom edge of the path, so the path is one pixel
            // smaller than r to keep the outline inside it.
            Rectangle outline = new Rectangle(r.X, r.Y, r.Width - 1, r.Height - 1);

            using (GraphicsPath path = RoundedRectanglePath(outline, corner))
            using (LinearGradientBrush brush = new LinearGradientBrush(r, startColor, endColor, LinearGradientMode.Vertical))
            using (Pen pen = new Pen(borderColor))
            {
                // Without this the gradient wraps and leaves a line of endColor along the top.
                brush.WrapMode = WrapMode.TileFlipXY;
                g.FillPath(brush, path);
                g.DrawPath(pen, path);
            }
        }

        /// <summary>
        /// Fills r with a gradient from startColor to endColor in the given direction.
        /// </summary>
        public static void FillGradientRectangle(this Graphics g, Rectangle r, Color startColor, Color endColor, FillDirection direction)
        {
            LinearGradientMode mode = direction == FillDirection.Horizontal ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical;

            using (LinearGradientBrush brush = new LinearGradientBrush(r, startColor, endColor, mode))
            {
                brush.WrapMode = WrapMode.TileFlipXY;
                g.FillRectangle(brush, r);
            }
        }

        /// <summary>
        /// Draws image scaled into destRect with its transparent colour left out. As usual on
        /// Windows Mobile the transparent colour is the colour of the top-left pixel, so image must
        /// be a Bitmap. An image whose top-left pixel is not opaque has transparency of its own and
        /// is drawn as it is.
        /// </summary>
        public static void DrawImageTransparent(this Graphics g, Image image, Rectangle destRect)
        {
            Color transparent = ((Bitmap)image).GetPixel(0, 0);

            // libgdiplus matches the colour key on red, green and blue only, so keying a
            // transparent black corner would also drop every opaque black pixel.
            if (transparent.A != 255)
            {
                g.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                return;
            }

            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorKey(transparent, transparent);
                g.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        /// <summary>
        /// Draws an imaging library image at its own size with its top-left corner at x, y. The
        /// image draws itself through the device context of g, so its alpha channel is kept.
        /// </summary>
        public static void DrawImageAlphaChannel(this Graphics g, IImage image, int x, int y)
        {
            ImageInfo imageInfo;
            image.GetImageInfo(out imageInfo);
            Rectangle rect = new Rectangle(x, y, (int)imageInfo.Width, (int)imageInfo.Height);

            IntPtr hdc = g.GetHdc();
            try
            {
                image.Draw(hdc, ref rect, IntPtr.Zero);
            }
            finally
            {
                g.ReleaseHdc(hdc);
            }
        }

        /// <summary>
        /// Shows or hides the list view's border: a single line when shown, none when hidden.
        /// </summary>
        public static void ShowBorder(this ListView listView, bool show)
        {
            listView.BorderStyle = show ? BorderStyle.FixedSingle : BorderStyle.None;
        }

        /// <summary>
        /// The outline of r with each corner rounded by a quarter of an ellipse of size corner.
        /// </summary>
        internal static GraphicsPath RoundedRectanglePath(Rectangle r, Size corner)
        {
            GraphicsPath path = new GraphicsPath();
            int w = corner.Width;
            int h = corner.Height;

            path.AddArc(r.Left, r.Top, w, h, 180, 90);
            path.AddArc(r.Right - w, r.Top, w, h, 270, 90);
            path.AddArc(r.Right - w, r.Bottom - h, w, h, 0, 90);
            path.AddArc(r.Left, r.Bottom - h, w, h, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
