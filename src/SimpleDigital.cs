/*
 * Shows a channel's value as white centered text on a gray fill. A normal status is formatted as F
 * or E with the channel's decimal position; any other status shows its label. ArrangePrivate fits
 * the font to a template string of the widest expected value. DrawValue refits only when the
 * actual string is longer than that template.
 */
using MelviRix.Data.Core;
using MelviRix.Platform;
using MelviRix.Graph.Core;
using System.Drawing;
using MelviRix.Platform.Drawer;
using FontStyle = MelviRix.Platform.FontStyle;

namespace MelviRix.Graph.Monitor
{
	public class SimpleDigital : GraphObj
	{
		IChannel channel = null;
		public const int margin = 4;
		public const float widthHeightRatio = 2;
		/// <summary>
		/// These strings only serve as font-fitting templates. The E template is used as is, while
		/// the F one only contributes its length.
		/// </summary>
		public const string eMaxLenDispValue = "-8.8888E-16";
		public const string fMaxLenDispValue = "-8.88888";

		PColor valueFontColor = PColor.White;

		/// <summary>
		/// Bounds used only to estimate the widest formatted string, with defaults of 0 and 100.
		/// </summary>
		double max;
		double min;

		/// <summary>
		/// -1 until a back DC lets ArrangePrivate fit it.
		/// </summary>
		int valueFontSize;

		DigitFormat valueFormatType;

		public SimpleDigital(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0, IChannel channel = null)
			: base(parent, x, y, width, height)
		{
			this.channel = channel;
			valueFontSize = -1;
			min = 0;
			max = 100;
		}

		public override void DrawPrivate(object drawContext)
		{
			Rectangle rect = new Rectangle();
			GetLocation(ref rect);
			// Fills from (0,0) in local coordinates, covering the whole object.
			DrawIF.FillRectangle(drawContext, PColor.Gray, new Rectangle(0, 0, rect.Width, rect.Height));

			double value = 0;
			// With no channel the status stays DataStatus_Bigger, so the status label is shown instead of
			// a zero.
			DataStatus status = DataStatus.DataStatus_Bigger;
			byte alarmStatus = 0;
			if (channel != null)
			{
				channel.GetData(ref value, ref status, ref alarmStatus);
			}
			DrawValue(drawContext, rect, value, status);
		}

		public override void ArrangePrivate()
		{
			if (BackDC() != null)
			{
				SetSuitableFont();
			}
		}

		public void SetMinMax(double min, double max)
		{
			this.max = max;
			this.min = min;
		}

		public void SetChannel(IChannel channel)
		{
			this.channel = channel;
		}

		/// <summary>
		/// Only stores the format; the template and font size change at the next ArrangePrivate.
		/// </summary>
		public override void SetFormat(DigitFormat format)
		{
			valueFormatType = format;
		}
  
		void SetSuitableFont()
		{
			object dc = BackDC();
			if (dc != null)
			{
				Rectangle rect = new Rectangle(margin, margin, Rect.Width - margin * 2, Rect.Height - margin * 2);
				string str = GetMaxLenDispValue();
				valueFontSize = DrawIF.CaclSuitableFontSize(dc, rect, str, FontStyle.Regular);
			}
		}

		string GetMaxLenDispValue()
		{
			string maxLenStr = eMaxLenDispValue;
			if (valueFormatType != DigitFormat.EFormat)
			{
				maxLenStr = fMaxLenDispValue;
				// For example, with dp 2, min 0 gives "0.00" and max 100 gives "100.00". Both are
				// shorter than the 8-character template, so the result is "OOOOOOOO".
				string minFStr = min.ToString(GetValueFormat());
				string maxFStr = max.ToString(GetValueFormat());
				if (maxLenStr.Length < minFStr.Length)
					maxLenStr = minFStr;
				if (maxLenStr.Length < maxFStr.Length)
					maxLenStr = maxFStr;
				int len = maxLenStr.Length;
				maxLenStr = "";
				for (int i = 0; i < len; i++)
				{
					// Only the count of characters matters, so each one is replaced by the same
					// letter to size for a wide glyph.
					maxLenStr += "O";
				}
			}
			return maxLenStr;
		}

		void GetValueFontSize(object drawContext, Rectangle rect, string valueStr)
		{
			// Only grows the fit for longer strings; shorter ones keep the arranged size.
			if (GetMaxLenDispValue().Length < valueStr.Length)
			{
				valueFontSize = DrawIF.CaclSuitableFontSize(drawContext, rect, valueStr, FontStyle.Regular);
			}
		}

		void DrawValue(object drawContext, Rectangle rect, double value, DataStatus status)
		{
			string valueStr = "";
			if (status == DataStatus.DataStatus_Normal)
			{
				valueStr = value.ToString(GetValueFormat());
			}
			else
			{
				valueStr = DataStatusHelper.GetStatusLabel(status);
			}

			GetValueFontSize(drawContext, rect, valueStr);
			Size sValue = DrawIF.MeasureString(drawContext, valueStr, valueFontSize, FontStyle.Regular);

			// Shrinks the rect vertically around its middle to the text height. For example,
			// height 60 with text 20 becomes 20 tall.
			rect.Inflate(0, -(rect.Height / 2 - sValue.Height / 2));
			if (valueStr.Length > 0)
			{
				DrawIF.DrawText(drawContext, rect, valueFontSize, valueStr, valueFontColor, Alignment.Center);
			}
		}

		void LimitValue(ref double min, ref double max, ref double value)
		{
			// Reversed bounds are swapped first. For example, min 10, max 0 and value 15 end as 0,
			// 10 and 10.
			if (min > max)
				ConstFuntion<double>.Swap(ref min, ref max);
			if (value > max)
				value = max;
			if (value < min)
				value = min;
		}

		string GetValueFormat()
		{
			string formatStr = "";
			if (channel != null)
			{
				int dp = channel.GetDeciPos();
				if (valueFormatType == DigitFormat.FFormat)
					formatStr = "F" + dp;
				else
					formatStr = "E" + dp;
			}
			else
			{
				formatStr = "F4";
			}
			return formatStr;
		}
	}
}
