/*
 * Builds a meter panel from child objects: a title at the top, an AnalogMeter, a SimpleDigital
 * readout below it and four Signal lamps along the bottom, all bound to the same channel. The
 * constructor fills the gradient skin and creates the children, ArrangePrivate lays them out in
 * the current rectangle, and DrawPrivate paints a gradient background that pulses while the
 * channel holds an alarm. The background frames are static: built once from the first drawing
 * context and shared by every panel, as a green set and a red alarm set.
 */
namespace MelviRix.Graph.Monitor
{
    using System.Drawing;
    using MelviRix.Data.Core;
    using MelviRix.Graph.Core;
    using MelviRix.Platform;
    using MelviRix.Platform.Drawer;
    using MelviRix.Graph.Core.UI;

    internal class AnalogMeterSet : GraphGroup
    {
        private const int margin = 3;
        /// <summary>
        /// Number of lamps, one per index passed to each Signal.
        /// </summary>
        private const int signalNum = 4;
        /// <summary>
        /// Background frames advance once every this many flash counter ticks.
        /// </summary>
        private const int meterSetUpdateFreq = 2;
        private const double defaultMeterSetRatio = 1.2;
        private const double titleHeightRatio = 0.125;
        private const double digitHeightRatio = 0.125;

        private SKMeterSet skin;
        /// <summary>
        /// Shared by all instances and created on the first DrawPrivate.
        /// </summary>
        private static PBitmap[] alarmFlashBitmaps;
        private static PBitmap[] normalFlashBitmaps;

        private readonly PColor normalDownColor = new PColor(98, 196, 0); 
        private readonly PColor normalTopColor = new PColor(15, 57, 0); 
        private readonly PColor alarmDownColor = PColor.Red; 
        private readonly PColor alarmTopColor = new PColor(64, 0, 0);

        private Signal[] signal = new Signal[signalNum];
        private Title    title;
        protected IChannel channel;
        private bool showAlarm = true;
        private SimpleDigital digital;
        private AnalogMeter meter;

 
        /// <summary>
        /// The channel is stored before CreateGraphObj so each child is built with it.
        /// </summary>
        public AnalogMeterSet(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0, IChannel channel = null) : base(parent, x, y, width, height, 1, FillMode.NoFill)
        {
            skin.gradRadiusScale.hScale = 1.6f;
            skin.gradRadiusScale.vScale = 0.8f;
            skin.centerOffsetScale.hScale = 1.1f;
            skin.centerOffsetScale.vScale = 0.0f;
            skin.offsetScale.hScale = 0.1f;
            skin.offsetScale.vScale = 0.0f;
            skin.background = new PColor(DigitalColor.Back.R, DigitalColor.Back.G, DigitalColor.Back.B);
            skin.offset = new PColor(DigitalColor.Offset.R, DigitalColor.Offset.G, DigitalColor.Offset.B);
            skin.borderLine = new PColor(DigitalColor.BorderLine.R, DigitalColor.BorderLine.G, DigitalColor.BorderLine.B);
            skin.bmpHeight = 200;
            skin.bmpWidth = 200;
            skin.flashNum = 10;

            this.channel = channel;
            this.BackColor = this.skin.background;
            this.CreateGraphObj();
        }
        

        /// <summary>
        /// The field must be set first, because the private overload reads it to rebind all
        /// children.
        /// </summary>
        public void SetChannel(IChannel channel)
        {
            this.channel = channel;
            this.SetChannel();
        }

        public void SetTitelWaveColor(PColor color)
        {
            this.title.WaveColor = color;
        }

        public void SetDigitalFormat(DigitFormat format)
        {
            this.meter.SetFormat(format);
            this.digital.SetFormat(format);
        }

        /// <summary>
        /// Range and format go to both the meter and the digital readout so the two agree.
        /// </summary>
        public void SetMinMax(double min, double max)
        {
            this.meter.SetMinMax(min, max);
            this.digital.SetMinMax(min, max);
        }

        public void SetLabelMode(LabelMode mode)
        {
            this.title.LabelMode = mode;
        }

        /// <summary>
        /// Takes effect only at the next ArrangePrivate, which gives the lamps their row or
        /// collapses them.
        /// </summary>
        public void SetAlarmVisible(bool visible)
        {
            this.showAlarm = visible;
        }

        public override void DrawPrivate(object dc)
        {
            // Frames are built lazily here because they need a drawing context; the first panel to
            // draw creates them for all.
            if (alarmFlashBitmaps == null || normalFlashBitmaps == null) this.CreateFlashBitmaps(dc);

            Rectangle rect = new Rectangle();
            this.GetLocation(ref rect);
            byte alarmStatus = 0;
            DataStatus status = default(DataStatus);
            double value = default(double);
            bool alarmOn = false;
            bool hold = false;

            if (this.channel != null)
            {
                this.channel.GetData(ref value, ref status, ref alarmStatus);
                // Any non-zero alarm byte counts as an active alarm and switches to the
                // red bitmap set.
                alarmOn = (alarmStatus > 0);
                hold = this.channel.GetAlarmHold();
            }

            // Erase is skipped when no context is given, but the background call still runs.
            if (dc != null) this.Erase(dc);

            this.DrawBackgound(dc, rect, hold, alarmOn);
        }

