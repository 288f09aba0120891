/*
 * Draws a round lamp for one alarm level of a channel. DrawPrivate reads the channel's alarm bits
 * and the alarm setting for its level. A setting type of 0, which is also the case with no
 * channel, shows a half-black, half-gray disc. Otherwise it shows a green or red gradient disc
 * with the alarm type's name centered on it. The three bitmaps are static, shared by every Signal
 * and created from the first draw context. Width and Height changes raise SizeChanged, which
 * resets FontSize to -1 so the label font is refitted on the next draw.
 */
using System;
using System.Linq;
using MelviRix.Data.Core;
using System.ComponentModel;
using MelviRix.Platform;
using MelviRix.Graph.Core;
using System.Drawing;
using MelviRix.Platform.Drawer;
using FontStyle = MelviRix.Platform.FontStyle;

namespace MelviRix.Graph.Monitor
{
	public class Signal:GraphObj
	{
		struct SkSignal
		{
			public PColor border;
			public PColor signalOffset;
			public PColor offset;
			public PColor font;
			public int bmpWidth;
			public int bmpHeight;
		}

		/// <summary>
		/// Static skin shared by all instances. bmpWidth and bmpHeight are the source size of the
		/// cached bitmaps that get stretched into each lamp.
		/// </summary>
		private static SkSignal skin = new SkSignal
		{
			border = new PColor(0, 0, 0),
			signalOffset = new PColor(40, 40, 40),
			offset = new PColor(21, 21, 21),
			font = new PColor(255, 255, 255),

			bmpWidth = 200,
			bmpHeight = 200,
		};


		IChannel channel = null;
		/// <summary>
		/// Serves both as the bit index into the channel's alarm status and as the alarm setting
		/// index.
		/// </summary>
		int level = 0;

		private static PBitmap alarmFlashBitmap = null;
		private static PBitmap normalFlashBitmap = null;
		private static PBitmap nouseBmp = null;


		[Browsable(false)]
		public override int Width
		{
			set
			{
				// The event fires only on a real change, so setting the same size does not force a
				// font refit.
				if (Width != value)
				{
					base.Width = value;
					if (SizeChanged != null)
						SizeChanged(this, null);
				}
			}
			get
			{
				return base.Width;
			}
		}

		[Browsable(false)]
		public override int Height
		{
			set
			{
				if (Height != value)
				{
					base.Height = value;
					if (SizeChanged != null)
						SizeChanged(this, null);
				}
			}
			get
			{
				return base.Height;
			}
		}

		public void SetChannel(IChannel channel)
		{
			this.channel = channel;
		}

		public Signal(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0, IChannel channel = null, int level=0)
			: base(parent, x, y, width, height)
		{
			this.channel = channel;
			this.level = level;
			// -1 marks the label font as not yet fitted; DrawLabel computes it on first use.
			FontSize = -1;
			SizeChanged += new EventHandler(OnSizeChanged);
		}

		public override void DrawPrivate(object dc)
		{
			if (alarmFlashBitmap == null || normalFlashBitmap == null)
				CreateFlashBitmaps(dc);
			if (nouseBmp == null)
				CreateNoUseBitmap(dc);

			Rectangle rect = new Rectangle();
			GetLocation(ref rect);

			byte alarmStatus = 0;
			bool alarmOn = false;
			bool hold = false;
			if (channel != null)
			{
				double value = 0;
				DataStatus status = default(DataStatus);
				channel.GetData(ref value, ref status, ref alarmStatus);
				// Tests only this lamp's bit. For example, status 6 (binary 110) lights levels 1
				// and 2 but not level 0.
				alarmOn = (alarmStatus & (1 << level)) > 0;
				hold = channel.GetAlarmHold();
			}

			// type 0 is the default, so with no channel the lamp always shows the unused disc.
			AlarmSetting setting = new AlarmSetting() { type = 0 };
			if (channel != null)
			{
				channel.GetAlarmSetting(level, ref setting);
			}

			// Shrinks the rect by 2 pixels on every side, so a 30x30 lamp is drawn 26x26.
			rect.Inflate(-2, -2);
			if (setting.type != 0)
			{
				DrawBackgound(dc, rect, hold, alarmOn);
				DrawLabel(dc, rect);
			}
			else
			{
				DrawIF.DrawBitmap(dc, nouseBmp, rect, new Rectangle(0, 0, skin.bmpWidth, skin.bmpHeight));
			}
		}
          
