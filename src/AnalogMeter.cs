/*
 * Draws a round analog gauge for one channel: a 270-degree ring running from lower left over the
 * top to lower right, minor and major ticks, scale labels, a unit caption, red arcs for alarm
 * thresholds and a triangular hand. DrawPrivate reads the value, status and four alarm settings
 * from the channel, fits the gauge into the object's rectangle and passes everything to
 * DrawAnalogMeter, which calls the static drawing helpers in turn. SetMinMax chooses the tick
 * spacing that DrawPrivate later passes in, and ArrangePrivate sizes the font from the rectangle.
 * Every value is placed on the ring through GetMeterAngle, so ticks, labels, trip arcs and hand
 * share one mapping.
 */
namespace MelviRix.Graph.Monitor
{
    using System;
    using System.Drawing;
    using MelviRix.Data.Core;
    using MelviRix.Graph.Core;
    using MelviRix.Platform;
    using MelviRix.Platform.Drawer;

    public class AnalogMeter: GraphObj
    {
        /// <summary>
        /// Colour set shared by every meter instance.
        /// </summary>
        private static SkAnalogMeter skin = new SkAnalogMeter()
		{
			valueFontColor   = new PColor(255, 255, 255), 
			unitFontColor    = new PColor(255, 255, 255),
			scaleColor       = new PColor(202, 202, 202), 
			scaleLightColor  = new PColor(255, 255, 255),
			roundColor       = new PColor(0, 200, 0), 
			handColor        = new PColor(255, 255, 255),
			tripColor        = new PColor(200, 0, 0),
			meterBackColor   = new PColor(94, 94, 94)
		};

        private const int SIZE_Min = 10;
        private const int FONTHEIGHT_Max = 96;
        private const int FONTHEIGHT_Min = 4;

        private IChannel channel;
        private double min;
        private double max;
        private DigitFormat valueFormatType;
        /// <summary>
        /// Minor and major tick spacing in data units; these defaults hold until SetMinMax
        /// recomputes them, and both become negative for a reversed range.
        /// </summary>
        private double grid = 2.0;
        private double strGrid = 10.0;
        private int smallFontSize = 10;



        /// <summary>
        /// Starts with a 0 to 100 range; the channel may be null and set later through SetChannel,
        /// and until then DrawPrivate draws nothing.
        /// </summary>
        public AnalogMeter(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0, IChannel channel = null) : base(parent, x, y, width, height)
        {
            this.channel = channel;
            this.min = 0;
            this.max = 100;
        }

        public override void DrawPrivate(object drawContext)
        {			
			Rectangle rect = new Rectangle();
			GetLocation(ref rect);
			
            double value = 0;
            // GetData overwrites these; they keep their defaults only when no channel is set.
            DataStatus status =  DataStatus.DataStatus_Invalid;
            byte alarmStatus = 0;
            if (this.channel!=null) this.channel.GetData(ref value, ref status, ref alarmStatus);
            int xAlign = rect.Left;
            int yAlign = rect.Top;
            int w = rect.Width;
            // The ring's lower ends sit 45 degrees below the centre, so a circle of diameter D is
            // only D*(1+sin45)/2 tall; this turns the available height into the largest diameter,
            // less 2. Example: height 100 gives 100*2/1.707 = 117, then 115.
            int h = (int)(rect.Height*2/ (1+Math.Sin(Math.PI/4)))-2;
            // The diameter is the smaller of the width and that height-derived value, so the ring
            // fits both ways; with width 200 and height 100 both w and h become 115.
            if (w > h) 
            {
                w = h;
            }
            else
            {
                h = w;
            }
            // This reverses the conversion above, turning the chosen diameter back into the
            // drawn height, so the block can be centred below.
            h = (int)((h+2)*(1+Math.Sin(Math.PI/ 4)) / 2);
            // Continuing the example, h becomes 117*1.707/2 = 99, so the block is offset
            // (200-115)/2 = 42 to the right and 0 down.
            xAlign += (rect.Width - w)/ 2;
            yAlign += (rect.Height - h)/ 2;
           

            // Four alarm slots, read by index 0 to 3; DrawAnalogMeter draws only slots whose type
            // is one of six level, rate or open/close kinds.
            AlarmType[] alarmTypes = new AlarmType[4];
            double[] alarmValues = new double[4];

            if (this.channel != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    AlarmSetting alarmSetting = new AlarmSetting();
                    this.channel.GetAlarmSetting(i, ref alarmSetting);

                    alarmTypes[i] = (AlarmType)alarmSetting.type;
                    alarmValues[i] = alarmSetting.value;
                }
                // The label format follows the major tick spacing, not the channel's decimal
                // setting.
                string format = GetFormat(this.strGrid);
                ChannelInfo info = this.channel.GetTagInfo().channelInfo;
                // Labels use two thirds of FontSize and the unit caption half of it; the block
                // height h is passed, and DrawAnalogMeter converts it back to a diameter.
                DrawAnalogMeter(drawContext, xAlign, yAlign, w, h, this.FontSize*2/3, this.FontSize/2, info.unit, format, this.min, this.max, this.grid, strGrid, status, value, 4, alarmTypes, alarmValues);
            }
        }

