using System;
using System.Drawing;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

namespace MelviRix.Graph.Core
{
    public static class DrawHelper
    {
        /// <summary>
        /// Lighter and darker shades of a colour for 3-D frames: halfway to white and halfway to black.
        /// </summary>
        public static void GetShadeColor(PColor color, out PColor light, out PColor dark)
        {
            light = new PColor(color.A, (color.R + 255) / 2, (color.G + 255) / 2, (color.B + 255) / 2);
            dark = new PColor(color.A, color.R / 2, color.G / 2, color.B / 2);
        }
    }

    /// <summary>
    /// A horizontal and a vertical factor of a bitmap's width and height.
    /// </summary>
    public struct SKScale
    {
        public float hScale;
        public float vScale;
    }

    /// <summary>
    /// Skin of a meter set's animated background.
    /// </summary>
    public struct SKMeterSet
    {
        /// <summary>Radii of the gradient ellipse.</summary>
        public SKScale gradRadiusScale;
        /// <summary>Centre of the gradient ellipse in the first frame.</summary>
        public SKScale centerOffsetScale;
        /// <summary>How far the centre moves from one frame to the next.</summary>
        public SKScale offsetScale;
        public PColor background;
        /// <summary>Inner edge line.</summary>
        public PColor offset;
        /// <summary>Outer edge line.</summary>
        public PColor borderLine;
        public int bmpWidth;
        public int bmpHeight;
        public int flashNum;
    }

    public static class GradientBitmapManger
    {
        /// <summary>
        /// Fills skin.flashNum frames: the background, a radial gradient from downColor at its centre to
        /// topColor at its edge, and the edge lines. The centre moves by offsetScale from frame to frame.
        /// </summary>
        public static void CreateAnimationBmp(object dc, ref SKMeterSet skin, PColor downColor, PColor topColor, PBitmap[] frames)
        {
            int w = skin.bmpWidth;
            int h = skin.bmpHeight;
            float rx = w * skin.gradRadiusScale.hScale;
            float ry = h * skin.gradRadiusScale.vScale;
            for (int i = 0; i < skin.flashNum; i++)
            {
                PBitmap bmp = new PBitmap(dc, w, h);
                bmp.GetDC();
                object bmpDC = bmp.DC();
                Rectangle rect = new Rectangle(0, 0, w, h);
                DrawIF.FillRectangle(bmpDC, skin.background, rect);

                float cx = w * (skin.centerOffsetScale.hScale - skin.offsetScale.hScale * i);
                float cy = h * (skin.centerOffsetScale.vScale - skin.offsetScale.vScale * i);
                Rectangle ellipse = new Rectangle((int)(cx - rx), (int)(cy - ry), (int)(rx * 2), (int)(ry * 2));
                DrawIF.FillEllipse(bmpDC, ellipse, new PColor[] { downColor, topColor }, new float[] { 0, 1 });

                DrawIF.DrawRectangle(bmpDC, skin.borderLine, rect, 2);
                rect.Inflate(-2, -2);
                DrawIF.DrawRectangle(bmpDC, skin.offset, rect, 2);
                bmp.ReleaseDC();
                frames[i] = bmp;
            }
        }
    }
}
