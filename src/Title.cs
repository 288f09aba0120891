/*
 * Draws a header with the channel's tag title on the left and a filled square in WaveColor on the
 * right. ArrangePrivate reads the label and fits the font into the width left beside the square.
 * DrawPrivate reuses that cached label and font height, so changing the channel or LabelMode shows
 * after the next arrange. Clipping defers to the parent's clip rectangle.
 */
using System;
using MelviRix.Graph.Core;
using MelviRix.Data.Core;
using System.Drawing;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using FontStyle = MelviRix.Platform.FontStyle;

namespace MelviRix.Graph.Monitor
{
	public class Title : GraphObj
	{
        delegate void LabelModeChange();
		/// <summary>
		/// The square is 90% of the font height, or of the rect height when there is no label.
		/// </summary>
		const float rectHeightRatio = 0.9f;
		const float waveWidthHeightRatio = 1.0f;

		public PColor WaveColor { get; set; }
		public PColor LabelColor { get; set; }

		IChannel channel = null;
		public void SetChannel(IChannel channel)
		{
			this.channel = channel;
		}

        LabelMode labelMode = LabelMode.ChannelName;
        public LabelMode LabelMode { 
            get
            {
                return labelMode;
            }
            set
            {
                labelMode = value;
            }
        }

		int fontHeight;
		string labStr = "";
		public Title(GraphObj parent, int x, int y, int width, int height, IChannel channel, PColor waveColor, PColor labelColor) :
			base(parent, x, y, width, height)
		{
			this.channel = channel;
			this.WaveColor = waveColor;
			this.LabelColor = labelColor;
			this.labelMode = LabelMode.ChannelName;
		}

		public override void DrawPrivate(object dc)
		{   
			Rectangle rect = new Rectangle();
			GetLocation(ref rect);

            // For example, a font height of 20 gives an 18-pixel square, while an empty label in a
            // 40-tall rect gives 36.
            int waveHeight = rect.Height;
            if (labStr.Length > 0)
            {
                waveHeight = fontHeight;
            }
            waveHeight = (int)(waveHeight * rectHeightRatio);
            
            // Aligned to the right edge and centered vertically.
            Rectangle round = new Rectangle(rect.Right - waveHeight, rect.Top + (rect.Height - waveHeight) / 2,
                (int)(waveHeight * waveWidthHeightRatio), waveHeight);
            DrawIF.FillRectangle(dc, WaveColor, round);

			int interval = fontHeight / 4;
            Rectangle labelRect = new Rectangle(rect.Left, round.Top, (int)(rect.Width - XS(FontSize) * waveWidthHeightRatio - interval), rect.Height);
            DrawIF.DrawText(dc, labelRect, FontSize, labStr, LabelColor, Alignment.Near);
		}

		public override void ArrangePrivate()
		{
			object dc = BackDC();
			if (dc != null)
			{
				UpdataLabelFontHeight(dc);
			}
		}

		public override void GetClipRect(out Rectangle rect)
		{
			parent.GetClipRect(out rect);
		}
  
		void UpdataLabelFontHeight(object dc)
		{
			if (dc == null)
			{
				dc = BackDC();
			}
            GetLabel(out labStr);

            // The two padding spaces make the fitted font a little smaller than the bare label
            // needs.
            string str = "  " + labStr;

			Rectangle rect = new Rectangle();
			GetLocation(ref rect);
			int interval = rect.Height / 4;
			// For example, a 255x40 rect leaves 255 - 40 - 10 = 205 pixels of fitting width.
			Rectangle calFontRect = new Rectangle(0, 0, (int)(rect.Width - rect.Height * waveWidthHeightRatio - interval), rect.Height);
			FontSize = DrawIF.CaclSuitableFontSize(dc, calFontRect, str, FontStyle.Regular);
			Size size = DrawIF.MeasureString(dc, str, FontSize, FontStyle.Regular);
			fontHeight = size.Height;
		}

		void GetLabel(out string label)
		{
            if (channel != null && channel.GetTagInfo() != null) 
            {
                label = TagInfoUtility.GetTagDisplayTitle(channel.GetTagInfo(), LabelMode);
                return;
            }
            // Empty when there is no channel or no tag info. DrawPrivate then sizes the square
            // from the rect height.
            label = "";
		}

		private void OnSizeChanged(object sender, EventArgs e)
		{
			UpdataLabelFontHeight(null);
		}
	}
}