        /// <summary>
        /// Resizes the font only once a back drawing context exists.
        /// </summary>
        public override void ArrangePrivate()
        {
            if (this.BackDC() != null)
            {
                this.SetSuitableFont();
            }
        }

        /// <summary>
        /// The fields keep the bounds in the caller's order, which may be reversed for a falling
        /// scale, while the local copies are swapped so the spacing is computed from a positive
        /// range.
        /// </summary>
        public void SetMinMax(double min, double max)
        {
            this.max = max;
            this.min = min;

            if (min > max)
            {
                double tmp = min;
                min = max;
                max = tmp;
            }

            // The first candidate major step is the largest power of ten not above a quarter of
            // the range, so the range holds between 4 and 40 of them. Example: 0 to 100 gives
            // floor(log10 25) = 1, a step of 10.
            double arrange = Math.Floor((Math.Log10((max - min) / 4.0)));
            double strGrid = Math.Pow(10, arrange);
            this.grid = strGrid / 10;

            // Too many candidate steps are merged: 15 or more give a major step five times the
            // candidate with minor at half of it (0 to 200: major 50, minor 5); 5 to 14 double it
            // with ten minor ticks each (0 to 100: major 20, minor 2); fewer keep the candidate
            // with minor at a tenth.
            if (((max - min) / strGrid) >= 15)
            {
                this.grid = strGrid / 2;
                strGrid *= 5;
            }
            else if (((max - min) / strGrid) >= 5)
            {
                strGrid *= 2;
                this.grid = strGrid / 10;
            }

            this.strGrid = strGrid;

            // For a reversed range the steps become negative, so stepping from min walks toward
            // max in the tick and label loops.
            if (this.min > this.max)
            {
                this.grid = -this.grid;
                this.strGrid = -this.strGrid;
            }
        }

        public void SetChannel(IChannel channel)
        {
            this.channel = channel;
        }

        public override void SetFormat(DigitFormat format)
        {
            this.valueFormatType = format;
        }

        /// <summary>
        /// Font height is one eighth of the shorter side, clamped to 4..96; a 200 by 120 rectangle
        /// gives 15, with a small size of 10.
        /// </summary>
        private void SetSuitableFont()
        {
            if (this.BackDC() != null)
            {
                int w = this.Rect.Width;
                int h = this.Rect.Height;
                int fSize = (int)(((w< h) ? w : h) * 0.125);
                if (fSize < FONTHEIGHT_Min) fSize = FONTHEIGHT_Min;
                if (fSize > FONTHEIGHT_Max) fSize = FONTHEIGHT_Max;
                this.FontSize = fSize;
                this.smallFontSize = (int)(fSize * 2.0 / 3);
            }
        }

        /// <summary>
        /// Draws the thick outer ring over the whole 270-degree span; the 0 and 100 arguments only
        /// pick the two ends of the mapping, whatever the actual range.
        /// </summary>
        private void DrawRound(object drawContext, int x, int y, int width, int height)
        {
            double angle1 = GetMeterAngle(0.0, 100.0, 0.0);
            double angle2 = GetMeterAngle(0.0, 100.0, 100.0);

            double cX = x + width / 2.0;
            double cY = y + height / 2.0;

            double hWidth = width / 2.0;
            double hHeight = height / 2.0;


            int xx1 = (int)Math.Floor(hWidth * Math.Cos(angle1) + cX + 0.5);
            int yy1 = (int)Math.Floor(hHeight * Math.Sin(angle1) + cY + 0.5);
            int xx2 = (int)Math.Floor(hWidth * Math.Cos(angle2) + cX + 0.5);
            int yy2 = (int)Math.Floor(hHeight * Math.Sin(angle2) + cY + 0.5);

            // The end point goes first because DrawArc starts from its second point, so the ring
            // starts at the lower-left end and sweeps 270 degrees to the lower right.
            DrawArc(drawContext, new Rectangle(x, y, width, height), xx2, yy2, xx1, yy1, skin.roundColor, 4);
        }