		void DrawLabel(object dc, Rectangle rect)
		{
			AlarmSetting setting = new AlarmSetting();
			// This is reached only when setting.type is nonzero, which requires a channel, so
			// channel is non-null here.
			channel.GetAlarmSetting(level, ref setting);

			string alarmName = AlarmHelper.GetAlarmTypeLable((AlarmType)setting.type);
			if (alarmName.Length > 0)
			{
				// The size is fitted once to the current label. A label change with no resize
				// keeps the old size until SizeChanged resets it.
				if (FontSize <= 0)
				{
					FontSize = DrawIF.CaclSuitableFontSize(dc, rect, alarmName, FontStyle.Regular);
				}
				DrawIF.DrawText(dc, rect, FontSize, alarmName, PColor.White, Alignment.Center);
			}
		}

		void DrawBackgound(object dc, Rectangle rect, bool hold, bool alarmOn)
		{
			PBitmap bmp = alarmOn ? alarmFlashBitmap : normalFlashBitmap;
			DrawIF.DrawBitmap(dc, bmp, rect, new Rectangle(0, 0, skin.bmpWidth, skin.bmpHeight));
		}

		void CreateFlashBitmaps(object dc)
		{
			normalFlashBitmap = new PBitmap(dc, skin.bmpWidth, skin.bmpHeight);
			alarmFlashBitmap = new PBitmap(dc, skin.bmpWidth, skin.bmpHeight);
			// Drawing into the bitmap has to happen between GetDC and ReleaseDC, with DC() giving
			// the context in between.
			normalFlashBitmap.GetDC();
			object bmpDC = normalFlashBitmap.DC();
			DrawSignal(bmpDC, new Rectangle(0, 0, skin.bmpWidth, skin.bmpHeight), PColor.Green);
			normalFlashBitmap.ReleaseDC();

			alarmFlashBitmap.GetDC();
			bmpDC = alarmFlashBitmap.DC();
			DrawSignal(bmpDC, new Rectangle(0, 0, skin.bmpWidth, skin.bmpHeight), PColor.Red);
			alarmFlashBitmap.ReleaseDC();
		}

		void DrawSignal(object dc, Rectangle rect, PColor color)
		{
			int red = color.R;
			int green = color.G;
			int blue = color.B;
			int offsetRed = skin.signalOffset.R;
			int offsetGreen = skin.signalOffset.G;
			int offsetBlue = skin.signalOffset.B;

			PColor firstColor = new PColor(red, green, blue);
			// Each stop is darker by signalOffset (40 per channel), clamped at 0. For example,
			// (200,60,0) gives (160,20,0), (120,0,0) and (80,0,0).
			PColor secondColor = new PColor(Math.Max(red - offsetRed, 0), Math.Max(green - offsetGreen, 0), Math.Max(blue - offsetBlue, 0));
			PColor thirdColor = new PColor(Math.Max(red - 2 * offsetRed, 0), Math.Max(green - 2 * offsetGreen, 0), Math.Max(blue - 2 * offsetBlue, 0));
			PColor forthColor = new PColor(Math.Max(red - 3 * offsetRed, 0), Math.Max(green - 3 * offsetGreen, 0), Math.Max(blue - 3 * offsetBlue, 0));

			PColor[] colorArr = new PColor[4] { firstColor, secondColor, thirdColor, forthColor };
			// The stops at 0.5 are repeated, so the fill has two bands with a hard edge in the
			// middle instead of one smooth blend.
			float[] posArr = new float[4] { 0, 0.5f, 0.5f, 1.0f };
			DrawIF.FillEllipse(dc, rect, colorArr, posArr);
		}

		void CreateNoUseBitmap(object dc)
		{
			nouseBmp = new PBitmap(dc, skin.bmpWidth, skin.bmpHeight);
			nouseBmp.GetDC();
			object bmpDC = nouseBmp.DC();
			Rectangle rect = new Rectangle(0, 0, skin.bmpWidth, skin.bmpHeight);
			// The upper half-pie (0 to 180 degrees) is black and the other half dark gray.
			DrawIF.FillPie(bmpDC, rect, 0, 180, PColor.Black);
			DrawIF.FillPie(bmpDC, rect, 180, 180, PColor.DarkGray);
			nouseBmp.ReleaseDC();
		}
		private void OnSizeChanged(object sender, EventArgs e)
		{
			FontSize = -1;
		}
    }
}
