using System.Drawing;
using System.Linq;
using DeviceStub;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Graph.Core.UI;
using MelviRix.Graph.Monitor;
using MelviRix.Platform;
using Xunit;

namespace MelviRix.Monitor.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void DigitalGraphShowsOneTilePerUsedWave()
        {
            StubDevice device = new StubDevice();
            device.AddChannel(1, "Temp", "°C", 1);
            device.AddChannel(2, "Flow", "L/min", 2);
            device.AddChannel(3, "Volt", "V", 3);
            Pane pane = new Pane(400, 300);
            ScrollManager manager = new ScrollManager(pane, 0, 0, 400, 300);
            DigitalGraph graph = new DigitalGraph(manager);
            graph.Setup(device);
            DisplaySetting setting = new DisplaySetting
            {
                showAlarm = true,
                groups = new[] { new GroupSetting { waves = new[] {
                    new WaveSetting { logicalChNo = 1, use = true, scaleMax = 100 },
                    new WaveSetting { logicalChNo = 2, use = true, scaleMax = 100 },
                    new WaveSetting { logicalChNo = 3, use = true, scaleMax = 100 },
                    new WaveSetting { logicalChNo = 4, use = false } } } }
            };

            graph.UpdateSetting(setting, 0);

            GraphObj[] tiles = graph.children.Where(c => c.Visible).ToArray();
            Assert.Equal(3, tiles.Length);
            Rectangle view = new Rectangle(0, 0, 400, 300);
            foreach (GraphObj tile in tiles)
            {
                Rectangle rect = new Rectangle();
                tile.GetLocation(ref rect);
                Assert.True(view.Contains(rect) && rect.Width > 0 && rect.Height > 0, rect.ToString());
            }
            graph.Display();
        }
    }
}
