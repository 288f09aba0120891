/*
 * Lays out a fixed pool of digital meter tiles in a grid inside a scrollable area, and draws the
 * board's shadowed background and border. The constructor creates NUM_WavePerGroup DigitalMeterSet
 * children, all hidden. UpdateSetting binds each tile to a channel from the data provider set by
 * Setup, following one group's wave settings, and shows the tiles in use. CalcSuitableRowColumn
 * picks a column and row count that fits the visible tiles at a minimum tile height.
 * CalcDigitalMeterXYWH turns that into rectangles, adjusted by the zoom ratios that ZoomIn,
 * ZoomOut and pinch gestures change. Visible children receive those rectangles in child order.
 */
using System;
using System.Drawing;
using System.Linq;

using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Graph.Core.UI;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

namespace MelviRix.Graph.Monitor
{   
    public class DigitalGraph : Scroll
    {
        #region defination
        /// <summary>
        /// Tiles are redrawn on every second DISPLAY1 tick, counted by the pane's flashCounter.
        /// </summary>
        private const int meterSetUpdateFreq = 2;
        private const int margin = 4;

        private IDataProvider dataProvider;

        /// <summary>
        /// Leftover pixels after dividing the size into whole cells, split evenly between the two
        /// sides; -1 until the first layout.
        /// </summary>
        private int hMargin = -1;
        private int vMargin = -1;

        /// <summary>
        /// Grid size from CalcSuitableRowColumn; -1 until computed.
        /// </summary>
        private int column = -1;
        //最小行 最小高さによって決定
        private int row = -1;
        //表示行数
        private int zoomrow;

        //ズーム限界フラグ
        private bool limitLargeflag;
        private bool limitSmallfalg;

        //切り捨て比率
        private double preoffsetColRatio;
        /// <summary>
        /// Zoom offsets expressed as fractions of the column and row counts. Each ZoomIn step adds
        /// 1/column to the column ratio, and 1/preRow to the row ratio once the columns reach their
        /// limit.
        /// </summary>
        private double preoffsetRowRatio;

        //前回行数(切り上げで表示場面を変更しないように)
        private int preRow;

        /// <summary>
        /// True during arranges where the parent size differs from preSize. While it is true,
        /// reaching a zoom end does not set a limit flag.
        /// </summary>
        private bool sizeChangeFlag;

        private Size preSize = new Size(0, 0);
        /// <summary>
        /// Minimum tile height in pixels; with widthHeightRatio 2.0 the minimum tile width works
        /// out to 140.
        /// </summary>
        private const int minHeight = 70;
        private bool showAlarm = true;

        /// <summary>
        /// Index into pinchScales of the scale last acted on. Index 3 is the 1.0 entry, which is
        /// restored at the start of each pinch.
        /// </summary>
        private int pinchScaleIndex = 3;
        private float[] pinchScales = { 0.4f, 0.6f, 0.8f, 1.0f, 1.2f, 1.4f, 1.6f, 1.8f };

        /// <summary>
        /// Tile width-to-height ratio used by the grid fit; the constructor sets it to 2.0.
        /// </summary>
        public double widthHeightRatio
        { get; set; }

        #endregion
        #region public functions
        /// <summary>
        /// All tiles are created up front, so UpdateSetting can address them by wave index.
        /// </summary>
        public DigitalGraph(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0, int borderWidth = 0)
            : base(parent)
        {
            BackColor = new PColor(DigitalColor.BoardBack.R, DigitalColor.BoardBack.G, DigitalColor.BoardBack.B);
            fillMode = FillMode.Fill;
            this.borderWidth = borderWidth;
            widthHeightRatio = 2.0;
            CreateDigitalMeterSets();
        }

