using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using MidaDor.Drawing;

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

        public CustomBorder(Control control)
        {
            this.m_Control = control;
            control.Parent.Paint += new PaintEventHandler(Parent_Paint);
        }

        public Size RoundSize { get; set; }

        public Color BorderColor { get; set; }

        private void Parent_Paint(object sender, PaintEventArgs e)
        {
            if (!m_Control.Visible)
                return;

            Rectangle r = m_Control.Bounds;
            r.Inflate(RoundSize.Width / 2 + 1, RoundSize.Height / 2 + 1);
            r.Width -= 1;
            r.Height -= 1;

            using (GraphicsPath path = GraphicsExtension.RoundedRectanglePath(r, RoundSize))
            using (Pen pen = new Pen(BorderColor))
            {
                e.Graphics.DrawPath(pen, path);
            }
        }
    }
}
