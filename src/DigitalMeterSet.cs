/*
 * Builds one channel's meter panel as a group holding four Signal lamps, a Title and a Digital
 * readout, all bound to the same IChannel. The constructor creates the children at once, so the
 * setters can forward to title and digital without null checks. ArrangePrivate puts the signals in
 * a left column, the title along the top and the digital readout below it. DrawPrivate reads the
 * channel's alarm state and draws a gradient background whose frame is taken from bitmap arrays
 * shared by all instances and built on the first draw.
 */
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Graph.Core.UI;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using System.Drawing;

namespace MelviRix.Graph.Monitor
{
	public class DigitalMeterSet : GraphGroup
	{
		private const int margin = 3;
		private const int signalNum = 4;
		/// <summary>
		/// Divides the pane's flash counter, so the animation moves one frame every two counter
		/// ticks.
		/// </summary>
		private const int meterSetUpdateFreq = 2;
		private const double defaultMeterSetRatio = 0.8;
		private const double titleHeightRatio = 0.2;
		private readonly PColor normalDownColor = new PColor(0x62, 0xc4, 0);
		private readonly PColor normalTopColor = new PColor(0x0f, 0x39, 0);
		private readonly PColor alarmDownColor = PColor.Red;
		private readonly PColor alarmTopColor = new PColor(0x40, 0, 0);

		/// <summary>
		/// flashNum sets the frame count of each animation (10). bmpWidth and bmpHeight give the
		/// source size that each frame is stretched from.
		/// </summary>
		private SKMeterSet skin = new SKMeterSet { gradRadiusScale = { hScale = 1.6f, vScale = 0.8f },
			centerOffsetScale = { hScale = 1.1f, vScale = 0 }, offsetScale = { hScale = 0.1f, vScale = 0 },
			background = new PColor(DigitalColor.Back.R, DigitalColor.Back.G, DigitalColor.Back.B),
			offset = new PColor(DigitalColor.Offset.R, DigitalColor.Offset.G, DigitalColor.Offset.B),
			borderLine = new PColor(DigitalColor.BorderLine.R, DigitalColor.BorderLine.G, DigitalColor.BorderLine.B),
			bmpHeight = 200, bmpWidth = 200, flashNum = 10
		};
		/// <summary>
		/// Static, so every DigitalMeterSet shares one set of frames. They are created from
		/// whichever draw context reaches DrawPrivate first.
		/// </summary>
		private static PBitmap[] alarmFlashBitmaps = null;
		private static PBitmap[] normalFlashBitmaps = null;

		/// <summary>
		/// Index i is passed to Signal as its level, so signal[i] watches alarm bit i.
		/// </summary>
		private Signal[] signal = new Signal[signalNum];
		private Title title = null;
		protected IChannel channel = null;
		private bool showAlarm = true;
		Digital digital = null;

		public DigitalMeterSet(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0, IChannel channel = null)
            : base(parent, x, y, width, height, 1, FillMode.Client)
		{
			this.channel = channel;
			BackColor = skin.background;
			CreateGraphObj();
		}

		public void SetChannel(IChannel channel)
		{
			this.channel = channel;
			SetChannel();
		}

		public void SetTitelWaveColor(PColor color)
		{
			title.WaveColor = color;
		}

		public void SetDigitalFormat(DigitFormat format)
		{
			digital.SetFormat(format);
		}
        public void SetDigitalMinMax(double min, double max)
        {
            digital.SetMinMax(min, max);
        }
        

		public void SetLabelMode(LabelMode mode)
		{
			title.LabelMode = mode;
		}

		public void SetAlarmVisible(bool visible)
		{
			// Only stores the flag. The signal column grows or collapses at the next
			// ArrangePrivate.
			showAlarm = visible;
		}

		public void SetDimensionAutoConvert(bool autoConvert)
		{
			digital.SetDimensionAutoConvert(autoConvert);
		}

		public override void DrawPrivate(object dc)
		{
			if (alarmFlashBitmaps == null || normalFlashBitmaps == null)
				CreateFlashBitmaps(dc);

			Rectangle rect = new Rectangle();
			GetLocation(ref rect);
			byte alarmStatus = 0;
			bool hold = false;
			bool alarmOn = false;
			if (channel != null)
			{
				DataStatus status = default(DataStatus);
				double value = 0;
				channel.GetData(ref value, ref status, ref alarmStatus);
				// Any nonzero alarm bit turns the whole panel to the alarm frames, while each
				// Signal tests only its own bit.
				alarmOn = alarmStatus > 0;
				hold = channel.GetAlarmHold();
			}
            
            if (dc != null)
            {
                Erase(dc);
            }

            DrawBackgound(dc, rect, hold, alarmOn);
		}