        public override void DrawPrivate(object dc)
        {
            Rectangle rect = new Rectangle();
            GetLocation(ref rect);   //親の絶対座標位置を取得する
            //影のサイズを1としたとき、bkBrは影で囲まれた領域の明るさで、brはそれ以外の領域の明るさ
            PColor bkBr, br;
            DrawHelper.GetShadeColor(BackColor, out bkBr, out br);
            // Bit 16 of borderWidth selects a double frame and the low 16 bits give the width.
            // With the bit set, the width is halved and two shadowed frames are drawn, the inner
            // one inset by that half; 0x10008 gives two frames 4 pixels wide.
            if ((borderWidth & 0x10000) > 0)
            {
                int width = ((borderWidth & 0Xffff) / 2);                //枠の太さのうち枠線にはやく分

                if (fillMode == FillMode.Fill)
                {
                    DrawIF.FillShadowedRect(dc, rect, width, BackColor, br, br);
                }
                else
                {
                    DrawIF.DrawShadowedRect(dc, rect, width, br, br);
                }

                rect.Inflate(-width, -width);

                DrawIF.DrawShadowedRect(dc, rect, width, br, br);
            }
            else
            {
                int width = (borderWidth & 0Xffff);

                if (fillMode == FillMode.Fill)
                {
                    DrawIF.FillShadowedRect(dc, rect, width, BackColor, br, br);
                }
                else
                {
                    DrawIF.DrawShadowedRect(dc, rect, width, br, br);
                }
            }
        }

        /// <summary>
        /// Matches its virtual size to the parent when placed in a ScrollManager. It then detects a
        /// parent size change to reset the zoom state and recomputes the grid.
        /// </summary>
        public override void ArrangePrivate()
        {
            int maxWidth = parent.Width;
            int maxHeight = parent.Height;

            if (parent != null)
            {
                if (parent is ScrollManager)
                {
                    SetVSize(maxWidth, maxHeight);
                }
            }

            // A size change clears the row offset, preRow and both limit flags; preoffsetColRatio
            // is not reset here.
            if (preSize.Width == parent.Width && preSize.Height == parent.Height)
            {
                sizeChangeFlag = false;
            }
            else
            {
                sizeChangeFlag = true;
                preSize.Width = parent.Width;
                preSize.Height = parent.Height;
                limitLargeflag = false;
                limitSmallfalg = false;
                preoffsetRowRatio = 0;
                preRow = 0;
            }

            if (CalcSuitableRowColumn())
            {
                Rectangle[] digitalMeterSetsXYWH;

                int childVisiableNum = GetChildVisiableNum();

                CalcDigitalMeterXYWH(childVisiableNum, out digitalMeterSetsXYWH);

                // j indexes the rectangles and advances only for visible children, so hidden tiles
                // keep their old Rect.
                for (int i = 0,j =0; i < GetChildNum() && j < digitalMeterSetsXYWH.Length; i++)
                {
                    if (children[i].Visible)
                    {
                        children[i].Rect = digitalMeterSetsXYWH[j++];
                    }

                }
            }
        }

        public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
        {
            base.MouseDown(button, point, gesture);

            // Each new pinch counts from the 1.0 scale step.
            if (gesture != null && gesture is PinchGesture)
            {
                pinchScaleIndex = 3;
            }
        }
        /// <summary>
        /// Each call zooms at most one step per direction, even when the pinch jumped past several
        /// thresholds. The index then moves past every threshold crossed, so the same scale does
        /// not zoom again. Example: at index 3, a scale of 1.45 passes 1.2, gives one ZoomIn and
        /// moves the index to 5 (1.4). Gestures other than pinch go to the base class.
        /// </summary>
        public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
        {
            if (gesture != null && gesture is PinchGesture)
            {
                PinchGesture pinch = gesture as PinchGesture;


                if (pinchScaleIndex + 1 < pinchScales.Length && pinch.Scale > pinchScales[pinchScaleIndex + 1])
                {
                   ZoomIn();

                   while (pinchScaleIndex + 1 < pinchScales.Length && pinch.Scale > pinchScales[pinchScaleIndex + 1])
                   {
                       pinchScaleIndex++;
                   }
                }
                if (pinchScaleIndex > 0 && pinch.Scale < pinchScales[pinchScaleIndex - 1])
                {
                    ZoomOut();
                    
                    while (pinchScaleIndex > 0 && (pinch.Scale < pinchScales[pinchScaleIndex - 1]))
                    {
                        pinchScaleIndex--;
                    }
                }
            }
            else
            {
                base.MouseMove(button, point, gesture);
            }
        }



