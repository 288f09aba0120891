using System;
using System.Collections.Generic;
using System.Drawing;
using MelviRix.Data.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

namespace MelviRix.Graph.Core
{
    public enum TimerType
    {
        DISPLAY1
    }

    public class Gesture
    {
    }

    /// <summary>
    /// Two-finger pinch; Scale is the finger distance against the distance when the pinch began.
    /// </summary>
    public class PinchGesture : Gesture
    {
        public float Scale { get; set; }
    }

    /// <summary>
    /// Node of the drawing tree. Rect is relative to the parent's origin; the root is a Pane, which owns the
    /// back buffer every object draws into.
    /// </summary>
    public class GraphObj
    {
        public GraphObj parent;
        public List<GraphObj> children = new List<GraphObj>();
        public Rectangle Rect;
        public EventHandler SizeChanged;
        public FillMode fillMode = FillMode.NoFill;
        public int borderWidth;
        private Size arrangedSize;

        public int FontSize { get; set; }
        public bool Visible { get; set; }
        public PColor BackColor { get; set; }

        public GraphObj(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0)
        {
            this.parent = parent;
            Rect = new Rectangle(x, y, width, height);
            Visible = true;
            BackColor = PColor.Black;
            if (parent != null)
            {
                parent.children.Add(this);
            }
        }

        public virtual int Width
        {
            get { return Rect.Width; }
            set { Rect.Width = value; }
        }

        public virtual int Height
        {
            get { return Rect.Height; }
            set { Rect.Height = value; }
        }

        public int GetChildNum()
        {
            return children.Count;
        }

        /// <summary>
        /// Where this object's children have their origin on the pane.
        /// </summary>
        protected virtual Point ChildOrigin()
        {
            Rectangle rect = new Rectangle();
            GetLocation(ref rect);
            return rect.Location;
        }

        /// <summary>
        /// This object's rectangle in pane coordinates.
        /// </summary>
        public void GetLocation(ref Rectangle rect)
        {
            rect = Rect;
            if (parent != null)
            {
                Point origin = parent.ChildOrigin();
                rect.Offset(origin.X, origin.Y);
            }
        }

        /// <summary>
        /// The part of the pane this object may draw on: its own rectangle within its parent's.
        /// </summary>
        public virtual void GetClipRect(out Rectangle rect)
        {
            rect = new Rectangle();
            GetLocation(ref rect);
            if (parent != null)
            {
                Rectangle parentClip;
                parent.GetClipRect(out parentClip);
                rect.Intersect(parentClip);
            }
        }

        public Pane GetPane()
        {
            GraphObj obj = this;
            while (obj.parent != null)
            {
                obj = obj.parent;
            }
            return obj as Pane;
        }

        /// <summary>
        /// The pane's back-buffer drawing context, or null when this object is not on a pane.
        /// </summary>
        public object BackDC()
        {
            Pane pane = GetPane();
            return pane != null ? pane.backDC : null;
        }

        public int XS(int x)
        {
            return x;
        }

        public static string MakeFFormatStr(int decimals)
        {
            return "F" + decimals;
        }

        public virtual void DrawPrivate(object dc)
        {
        }

        public virtual void ArrangePrivate()
        {
        }

        public virtual void SetFormat(DigitFormat format)
        {
        }

        /// <summary>
        /// Lays out this object, then its visible children; SizeChanged is raised first when the size differs
        /// from the last layout.
        /// </summary>
        public virtual void Arrange()
        {
            if (Rect.Size != arrangedSize)
            {
                arrangedSize = Rect.Size;
                if (SizeChanged != null)
                {
                    SizeChanged(this, EventArgs.Empty);
                }
            }
            ArrangePrivate();
            foreach (GraphObj child in children)
            {
                if (child.Visible)
                {
                    child.Arrange();
                }
            }
        }

        /// <summary>
        /// Draws this object and its visible children into the back buffer, each clipped to its clip rectangle.
        /// </summary>
        public void Display()
        {
            Graphics dc = BackDC() as Graphics;
            if (dc != null && Visible)
            {
                Display(dc);
            }
        }

        private void Display(Graphics dc)
        {
            Rectangle clip;
            GetClipRect(out clip);
            System.Drawing.Drawing2D.GraphicsState state = dc.Save();
            dc.SetClip(clip);
            DrawPrivate(dc);
            dc.Restore(state);
            foreach (GraphObj child in children)
            {
                if (child.Visible)
                {
                    child.Display(dc);
                }
            }
        }

        /// <summary>
        /// Fills the background with BackColor as fillMode asks: all of it, the part inside the border, or none.
        /// </summary>
        public void Erase(object dc)
        {
            Rectangle rect = new Rectangle();
            GetLocation(ref rect);
            if (fillMode == FillMode.Client)
            {
                rect.Inflate(-borderWidth, -borderWidth);
            }
            if (fillMode != FillMode.NoFill)
            {
                DrawIF.FillRectangle(dc, BackColor, rect);
            }
        }

        public virtual void OnTimer(TimerType type)
        {
            foreach (GraphObj child in children)
            {
                if (child.Visible)
                {
                    child.OnTimer(type);
                }
            }
        }

        public virtual void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
        {
            GraphObj child = ChildAt(point);
            if (child != null)
            {
                child.MouseDown(button, point, gesture);
            }
        }

        public virtual void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
        {
            GraphObj child = ChildAt(point);
            if (child != null)
            {
                child.MouseMove(button, point, gesture);
            }
        }

        /// <summary>
        /// The topmost visible child under a pane point, or null.
        /// </summary>
        private GraphObj ChildAt(Point point)
        {
            for (int i = children.Count - 1; i >= 0; i--)
            {
                Rectangle rect = new Rectangle();
                children[i].GetLocation(ref rect);
                if (children[i].Visible && rect.Contains(point))
                {
                    return children[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A GraphObj that holds other objects, with a border width and a fill mode.
    /// </summary>
    public class GraphGroup : GraphObj
    {
        public GraphGroup(GraphObj parent, int x, int y, int width, int height, int borderWidth, FillMode fillMode)
            : base(parent, x, y, width, height)
        {
            this.borderWidth = borderWidth;
            this.fillMode = fillMode;
        }
    }
}
