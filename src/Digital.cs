/*
 * Draws one numeric reading as a monitor tile: the value text in the upper area, a horizontal bar
 * whose length follows the value between min and max, and an optional unit string in a band along
 * the bottom. On each draw, GetValueAndUnitStr reads the channel, if one is set, and formats
 * either the value or a status label. CalcSuitableUnitFontSize then sizes the unit font,
 * CalcDrawRect splits the object's area into three rectangles, and the Draw methods render them
 * shifted by the absolute location. SetSuitableFont runs from ArrangePrivate when a back drawing
 * context exists and picks the value font size from a widest sample string, so digits keep one
 * size as values change. CalcDrawRect reads the unit text height that the sizing step stores, so
 * sizing must run before layout.
 */
using System;
using System.Drawing;

using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using System.Drawing.Drawing2D;

namespace MelviRix.Graph.Monitor
{
    public class Digital : GraphObj
    {
        /// <summary>
        /// Colors for the value text, the unit text and the bar; the skin field below starts with
        /// all three set to white.
        /// </summary>
        public struct SkDigital
        {
            public PColor valueFontColor;
            public PColor unitFontColor;
            public PColor valueBarColor;

        }

        public const int margin = 4;
        public const int valueBarMargin = 5;
        public const float barsMarginRatio = 0.2f;
        /// <summary>
        /// The ratios are applied to calWidth, which is the height when the tile is wider than
        /// twice its height and otherwise half the width. For a 200x60 tile calWidth is 60, the
        /// unit band 15 and the bar 3 (3.75 truncated).
        /// </summary>
        public const float widthHeightRatio = 2.0f;
        public const float unitHeightRatio = 0.25f;
        public const float valueHeightRatio = 0.5f;
        public const float barHeightRatio = 0.0625F;
        /// <summary>
        /// Wide sample strings used to size the value font. The E-format sample is used as it is;
        /// the F-format one only sets a minimum length in GetMaxLenDispValue.
        /// </summary>
        public const string eMaxLenDispValue = "-8.8888E-16";
        public const string fMaxLenDispValue = "-8.88888";

        /// <summary>
        /// The bar range may be given in either order, because GetBarPos and LimitValue both handle
        /// min greater than max.
        /// </summary>
        private double max;
        private double min;
        /// <summary>
        /// Holds the last data status; GetData overwrites it through ref on each draw, so it
        /// carries over between draws.
        /// </summary>
        private DataStatus statu;
        private IChannel channel;

        /// <summary>
        /// Measured unit text height, written by CalcSuitableUnitFontSize and read by CalcDrawRect
        /// as the unit band height.
        /// </summary>
        private int unitFontHeight;
        private int unitFontSize;
        /// <summary>
        /// Set by SetSuitableFont at arrange time, or by GetValueFontSize when the value text is
        /// longer than the sample.
        /// </summary>
        private int valueFontSize;
        private SkDigital skin = new SkDigital
        {
            unitFontColor = PColor.White,
            valueBarColor = PColor.White,
            valueFontColor = PColor.White,
        };


        /// <summary>
        /// Chooses E or F formatting in GetValueFormat and GetMaxLenDispValue; it keeps the enum's
        /// default until SetFormat is called.
        /// </summary>
        private DigitFormat valueFormatType;
        private bool dimensionAutoConvert = false;


        public Digital(GraphObj parent =null, int x=0, int y=0, int width =0, int height =0,
            double min = -10.0, double max = 10.0, DataStatus statu = DataStatus.DataStatus_Invalid,
            int deciPos = 4, string unit = "", IChannel channel = null)
            :base(parent, x, y, width, height)
        {
            this.channel = channel;
            this.max = max;
            this.min = min;
            this.statu = statu;

            // -1 marks the font sizes and unit height as not yet computed.
            this.unitFontHeight = -1;
            this.valueFontSize = -1;
            this.unitFontSize = -1;
            this.dimensionAutoConvert = false;
        }