        /// <summary>
        /// Paints back to front: ring, unit caption, trip arcs, minor ticks, major ticks, labels,
        /// hand and hub, so later parts overlay earlier ones.
        /// </summary>
        private void DrawAnalogMeter(object drawContext, int x, int y, int width, int height, int fontSize, int smallFontSize, string unit,
            string format, double min, double max, double scale, double strScale, DataStatus status, double value, int alarmNum, AlarmType[] alarmTypes, double[] alarmValues)
        {
            // This turns the block height back into the circle diameter, matching the conversion
            // in DrawPrivate.
            height = (int)(height * 2.0 / (1 + Math.Sin(Math.PI / 4.0))) - 2;

            int yGap = fontSize/2;
            

            // Below 10 pixels in either direction nothing is drawn; otherwise the area is inset so
            // the ring's box, computed below, lies one pixel inside the original block.
            if (width >= SIZE_Min && height >= SIZE_Min)
            {
                x += 2;
                y += 2;
                width -= 5;
                height -= 5;
                // Minor ticks run from the full radius in to 90 percent of it.
                int w = (int)(width * 0.9);
                int h = (int)(height * 0.9);

                this.DrawRound(drawContext, x-1, y-1, width+3, height+3);

                double cX = x + (width / 2.0);
                double cY = y + (height / 2.0);

                if (unit.Length > 0)
                {
                    int strX = (int)cX;
                    // The unit caption sits below the centre, at 21/32 of the height plus half the
                    // font size, in the ring's open lower gap.
                    int strY = y + height * 21 / 32 + yGap;
                    string strUnit = "["+unit+"]";
                    DrawIF.DrawText(drawContext, strX, strY, smallFontSize, strUnit, skin.unitFontColor, Alignment.Center);
                }

                // Trip arcs are skipped while the data is invalid.
                if (status != DataStatus.DataStatus_Invalid)
                {
					for (int i = 0; i < alarmNum; i++)
					{
						AlarmType type = alarmTypes[i];

						if (type == AlarmType.LowLevel 
						    || type == AlarmType.HighLevel 
						    || type == AlarmType.PositiveChangeRate 
						    || type == AlarmType.NegativeChangeRate 
						    || type == AlarmType.Open
						    || type == AlarmType.Close
						   )
						{
							DrawTrip(drawContext, x, y, width+1, height+1, min, max, alarmTypes[i], alarmValues[i]);
						}
	                }
	            }

                // A step of 0 draws every tick; minor ticks come first, then the longer major
                // ticks reaching in to 80 percent.
                DrawRoundScale(drawContext, cX, cY, width, height, w, h, min, max, scale, 0, skin.scaleColor);

                w = (int)(width * 0.8);
                h = (int)(height * 0.8);

                DrawRoundScale(drawContext, cX, cY, width, height, w, h, min, max, strScale, 0, skin.scaleLightColor);

                // Labels sit on an ellipse at 60 percent of the size, inside the major ticks.
                w = width - (int)(width * 0.4);
                h = height - (int)(height * 0.4);

                double hMin = min;
                double hMax = max;
                double hStrScale = strScale;
                // When the major step is above 10^4 or below 10^-4 in size, labels are divided by
                // a power of ten and an x10 marker with an exponent is drawn at 11/32 of the
                // height. Example: step 0.00002 has log10 -4.7, so labels are scaled by 10^-5, the
                // step becomes 2 and the exponent shown is -5.
                double arrange = Math.Log10(Math.Abs(strScale));
                string hFormat = format;

                if (arrange > 4 || arrange < -4)
                {
                    double intArrange = (int)Math.Floor(arrange);
                    double exp = Math.Pow(10, intArrange);
                    hMin /= exp;
                    hMax /= exp;
                    hStrScale /= exp;
                    string str1 = "x10";
                    string str2 = ((int)intArrange).ToString();
                    Size size1 = DrawIF.MeasureString(drawContext, str1, fontSize, MelviRix.Platform.FontStyle.Regular);
                    Size size2 = DrawIF.MeasureString(drawContext, str2, smallFontSize, MelviRix.Platform.FontStyle.Regular);
                    int arX = (int)cX - ((size1.Width+size2.Width+2)/2);
                    int arY = y + height * 11 / 32 + yGap;
                    DrawIF.DrawText(drawContext, arX, arY, fontSize, str1, skin.valueFontColor, Alignment.Left);
                    // The exponent is pulled 4 pixels back over the marker's width and raised by
                    // half its own height.
                    DrawIF.DrawText(drawContext, arX+size1.Width-4, arY-(size2.Height/ 2), smallFontSize, str2, skin.valueFontColor, Alignment.Left);
                    // The format is recomputed from the scaled step, so a step of 2 gives F0.
                    hFormat = GetFormat(hStrScale);
                }

                DrawRoundString(drawContext, cX, cY, w, h, hMin, hMax, hStrScale, skin.valueFontColor, fontSize, hFormat);

                w = (int)(width * 0.9);
                h = (int)(height * 0.9);
                // The hand is drawn only for normal, open and close status; other statuses leave
                // the dial without a hand.
                switch (status) {
                case DataStatus.DataStatus_Normal:
                case DataStatus.Close:
                case DataStatus.Open:
                    DrawHand(drawContext, cX, cY, w, h, min, max, value, status, skin.handColor);
                    break;
                }

                // A one-pixel segment at the centre marks the hub in the hand colour.
                DrawIF.DrawLine(drawContext, new Point((int)cX + 1, (int)cY + 1), new Point((int)cX, (int)cY + 1), skin.handColor);
            }
        }

