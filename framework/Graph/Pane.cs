using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace MelviRix.Graph.Core
{
    /// <summary>
    /// Root of the drawing tree. It owns the back buffer that BackDC returns and counts the timer steps in
    /// flashCounter; the host copies BackBitmap to its window.
    /// </summary>
    public class Pane : GraphObj
    {
        public int flashCounter;
        internal Graphics backDC;

        public Bitmap BackBitmap { get; private set; }

        public Pane(int width, int height)
            : base(null, 0, 0, width, height)
        {
            CreateBackBuffer();
        }

        /// <summary>
        /// Gives the pane a new size and back buffer, then lays the tree out again.
        /// </summary>
        public void Resize(int width, int height)
        {
            Rect.Size = new Size(width, height);
            backDC.Dispose();
            BackBitmap.Dispose();
            CreateBackBuffer();
            Arrange();
        }

        /// <summary>
        /// One step of the display timer: advances flashCounter and hands the timer through the tree.
        /// </summary>
        public void TimerStep()
        {
            flashCounter++;
            OnTimer(TimerType.DISPLAY1);
        }

        private void CreateBackBuffer()
        {
            BackBitmap = new Bitmap(Math.Max(Width, 1), Math.Max(Height, 1));
            backDC = Graphics.FromImage(BackBitmap);
            backDC.SmoothingMode = SmoothingMode.AntiAlias;
            backDC.TextRenderingHint = TextRenderingHint.AntiAlias;
            backDC.Clear(BackColor.ToColor());
        }
    }
}
