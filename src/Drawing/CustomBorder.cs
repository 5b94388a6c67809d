using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CustomBorderDemo
{
    /// <summary>
    /// Draws a rounded border round a control, on the control's parent. The control must already
    /// be on its parent when the border is made. The border runs outside the control, half the
    /// RoundSize away from it, so its rounded corners clear the control's square ones; it is seen
    /// only where the parent shows round the control.
    /// </summary>
    public class CustomBorder
    {
        private readonly Control m_Control;
        private Size m_RoundSize = new Size(8, 8);
        private Color m_BorderColor = Color.Black;

        /// <summary>
        /// Starts drawing the border when the parent paints, and repaints the parent when the
        /// control moves or changes size.
        /// </summary>
        public CustomBorder(Control control)
        {
            this.m_Control = control;
            control.Parent.Paint += new PaintEventHandler(Parent_Paint);
            control.LocationChanged += new EventHandler(Control_BoundsChanged);
            control.SizeChanged += new EventHandler(Control_BoundsChanged);
        }

        /// <summary>
        /// Size of the ellipse that rounds each corner, as for the Win32 RoundRect.
        /// </summary>
        public Size RoundSize
        {
            get { return m_RoundSize; }
            set { m_RoundSize = value; m_Control.Parent.Invalidate(); }
        }

        public Color BorderColor
        {
            get { return m_BorderColor; }
            set { m_BorderColor = value; m_Control.Parent.Invalidate(); }
        }

        private void Control_BoundsChanged(object sender, EventArgs e)
        {
            m_Control.Parent.Invalidate();
        }

        private void Parent_Paint(object sender, PaintEventArgs e)
        {
            if (!m_Control.Visible)
                return;

            // Moving each side out by the corner radius puts the centre of each corner arc just
            // outside the control's corner, so the arc never crosses the control.
            Rectangle r = m_Control.Bounds;
            r.Inflate(m_RoundSize.Width / 2 + 1, m_RoundSize.Height / 2 + 1);
            r.Width -= 1;
            r.Height -= 1;

            using (GraphicsPath path = new GraphicsPath())
            using (Pen pen = new Pen(m_BorderColor))
            {
                int w = m_RoundSize.Width;
                int h = m_RoundSize.Height;
                path.AddArc(r.Left, r.Top, w, h, 180, 90);
                path.AddArc(r.Right - w, r.Top, w, h, 270, 90);
                path.AddArc(r.Right - w, r.Bottom - h, w, h, 0, 90);
                path.AddArc(r.Left, r.Bottom - h, w, h, 90, 90);
                path.CloseFigure();
                e.Graphics.DrawPath(pen, path);
            }
        }
    }
}