        /// <summary>
        /// Redraws only while alarms are shown.
        /// </summary>
        public override void OnTimer(TimerType type)
        {
            //alarmFlush
            if (type == TimerType.DISPLAY1 && (GetPane().flashCounter % meterSetUpdateFreq) == 0)
            {
                if (showAlarm)
                    Display();
            }
        }

        /// <summary>
        /// Must be called before UpdateSetting, which reads tags and channels from this provider.
        /// </summary>
        public void Setup(IDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
        }

        /// <summary>
        /// Child i matches wave i of the group, up to NUM_WavePerGroup. InitValues first clears the
        /// zoom state, so new settings start unzoomed.
        /// </summary>
        public void UpdateSetting(DisplaySetting displaySetting, int groupNo, bool flush = true)
        {
            InitValues();

            showAlarm = displaySetting.showAlarm;

            GroupSetting gsm = displaySetting.groups[groupNo];
            DigitalMeterSet digitalMeterSet = null;
            for (int i = 0; (i < gsm.waves.Length) && (i < DataHelper.NUM_WavePerGroup); i++)
            {
                WaveSetting ws = gsm.waves[i];

                // A wave with a negative logical channel number, or one whose tag or channel can't
                // be found, leaves its tile hidden with no channel.
                if (ws.logicalChNo >= 0)
                {
                    TagInfo tag = GetProviderTag(dataProvider, ws.logicalChNo);
                    IChannel channel = (tag != null) ? dataProvider.GetChannel((int)tag.index) : null;

                    if (tag != null && channel != null)
                    {
                        if (children[i] is DigitalMeterSet)
                        {
                            digitalMeterSet = children[i] as DigitalMeterSet;
                            digitalMeterSet.SetChannel(channel);
                            digitalMeterSet.SetTitelWaveColor(new PColor(ws.color.A, ws.color.R, ws.color.G, ws.color.B));
                            digitalMeterSet.SetDigitalFormat(ws.format);
                            int axisNo = ws.yAxis.no;
                            // Min and max come from the wave indexed by this wave's yAxis number,
                            // so waves on one axis share that wave's scale.
                            WaveSetting axisWs = gsm.waves[axisNo];
                            digitalMeterSet.SetDigitalMinMax(axisWs.scaleMin, axisWs.scaleMax);
                            digitalMeterSet.SetLabelMode(displaySetting.labelMode);
                            digitalMeterSet.SetAlarmVisible(displaySetting.showAlarm);
                            digitalMeterSet.SetDimensionAutoConvert(displaySetting.dimensionAutoConvert);
                            if (ws.use)
                            {
                                digitalMeterSet.Visible = true;
                            }
                            else
                            {
                                digitalMeterSet.Visible = false;
                            }
                        }
                    }
                    else
                    {
                        if (children[i] is DigitalMeterSet)
                        {
                            digitalMeterSet = children[i] as DigitalMeterSet;
                            digitalMeterSet.SetChannel(null);
                            digitalMeterSet.Visible = false;
                        }
                    }
                }
                else
                {
                    if (children[i] is DigitalMeterSet)
                    {
                        digitalMeterSet = children[i] as DigitalMeterSet;
                        digitalMeterSet.SetChannel(null);
                        digitalMeterSet.Visible = false;
                    }
                }
            }

            // Same grid placement as ArrangePrivate; with flush set, a full Arrange and Display
            // follow.
            if (CalcSuitableRowColumn())
            {
                Rectangle[] digitalMeterSetsXYWH;

                int childVisiableNum = GetChildVisiableNum();

                CalcDigitalMeterXYWH(childVisiableNum, out digitalMeterSetsXYWH);

                // As in ArrangePrivate, visible children take the computed rectangles in order.
                for (int i = 0, j = 0; i < GetChildNum() && j < digitalMeterSetsXYWH.Length; i++)
                {
                    if (children[i].Visible)
                    {
                        children[i].Rect = digitalMeterSetsXYWH[j++];
                    }
                }
            }

            if (flush)
            {
                Arrange();
                Display();
            }
        }