        /// <summary>
        /// Order matters: the unit font must be measured before CalcDrawRect, because the unit band
        /// height comes from unitFontHeight. The three rectangles are relative to this object, so
        /// each is shifted by the absolute location that GetLocation returns.
        /// </summary>
        public override void DrawPrivate(object drawContext)//余白は各セットで設定するものとする
        {
            double value;
            DataStatus status;
            string valueStr;
            string unitStr;

            GetValueAndUnitStr(out value, out status, out valueStr, out unitStr);
            CalcSuitableUnitFontSize(drawContext,unitStr);
            Rectangle valueRect, barRect, unitRect;
            CalcDrawRect(value, status, unitStr, out valueRect, out unitRect, out barRect);

            Rectangle rect = new Rectangle();
            GetLocation(ref rect);   //親の絶対座標位置を取得する
            DrawUnit(drawContext, new Rectangle(rect.Left + unitRect.Left, rect.Top + unitRect.Top, unitRect.Width, unitRect.Height), unitStr);
            DrawValueBars(drawContext, new Rectangle(rect.Left + barRect.Left, rect.Top + barRect.Top, barRect.Width, barRect.Height));

            DrawValue(drawContext,
                new Rectangle(rect.Left + valueRect.Left, rect.Top + valueRect.Top, valueRect.Width, valueRect.Height),valueStr);

        }

        /// <summary>
        /// Splits the area top to bottom into the value text, a bar along the bottom of the upper
        /// part, and the unit band. Example: 200x60 with an empty unit gives calWidth 60 and
        /// unitHeight 15, so the unit band is y 45..60. The bar height is 3, placing the bar at y
        /// 42..45, and the value rectangle is 42 high.
        /// </summary>
        private void CalcDrawRect(double value,DataStatus status ,string unit,
out Rectangle valueRect, out Rectangle unitRect, out Rectangle barRect)
        {
            int calWidth = Width > Height * widthHeightRatio ? Height : (int)(Width / widthHeightRatio);
            int unitHeight = (int)(calWidth * unitHeightRatio);

            // With a unit, the band uses the measured text height instead of a quarter of
            // calWidth.
            if (unit.Length > 0)
            {
                unitHeight = this.unitFontHeight;
            }

            unitRect = new Rectangle(0, Height - unitHeight, Width, unitHeight);
            Rectangle barRectTemp = new Rectangle(0, 0, this.Width, Height - unitHeight);

            // The bar length is measured along the width above the unit band.
            int barLength = GetBarPos(barRectTemp.Width, min, max, status, value);
            int barHeight = (int)(calWidth * barHeightRatio);

            barRect = new Rectangle(barRectTemp.Left, barRectTemp.Bottom - barHeight, barLength,barHeight);


            valueRect = new Rectangle(barRectTemp.Left, barRectTemp.Top, barRectTemp.Width, barRectTemp.Bottom - barHeight);
        }

        /// <summary>
        /// Font sizing needs a drawing context, so it is skipped until BackDC returns one.
        /// </summary>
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
        public override void SetFormat(DigitFormat format)
        {
            valueFormatType = format;
        }
        public void SetDimensionAutoConvert(bool autoConvert)
        {
            this.dimensionAutoConvert = autoConvert;
        }
        /// <summary>
        /// Lays out with value 0 and Normal status because only the rectangle sizes matter here.
        /// When a formatter and a channel exist, MeasValueFormater may rewrite the sample string
        /// through ref, so the sample matches the formatted output before the value font is fitted
        /// to it.
        /// </summary>
        private void SetSuitableFont()
        {
            object dc = BackDC();
            if (dc != null)
            {
                string unitStr = GetOriginalUnit();
                CalcSuitableUnitFontSize(dc, unitStr);
                Rectangle valueRect, barRect, unitRect;
                CalcDrawRect(0, DataStatus.DataStatus_Normal, unitStr, out valueRect, out unitRect, out barRect);

                string maxLenDispValue = GetMaxLenDispValue();

                if (DataHelper.MeasValueFormater != null && channel != null)
                {
                    string valueStr = "";
                    DataHelper.MeasValueFormater(0, DataStatus.DataStatus_Normal, channel.GetDeciPos(), channel.GetUnit(), ref maxLenDispValue, ref valueStr);
                }

                valueFontSize = DrawIF.CaclSuitableFontSize(dc, valueRect, maxLenDispValue, Platform.FontStyle.Regular);
            }
        }

        /// <summary>
        /// Guesses the unit band from the full Rect, a quarter of calWidth high, fits the largest
        /// font for the unit text into it, and stores the measured text height for CalcDrawRect. An
        /// empty unit or a null context leaves the earlier sizes in place.
        /// </summary>
        private void CalcSuitableUnitFontSize(object drawContext,string unit)
        {
            if (drawContext != null)
            {
                int calWidth = Rect.Width > Rect.Height * widthHeightRatio ? Rect.Height : (int)(Rect.Width / widthHeightRatio);
                Rectangle unitRect = new Rectangle(0, Rect.Height - (int)(calWidth * unitHeightRatio), Rect.Width, (int)(calWidth * unitHeightRatio));
                int unitHeight = (int)(calWidth * unitHeightRatio);

                if (unit.Length > 0)
                {
                    unitFontSize = DrawIF.CaclSuitableFontSize(drawContext, unitRect, unit, Platform.FontStyle.Regular);
                    Size mapUnitSize=DrawIF.MeasureString(drawContext, unit, unitFontSize, Platform.FontStyle.Regular);
                    unitHeight = mapUnitSize.Height;
                    unitFontHeight = unitHeight;
                }

            }
            
        }