        /// <summary>
        /// Title and digital readout each get an eighth of the height, the lamps a row as tall as
        /// the title, and the meter the rest. Example for 120 by 160: title, digits and lamps 20
        /// each, meter 160-20-20-20-15 = 85 tall at top 26, digits at top 117, lamps at top 137.
        /// </summary>
        public override void ArrangePrivate()
        {
            // タイトル矩形計算
            int titleHeight = (int)(Rect.Height * titleHeightRatio);
            int digitHeight = (int)(Rect.Height * digitHeightRatio);
            int lMargin = margin;
            int tMargin = margin;

            title.Rect = new Rectangle(lMargin, tMargin, Rect.Width - margin*2, titleHeight);

            // メータ矩形計算
            int lMeter = margin;
            int tMeter = titleHeight + margin * 2;
            int signalSize = 0;
            int meterHeight = 0;


            if (this.showAlarm)
            {
                signalSize = titleHeight;
                // Lamps shrink when four of them plus 15 pixels would not fit the width.
                if (signalSize * signalNum + 15 > Rect.Width)
                {
                    signalSize = (Rect.Width - 15) / signalNum;
                }
                meterHeight = Rect.Height - titleHeight - signalSize - digitHeight - 15;
                meter.Rect = new Rectangle(lMeter, tMeter, Rect.Width - margin*2, meterHeight);
                digital.Rect = new Rectangle(lMeter, tMeter + meterHeight + margin*2, Rect.Width - margin*2, digitHeight);

                for (int i = 0; i < signalNum; i++)
                {
                    int signalTop = Rect.Height - tMargin - signalSize;
                    // Spare width is split evenly between the lamps: with width 120 and size 20
                    // the gap is 6, so the lefts are 6, 35, 64 and 93.
                    int signalOffsetX = (Rect.Width - 15 - signalSize * signalNum)/ signalNum;
                    int signalLeft = signalOffsetX/2 + (tMargin + signalSize + signalOffsetX) * i + tMargin;
                    signal[i].Rect = new Rectangle(signalLeft, signalTop, signalSize, signalSize);
                }
            }
            else
            {
                signalSize = 0;
                meterHeight = Rect.Height - titleHeight - signalSize - digitHeight - 12;

                meter.Rect = new Rectangle(lMeter, tMeter, Rect.Width - margin*2, meterHeight);
                digital.Rect = new Rectangle(lMeter, tMeter + meterHeight + margin*2, Rect.Width - margin*2, digitHeight);


                // With alarms hidden the lamps get zero size at the origin, and the meter takes
                // their row.
                for (int i = 0; i < signalNum; i++) signal[i].Rect = new Rectangle(0, 0, signalSize, signalSize);
            }
        }

        /// <summary>
        /// Stays on the middle frame, index 4 of 10, unless the alarm is held; then it cycles over
        /// 18 steps, from 0 up to 9 and back down to 1, and repeats.
        /// </summary>
        private void DrawBackgound(object dc, Rectangle rect, bool hold, bool alarmOn)
        {
            int period = (skin.flashNum * 2) - 2;
            int loop = GetPane().flashCounter / meterSetUpdateFreq % period;
            int bitmapIndex = (skin.flashNum - 1)/ 2;

            if (hold)
            {
                bitmapIndex = loop % skin.flashNum;
                if (loop >= skin.flashNum) bitmapIndex = skin.flashNum - 2 - bitmapIndex;
            }

            // Red frames while an alarm is active, green otherwise; the 200 by 200 source is
            // stretched to the rectangle and then outlined.
            PBitmap bmp = alarmOn ? alarmFlashBitmaps[bitmapIndex] : normalFlashBitmaps[bitmapIndex];
            DrawIF.DrawBitmap(dc, bmp, rect, new Rectangle(0, 0, skin.bmpWidth, skin.bmpHeight));
            DrawIF.DrawRectangle(dc, new PColor(127, 255, 0), rect);
        }

        /// <summary>
        /// Both sets use this panel's skin with their own colour pair, flashNum frames each.
        /// </summary>
        private void CreateFlashBitmaps(object dc)
        {
            normalFlashBitmaps = new PBitmap[skin.flashNum];
            alarmFlashBitmaps = new PBitmap[skin.flashNum];
            GradientBitmapManger.CreateAnimationBmp(dc, ref skin, normalDownColor, normalTopColor, normalFlashBitmaps);
            GradientBitmapManger.CreateAnimationBmp(dc, ref skin, alarmDownColor, alarmTopColor, alarmFlashBitmaps);
        }

        private double GetWHRatio()
        {
            return  defaultMeterSetRatio;
        }

        private void CreateGraphObj()
        {
            for (int i = 0; i < signalNum; i++)
            {
                // Each lamp gets its index 0..3; the children keep their fixed starting sizes
                // until ArrangePrivate places them.
                this.signal[i] = new Signal(this, 0, 0, 30, 30, this.channel, i);
            }

            this.title = new Title(this, 0, 0, 200, 200, this.channel, PColor.Red, PColor.White);
            this.meter = new AnalogMeter(this, 0, 0, 0, 0, this.channel);
            this.digital = new SimpleDigital(this, 0, 0, 200, 200, this.channel);
        }

        private void SetChannel()
        {
            for (int i = 0; i < signalNum; i++)
            {
                this.signal[i].SetChannel(this.channel);
            }

            this.title.SetChannel(this.channel);
            this.meter.SetChannel(this.channel);
            this.digital.SetChannel(this.channel);
        }
    }
}
