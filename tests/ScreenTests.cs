/*
 * Checks one visible job of the screens per test. Each test builds a Screen, feeds StubChannel
 * values, and drives the graph or the Pane's mouse and timer calls. It then reads tile rectangles
 * or pixels of the pane's back bitmap. Movement is judged against a cloned earlier frame, and
 * alarm colours against the tile's own other areas. NeedleSide is shared with the reversed-scale
 * rule test.
 */
using System.Drawing;
using System.Linq;
using DeviceStub;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;
using Xunit;

namespace MelviRix.Monitor.Tests
{
    /// <summary>
    /// One test a job of the screens, read off the tiles and the pane's back buffer.
    /// </summary>
    public class ScreenTests
    {
        [Fact]
        public void DigitalScreenShowsOneTilePerUsedWaveInsideTheView()
        {
            Screen screen = new Screen();
            screen.Channel(1);
            screen.Channel(2);
            screen.Channel(3);
            // The fourth wave has use off, so three tiles are expected, each nonempty and inside
            // the 400 by 300 view.
            screen.ShowDigital(Screen.Wave(1), Screen.Wave(2), Screen.Wave(3), Screen.Wave(3, use: false));

            Assert.Equal(3, screen.Tiles.Length);
            foreach (GraphObj tile in screen.Tiles)
            {
                Rectangle rect = Screen.Location(tile);
                Assert.True(new Rectangle(0, 0, 400, 300).Contains(rect) && rect.Width > 0 && rect.Height > 0, rect.ToString());
            }
            screen.Digital.Display();
            Color background = screen.Background(screen.Tiles[0]);
            // Without an alarm, the tile background is expected to be more green than red.
            Assert.True(background.G > background.R, background.ToString());
        }

        [Fact]
        public void AnalogScreenShowsGaugesWithTheirNeedles()
        {
            Screen screen = new Screen(600, 300);
            StubChannel channel = screen.Channel(1);
            screen.Channel(2);
            screen.ShowAnalog(Screen.Wave(1), Screen.Wave(2));
            Assert.Equal(2, screen.Tiles.Length);

            // On the normal 0 to 100 scale, moving from 30 to 70 must brighten pixels right of the
            // gauge's centre.
            channel.Feed(30, DataStatus.DataStatus_Normal);
            screen.Analog.UpdateData();
            Bitmap low = (Bitmap)screen.Pane.BackBitmap.Clone();
            channel.Feed(70, DataStatus.DataStatus_Normal);
            screen.Analog.UpdateData();

            Assert.True(NeedleSide(screen, low) > 0);
        }

        /// <summary>
        /// Where the first gauge's upper half grew brighter than in an earlier frame, as the needle moved there:
        /// above 0 right of its centre.
        /// </summary>
        internal static double NeedleSide(Screen screen, Bitmap earlier)
        {
            // Only the band from a fifth to half of the first tile's height is scanned.
            Rectangle rect = Screen.Location(screen.Tiles[0]);
            double sum = 0;
            int n = 0;
            for (int x = rect.Left; x < rect.Right; x++)
            {
                for (int y = rect.Top + rect.Height / 5; y < rect.Top + rect.Height / 2; y++)
                {
                    // A pixel counts when its brightness rose by more than 0.3. Its signed
                    // distance from the centre line is added, so a pixel 20 right of centre adds
                    // +20. The result is the mean of these distances, and at least one pixel must
                    // have changed.
                    if (screen.Pixel(x, y).GetBrightness() > earlier.GetPixel(x, y).GetBrightness() + 0.3)
                    {
                        sum += x - (rect.Left + rect.Width / 2.0);
                        n++;
                    }
                }
            }
            Assert.True(n > 0);
            return sum / n;
        }