        public void UpdateData(bool flush = true)
        {
            if (flush)
            {
                Display();
            }
        }

        /// <summary>
        /// Zooming in shows fewer columns. Example: with 4 columns, three steps give ratios 0.25,
        /// 0.5 and 0.75, showing 3, 2 and 1 columns. The step that reaches 0.75 clamps it and also
        /// starts reducing rows by 1/preRow. Rows stop at (preRow-1)/preRow, where the large limit
        /// is set unless a size change is pending.
        /// </summary>
        public void ZoomIn()
        {
            if (!limitLargeflag && GetChildVisiableNum() > 0)
            {
                limitSmallfalg = false;
                preoffsetColRatio += 1.0 / column;
                if (preoffsetColRatio >= (column - 1.0) / column)
                {
                    preoffsetColRatio = (column - 1.0) / column;
                    preoffsetRowRatio += 1.0 / preRow;
                    if (preoffsetRowRatio > (preRow - 1.0) / preRow)
                    {
                        preoffsetRowRatio = (preRow - 1.0) / preRow;
                        //最大を次画面で認識をするようにしているので最大状態ではなく直前で最大表示とする。
                        if (!sizeChangeFlag && !limitLargeflag)
                        {
                            limitLargeflag = true;
                        }
                    }
                }
                //rayoutしているポップアップ画面もZoominが判断できるようにする。
                parent.Arrange();
                parent.Display();
            }
        }

        /// <summary>
        /// Reverses ZoomIn: rows come back first while the row ratio is positive, then columns. The
        /// column ratio clamps at 0, where the small limit is set unless a size change is pending.
        /// </summary>
        public void ZoomOut()
        {
            if (!limitSmallfalg && GetChildVisiableNum() > 0)
            {
                limitLargeflag = false;
                if (preoffsetRowRatio <= 0)
                {
                    preoffsetColRatio -= 1.0 / column;
                    if (preoffsetColRatio <= 0)
                    {
                        preoffsetColRatio = 0;
                        if (!sizeChangeFlag && !limitSmallfalg)
                        {
                            limitSmallfalg = true;
                        }
                    }
                }
                else
                {
                    preoffsetRowRatio -= 1.0 / preRow;
                    if (preoffsetRowRatio < 0)
                    {
                        preoffsetRowRatio = 0;
                    }
                }
                //rayoutしているポップアップ画面もZoomoutが判断できるようにする。
                parent.Arrange();
                parent.Display();
            }
        }

        /// <summary>
        /// A visibility change affects the grid only at the next ArrangePrivate or UpdateSetting.
        /// </summary>
        public void SetDigtialMeterVisiable(int index, bool visiable)
        {
            children[index].Visible = visiable;
        }