        /// <summary>
        /// A step below 1 in size gets -floor(log10|step|) decimals, so 0.05 gives 2 and 0.5 gives
        /// 1; zero and steps of 1 or more use F0.
        /// </summary>
        static private string GetFormat(double strGrid)
        {
            string format = "";
            if (Math.Abs(strGrid) < 1 && strGrid != 0)
            {
                format = GraphObj.MakeFFormatStr((int)(-Math.Floor(Math.Log10(Math.Abs(strGrid)))));
            }
            else format = "F0";

            return format;
        }

        /// <summary>
        /// Builds F or E with the channel's decimal position, following the choice made in
        /// SetFormat; without a channel it uses F4.
        /// </summary>
        private string GetValueFormat()
        {
            string format = "";

            if (this.channel != null)
            {
                int deci = this.channel.GetDeciPos();
                if (this.valueFormatType == DigitFormat.FFormat)
                    format = "F" + deci;
                else format = "E" + deci;
            }
            else format = "F4";

            return format;
        }

        /// <summary>
        /// Maps data linearly onto 3*pi/4 .. 9*pi/4 radians, a 270-degree span; with y pointing
        /// down, min lands at lower left (135 degrees), the midpoint straight up (270) and max at
        /// lower right (405, that is 45). A reversed range still puts min at lower left, so the
        /// numbers run backward.
        /// </summary>
        static private double GetMeterAngle(double min, double max, double data)
        {
            return Math.PI * 0.25 * (3 + 6 * (data - min) / (max - min));
        }

        /// <summary>
        /// Labels every multiple of scale between min and max, using the same loop as
        /// DrawRoundScale, and prints each one centred at its angle.
        /// </summary>
        static private void DrawRoundString(object drawContext, double cx, double cy, int width, int height, double min, double max, double scale, PColor color, int fontSize, string format)
        {
            double extScale0 = scale * 0.1;
            int count = (int)Math.Ceiling((max - min) / scale) + 2;
            double startX = Math.Floor(min / scale) * scale;
            double w = width / 2.0;
            double h = height / 2.0;
            double hMin = min - extScale0;
            double hMax = max + extScale0;
            int hFontSize = fontSize / 2;

            if (hMin > hMax)
            {
                double tmp = hMin;
                hMin = hMax;
                hMax = tmp;
            }

            for (int i = 0; i < count; i++)
            {
                double data = scale * i + startX;
                string str = data.ToString(format);
                if (data > hMin && data < hMax)
                {
                    double angle = GetMeterAngle(min, max, data);

                    int xx = (int)Math.Floor(w * Math.Cos(angle) + cx + 0.5);
                    // Text is raised by half the font size relative to the point on the ellipse.
                    int yy = (int)Math.Floor(h * Math.Sin(angle) + cy + 0.5) - hFontSize;

                    DrawIF.DrawText(drawContext, xx, yy, fontSize, str, color, Alignment.Center);
                }
            }
        }

