/*
 * Joins the objects a host needs for one screen: a StubDevice, a Pane, a ScrollManager over the
 * whole pane, and a DisplaySetting with one group. On top of these it builds a DigitalGraph or
 * AnalogGraph. Channel, Alarm and Wave make the device channels and settings. ShowDigital or
 * ShowAnalog fills group 0 and builds the graph, and the tests add their channels first. The rest
 * reads tiles, locations and back-buffer pixels. Parallel runs are disabled for the assembly
 * because the DataHelper formatter hooks are static and shared.
 */
using System.Drawing;
using System.Linq;
using DeviceStub;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Graph.Core.UI;
using MelviRix.Graph.Monitor;
using MelviRix.Platform;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelviRix.Monitor.Tests
{
    /// <summary>
    /// A screen as a host joins it: the stand-in device, a Pane, a ScrollManager and a graph.
    /// </summary>
    public class Screen
    {
        public readonly StubDevice Device = new StubDevice();
        public readonly Pane Pane;
        public readonly ScrollManager Manager;
        public readonly DisplaySetting Setting = new DisplaySetting { showAlarm = true, groups = new[] { new GroupSetting() } };
        public DigitalGraph Digital;
        public AnalogGraph Analog;

        public Screen(int width = 400, int height = 300)
        {
            Pane = new Pane(width, height);
            Manager = new ScrollManager(Pane, 0, 0, width, height);
        }

        public StubChannel Channel(long no, params AlarmSetting[] alarms)
        {
            // Every channel is named "CH" plus its number, with unit "V" and 2 decimals; the
            // formatter tests expect these values.
            return Device.AddChannel(no, "CH" + no, "V", 2, alarms);
        }

        public static AlarmSetting Alarm(AlarmType type, double limit)
        {
            return new AlarmSetting { type = (int)type, value = limit };
        }

        public static WaveSetting Wave(long no, double min = 0, double max = 100, bool use = true)
        {
            // Defaults give a 0 to 100 scale, shown in red.
            return new WaveSetting { logicalChNo = no, scaleMin = min, scaleMax = max, use = use, color = PColor.Red };
        }

        public Screen ShowDigital(params WaveSetting[] waves)
        {
            Setting.groups[0].waves = waves;
            // Each call builds a new graph over the same manager and device, replacing the earlier
            // one of that kind.
            Digital = new DigitalGraph(Manager);
            Digital.Setup(Device);
            Digital.UpdateSetting(Setting, 0);
            return this;
        }

        public Screen ShowAnalog(params WaveSetting[] waves)
        {
            Setting.groups[0].waves = waves;
            Analog = new AnalogGraph(Manager);
            Analog.Setup(Device);
            Analog.UpdateSetting(Setting, 0);
            return this;
        }

        public GraphObj Graph
        {
            // When both graphs exist, the digital one is used.
            get { return (GraphObj)Digital ?? Analog; }
        }

        public GraphObj[] Tiles
        {
            // Hidden children are left out, so Tiles indices count visible tiles only.
            get { return Graph.children.Where(c => c.Visible).ToArray(); }
        }

        public static Rectangle Location(GraphObj obj)
        {
            Rectangle rect = new Rectangle();
            obj.GetLocation(ref rect);
            return rect;
        }

        public Color Pixel(int x, int y)
        {
            return Pane.BackBitmap.GetPixel(x, y);
        }

        /// <summary>
        /// A point of a tile's background, beside the readout and clear of the lamps and the title.
        /// </summary>
        public Color Background(GraphObj tile)
        {
            Rectangle rect = Location(tile);
            // Samples 8 pixels in from the right edge at mid height.
            return Pixel(rect.Right - 8, rect.Top + rect.Height / 2);
        }

        /// <summary>
        /// Share of an area's pixels that are mostly red.
        /// </summary>
        public double RedShare(Rectangle rect)
        {
            int red = 0;
            for (int x = rect.Left; x < rect.Right; x++)
            {
                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    Color c = Pixel(x, y);
                    // A pixel counts as mostly red when R is above 100 and more than twice G. Blue
                    // is not checked.
                    if (c.R > 2 * c.G && c.R > 100)
                    {
                        red++;
                    }
                }
            }
            // An empty rectangle gives 0 divided by 0 in double arithmetic, which is NaN.
            return (double)red / (rect.Width * rect.Height);
        }
    }
}
