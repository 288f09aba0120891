using System.Drawing;
using System.Drawing.Imaging;

namespace MelviRix.Platform
{
    /// <summary>
    /// Colour with alpha, red, green and blue from 0 to 255.
    /// </summary>
    public struct PColor
    {
        public static readonly PColor White = new PColor(255, 255, 255);
        public static readonly PColor Black = new PColor(0, 0, 0);
        public static readonly PColor Red = new PColor(255, 0, 0);
        public static readonly PColor Green = new PColor(0, 255, 0);
        public static readonly PColor Gray = new PColor(128, 128, 128);
        public static readonly PColor DarkGray = new PColor(64, 64, 64);

        public int A { get; private set; }
        public int R { get; private set; }
        public int G { get; private set; }
        public int B { get; private set; }

        public PColor(int r, int g, int b) : this(255, r, g, b)
        {
        }

        public PColor(int a, int r, int g, int b) : this()
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public Color ToColor()
        {
            return Color.FromArgb(A, R, G, B);
        }
    }

    /// <summary>
    /// Off-screen bitmap; GetDC opens a drawing context on it, DC returns it and ReleaseDC closes it.
    /// </summary>
    public class PBitmap
    {
        private Graphics dc;

        public Bitmap Bitmap { get; private set; }

        public PBitmap(object dc, int width, int height)
        {
            Bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        }

        public void GetDC()
        {
            if (dc == null)
            {
                dc = Graphics.FromImage(Bitmap);
            }
        }

        public object DC()
        {
            return dc;
        }

        public void ReleaseDC()
        {
            if (dc != null)
            {
                dc.Dispose();
                dc = null;
            }
        }
    }

    public enum FontStyle
    {
        Regular
    }

    /// <summary>
    /// Horizontal text alignment: Near and Left put the text's left edge at the given place, Center its middle.
    /// </summary>
    public enum Alignment
    {
        Near,
        Center,
        Left
    }

    /// <summary>
    /// How an object fills its background: the whole rectangle, nothing, or the client area inside the border.
    /// </summary>
    public enum FillMode
    {
        Fill,
        NoFill,
        Client
    }

    public enum MouseButtons
    {
        None,
        Left
    }
}