        /// <summary>
        /// Draws radial lines between the outer ellipse (width, height) and the inner one (iwidth,
        /// iheight) at each multiple of scale; a nonzero step skips every step-th tick, starting
        /// with the first.
        /// </summary>
        static private void DrawRoundScale(object drawContext, double cx, double cy, int width, int height, int iwidth, int iheight, double min, double max, double scale, int step, PColor color)
        {
            double extScale0 = scale * 0.1;
            // The start is the multiple of scale at or past min, the count covers the range plus
            // two extra steps, and a tenth-of-a-step margin lets the end ticks pass despite
            // rounding. Example: min 0, max 100, scale 20 gives count 7 and values 0..120; the
            // window -2..102 keeps 0 to 100 and drops 120. Reversed, min 100, max 0, scale -20
            // starts at 100 and walks down, and the swapped window is again -2..102.
            int count = (int)Math.Ceiling((max - min) / scale) + 2;
            double startX = Math.Floor(min / scale) * scale;
            double w = width / 2.0;
            double h = height / 2.0;
            double iw = iwidth / 2.0;
            double ih = iheight / 2.0;
            double hMin = min - extScale0;
            double hMax = max + extScale0;

            if (hMin > hMax)
            {
                double tmp = hMin;
                hMin = hMax;
                hMax = tmp;
            }

            for (int i = 0; i < count; i++)
            {
                if (step == 0 || (i % step) != 0)
                {
                    double data = scale * i + startX;

                    if (data > hMin && data < hMax)
                    {
                        double angle = GetMeterAngle(min, max, data);

                        int xx1 = (int)Math.Floor(w * Math.Cos(angle) + cx + 0.5);
                        int xx2 = (int)Math.Floor(iw * Math.Cos(angle) + cx + 0.5);

                        int yy1 = (int)Math.Floor(h * Math.Sin(angle) + cy + 0.5);
                        int yy2 = (int)Math.Floor(ih * Math.Sin(angle) + cy + 0.5);

                        DrawIF.DrawLine(drawContext, new Point(xx1, yy1), new Point(xx2, yy2), color);
                    }
                }
            }
        }

        /// <summary>
        /// Clamps the threshold to the scale end its zone extends toward (high level, rising rate
        /// and close toward the larger value, the others toward the smaller), then draws a red arc
        /// from the threshold to that end. A threshold beyond the opposite end stays out of range
        /// and draws nothing.
        /// </summary>
        static private void DrawTrip(object drawContext, int x, int y, int width, int height, double min, double max, AlarmType type, double value0)
        {
            double value = value0;

            if (min <= max)
            {
                if (type == AlarmType.HighLevel
                    || type == AlarmType.PositiveChangeRate
                    || type == AlarmType.Close
                   )
                {
                    if (value > max) value = max;
                }
                else  if (type == AlarmType.LowLevel
                          || type == AlarmType.NegativeChangeRate
                          || type == AlarmType.Open
                         )
                {
                    if (value < min) value = min;
                }
            }
            else
            {
                if (type == AlarmType.HighLevel
                   || type == AlarmType.PositiveChangeRate
                    || type == AlarmType.Close
                   )
                {
                    if (value > min) value = min;
                }
                else  if (type == AlarmType.LowLevel
                          || type == AlarmType.NegativeChangeRate
                          || type == AlarmType.Open
                         )
                {
                    if (value < max) value = max;
                }
            }

            if ((min <= max && value >= min && value <= max)
                || (max < min && value >= max && value <= min)
               )

            {
                PColor color = skin.tripColor;
                double angle = GetMeterAngle(min, max, value);
                double angle2;
                double cX = x + width / 2.0;
                double cY = y + height / 2.0;
                double w = width / 2.0;
                double h = height / 2.0;
                // dir means the zone runs toward max; for a reversed range the larger value is
                // min, so it is flipped.
                bool dir = (type == AlarmType.HighLevel || type == AlarmType.PositiveChangeRate || type == AlarmType.Close);

                if (min > max) dir = !dir;

                if (dir)
                    angle2 = GetMeterAngle(min, max, max);
                else
                    angle2 = GetMeterAngle(min, max, min);

                int xx1 = (int)Math.Floor(w * Math.Cos(angle) + cX + 0.5);
                int yy1 = (int)Math.Floor(h * Math.Sin(angle) + cY + 0.5);
                int xx2 = (int)Math.Floor(w * Math.Cos(angle2) + cX + 0.5);
                int yy2 = (int)Math.Floor(h * Math.Sin(angle2) + cY + 0.5);

				// The point with the larger angle is always passed first, so the arc runs along
				// the scale between the two; when both round to the same pixel, a one-pixel line
				// marks the spot instead.
				if (xx1 != xx2 || yy1 != yy2)
				{
					Rectangle rect = new Rectangle(x, y, width, height);
					if (angle < angle2)
					{
						DrawArc(drawContext, rect, xx2, yy2, xx1, yy1, color);                        
					}
					else if (angle > angle2)
					{
						DrawArc(drawContext, rect, xx1, yy1, xx2, yy2, color);
					}
				}
				else
				{
                    DrawIF.DrawLine(drawContext, new Point(xx1, yy1), new Point(xx2, yy2+ 1), color);
				}
            }
        }

