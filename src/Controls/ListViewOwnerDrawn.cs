using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidaDor.Controls
{
    /// <summary>
    /// Handles the DrawItem event of a ListViewOwnerDrawn.
    /// </summary>
    public delegate void DrawListViewItemEventHandler(object sender, DrawListViewItemEventArgs e);

    /// <summary>
    /// What a row painter needs: the surface, the row's item and the row's rectangle on that
    /// surface.
    /// </summary>
    public class DrawListViewItemEventArgs : EventArgs
    {
        private readonly Graphics m_Graphics;
        private readonly ListViewItem m_Item;
        private readonly Rectangle m_Bounds;

        public DrawListViewItemEventArgs(Graphics graphics, ListViewItem item, Rectangle bounds)
        {
            this.m_Graphics = graphics;
            this.m_Item = item;
            this.m_Bounds = bounds;
        }

        public Graphics Graphics
        {
            get { return m_Graphics; }
        }

        public ListViewItem Item
        {
            get { return m_Item; }
        }

        public Rectangle Bounds
        {
            get { return m_Bounds; }
        }
    }

    /// <summary>
    /// A list view whose rows are painted entirely by the DrawItem handler. Set OwnerDraw and
    /// View.Details; the handler gets one call per visible row and must paint the whole row,
    /// background included. Column headers are still drawn by the framework, and sub items are
    /// never drawn, so nothing paints over the row afterwards.
    /// </summary>
    public class ListViewOwnerDrawn : ListView
    {
        /// <summary>
        /// Raised for each row that needs painting. It hides ListView.DrawItem, which is not raised.
        /// </summary>
        public new event DrawListViewItemEventHandler DrawItem;

        /// <summary>
        /// Passes the row to DrawItem. Bounds is the whole row across all columns, in the
        /// coordinates of e.Graphics.
        /// </summary>
        protected override void OnDrawItem(System.Windows.Forms.DrawListViewItemEventArgs e)
        {
            // With DrawDefault left false the framework draws neither the item nor, in Details
            // view, any of its sub items, so the handler's row stays as painted.
            e.DrawDefault = false;
            if (this.DrawItem != null)
            {
                this.DrawItem(this, new DrawListViewItemEventArgs(e.Graphics, e.Item, e.Bounds));
            }
        }

        /// <summary>
        /// Sub items are part of the row DrawItem paints, so they get no drawing of their own.
        /// </summary>
        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            e.DrawDefault = false;
        }

        /// <summary>
        /// The header, when HeaderStyle shows one, keeps its normal look.
        /// </summary>
        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }
    }
}