        /// <summary>
        /// Cell width is Width divided by the zoomed column count. Rectangles keep that width, and
        /// the remainder pixels shift the later columns right by one extra pixel each. Example:
        /// Width 403 with 4 columns gives unitWidth 100, remainder 3 and cell x positions 0, 100,
        /// 201, 302.
        /// </summary>
        private void CalcDigitalMeterXYWH(int childVisiableNum, out Rectangle[] rects)
        {
            rects = new Rectangle[childVisiableNum];

            CalcRow(childVisiableNum);

            int calColumn = (int)Math.Ceiling(column - column * preoffsetColRatio);
            int unitWidth = (int)(((double)Width / calColumn));
            int unitWidthModValue = Width - unitWidth * calColumn;
            hMargin = (Width - Width / calColumn * calColumn) / 2;

            int unitHeight;
            // An area shorter than minHeight gives cells of zero height.
            if (Height - margin < minHeight)//最低でもcalculateHeightの高さを保証
            {
                unitHeight = 0;
                vMargin = 0;
            }
            else
            {
                // If every zoomed row fits at minHeight, the height is divided by the zoomed row
                // count and preRow follows zoomrow. Otherwise the fitted row count is used, so the
                // virtual height set below exceeds the area. Example: Height 300, zoomrow 6 and
                // row 4 give unitHeight 75 and a virtual height of 450.
                if (Height / zoomrow >= minHeight)
                {
                    unitHeight = (int)(((double)Height / Math.Ceiling(zoomrow - zoomrow * preoffsetRowRatio)));
                    vMargin = (int)(Height - Height / (int)Math.Ceiling(zoomrow - zoomrow * preoffsetRowRatio)
                        * Math.Ceiling(zoomrow - zoomrow * preoffsetRowRatio)) / 2;
                    preRow = zoomrow;
                }
                else
                {
                    preRow = row;
                    unitHeight = (int)(((double)Height / Math.Ceiling(preRow - preRow * preoffsetRowRatio)));
                    vMargin = (int)(Height - Height / (int)Math.Ceiling(preRow - preRow * preoffsetRowRatio)
                        * Math.Ceiling(preRow - preRow * preoffsetRowRatio)) / 2;
                }

            }

            Rectangle rect;
            bool isRectsOver = true;
            // Cells fill left to right, row by row, and the loop stops at the first index past the
            // visible count. Each cell is inset one pixel on every side to leave gaps.
            for (int r = 0; r < zoomrow && isRectsOver; r++)
            {
                Rectangle rectRaw = new Rectangle(0, unitHeight * r, unitWidth, unitHeight);
                for (int c = 0; c < calColumn; c++)
                {
                    if (r * calColumn + c < rects.Length)
                    {
                        rect = rectRaw;
                        rect.Inflate(-1, -1);
                        rects[r * calColumn + c] = rect;
                        rectRaw.Offset(unitWidth + (c >= calColumn - unitWidthModValue ? 1 : 0), 0);
                    }
                    else
                    {
                        isRectsOver = false;
                        break;
                    }
                }
            }

            //強制はベゼル寸法が変わるので縦寸法はmargin変更前の正常な寸法に戻す
            int height = unitHeight * zoomrow + vMargin * 2;
            SetVSize(Rect.Width, height);
        }

