/*
 * Checks the rules the screen jobs rest on. Each test builds a fresh Screen over StubDevice
 * channels, then reads tile rectangles, pixels of the pane's back bitmap, or the results of the
 * static helpers DataHelper, DataStatusHelper, AlarmHelper, TagInfoUtility and DrawIF. Tests that
 * install DataHelper.MeasValueFormater or ValueFormater set them back to null in a finally block.
 * Those hooks are static, so a failed assertion would otherwise leave them set for later tests.
 * Most pixel checks compare two frames or two tiles rather than fixed colours.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using Xunit;
using FontStyle = MelviRix.Platform.FontStyle;

namespace MelviRix.Monitor.Tests
{
    /// <summary>
    /// The rules the screens' jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Adds channels 1 to tiles and one wave per channel in the same order, so visible tile i
        /// shows channel i + 1. The default 400 by 300 size is the view that the layout numbers in
        /// these tests assume.
        /// </summary>
        private static Screen DigitalWith(int tiles, int width = 400, int height = 300)
        {
            Screen screen = new Screen(width, height);
            for (int i = 1; i <= tiles; i++)
            {
                screen.Channel(i);
            }
            return screen.ShowDigital(Enumerable.Range(1, tiles).Select(i => Screen.Wave(i)).ToArray());
        }

        [Fact]
        public void LayoutKeepsTheMinimumHeightAndDoesNotCreepWhenRepeated()
        {
            // Twelve tiles overflow a 300-high view, yet each must keep a height of at least 68,
            // and the tiles must fall into exactly two columns.
            Screen screen = DigitalWith(12);
            Rectangle[] first = screen.Tiles.Select(t => t.Rect).ToArray();

            Assert.All(first, r => Assert.True(r.Height >= 70 - 2, r.ToString()));
            Assert.Equal(2, first.Select(r => r.X).Distinct().Count());

            // Re-applying the same setting and arranging again must give identical rectangles, so
            // repeated layouts do not shift the tiles step by step.
            screen.Digital.UpdateSetting(screen.Setting, 0);
            screen.Digital.Arrange();
            Assert.Equal(first, screen.Tiles.Select(t => t.Rect).ToArray());
        }

        [Fact]
        public void WavesWithoutAChannelAreHidden()
        {
            Screen screen = new Screen();
            screen.Channel(1);
            // Waves -1 and 99 name no channel on the device, and the fourth wave has use off. The
            // third wave, child index 2, must be the only visible tile, so children follow wave
            // order and keep their hidden entries.
            screen.ShowDigital(Screen.Wave(-1), Screen.Wave(99), Screen.Wave(1), Screen.Wave(1, use: false));

            Assert.Equal(new[] { screen.Digital.children[2] }, screen.Tiles);

            // Pointing that wave at channel 98, which the device lacks, and updating again must
            // hide it too, leaving no visible tile.
            screen.Setting.groups[0].waves[2] = Screen.Wave(98);
            screen.Digital.UpdateSetting(screen.Setting, 0);
            Assert.Empty(screen.Tiles);
        }

        [Fact]
        public void ZoomStopsAtOneTileAndAPinchZoomsOnce()
        {
            Screen screen = DigitalWith(3);
            // With three tiles, the first ZoomIn gives an in-between size, the second makes one
            // tile fill the view, and a third must change nothing.
            screen.Digital.ZoomIn();
            Rectangle once = screen.Tiles[0].Rect;
            screen.Digital.ZoomIn();
            Rectangle full = screen.Tiles[0].Rect;
            screen.Digital.ZoomIn();

            // 390 by 290 is the 400 by 300 view less a 5-pixel margin on each side, the same
            // margin as the 5,5 origin of the first tile.
            Assert.Equal(new Size(390, 290), full.Size);
            Assert.Equal(full, screen.Tiles[0].Rect);

            Screen pinched = DigitalWith(3);
            // The pinch starts at scale 1.0 and then moves twice at 1.7. The repeated move at an
            // unchanged scale must not zoom again, so the result equals a single ZoomIn.
            PinchGesture pinch = new PinchGesture { Scale = 1.0f };
            pinched.Pane.MouseDown(MouseButtons.None, new Point(100, 100), pinch);
            pinch.Scale = 1.7f;
            pinched.Pane.MouseMove(MouseButtons.None, new Point(100, 100), pinch);
            pinched.Pane.MouseMove(MouseButtons.None, new Point(100, 100), pinch);
            Assert.Equal(once, pinched.Tiles[0].Rect);
        }

        [Fact]
        public void ScrollingStaysWithinTheVirtualSizeAndTheView()
        {
            Screen screen = DigitalWith(12);
            GraphObj last = screen.Tiles.Last();

            // Three upward drags of 280 pixels each must stop scrolling at the end of the content,
            // leaving the last tile's bottom between 290 and 296.
            for (int i = 0; i < 3; i++)
            {
                screen.Pane.MouseDown(MouseButtons.Left, new Point(200, 290));
                screen.Pane.MouseMove(MouseButtons.Left, new Point(200, 10));
            }
            Rectangle end = Screen.Location(last);
            Assert.InRange(end.Bottom, 290, 296);
            // Even after scrolling, the point at (100,1) near the view's top edge must still be
            // opaque black.
            Assert.Equal(Color.FromArgb(255, 0, 0, 0), screen.Pixel(100, 1));

            // Dragging down three times by the same distance must bring the first tile back to its
            // starting top of 5.
            for (int i = 0; i < 3; i++)
            {
                screen.Pane.MouseDown(MouseButtons.Left, new Point(200, 10));
                screen.Pane.MouseMove(MouseButtons.Left, new Point(200, 290));
            }
            Assert.Equal(5, Screen.Location(screen.Tiles[0]).Top);
        }

        [Fact]
        public void ValueFontIsSizedForTheFormatAndTheChannelsDecimals()
        {
            Screen screen = new Screen();
            screen.Channel(1);
            screen.Channel(2);
            WaveSetting eWave = Screen.Wave(2, 0, 100000);
            eWave.format = DigitFormat.EFormat;
            List<string> samples = new List<string>();
            // The hook only records each maxLen sample the screen passes to it while the tiles are
            // set up; it leaves the text alone.
            DataHelper.MeasValueFormater = (double value, DataStatus status, int deciPos, string unit, ref string maxLen, ref string text) => samples.Add(maxLen);
            try
            {
                screen.ShowDigital(Screen.Wave(1, 0, 100000), eWave);
            }
            finally
            {
                DataHelper.MeasValueFormater = null;
            }
            // A 0 to 100000 scale on a channel with 2 decimals must ask for a sample as long as
            // "100000.00", written as that many O's. The E-format wave instead asks for a fixed
            // negative exponent sample.
            Assert.Contains(new string('O', "100000.00".Length), samples);
            Assert.Contains("-8.8888E-16", samples);
        }

        [Fact]
        public void ValueTextTakesAnSIPrefixOrTheInstalledFormatter()
        {
            string text, prefix;
            // Worked cases: 1234.5 with 2 decimals becomes 1.23 with prefix k, and -0.00123 with 1
            // decimal becomes -1.2 with m. Zero keeps 0.0 and no prefix. 5e20 stops at T, so its
            // number grows to 500000000 rather than taking a larger prefix.
            DataHelper.ConvertValueToString(1234.5, DataStatus.DataStatus_Normal, 2, "V", out text, out prefix);
            Assert.Equal("1.23 k", text + " " + prefix);
            DataHelper.ConvertValueToString(-0.00123, DataStatus.DataStatus_Normal, 1, "V", out text, out prefix);
            Assert.Equal("-1.2 m", text + " " + prefix);
            DataHelper.ConvertValueToString(0, DataStatus.DataStatus_Normal, 1, "V", out text, out prefix);
            Assert.Equal("0.0 ", text + " " + prefix);
            DataHelper.ConvertValueToString(5e20, DataStatus.DataStatus_Normal, 0, "V", out text, out prefix);
            Assert.Equal("500000000 T", text + " " + prefix);

            // While MeasValueFormater is installed, its text wins over ValueFormater. Once it is
            // cleared, ValueFormater supplies the text. The prefix is empty in both cases.
            DataHelper.MeasValueFormater = (double value, DataStatus status, int deciPos, string unit, ref string maxLen, ref string valueStr) => valueStr = "meas";
            DataHelper.ValueFormater = (value, deciPos, unit) => "time";
            try
            {
                DataHelper.ConvertValueToString(5, DataStatus.DataStatus_Normal, 1, "s", out text, out prefix);
                Assert.Equal("meas ", text + " " + prefix);
                DataHelper.MeasValueFormater = null;
                DataHelper.ConvertValueToString(5, DataStatus.DataStatus_Normal, 1, "s", out text, out prefix);
                Assert.Equal("time ", text + " " + prefix);
            }
            finally
            {
                DataHelper.MeasValueFormater = null;
                DataHelper.ValueFormater = null;
            }
        }

        [Fact]
        public void StatusesOtherThanNormalHaveTheirOwnLabels()
        {
            // Each status other than Normal needs its own nonempty label, and Normal gets an empty
            // one. ConvertValueToString must return that label as the text instead of the number.
            DataStatus[] others = { DataStatus.DataStatus_Invalid, DataStatus.DataStatus_Bigger, DataStatus.DataStatus_Smaller, DataStatus.Open, DataStatus.Close };
            string[] labels = others.Select(DataStatusHelper.GetStatusLabel).ToArray();

            Assert.All(labels, l => Assert.NotEmpty(l));
            Assert.Equal(labels.Length, labels.Distinct().Count());
            Assert.Equal("", DataStatusHelper.GetStatusLabel(DataStatus.DataStatus_Normal));
            string text, prefix;
            DataHelper.ConvertValueToString(5, DataStatus.DataStatus_Bigger, 1, "V", out text, out prefix);
            Assert.Equal(DataStatusHelper.GetStatusLabel(DataStatus.DataStatus_Bigger), text);
        }

        [Fact]
        public void LampsShowTheAlarmTypeOrTheNotUsedMark()
        {
            // Each alarm type needs a distinct nonempty lamp label, and type 0, meaning not in
            // use, gets an empty one.
            AlarmType[] types = { AlarmType.LowLevel, AlarmType.HighLevel, AlarmType.PositiveChangeRate, AlarmType.NegativeChangeRate, AlarmType.Open, AlarmType.Close };
            string[] labels = types.Select(AlarmHelper.GetAlarmTypeLable).ToArray();
            Assert.All(labels, l => Assert.NotEmpty(l));
            Assert.Equal(labels.Length, labels.Distinct().Count());
            Assert.Equal("", AlarmHelper.GetAlarmTypeLable((AlarmType)0));

            Screen screen = new Screen();
            // Only level 0 has an alarm, so child 3, the fourth level's lamp, must show the
            // not-used mark. Its upper half must be a mid gray and its lower half black.
            screen.Channel(1, Screen.Alarm(AlarmType.HighLevel, 50));
            screen.ShowDigital(Screen.Wave(1));
            Rectangle lamp = Screen.Location(screen.Tiles[0].children[3]);
            int cx = lamp.Left + lamp.Width / 2, cy = lamp.Top + lamp.Height / 2;
            Color upper = screen.Pixel(cx, cy - lamp.Height / 4);
            Color lower = screen.Pixel(cx, cy + lamp.Height / 4);
            Assert.Equal(Color.FromArgb(255, 0, 0, 0), lower);
            Assert.True(upper.R > 40 && upper.R == upper.G && upper.G == upper.B, upper.ToString());

            // The manager's rectangle and the pane are both shrunk to 200 by 150 before the
            // redraw. The lamp of level 0 must then use the largest font that fits its rectangle
            // inset by 2 on every side for the one-character text "H".
            screen.Manager.Rect = new Rectangle(0, 0, 200, 150);
            screen.Pane.Resize(200, 150);
            screen.Digital.Display();
            GraphObj used = screen.Tiles[0].children[0];
            Rectangle label = Screen.Location(used);
            label.Inflate(-2, -2);
            Assert.Equal(DrawIF.CaclSuitableFontSize(screen.Pane.BackDC(), label, "H", FontStyle.Regular), used.FontSize);
        }

        [Fact]
        public void TitleFollowsTheLabelMode()
        {
            TagInfo tag = new TagInfo { channelInfo = new ChannelInfo { no = 7, name = "Flow" } };

            // LabelMode.ChannelName gives the channel's name, and ChannelNo gives "CH" followed by
            // its number.
            Assert.Equal("Flow", TagInfoUtility.GetTagDisplayTitle(tag, LabelMode.ChannelName));
            Assert.Equal("CH7", TagInfoUtility.GetTagDisplayTitle(tag, LabelMode.ChannelNo));
        }

        [Fact]
        public void ReversedAnalogScaleTurnsTheNeedleTheOtherWay()
        {
            Screen screen = new Screen(600, 300);
            DeviceStub.StubChannel channel = screen.Channel(1);
            // Scale min 100 and max 0 reverse the gauge. Going from 30 to 70 must brighten pixels
            // left of the centre, the opposite of the normal 0 to 100 case.
            screen.ShowAnalog(Screen.Wave(1, 100, 0));

            channel.Feed(30, DataStatus.DataStatus_Normal);
            screen.Analog.UpdateData();
            // A copy is kept because the pane redraws into the same BackBitmap object.
            Bitmap earlier = (Bitmap)screen.Pane.BackBitmap.Clone();
            channel.Feed(70, DataStatus.DataStatus_Normal);
            screen.Analog.UpdateData();

            Assert.True(ScreenTests.NeedleSide(screen, earlier) < 0);
        }

        [Fact]
        public void TripArcMarksTheRangeBeyondTheLimit()
        {
            Screen screen = new Screen(600, 300);
            // Both channels read 50, but only the first has a HighLevel limit of 80. Any pixel
            // difference between the two gauges therefore comes from the limit marking.
            screen.Channel(1, Screen.Alarm(AlarmType.HighLevel, 80)).Feed(50, DataStatus.DataStatus_Normal);
            screen.Channel(2).Feed(50, DataStatus.DataStatus_Normal);
            screen.ShowAnalog(Screen.Wave(1), Screen.Wave(2));

            Rectangle with = Screen.Location(screen.Tiles[0]);
            int offset = Screen.Location(screen.Tiles[1]).Left - with.Left;
            List<int> changed = new List<int>();
            // Each pixel of the first gauge is compared with the same point in the second gauge,
            // offset by the distance between their left edges. Only the band from a fifth to seven
            // tenths of the height is checked, and a summed RGB difference over 30 counts as
            // changed.
            for (int x = with.Left; x < with.Right; x++)
            {
                for (int y = with.Top + with.Height / 5; y < with.Top + with.Height * 7 / 10; y++)
                {
                    Color a = screen.Pixel(x, y), b = screen.Pixel(x + offset, y);
                    if (System.Math.Abs(a.R - b.R) + System.Math.Abs(a.G - b.G) + System.Math.Abs(a.B - b.B) > 30)
                    {
                        changed.Add(x - with.Left);
                    }
                }
            }
            Assert.NotEmpty(changed);
            // Every changed column must lie right of the gauge's middle, where a limit of 80 on a
            // 0 to 100 scale falls.
            Assert.All(changed, x => Assert.True(x > with.Width / 2, x.ToString()));
        }

        [Fact]
        public void FittedTextFitsItsRectangle()
        {
            using (Bitmap bitmap = new Bitmap(300, 100))
            using (Graphics dc = Graphics.FromImage(bitmap))
            {
                dc.Clear(Color.Black);
                Rectangle rect = new Rectangle(10, 20, 150, 30);
                // The size is the largest that fits: one step larger must overflow either the
                // width or the height of the rectangle.
                int size = DrawIF.CaclSuitableFontSize(dc, rect, "Temperature", FontStyle.Regular);
                Size next = DrawIF.MeasureString(dc, "Temperature", size + 1, FontStyle.Regular);
                Assert.True(next.Width > rect.Width || next.Height > rect.Height);

                // The drawn text must light at least one pixel, and no lit pixel may fall outside
                // the rectangle.
                DrawIF.DrawText(dc, rect, size, "Temperature", PColor.White, Alignment.Near);
                int inside = 0;
                for (int x = 0; x < bitmap.Width; x++)
                {
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        bool lit = bitmap.GetPixel(x, y).R > 0;
                        Assert.False(lit && !rect.Contains(x, y), x + "," + y);
                        inside += lit ? 1 : 0;
                    }
                }
                Assert.True(inside > 0);
            }
        }
    }
}