        /// <summary>
        /// For E format this returns the fixed sample. Otherwise it takes the longest of the F
        /// sample and of min and max as formatted, then replaces it with the same number of 'O'
        /// characters. Example: F2 with min -123456.78 gives a 10-character string, so the result
        /// is ten O's.
        /// </summary>
        private string GetMaxLenDispValue()
        {
            string maxLenDispValue = eMaxLenDispValue;

            if (valueFormatType != DigitFormat.EFormat)
            {

                maxLenDispValue = fMaxLenDispValue;

                string minStr = min.ToString(GetValueFormat());
                string maxStr = max.ToString(GetValueFormat());

                if (maxLenDispValue.Length < minStr.Length)
                {
                    maxLenDispValue = minStr;
                }
                if (maxLenDispValue.Length < maxStr.Length)
                {
                    maxLenDispValue = maxStr;
                }

                int maxLen = maxLenDispValue.Length;

                maxLenDispValue = "";
                for (int i = 0; i < maxLen; i++)
                {
                    maxLenDispValue = maxLenDispValue + "O";
                }
            }

            return maxLenDispValue;
        }

        /// <summary>
        /// Refits only when the actual text is longer than the sample; otherwise the arrange-time
        /// size stays, so the digit size stays stable.
        /// </summary>
        private void GetValueFontSize(object drawContext,Rectangle rect,string valueStr)
        {
            string maxLenDispValue = GetMaxLenDispValue();
            if (maxLenDispValue.Length < valueStr.Length)
            {
                valueFontSize = DrawIF.CaclSuitableFontSize(drawContext, rect, valueStr, Platform.FontStyle.Regular);
            }

        }
        /// <summary>
        /// The refit happens only when there is no MeasValueFormater.
        /// </summary>
        private void DrawValue(object drawContext,Rectangle rect,string valueStr)
        {
            if (DataHelper.MeasValueFormater == null)
            {
                GetValueFontSize(drawContext, rect, valueStr);
            }

            //調整
            Size mapSize = DrawIF.MeasureString(drawContext, valueStr, valueFontSize, Platform.FontStyle.Regular);
            // Shrinks the rectangle to the text height so the text sits in the vertical middle.
            // Example: a rectangle 42 high with text 20 high loses 11 on each edge, leaving 20.
            rect.Inflate(0, -(rect.Height / 2 - (mapSize.Height / 2)));

            if (valueStr.Length > 0)
            {
                DrawIF.DrawText(drawContext, rect, valueFontSize, valueStr, skin.valueFontColor, Alignment.Center);
            }
        }

        private void DrawUnit(object drawContext, Rectangle rect, string unitStr)
        {
            if (unitStr.Length > 0)
            {
                DrawIF.DrawText(drawContext, rect, unitFontSize, unitStr, skin.unitFontColor, Alignment.Center);
            }
        }

        /// <summary>
        /// The bar rectangle goes whole to DrawLine; its width is the bar length computed by
        /// GetBarPos.
        /// </summary>
        private void DrawValueBars(object drawContext, Rectangle rect)
        {
            if (drawContext != null)
            {
                DrawIF.DrawLine(drawContext, rect, skin.valueBarColor);
            }
        }

        /// <summary>
        /// Returns a length from 0 to barLength; out-of-range states pin the bar to full or empty,
        /// and unknown states give 0.
        /// </summary>
        private int GetBarPos(int barLength, double min, double max, DataStatus statu ,double value)
        {
            int barPos = 0;
            // The direction is taken before LimitValue swaps the bounds. Bigger therefore fills
            // the bar when min is at most max and empties it when min is greater, and Smaller does
            // the reverse.
            bool increasing = min <= max;
            LimitValue(ref min, ref max, ref value);
            switch (statu)
            {
                case DataStatus.DataStatus_Normal:
                    // Example: barLength 200, min -10, max 10 and value 2.5 give
                    // floor(0.625*200+0.5) = 125.
                    barPos =(int)GetPositionFromMin(barLength, min, max, value);
                    break;
                case DataStatus.DataStatus_Bigger:
                    barPos = increasing ? barLength : 0;
                    break;
                case DataStatus.DataStatus_Smaller:
                    barPos = !increasing ? barLength : 0;
                    break;
                default:
                    barPos = 0;
                    break;
            }
            return barPos;
        }