        [Fact]
        public void AlarmTurnsTheTileRedAndFlashesUntilAcknowledged()
        {
            Screen screen = new Screen();
            // Level 0 trips above 50 and level 1 below 10. A value of 80 sets only bit 0 and
            // latches the hold.
            StubChannel channel = screen.Channel(1, Screen.Alarm(AlarmType.HighLevel, 50), Screen.Alarm(AlarmType.LowLevel, 10));
            screen.ShowDigital(Screen.Wave(1));
            GraphObj tile = screen.Tiles[0];

            channel.Feed(80, DataStatus.DataStatus_Normal);
            screen.Digital.UpdateData();
            Color first = screen.Background(tile);
            Assert.True(first.R > first.G, first.ToString());
            // Lamp child 0, for the tripped level, must be mostly red, and lamp child 1 must be
            // nearly free of red.
            Assert.True(screen.RedShare(Screen.Location(tile.children[0])) > 0.3);
            Assert.True(screen.RedShare(Screen.Location(tile.children[1])) < 0.05);

            // Eight timer steps must change the flashing background colour.
            for (int i = 0; i < 8; i++)
            {
                screen.Pane.TimerStep();
            }
            Color later = screen.Background(tile);
            Assert.NotEqual(first, later);

            // Acknowledge clears the hold, and the flash counter is reset before redrawing. The
            // background must now keep the later colour.
            channel.Acknowledge();
            screen.Pane.flashCounter = 0;
            screen.Digital.UpdateData();
            Assert.Equal(later, screen.Background(tile));
        }

        [Fact]
        public void ZoomInWidensTheTilesAndZoomOutRestoresThem()
        {
            Screen screen = new Screen();
            screen.Channel(1);
            screen.Channel(2);
            screen.Channel(3);
            screen.ShowDigital(Screen.Wave(1), Screen.Wave(2), Screen.Wave(3));
            Rectangle before = screen.Tiles[0].Rect;

            screen.Digital.ZoomIn();
            // One ZoomIn must nearly double the width of the first tile.
            Assert.True(screen.Tiles[0].Rect.Width > before.Width * 1.8, screen.Tiles[0].Rect.ToString());

            // Five ZoomOut calls must get back to exactly the original rectangle.
            for (int i = 0; i < 5; i++)
            {
                screen.Digital.ZoomOut();
            }
            Assert.Equal(before, screen.Tiles[0].Rect);
        }

        [Fact]
        public void DragScrollsTilesThatOverflowTheView()
        {
            Screen screen = new Screen();
            for (int i = 1; i <= 12; i++)
            {
                screen.Channel(i);
            }
            screen.ShowDigital(Enumerable.Range(1, 12).Select(i => Screen.Wave(i)).ToArray());
            int top = Screen.Location(screen.Tiles[0]).Top;

            // Dragging up 50 pixels must move the first tile up by exactly 50.
            screen.Pane.MouseDown(MouseButtons.Left, new Point(200, 200));
            screen.Pane.MouseMove(MouseButtons.Left, new Point(200, 150));

            Assert.Equal(top - 50, Screen.Location(screen.Tiles[0]).Top);
        }

        [Fact]
        public void HidingAMeterRemovesItsTile()
        {
            Screen screen = new Screen();
            screen.Channel(1);
            screen.Channel(2);
            screen.ShowDigital(Screen.Wave(1), Screen.Wave(2));

            // After meter 0 is hidden and the tiles rearranged, the remaining tile must move up to
            // the 5,5 origin.
            screen.Digital.SetDigtialMeterVisiable(0, false);
            screen.Digital.Arrange();

            Assert.Single(screen.Tiles);
            Assert.Equal(new Point(5, 5), Screen.Location(screen.Tiles[0]).Location);
        }

        [Fact]
        public void AutoConvertHandsTheValueToTheInstalledFormatter()
        {
            Screen screen = new Screen();
            screen.Channel(1).Feed(1234.5, DataStatus.DataStatus_Normal);
            screen.Setting.dimensionAutoConvert = true;
            string seen = null;
            // With dimensionAutoConvert set, the hook must receive the raw 1234.5 together with
            // the channel's 2 decimals and its unit "V".
            DataHelper.ValueFormater = (value, deciPos, unit) => { seen = value + " " + deciPos + " " + unit; return "x"; };
            try
            {
                screen.ShowDigital(Screen.Wave(1));
            }
            finally
            {
                DataHelper.ValueFormater = null;
            }
            Assert.Equal("1234.5 2 V", seen);
        }
    }
}
