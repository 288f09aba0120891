// Hosts the monitor screens in a window: "digital" (the default) or "analog" as the argument.
// Keys: + and - zoom, A acknowledges the alarms; a drag scrolls when the tiles overflow.
using System;
using System.Drawing;
using System.Windows.Forms;
using DeviceStub;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Graph.Core.UI;
using MelviRix.Graph.Monitor;
using MelviRix.Platform;

namespace Example
{
    /// <summary>
    /// Window that owns the whole drawing tree: a Pane at the client size, a ScrollManager covering
    /// it, and one graph built on that manager. Each timer tick feeds the stub channels, lets the
    /// graph read them and steps the pane. OnPaint then copies the pane's back buffer to the
    /// window.
    /// </summary>
    public class MonitorForm : Form
    {
        private readonly StubDevice device = new StubDevice();
        /// <summary>
        /// Feed writes to them by position, so channels[0] is channel number 1, and so on up to
        /// channels[7] as number 8. These numbers are the ones the waves below name.
        /// </summary>
        private readonly StubChannel[] channels;
        private readonly Pane pane;
        private readonly ScrollManager manager;
        /// <summary>
        /// Exactly one of digital and analog is set, depending on the constructor's argument. The
        /// tick and key handlers test analog first and use digital otherwise.
        /// </summary>
        private readonly DigitalGraph digital;
        private readonly AnalogGraph analog;
        /// <summary>
        /// Ticks every 250 ms on the UI thread, so feeding, updating and drawing never run at the
        /// same time as the mouse and key handlers.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 250 };
        /// <summary>
        /// Feed measures elapsed seconds from here, so each simulated signal starts at its phase
        /// zero.
        /// </summary>
        private readonly DateTime start = DateTime.Now;

        public MonitorForm(bool showAnalog)
        {
            Text = showAnalog ? "Analog monitor" : "Digital monitor";
            ClientSize = new Size(800, 500);
            DoubleBuffered = true;
            // OnKeyPress sees the zoom and acknowledge keys even when a child control has focus.
            KeyPreview = true;

            channels = new[]
            {
                device.AddChannel(1, "Temperature", "°C", 1, Alarm(AlarmType.HighLevel, 80), Alarm(AlarmType.LowLevel, 10)),
                device.AddChannel(2, "Pressure", "Pa", 0, Alarm(AlarmType.HighLevel, 150000)),
                device.AddChannel(3, "Voltage", "V", 3, Alarm(AlarmType.PositiveChangeRate, 0.5), Alarm(AlarmType.NegativeChangeRate, 0.5)),
                device.AddChannel(4, "Current", "A", 4),
                device.AddChannel(5, "Valve", "", 0, Alarm(AlarmType.Open, 0), Alarm(AlarmType.Close, 0)),
                device.AddChannel(6, "Flow", "L/min", 2, Alarm(AlarmType.HighLevel, 40), Alarm(AlarmType.LowLevel, 5), Alarm(AlarmType.HighLevel, 45), Alarm(AlarmType.LowLevel, 2)),
                device.AddChannel(7, "Strain", "m", 2, Alarm(AlarmType.HighLevel, 0.0008)),
                device.AddChannel(8, "Level", "L", 1, Alarm(AlarmType.LowLevel, 200))
            };

            // One group of ten waves. Each wave's axis number equals its own index, so by
            // AxisSetting's rule every wave uses its own scale.
            DisplaySetting setting = new DisplaySetting
            {
                showAlarm = true,
                labelMode = LabelMode.ChannelName,
                dimensionAutoConvert = true,
                groups = new[] { new GroupSetting { waves = new[] {
                    Wave(1, Color.Orange, DigitFormat.FFormat, 0, 0, 100),
                    Wave(2, Color.Cyan, DigitFormat.FFormat, 1, 0, 200000),
                    Wave(3, Color.Yellow, DigitFormat.EFormat, 2, -5, 5),
                    Wave(4, Color.Magenta, DigitFormat.FFormat, 3, 0, 1),
                    Wave(5, Color.White, DigitFormat.FFormat, 4, 0, 1),
                    Wave(6, Color.Lime, DigitFormat.FFormat, 5, 50, 0),
                    Wave(7, Color.Pink, DigitFormat.EFormat, 6, 0, 0.001),
                    Wave(8, Color.SkyBlue, DigitFormat.FFormat, 7, 0, 1000),
                    Wave(4, Color.Gray, DigitFormat.FFormat, 8, 0, 1),
                    Wave(99, Color.Red, DigitFormat.FFormat, 9, 0, 1) } } }
            };
            // The ninth wave, a second wave for channel 4, is switched off rather than removed.
            // Removing it would shift the last wave to index 8 while its axis number stays 9.
            setting.groups[0].waves[8].use = false;

            pane = new Pane(ClientSize.Width, ClientSize.Height);
            manager = new ScrollManager(pane, 0, 0, ClientSize.Width, ClientSize.Height);
            // The channels hold a first value before the graph is set up, instead of waiting 250
            // ms for the first tick.
            Feed();
            if (showAnalog)
            {
                analog = new AnalogGraph(manager);
                analog.Setup(device);
                analog.UpdateSetting(setting, 0);
            }
            else
            {
                digital = new DigitalGraph(manager);
                digital.Setup(device);
                digital.UpdateSetting(setting, 0);
            }

            // Order matters: new values first, then the graph reads them, then the pane advances
            // flashCounter and passes the timer through the tree. Invalidate makes OnPaint show
            // the result.
            timer.Tick += (s, e) =>
            {
                Feed();
                if (analog != null) analog.UpdateData(); else digital.UpdateData();
                pane.TimerStep();
                Invalidate();
            };
            timer.Start();
        }