        /// <summary>
        /// Orders the bounds and clamps value into them. The parameters are ref, so GetBarPos's
        /// local copies change, not the fields.
        /// </summary>
        private void LimitValue(ref double min, ref double max, ref double value)
        {
            if (min > max)
            {
                ConstFuntion<double>.Swap(ref min, ref max);
            }

            if (value > max)
            {
                value = max;
            }
            if (value < min)
            {
                value = min;
            }
        }
        /// <summary>
        /// Adding 0.5 before Floor rounds to the nearest pixel. The result is 0 when the range is
        /// empty or either bound is NaN, infinite, or double's maximum or minimum.
        /// </summary>
        private double GetPositionFromMin(int distance, double min, double max, double value)
        {
            //値が同じ→0or最大バー
            return (max != min && IsValid(max) && IsValid(min)) ? Math.Floor((value - min) / (max - min) * distance + 0.5) : 0;
        }
        /// <summary>
        /// Counterpart of GetPositionFromMin that measures the distance from max toward min.
        /// </summary>
        private double GetPositionFromMax(int distance, double min, double max, double value)
        {
            //値が同じ→0or最大バー
            return (max != min && IsValid(max) && IsValid(min)) ? Math.Floor((value - max) / (min - max) * distance+0.5) : 0;
        }

        private bool IsValid(double value)
        {
            return (!double.IsNaN(value) && !double.IsInfinity(value)
                && value != double.MaxValue && value != double.MinValue);
        }

        /// <summary>
        /// Without a channel, value is 0 and the status is whatever statu already holds. In Normal
        /// status the value is formatted; any other status shows the label from DataStatusHelper
        /// instead of a number.
        /// </summary>
        private void GetValueAndUnitStr(out double value, out DataStatus status, out string valueStr, out string unitStr)
        {
            value = 0;
            byte alarmStatus = 0;
            if (channel != null)
            {
                channel.GetData(ref value, ref statu, ref alarmStatus);
            }
            status = statu;
            valueStr = "";
            unitStr = GetOriginalUnit();

            if (status == DataStatus.DataStatus_Normal)
            {
                // Automatic dimension conversion applies only to F format with a channel.
                // ConvertValueToString returns a prefix that is put in front of the base unit,
                // except that the unit "s" is dropped when a ValueFormater is set.
                if (valueFormatType == DigitFormat.FFormat && dimensionAutoConvert && channel != null)
                {
                    string valueUnit = "";
                    DataHelper.ConvertValueToString(value, status, channel.GetDeciPos(), unitStr, out valueStr, out valueUnit);
                    if (unitStr == "s" && DataHelper.ValueFormater != null)
                    {
                        unitStr = "";
                    }
                    else
                    {
                        unitStr = valueUnit + unitStr;
                    }
                    
                }
                else
                {
                    valueStr = value.ToString(GetValueFormat());
                }
            }
            else
            {
                valueStr = DataStatusHelper.GetStatusLabel(status);
            }
        }

        /// <summary>
        /// Builds a standard .NET numeric format string from the channel's decimal places, so 3
        /// gives "F3" or "E3"; without a channel it falls back to "F4".
        /// </summary>
        private string GetValueFormat()
        {
            string valueFormat = "";
            if (channel != null)
            {
                int deciPos = channel.GetDeciPos();
                if (valueFormatType == DigitFormat.FFormat)
                {                   
                    valueFormat = "F" + deciPos;
                }
                else
                {                   
                    valueFormat = "E" + deciPos;
                }
            }
            else
            {
                valueFormat = "F4";
            }

            return valueFormat;
        }

        private string GetOriginalUnit()  
        {
            string unitStr = "";
            if (channel != null)
            {
                unitStr = channel.GetUnit();
            }

            return unitStr;
        }
    }

    /// <summary>
    /// Generic helper whose Swap exchanges two variables through ref; LimitValue uses it to order
    /// the bounds.
    /// </summary>
    public static class ConstFuntion<T>
    {
        public static void Swap(ref T a, ref T b)
        {
            T temp = a;
            a = b;
            b = temp;
        }

    }
}