		public override void ArrangePrivate()
		{
			double whRatio = GetWHRatio();
			// Caps the usable width at Height * 0.8. For example, a 300x200 rect gives width 160.
			int width = Rect.Width > whRatio * Rect.Height ? (int)(Rect.Height * whRatio) : Rect.Width;

			int signalLenth = 0;
			int titleHeight = (int)(Rect.Height * titleHeightRatio);
			if (showAlarm)
				signalLenth = (width - 15) / signalNum;

			for (int i = 0; i < signalNum; i++)
			{
				int x = margin;
				// The leftover height is split into gaps: (200-15-144)/4 = 10, which gives y = 8,
				// 57, 106 and 155 for the four lamps.
				int interval = (Rect.Height - 15 - signalLenth * signalNum) / signalNum;
				int y = interval / 2 + (margin + signalLenth + interval) * i + margin;
				signal[i].Rect = new Rectangle(x, y, signalLenth, signalLenth);
			}

			// Continuing the example with titleHeight 40: title = (42, 3, 255, 40) and digital =
			// (42, 46, 255, 151).
			var digitalLeft = signalLenth + margin * 2;
			var digitalTop = titleHeight + margin * 2;

			var titleLeft = digitalLeft;
			var titleTop = margin;

			if (title != null)
				title.Rect = new Rectangle(titleLeft, titleTop, Rect.Width - titleLeft - margin, titleHeight);
			if (digital != null)
				digital.Rect = new Rectangle(digitalLeft, digitalTop, Rect.Width - digitalLeft - margin, Rect.Height - titleHeight - margin*3);
		}


		void DrawBackgound(object dc, Rectangle rect, bool hold, bool alarmOn)
		{
			// With flashNum 10 this gives 18 steps, and loop cycles 0..17. Without hold the middle
			// frame (10-1)/2 = 4 is always shown.
			int flashTimes = skin.flashNum * 2 - 2;
			int loop = GetPane().flashCounter / meterSetUpdateFreq % flashTimes;
			int bitmapIndex = (skin.flashNum - 1) / 2;
			if (hold)
			{
				// Ping-pong: loops 0..9 show frames 0..9, then loop 10 maps to 8-0 = 8 and loop 17
				// to 8-7 = 1, so the sequence runs 0..9..1 and repeats.
				bitmapIndex = loop % skin.flashNum;
				if (loop >= skin.flashNum)
					bitmapIndex = skin.flashNum - 2 - bitmapIndex;
			}
			PBitmap bmp = alarmOn ? alarmFlashBitmaps[bitmapIndex] : normalFlashBitmaps[bitmapIndex];
			// The whole 200x200 frame is scaled into the object's rectangle, followed by a 1-pixel
			// border.
			DrawIF.DrawBitmap(dc, bmp, rect, new Rectangle(0, 0, skin.bmpWidth, skin.bmpHeight));
			DrawIF.DrawRectangle(dc, new PColor(127, 255, 0), rect, 1);
		}

		void CreateFlashBitmaps(object dc)
		{
			// Each array gets flashNum slots, which CreateAnimationBmp fills using the skin and a
			// down/top color pair.
			normalFlashBitmaps = new PBitmap[skin.flashNum];
			alarmFlashBitmaps = new PBitmap[skin.flashNum];

			GradientBitmapManger.CreateAnimationBmp(dc, ref skin, normalDownColor, normalTopColor, normalFlashBitmaps);
			GradientBitmapManger.CreateAnimationBmp(dc, ref skin, alarmDownColor, alarmTopColor, alarmFlashBitmaps);
		}

		double GetWHRatio()
		{
			return defaultMeterSetRatio;
		}

		void CreateGraphObj()
		{
			for (int i = 0; i < signalNum; i++)
			{
				// The initial sizes are placeholders; ArrangePrivate sets the real rectangles.
				signal[i] = new Signal(this, 0, 0, 30, 30, channel, i);
			}

			title = new Title(this, 0, 0, 200, 200, channel, PColor.Red, PColor.White);
			digital = new Digital(this, 0, 0, 200, 200, -2, 2, DataStatus.DataStatus_Normal, 4, "V", channel);
		}

		void SetChannel()
		{
			for (int i = 0; i < signalNum; i++)
			{
				signal[i].SetChannel(channel);
			}

			title.SetChannel(channel);
			digital.SetChannel(channel);
		}
  
	}
}
