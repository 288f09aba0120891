/*
 * Wraps System.Drawing calls behind a dc argument that each method casts to Graphics. Text methods
 * make a pixel-sized sans-serif font on each call and use one shared typographic StringFormat, and
 * CaclSuitableFontSize finds a size by calling MeasureString repeatedly. The outline, thick-line
 * and 3-D frame helpers are built from FillRectangle calls, and FillEllipse turns caller-ordered
 * gradient stops into the order a path gradient brush needs.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace MelviRix.Platform.Drawer
{
    /// <summary>
    /// Drawing calls on a System.Drawing.Graphics passed as dc. Font sizes are in pixels; a size of zero or
    /// less draws and measures nothing.
    /// </summary>
    public static class DrawIF
    {
        /// <summary>
        /// Made once and shared. MeasureString uses it as it is, while DrawText works on a copy, so
        /// the Alignment set there never changes what later measurements see.
        /// </summary>
        private static readonly StringFormat textFormat = CreateTextFormat();

        private static StringFormat CreateTextFormat()
        {
            // GenericTypographic leaves out the padding GDI+ normally adds around text, so
            // measured sizes match drawn text closely. NoWrap keeps text on one line, and
            // MeasureTrailingSpaces counts trailing blanks in the width.
            StringFormat format = new StringFormat(StringFormat.GenericTypographic);
            format.FormatFlags |= StringFormatFlags.NoWrap | StringFormatFlags.NoClip | StringFormatFlags.MeasureTrailingSpaces;
            return format;
        }

        /// <summary>
        /// Returns null for a size of zero or less. Every caller treats null as nothing to draw or
        /// measure.
        /// </summary>
        private static Font CreateFont(int size, FontStyle style)
        {
            return size > 0 ? new Font(FontFamily.GenericSansSerif, size, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel) : null;
        }

        public static Size MeasureString(object dc, string text, int size, FontStyle style)
        {
            Font font = CreateFont(size, style);
            if (font == null || string.IsNullOrEmpty(text))
            {
                return Size.Empty;
            }
            using (font)
            {
                // Each dimension is rounded up, so text measuring 10.2 by 13.6 pixels gives 11 by
                // 14 and is never reported smaller than it draws.
                SizeF measured = ((Graphics)dc).MeasureString(text, font, PointF.Empty, textFormat);
                return new Size((int)Math.Ceiling(measured.Width), (int)Math.Ceiling(measured.Height));
            }
        }

        /// <summary>
        /// Largest pixel size at which the text fits the rectangle; 1 when none does.
        /// </summary>
        public static int CaclSuitableFontSize(object dc, Rectangle rect, string text, FontStyle style)
        {
            // Binary search over pixel sizes. The rectangle's height (at least 1) is the upper
            // bound, and low stays at a size that fits, or at 1.
            int low = 1;
            int high = Math.Max(rect.Height, 1);
            while (low < high)
            {
                // Rounding up lets the search end. With low 11 and high 12, size is 12, so either
                // low becomes 12 or high becomes 11. Rounding down would give 11 and loop forever
                // once it fit. For a height of 20 the first sizes tried are 11, then 16 if 11
                // fits.
                int size = (low + high + 1) / 2;
                Size measured = MeasureString(dc, text, size, style);
                if (measured.Width <= rect.Width && measured.Height <= rect.Height)
                {
                    low = size;
                }
                else
                {
                    high = size - 1;
                }
            }
            // Returns 1 even when size 1 does not fit. Empty text measures as Size.Empty, which
            // fits at every size, so it yields the rectangle's height.
            return low;
        }

        public static void DrawText(object dc, Rectangle rect, int size, string text, PColor color, Alignment align)
        {
            // Only Center uses the middle of the rectangle, with centred alignment. Every other
            // value draws from the left edge. The text always starts at the rectangle's top, with
            // no vertical centring.
            int x = align == Alignment.Center ? rect.Left + rect.Width / 2 : rect.Left;
            DrawText(dc, x, rect.Top, size, text, color, align);
        }

        public static void DrawText(object dc, int x, int y, int size, string text, PColor color, Alignment align)
        {
            Font font = CreateFont(size, FontStyle.Regular);
            if (font == null || string.IsNullOrEmpty(text))
            {
                return;
            }
            using (font)
            using (Brush brush = new SolidBrush(color.ToColor()))
            using (StringFormat format = new StringFormat(textFormat))
            {
                // Changes only the copy, leaving the shared textFormat as it was.
                format.Alignment = align == Alignment.Center ? StringAlignment.Center : StringAlignment.Near;
                ((Graphics)dc).DrawString(text, font, brush, x, y, format);
            }
        }

        public static void DrawBitmap(object dc, PBitmap bmp, Rectangle destRect, Rectangle srcRect)
        {
            using (ImageAttributes attributes = new ImageAttributes())
            {
                // Mirrored edges keep the scaled border from blending with transparent pixels.
                attributes.SetWrapMode(WrapMode.TileFlipXY);
                ((Graphics)dc).DrawImage(bmp.Bitmap, destRect, srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        public static void FillRectangle(object dc, PColor color, Rectangle rect)
        {
            using (Brush brush = new SolidBrush(color.ToColor()))
            {
                ((Graphics)dc).FillRectangle(brush, rect);
            }
        }

        /// <summary>
        /// Outline of the given width lying inside the rectangle.
        /// </summary>
        public static void DrawRectangle(object dc, PColor color, Rectangle rect, int width = 1)
        {
            // A pen is centred on its path, so the path is moved in by half the width and shrunk
            // by the full width. For rect (0,0,100,50) and width 2 the path is (1,1,98,48), and
            // the stroke covers exactly 0 to 100 by 0 to 50.
            using (Pen pen = new Pen(color.ToColor(), width))
            {
                ((Graphics)dc).DrawRectangle(pen, rect.X + width / 2f, rect.Y + width / 2f, rect.Width - width, rect.Height - width);
            }
        }

        public static void DrawLine(object dc, Point p1, Point p2, PColor color)
        {
            using (Pen pen = new Pen(color.ToColor()))
            {
                ((Graphics)dc).DrawLine(pen, p1, p2);
            }
        }

        /// <summary>
        /// A thick line filling the rectangle.
        /// </summary>
        public static void DrawLine(object dc, Rectangle rect, PColor color)
        {
            // The rectangle itself gives the line's length and thickness.
            FillRectangle(dc, color, rect);
        }

        public static void FillPolygon(object dc, PColor color, Point[] points)
        {
            using (Brush brush = new SolidBrush(color.ToColor()))
            {
                ((Graphics)dc).FillPolygon(brush, points);
            }
        }

        public static void DrawArc(object dc, Rectangle rect, float startAngle, float sweepAngle, PColor color, float lineWidth)
        {
            using (Pen pen = new Pen(color.ToColor(), lineWidth))
            {
                ((Graphics)dc).DrawArc(pen, rect, startAngle, sweepAngle);
            }
        }

        public static void FillPie(object dc, Rectangle rect, float startAngle, float sweepAngle, PColor color)
        {
            using (Brush brush = new SolidBrush(color.ToColor()))
            {
                ((Graphics)dc).FillPie(brush, rect, startAngle, sweepAngle);
            }
        }

        /// <summary>
        /// Ellipse with a radial gradient; position 0 is the centre and 1 the edge.
        /// </summary>
        public static void FillEllipse(object dc, Rectangle rect, PColor[] colors, float[] positions)
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddEllipse(rect);
                using (PathGradientBrush brush = new PathGradientBrush(path))
                {
                    // The brush counts its positions from the edge inwards, so the stops are reversed.
                    int n = colors.Length;
                    // Worked example: colors {down, top} with positions {0, 1} become blend colors
                    // {top, down} at positions {0, 1}, so top lies on the edge and down at the
                    // centre. The two arrays must be the same length, and the positions must start
                    // at 0, end at 1 and rise in between.
                    ColorBlend blend = new ColorBlend(n);
                    for (int i = 0; i < n; i++)
                    {
                        blend.Colors[i] = colors[n - 1 - i].ToColor();
                        blend.Positions[i] = 1 - positions[n - 1 - i];
                    }
                    brush.InterpolationColors = blend;
                    ((Graphics)dc).FillPath(brush, path);
                }
            }
        }

        public static void FillShadowedRect(object dc, Rectangle rect, int width, PColor fill, PColor light, PColor dark)
        {
            // The fill comes first so the frame is painted over its edges.
            FillRectangle(dc, fill, rect);
            DrawShadowedRect(dc, rect, width, light, dark);
        }

        /// <summary>
        /// 3-D frame of the given width: light along the top and left, dark along the bottom and right.
        /// </summary>
        public static void DrawShadowedRect(object dc, Rectangle rect, int width, PColor light, PColor dark)
        {
            // A width of zero or less draws no frame at all. FillShadowedRect still fills.
            if (width <= 0)
            {
                return;
            }
            FillRectangle(dc, light, new Rectangle(rect.Left, rect.Top, rect.Width, width));
            FillRectangle(dc, light, new Rectangle(rect.Left, rect.Top, width, rect.Height));
            // The dark bands come after the light ones. Where they meet, at the top-right and
            // bottom-left corners, dark covers light.
            FillRectangle(dc, dark, new Rectangle(rect.Left, rect.Bottom - width, rect.Width, width));
            FillRectangle(dc, dark, new Rectangle(rect.Right - width, rect.Top, width, rect.Height));
        }
    }
}