        /// <summary>
        /// Gives the tiles zero-size starting rectangles; the real ones come from
        /// CalcDigitalMeterXYWH.
        /// </summary>
        private void InitDigitalMeterXYWH(int tagNum, out Rectangle[] rects)
        {
            rects = new Rectangle[tagNum];
            for (int i = 0; i < rects.Length; i++)
            {
                rects[i] = new Rectangle(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Returns false and leaves the layout untouched when the area is empty or nothing fits.
        /// For example, no visible tiles makes the column count 0.
        /// </summary>
        private bool CalcSuitableRowColumn()
        {
            bool result = false;
            Rect.Inflate(-margin, -margin);
            if (Rect.Width > 0)
            {
                if (Rect.Height > 0)
                {
                    int childVisiableNum = GetChildVisiableNum();
                    CalcSuitableRowColumn(Rect.Width, Rect.Height, childVisiableNum,
                        widthHeightRatio, margin, out column, out row);
                    if (row > 0 && column > 0)
                    {
                        this.hMargin = (this.Width - this.Width / column * column) / 2;
                        this.vMargin = (this.Height - this.Height / row * row) / 2;
                        result = true;
                    }
                }
            }

            return result;
        }
        private int GetChildVisiableNum()
        {
            int result = 0;

            int num = GetChildNum();

            for (int i = 0; i < num; i++)
            {
                if (children[i].Visible)
                {
                    result++;
                }
            }

            return result;
        }
        /// <summary>
        /// Starts from the most minimum-width columns that fit, capped at the tile count, then
        /// lowers the count while ceil(n/c) rows still fit; unitWidth here is the tile height.
        /// Example: 600x300 area, 6 tiles, ratio 2, margin 4. col starts at 4. With 4 columns,
        /// tiles are 74 high and 3 rows fit. With 3 columns, tiles are 99 high and 2 rows fit. With
        /// 2 columns, tiles are 149 high and only 1 row fits, so the result is 3 columns and 2
        /// rows.
        /// </summary>
        private void CalcSuitableRowColumn(int width, int height, int childVisiableNum, double childWidthHeightRatio, int margin, out int column, out int row)
        {
            int suitableRow = 0;
            int calMinWidth = (int)(minHeight * childWidthHeightRatio + 0.5);
            int col = (width + margin) / (calMinWidth + margin);
            if (col <= 0)
            {
                col = 1;
            }

            if (col > childVisiableNum)
            {
                col = childVisiableNum;
            }

            int suitableColumn = col;

            for (int c = col; c > 0; c--)
            {
                int unitWidth = Math.Max((int)(((width + margin) / c - margin) / childWidthHeightRatio + 0.5), minHeight);
                int fitRow = (height + margin) / (unitWidth + margin);
                if (fitRow >= (childVisiableNum + c - 1) / c)
                {
                    suitableColumn = c;
                    suitableRow = (childVisiableNum + c - 1) / c;
                }
                else
                {
                    // If the first column count tried already fails, the row count is whatever
                    // fits, at least 1, and the grid becomes taller than the area.
                    if (suitableRow == 0 && childVisiableNum > 0)
                    {
                        suitableRow = Math.Max(fitRow, 1);
                    }
                    break;
                }
            }

            column = suitableColumn;
            row = suitableRow;
        }

        /// <summary>
        /// zoomrow is the number of rows needed for all visible tiles at the zoomed column count; 6
        /// tiles at 4 columns zoomed to 3 give 2.
        /// </summary>
        private void CalcRow(int childVisiableNum)
        {
            int rc = (int)Math.Ceiling(column - column * preoffsetColRatio);
            zoomrow = (int)(Math.Ceiling((double)childVisiableNum / rc));
        }
        /// <summary>
        /// Clearing preSize makes the next ArrangePrivate treat the size as changed.
        /// </summary>
        private void InitValues()
        {
            limitLargeflag = false;
            limitSmallfalg = false;
            preoffsetColRatio = 0;
            preoffsetRowRatio = 0;
            preRow = 0;
            preSize = new Size(0, 0);
            sizeChangeFlag = false;
        }

        /// <summary>
        /// Tiles are built with this graph as parent and are not kept in a field here;
        /// UpdateSetting reaches them through children by index.
        /// </summary>
        private void CreateDigitalMeterSets()
        {
            Rectangle[] rects;

            InitDigitalMeterXYWH(DataHelper.NUM_WavePerGroup, out rects);

            for (int i = 0; i < DataHelper.NUM_WavePerGroup; i++)
            {
                DigitalMeterSet digitalMeterSet = new DigitalMeterSet(this, rects[i].Left, rects[i].Top, rects[i].Width, rects[i].Height);
                digitalMeterSet.Visible = false;
            }
        }

        /// <summary>
        /// Linear search that returns the first tag whose channel number matches, or null when
        /// there is none.
        /// </summary>
        private static TagInfo GetProviderTag(IDataProvider provider, long logicalChNo)
        {
            TagInfo result = null;
            for (int i = 0; i < provider.TagNum && result == null; i++)
            {
                if (provider.Tags[i].channelInfo.no == logicalChNo)
                {
                    result = provider.Tags[i];
                }
            }
            return result;
        }
        #endregion
    }
}