        private static AlarmSetting Alarm(AlarmType type, double limit)
        {
            // AlarmSetting stores the type as an int, and 0 would mean the level is unused. Every
            // AlarmType is 1 or more, so each level made here is active.
            return new AlarmSetting { type = (int)type, value = limit };
        }

        private static WaveSetting Wave(long channelNo, Color color, DigitFormat format, int axis, double min, double max)
        {
            // Converts the System.Drawing colour into a PColor with the same alpha, red, green and
            // blue. Every wave starts switched on.
            return new WaveSetting
            {
                logicalChNo = channelNo, color = new PColor(color.A, color.R, color.G, color.B), format = format,
                yAxis = new AxisSetting { no = axis }, scaleMin = min, scaleMax = max, use = true
            };
        }

        /// <summary>
        /// New values from the time since start; several cross their alarm limits now and then.
        /// </summary>
        private void Feed()
        {
            // Worked limits: channels[0] swings between 10 and 90 and passes its high limit of 80
            // while the sine is above 0.75. Pressure ranges from 41325 to 161325 and passes
            // 150000. Flow spans 3 to 47, so it passes both high limits and the low limit of 5,
            // but never 2.
            double t = (DateTime.Now - start).TotalSeconds;
            channels[0].Feed(50 + 40 * Math.Sin(t / 4), DataStatus.DataStatus_Normal);
            channels[1].Feed(101325 + 60000 * Math.Sin(t / 7), DataStatus.DataStatus_Normal);
            channels[2].Feed(3 * Math.Sin(t), DataStatus.DataStatus_Normal);
            channels[3].Feed(0.5 + 0.3 * Math.Cos(t / 3), DataStatus.DataStatus_Normal);
            // The valve's value is always 0. Its status cycles every 15 s: Open for t 0–4, Close
            // for 5–9, Normal for 10–14.
            channels[4].Feed(0, ((int)t / 5) % 3 == 0 ? DataStatus.Open : ((int)t / 5) % 3 == 1 ? DataStatus.Close : DataStatus.DataStatus_Normal);
            // Flow is reported as above range while (int)t/9 % 4 is 3, that is for t 27–35 out of
            // every 36 seconds.
            channels[5].Feed(25 + 22 * Math.Sin(t / 5), ((int)t / 9) % 4 == 3 ? DataStatus.DataStatus_Bigger : DataStatus.DataStatus_Normal);
            channels[6].Feed(0.0005 + 0.0004 * Math.Sin(t / 6), DataStatus.DataStatus_Normal);
            channels[7].Feed(600 + 450 * Math.Sin(t / 8), DataStatus.DataStatus_Normal);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // All drawing has already gone into the back buffer, so painting is only a copy.
            e.Graphics.DrawImageUnscaled(pane.BackBitmap, 0, 0);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The form raises a resize while ClientSize is set in the constructor, before pane and
            // manager exist.
            if (pane != null)
            {
                // The manager's rectangle is set before pane.Resize, which calls Arrange, so
                // layout sees the new viewport size. The new back buffer starts cleared, so
                // Display must redraw it.
                manager.Rect = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);
                pane.Resize(ClientSize.Width, ClientSize.Height);
                pane.Display();
                Invalidate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            pane.MouseDown(Button(e), e.Location);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            pane.MouseMove(Button(e), e.Location);
            // The whole window is repainted because a left-button drag on a Scroll redraws the
            // back buffer.
            Invalidate();
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (e.KeyChar == '+')
            {
                if (analog != null) analog.ZoomIn(); else digital.ZoomIn();
            }
            else if (e.KeyChar == '-')
            {
                if (analog != null) analog.ZoomOut(); else digital.ZoomOut();
            }
            else if (e.KeyChar == 'a' || e.KeyChar == 'A')
            {
                foreach (StubChannel channel in channels)
                {
                    channel.Acknowledge();
                }
            }
            // Repaints after every key, including keys that do nothing.
            Invalidate();
        }

        private static MelviRix.Platform.MouseButtons Button(MouseEventArgs e)
        {
            // Only the left button is passed on. Right or middle drags and plain moves become
            // None, which Scroll does not treat as a drag.
            return e.Button == System.Windows.Forms.MouseButtons.Left ? MelviRix.Platform.MouseButtons.Left : MelviRix.Platform.MouseButtons.None;
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // The analog screen starts only when the first argument is exactly "analog",
            // case-sensitive. Anything else, or no argument, gives the digital screen.
            Application.Run(new MonitorForm(args.Length > 0 && args[0] == "analog"));
        }
    }
}
