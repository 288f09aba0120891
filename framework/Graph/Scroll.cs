using System;
using System.Drawing;
using MelviRix.Graph.Core;
using MelviRix.Platform;

namespace MelviRix.Graph.Core.UI
{
    /// <summary>
    /// The viewport a Scroll sits in.
    /// </summary>
    public class ScrollManager : GraphObj
    {
        public ScrollManager(GraphObj parent, int x, int y, int width, int height)
            : base(parent, x, y, width, height)
        {
        }
    }

    /// <summary>
    /// Object whose children lie on a virtual area of the size SetVSize gives; a drag with the left button
    /// moves that area within the object's rectangle.
    /// </summary>
    public class Scroll : GraphObj
    {
        private Size vSize;
        private Point position;
        private Point dragPoint;

        public Scroll(GraphObj parent)
            : base(parent)
        {
        }

        public void SetVSize(int width, int height)
        {
            vSize = new Size(width, height);
        }

        /// <summary>
        /// Takes the parent's whole area again before laying out, so each layout starts from the same rectangle.
        /// </summary>
        public override void Arrange()
        {
            Rect = new Rectangle(0, 0, parent.Width, parent.Height);
            base.Arrange();
        }

        protected override Point ChildOrigin()
        {
            Point origin = base.ChildOrigin();
            Point offset = Clamp(position);
            origin.Offset(-offset.X, -offset.Y);
            return origin;
        }

        public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
        {
            dragPoint = point;
            base.MouseDown(button, point, gesture);
        }

        public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
        {
            if (button == MouseButtons.Left)
            {
                Point start = Clamp(position);
                position = Clamp(new Point(start.X - (point.X - dragPoint.X), start.Y - (point.Y - dragPoint.Y)));
                dragPoint = point;
                Display();
            }
            else
            {
                base.MouseMove(button, point, gesture);
            }
        }

        /// <summary>
        /// Keeps a scroll position within the part of the virtual area that lies beyond the rectangle.
        /// </summary>
        private Point Clamp(Point p)
        {
            return new Point(Math.Max(0, Math.Min(p.X, vSize.Width - Width)), Math.Max(0, Math.Min(p.Y, vSize.Height - Height)));
        }
    }
}