        /// <summary>
        /// The hand may overshoot each end by a sixteenth of the range, so out-of-range values stop
        /// just past the scale: for 0..100 the limits are -6.25 and 106.25. Close forces the upper
        /// limit and Open the lower one.
        /// </summary>
        static private void DrawHand(object drawContext, double cx, double cy, int width, int height, double min, double max, double value0, DataStatus status, PColor color)
        {
            double totalMin = min - (max - min) / 16.0;
            double totalMax = max + (max - min) / 16.0;
            if (totalMin > totalMax)
            {
                double tmp = totalMin;
                totalMin = totalMax;
                totalMax = tmp;
            }
            double value = value0;

            if (value < totalMin) value = totalMin;
            if (value > totalMax) value = totalMax;

            if (status == DataStatus.Close) value = totalMax;
            if (status == DataStatus.Open) value = totalMin;

            // The hand is a filled triangle with its tip on the ellipse of the given size and its
            // base corners on one a twentieth of that size, 135 and 225 degrees round from the
            // tip's direction.
            double a = width / 2.0;
            double b = height / 2.0;
            double c = width / 20.0;
            double d = height / 20.0;
            double angle = GetMeterAngle(min, max, value);

            Point[] points = new Point[3];

            points[0].X = (int)(Math.Floor(a * Math.Cos(angle) + cx + 0.5));
            points[0].Y = (int)(Math.Floor(b * Math.Sin(angle) + cy + 0.5));
            angle += Math.PI * 1.5 / 2.0;
            points[1].X = (int)(Math.Floor(c * Math.Cos(angle) + cx + 0.5));
            points[1].Y = (int)(Math.Floor(d * Math.Sin(angle) + cy + 0.5));
            angle += Math.PI / 2.0;
            points[2].X = (int)(Math.Floor(c * Math.Cos(angle) + cx + 0.5));
            points[2].Y = (int)(Math.Floor(d * Math.Sin(angle) + cy + 0.5));

            DrawIF.FillPolygon(drawContext, color, points);
        }

        /// <summary>
        /// Converts both points to degrees about the rectangle's centre and draws from the second
        /// point's angle, sweeping by the first angle minus the second, wrapped into 0..360.
        /// Example from DrawRound: first point at 45, second at 135 gives -90, wrapped to 270.
        /// </summary>
        static private void DrawArc(object dc, Rectangle rect, double x1, double y1, double x2, double y2, PColor color, float lineWidth = 1)
        {
            double cX = rect.X + (rect.Width / 2);
            double cY = rect.Y + (rect.Height/ 2);
            float startA = (float)(Math.Atan2(y1 - cY, x1 - cX) *360.0/ 2.0/ Math.PI);
            float endA = (float)(Math.Atan2(y2 - cY, x2 - cX) * 360.0 / 2.0 / Math.PI);
            float sweepA = startA - endA;
            if (sweepA < 0) sweepA += 360.0f;
            DrawIF.DrawArc(dc, rect, endA, sweepA, color, lineWidth);
        }
    }
}
