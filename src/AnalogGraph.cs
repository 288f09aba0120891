/*
 * Lays out and updates a scrollable grid of analog meter sets, one per wave of a monitoring group.
 * Setup stores the data provider, and UpdateSetting then binds each meter set to a provider
 * channel, shows or hides it, and lays out the visible ones. Layout happens in two steps:
 * CalcSuitableRowColumn picks a base column and row count from the available area, then
 * CalcDigitalMeterXYWH applies the zoom ratios to produce one rectangle per visible meter and a
 * virtual scroll height. ArrangePrivate repeats the layout on every arrange and resets the row
 * zoom when the parent size changes. Pinch gestures step through a scale table and call ZoomIn or
 * ZoomOut, which change the column ratio first and then the row ratio.
 */
using System;
using MelviRix.Graph.Core;
using MelviRix.Graph.Core.UI;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using System.Drawing;
using MelviRix.Data.Core;
using MelviRix.Data;

namespace MelviRix.Graph.Monitor
{
    /// <summary>B 画面のクラス</summary>
    public class AnalogGraph : Scroll
    {
        /// <summary>タイマーによるスケール表示の更新頻度</summary>
        private const int meterSetUpdateFreq = 2;
        /// <summary>水平、垂直方向のマージン（横画素数／縦画素数）</summary>
        private const int margin = 4;
        /// <summary>プロバイダー</summary>
        private IDataProvider dataProvider;
        /// <summary>水平方向のマージン</summary>
        private int hMargin;
        /// <summary>垂直方向のマージン</summary>
        private int vMargin;
        /// <summary>列数</summary>
        private int column;
        /// <summary>行数</summary>
        private int row;
        /// <summary>行数 （ズームインした場合の）</summary>
        private int zoomrow;
        /// <summary>ズームにより行数がすべて表示された</summary>
        private bool limitLargeflag;
        /// <summary>ズームにより列数がすべて表示された</summary>
        private bool limitSmallfalg;
        /// <summary>ズーム率 列数</summary>
        private double preoffsetColRatio;
        /// <summary>ズーム率 行数</summary>
        private double preoffsetRowRatio;
        /// <summary>前回の行数</summary>
        private int preRow;
        /// <summary>サイズ変更フラグ</summary>
        private bool sizeChangeFlag;
        /// <summary>前回のサイズ</summary>
        private Size preSize;
        /// <summary>最小の高さ</summary>
        private const int minHeight = 140;
        /// <summary>アラーム表示するか</summary>
        private bool showAlarm;
        /// <summary>PinchScale</summary>
        private int pinchScaleIndex;
        /// <summary>PinchScale配列</summary>
        private float[] pinchScales;

        /// <summary>
        /// 縦横比
        /// </summary>
        public double widthHeightRatio { get; set; }

        /// <summary>
        /// A画面のコンストラクタ
        /// </summary>
        /// <param name="parent">親</param>
        /// <param name="x">位置</param>
        /// <param name="y">位置</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <param name="borderWidth"></param>
        public AnalogGraph(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0, int borderWidth = 0)
            : base(parent)
        {
            // A value of -1 marks the margins and the grid size as not yet computed; the first
            // layout pass fills them in.
            this.hMargin = -1;
            this.vMargin = -1;
            this.column = -1;
            this.row = -1;
            this.preSize = new Size(0, 0);
            this.showAlarm = true;
            // Index 3 points at 1f in pinchScales, the neutral step that pinch zooming starts
            // from.
            this.pinchScaleIndex = 3;
            this.pinchScales = new float[] { 0.4f, 0.6f, 0.8f, 1f, 1.2f, 1.4f, 1.6f, 1.8f };
            this.widthHeightRatio = 0.8;
            this.BackColor = new PColor(DigitalColor.BoardBack.R, DigitalColor.BoardBack.G, DigitalColor.BoardBack.B);
            this.fillMode = FillMode.Fill;
            this.borderWidth = borderWidth;
            // All meter sets are created hidden up front, before any settings are known;
            // UpdateSetting later picks them by wave index.
            this.CreateDigitalMeterSets();
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="dc"></param>
        public override void DrawPrivate(object dc)
        {
            // GetLocation fills rect with this control's area, which is the area the border is
            // drawn around.
            Rectangle rect = new Rectangle();
            this.GetLocation(ref rect);
            PColor light, dark;
            DrawHelper.GetShadeColor(BackColor, out light, out dark);

            // Bit 0x10000 of borderWidth selects a double border, and the low 16 bits hold the
            // width. For example, 0x10006 gives a width of 6, halved to 3: the outer frame is
            // drawn 3 wide, the rectangle shrinks by 3 on each side, and an inner frame of 3 is
            // drawn.
            if ((borderWidth & 0x10000) > 0)
            {
                int bdw = (borderWidth & 0xffff);
                bdw /= 2;
                if (fillMode == FillMode.Fill)
                {
                    DrawIF.FillShadowedRect(dc, rect, bdw, BackColor, dark, dark);
                }
                else
                {
                    DrawIF.DrawShadowedRect(dc, rect, bdw, dark, dark);
                }
                rect.Inflate(-bdw, -bdw);
                DrawIF.DrawShadowedRect(dc, rect, bdw, dark, dark);
            }
            else
            {
                // Without the double-border bit, the full low-16-bit width is used for one frame.
                int bdw = (borderWidth & 0xffff);
                if (fillMode == FillMode.Fill)
                {
                    DrawIF.FillShadowedRect(dc, rect, bdw, BackColor, dark, dark);
                }
                else
                {
                    DrawIF.DrawShadowedRect(dc, rect, bdw, dark, dark);
                }
            }
        }

        /// <summary>
        /// 配置
        /// </summary>
        public override void ArrangePrivate()
        {
            // ズームの時も呼ばれる VSizeを縮めておく
            if (parent != null && parent is ScrollManager)
            {
                // Parent size is compared with the size from the last arrange; on a change, the
                // zoom limits, the row ratio and preRow are reset, so the row zoom restarts for
                // the new size. sizeChangeFlag stays true for this pass, which stops ZoomIn and
                // ZoomOut from setting their limit flags right after a resize.
                SetVSize(parent.Width, parent.Height);
            }

            if (preSize.Width != parent.Width || preSize.Height != parent.Height)
            {
                sizeChangeFlag = true;
                preSize.Width = parent.Width;
                preSize.Height = parent.Height;

                limitLargeflag = false;
                limitSmallfalg = false;

                preoffsetRowRatio = 0;
                preRow = 0;
            }
            else
            {
                sizeChangeFlag = false;
            }
            //　サイズ変更＆　ズーム 処理
            if (CalcSuitableRowColumn())
            {
                Rectangle[] rects;
                int childVisiableNum = GetChildVisiableNum();
                CalcDigitalMeterXYWH(childVisiableNum, out rects);
                // i walks all children while j advances only on visible ones, so the rectangles,
                // which number exactly the visible children, are handed out in child order. Hidden
                // children keep their previous Rect.
                for (int i = 0, j = 0; i < GetChildNum() && j < rects.Length; i++)
                {
                    if (children[i].Visible)
                    {
                        children[i].Rect = rects[j++];
                    }
                }
            }
        }

        public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
        {
            base.MouseDown(button, point, gesture);
            if (gesture != null && gesture is PinchGesture)
            {
                // A new pinch gesture starts from the neutral step again, so the thresholds apply
                // relative to scale 1.
                this.pinchScaleIndex = 3;
            }
        }

        public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
        {
            if (gesture != null && gesture is PinchGesture)
            {
                var pinchGesture = gesture as PinchGesture;
                // At most one ZoomIn is made per move event, however many steps the scale passes;
                // the loop then moves the index past every threshold crossed. For example, at
                // index 3 with Scale 1.5, one ZoomIn is made and the index moves to 5 (1.4),
                // stopping because 1.6 is not exceeded.
                if (pinchScaleIndex + 1 < pinchScales.Length && pinchGesture.Scale > pinchScales[pinchScaleIndex + 1])
                {
                    ZoomIn();
                    while (pinchScaleIndex + 1 < pinchScales.Length && pinchGesture.Scale > pinchScales[pinchScaleIndex + 1])
                    {
                        pinchScaleIndex++;
                    }
                }
                else if (pinchScaleIndex > 0 && pinchGesture.Scale < pinchScales[pinchScaleIndex - 1])
                {
                    // Mirrors the zoom-in branch: one ZoomOut per event, then the index drops
                    // below every threshold passed.
                    ZoomOut();
                    while (pinchScaleIndex > 0 && pinchGesture.Scale < pinchScales[pinchScaleIndex - 1])
                    {
                        pinchScaleIndex--;
                    }
                }
            }
            else
            {
                //もともとってくるMouseMoveを
                base.MouseMove(button, point, gesture);
            }
        }

     
        /// <summary>
        /// タイマー処理
        /// </summary>
        /// <param name="type"></param>
        public override void OnTimer(TimerType type)
        {
            // Meters are redrawn only on DISPLAY1 ticks where the pane's flashCounter is a
            // multiple of meterSetUpdateFreq, and only while alarms are enabled in the current
            // setting.
            if (type == TimerType.DISPLAY1)
            {
                if (parent.GetPane().flashCounter % meterSetUpdateFreq == 0)
                {
                    if (this.showAlarm)
                    {
                        Display();
                    }
                }
            }
        }

        /// <summary>
        /// セットアップ
        /// </summary>
        /// <param name="dataProvider">データプロバイダー</param>
        public void Setup(IDataProvider dataProvider)
        {
            // This must be called before UpdateSetting, because GetProviderTag reads the
            // provider's tags directly.
            this.dataProvider = dataProvider;
        }

        /// <summary>
        /// B画面の更新（A画面のMeterSetを更新する）
        /// </summary>
        /// <param name="setting">監視プログラムの設定情報</param>
        /// <param name="groupNo">グループ番号</param>
        /// <param name="flush">描画更新するか</param>
        public void UpdateSetting(DisplaySetting displaySetting, int groupNo, bool flush = true)
        {
            // Clears the zoom state and sets preSize to zero, so the next ArrangePrivate treats
            // the size as changed and starts from an unzoomed layout.
            InitValues();
            showAlarm = displaySetting.showAlarm;
            // 監視グループより取得
            GroupSetting gi = displaySetting.groups[groupNo];
            // ミータセット取得
            AnalogMeterSet meterSet = null;

            // チャネルの情報取得
            for (int i = 0; i < gi.waves.Length; i++)
            {
                // 波形情報取得
                WaveSetting waveInfo = gi.waves[i];
                // A negative logical channel number means the wave has no channel; its meter set
                // is unbound and hidden in the else branch below.
                if (waveInfo.logicalChNo >= 0)
                {   
                    // wave setting 内のlogical ch No.に対応したTag情報(Index, 物理ch no)を取得
                    TagInfo tagInfo = GetProviderTag(dataProvider, waveInfo.logicalChNo);
                    // Tagに対応するチャネル情報
                    IChannel channel = tagInfo != null ? dataProvider.GetChannel((int)tagInfo.index) : null;
                    // Both the tag and the channel must resolve; if either one fails, the meter
                    // set is cleared and hidden instead of showing stale data.
                    if (tagInfo != null && channel != null)
                    {
                        // A画面を構成するGroupObjのプロパティがAnalogMeterSetか
                        if (children[i] is AnalogMeterSet)
                        {
                            // AnalogMeterSetの参照を取得
                            meterSet = children[i] as AnalogMeterSet;
                            // RawDataをセット
                            meterSet.SetChannel(channel);
                            // MeterSetにセット(名前、色、フォーマット)
                            meterSet.SetTitelWaveColor(new PColor(waveInfo.color.A, waveInfo.color.R, waveInfo.color.G, waveInfo.color.B));
                            meterSet.SetDigitalFormat(waveInfo.format);
                            // The scale range comes from the wave named by yAxis.no, not from this
                            // wave, so waves that share an axis show the same min/max. The axis
                            // number is used as an index into gi.waves.
                            int yAixNo = waveInfo.yAxis.no;
                            WaveSetting yWaveInfo = gi.waves[yAixNo];
                            meterSet.SetMinMax(yWaveInfo.scaleMin, yWaveInfo.scaleMax);
                            meterSet.SetLabelMode(displaySetting.labelMode);
                            meterSet.SetAlarmVisible(displaySetting.showAlarm);
                            // Visibility follows the wave's use flag, and the layout below counts
                            // only visible meter sets.
                            if (waveInfo.use)
                            {
                                meterSet.Visible = true;
                            }
                            else
                            {
                                meterSet.Visible = false;
                            }
                        }
                    }
                    // Provider, CH情報がなければ
                    else if (children[i] is AnalogMeterSet)
                    {
                        // The channel is cleared as well as hidden, so a later redraw cannot read
                        // a channel from an earlier setting.
                        meterSet = children[i] as AnalogMeterSet;
                        meterSet.SetChannel(null);
                        meterSet.Visible = false;
                    }
                }
                else if (children[i] is AnalogMeterSet)
                {
                    meterSet = children[i] as AnalogMeterSet;
                    meterSet.SetChannel(null);
                    meterSet.Visible = false;
                }
            }
            // 座標の計算（DigitalMeterのXYWH）
            if (CalcSuitableRowColumn())
            {
                // This is the same layout pass as in ArrangePrivate, run here so that rectangles
                // exist even when flush is false.
                Rectangle[] rects;
                int childVisiableNum = GetChildVisiableNum();
                CalcDigitalMeterXYWH(childVisiableNum, out rects);
                for (int i = 0, j = 0; i < GetChildNum() && j < rects.Length; i++)
                {
                    if (children[i].Visible)
                    {
                        children[i].Rect = rects[j++];
                    }
                }
            }
            // A画面の更新
            if (flush)
            {
                // Arrange and Display run only when flush is true; otherwise the caller must
                // redraw later.
                Arrange();
                Display();
            }
        }

        /// <summary>
        /// B画面の更新
        /// </summary>
        /// <param name="flush">更新するかどうか</param>
        public void UpdateData(bool flush = true)
        {
            // Only triggers a redraw; the meters themselves are not changed here.
            if (flush)
            {
                Display();
            }
        }

        /// <summary>
        /// 画面のズームタン拡大
        /// </summary>
        public void ZoomIn()
        {
            // ズームにより行数がすべて表示された
            if (!limitLargeflag)
            {
                // ズームが最小でないとき
                if (GetChildVisiableNum() > 0)
                {
                    // Any zoom-in clears the zoom-out limit. Each call raises the column ratio by
                    // 1/column, which lowers the column count ceil(column·(1−ratio)). With column
                    // 4, the ratios 0.25, 0.5 and 0.75 give 3, 2 and 1 columns. Once the ratio
                    // reaches (column−1)/column, it is clamped there, and the row ratio then rises
                    // by 1/preRow in the same call.
                    limitSmallfalg = false;

                    // Colが1回で変化する率　= 1 / 列数
                    preoffsetColRatio = preoffsetColRatio + 1.0 / column;
                    // 限界値ならRowを変化させたい。
                    if (preoffsetColRatio >= (double)(column - 1) / column)
                    {
                        // Colを最大にしておく
                        preoffsetColRatio = (double)(column - 1) / column;
                        // Rowも変化させる
                        preoffsetRowRatio = preoffsetRowRatio + 1.0 / preRow;
                        // 限界
                        if (preoffsetRowRatio > (double)(preRow - 1) / preRow)
                        {
                            // The row ratio is capped at (preRow−1)/preRow, which leaves one row
                            // per screen. When it reaches that cap outside a resize pass,
                            // limitLargeflag blocks further zoom-in until a ZoomOut clears it.
                            preoffsetRowRatio = (double)(preRow - 1) / preRow;
                            if (sizeChangeFlag == false && limitLargeflag == false)
                            {
                                // すべて表示ボタンを無効化するorすみっこを反転する
                                limitLargeflag = true;
                            }
                        }
                    }
                    // 画面を再配置する
                    parent.Arrange();
                    // 再描画も。
                    parent.Display();
                }
            }
        }

        /// <summary>
        /// 画面のズームタン縮小
        /// </summary>
        public void ZoomOut()
        {
            // ズームにより列数がすべて表示された
            if (!limitSmallfalg)
            {

                // With no visible meters, nothing changes and no redraw is requested.
                if (GetChildVisiableNum() > 0)
                {
                    // Any zoom-out clears the zoom-in limit.
                    limitLargeflag = false;

                    // Zooming out reverses ZoomIn's order: the row ratio is reduced first, and the
                    // column ratio moves only once the row ratio is back at zero.
                    if (preoffsetRowRatio <= 0)
                    {
                        // 行の縮小が終わっていれば列数を計算する
                        preoffsetColRatio = preoffsetColRatio - 1.0 / column;
                        // 終わっとる...
                        if (preoffsetColRatio <= 0)
                        {
                            // At zero columns of offset the full base column count is shown;
                            // outside a resize pass, limitSmallfalg then blocks further zoom-out.
                            preoffsetColRatio = 0;
                            if (sizeChangeFlag == false && limitSmallfalg == false)
                            {
                                limitSmallfalg = true;
                            }
                        }
                    }
                    else
                    {
                        // 行数計算
                        preoffsetRowRatio = preoffsetRowRatio - 1.0 / preRow;
                        // Clamped at zero, so the next call starts reducing the column ratio.
                        if (preoffsetRowRatio < 0)
                        {
                            preoffsetRowRatio = 0;
                        }
                    }
                    // The parent re-arranges, which re-runs this control's layout with the new
                    // ratios.
                    parent.Arrange();
                    parent.Display();
                }
            }
        }

        /// <summary>
        /// チャネル（デジタルメータ）の表示／非表示
        /// </summary>
        /// <param name="index"></param>
        /// <param name="visiable"></param>
        public void SetDigtialMeterVisiable(int index, bool visiable)
        {
            // Only the flag is set; the caller must arrange again for the grid to account for the
            // change.
            this.children[index].Visible = visiable;
        }

        /// <summary>
        /// チャネル（メータセット）のXY座標、幅と高さ（XYWH）を算出
        /// </summary>
        /// <param name="childVisiableNum">表示中のメータ数</param>
        /// <param name="rects">XYWH値の配列</param>
        private void CalcDigitalMeterXYWH(int childVisiableNum, out Rectangle[] rects)
        {
            // CalcRow sets zoomrow, the number of rows needed for all visible meters at the
            // current column zoom.
            rects = new Rectangle[childVisiableNum];
            CalcRow(childVisiableNum);
            // ColがColRatioによって行ごとに変化する
            double PreColMax = Math.Ceiling(column - column * preoffsetColRatio);
            int rectHeight;
            // Each column gets the integer share of the width, and overflowWidth holds the pixels
            // that division leaves over. For example, a width of 1000 over 3 columns gives
            // rectWidth 333 and overflowWidth 1.
            int rectWidth = (int)(this.Rect.Width / PreColMax);
            int overflowWidth = this.Rect.Width - rectWidth * (int)PreColMax;
            // hMargin is half of the width that the column split leaves unused.
            this.hMargin = (int)(this.Rect.Width - (this.Rect.Width/ (int)PreColMax) * PreColMax) / 2;
            // If the area is shorter than minHeight plus the margin, meter heights and the
            // vertical margin are zero.
            if (this.Rect.Height - margin >= minHeight)
            {
                // If all zoomrow rows fit at minHeight or more, the height is split over the rows
                // still on screen after the row zoom, and preRow becomes zoomrow. For example,
                // with a height of 600, zoomrow 3 and ratio 0, each row is 200 high. Otherwise,
                // the base row count is used.
                if (this.Rect.Height / zoomrow >= minHeight)
                {
                    rectHeight = (int)(this.Rect.Height / Math.Ceiling(zoomrow - zoomrow * preoffsetRowRatio));
                    // Rect分割が捨てる分の高さRectH * Row - く（マージンは無視で） つまり、その残りを両サイドマージンにあてる
                    this.vMargin = (int)(this.Rect.Height - (this.Rect.Height / (int)Math.Ceiling(zoomrow - zoomrow * preoffsetRowRatio)) * Math.Ceiling(zoomrow - zoomrow * preoffsetRowRatio)) / 2;
                    this.preRow = zoomrow;
                }
                else
                {
                    this.preRow = row;
                    rectHeight = (int)(this.Rect.Height / Math.Ceiling(preRow - preRow * preoffsetRowRatio));
                    // Rect分割が捨てる分の高さRectH * Row - く（マージンは無視で） つまり、その残りを両サイドマージンにあてる
                    this.vMargin = (int)(this.Rect.Height - (this.Rect.Height / (int)Math.Ceiling(preRow - preRow * preoffsetRowRatio)) * Math.Ceiling(preRow - preRow * preoffsetRowRatio)) / 2;
                }
            }
            else
            {
                rectHeight = 0;
                this.vMargin = 0;
            }
            
            Rectangle r;
            bool flag = true;
            // Rectangles are filled in row-major order to match the visible-child order. flag
            // stops the outer loop once the last visible meter is placed.
            for (int row = 0; row < this.zoomrow && flag; ++row)
            {
                Rectangle rect = new Rectangle(0, rectHeight * row, rectWidth, rectHeight);
                for (int col = 0; col < PreColMax; ++col)
                {
                    if (row * PreColMax + col < rects.Length)
                    {
                        r = rect;
                        // Shrinking by one pixel on each side leaves a two-pixel gap between
                        // neighbouring meters.
                        r.Inflate(-1, -1);
                        rects[row * (int)PreColMax + col] = r;
                        // The step to the next column adds one pixel once col reaches PreColMax −
                        // overflowWidth, spreading the leftover width over the right-hand columns.
                        rect.Offset(rectWidth + (col < (int)(PreColMax - overflowWidth) ? 0 : 1), 0);
                    }
                    else
                    {
                        flag = false;
                    }
                }
            }
            // The virtual height covers every zoomrow row, not just those on screen, so extra rows
            // are reached by scrolling. For example, a row height of 200 with 5 rows and no margin
            // gives 1000.
            int newHeight = rectHeight * this.zoomrow + vMargin * 2;
            SetVSize(this.Rect.Width, newHeight);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="tagNum"></param>
        /// <param name="rects"></param>
        private void InitDigitalMeterXYWH(int tagNum, out Rectangle[] rects)
        {
            // Placeholder rectangles only; the real sizes come from the layout pass once meters
            // are visible.
            rects = new Rectangle[tagNum];
            for (int i = 0; i < rects.Length; ++i)
            {
                rects[i] = new Rectangle(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// 縦・横の個数（行数、列数）を設定
        /// </summary>
        /// <returns>成功したかどうか</returns>
        private bool CalcSuitableRowColumn()
        {
            bool isCorrectSetting = false;
            Rect.Inflate(-margin, -margin);
            // サイズが0ならエラー
            if (Rect.Width > 0)
            {
                if (Rect.Height > 0)
                {
                    int childVisiableNum = GetChildVisiableNum();
                    // The overload reports row 0 and column 0 when no meter is visible, so this
                    // returns false and the callers skip layout, leaving the children's rectangles
                    // unchanged.
                    CalcSuitableRowColumn(Rect.Width, Rect.Height, childVisiableNum, widthHeightRatio, margin, out column, out row);
                    if (row > 0 && column > 0)
                    {
                        // These margins are provisional; CalcDigitalMeterXYWH recomputes both from
                        // its own split.
                        this.hMargin = (this.Width - (this.Width / column) * column) / 2;
                        this.vMargin = (this.Height - (this.Height / row) * row) / 2;
                        isCorrectSetting = true;
                    }
                }
            }
            return isCorrectSetting;
        }

        /// <summary>
        /// チェックのついたチャネル数を返す
        /// </summary>
        /// <returns>チェックのついたチャネル数</returns>
        private int GetChildVisiableNum()
        {
            // Counts children whose Visible flag is set; the layout allocates exactly this many
            // rectangles.
            int childNum = 0;
            int num = GetChildNum();
            for (int i = 0; i < num; ++i)
            {
                if (children[i].Visible)
                {
                    childNum++;
                }
            }
            return childNum;
        }

        /// <summary>
        /// 縦・横の個数（行数、列数）を計算する
        /// </summary>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <param name="childWidthHeightRatio">ワイドミータのW:H = 1 : 0.8
        ///                                 DAC画面上のワイドミータのW:H = 1 : 0.733
        ///                                 個数計算上においてワイドミータは、W:H = 1 : 0.8と仮定する</param>
        /// <param name="column">列数</param>
        /// <param name="row">行数</param>
        private void CalcSuitableRowColumn(int width, int height, int childVisiableNum, double childWidthHeightRatio, int margin, out int column, out int row)
        {
            int suitableRow = 0;                                          // 適正な行の値
            // This is the narrowest meter allowed, derived from minHeight and the width/height
            // ratio: 140 × 0.8 + 0.5 gives 112.
            int limitChildWidth = (int)(minHeight * childWidthHeightRatio + 0.5);                               // ミニマムのチャネルの幅

            //一列のセッティング。もし、一列でしきれなければ、その間に戻る。
            int col = (width + margin) / (limitChildWidth + margin);    // 列
            if (col <= 0)                                               // 列ナシはありえない。
            {
                col = 1;
            }
            // Capped at the visible meter count, since extra columns would stay empty; with 6
            // visible meters the 8 above becomes 6.
            if (col > childVisiableNum)                                 // 列は有効なチャネル以内
            {
                col = childVisiableNum;
            }

            int suitableColumn = col;                                        // 実際の列数
            // Counting down from the widest grid, each column count is kept while all meters still
            // fit vertically, so the last one kept gives the largest meters that fit. ch_w is the
            // meter height implied by the column width, at least minHeight. For example, with a
            // 1000×600 area and 6 meters: 6 columns gives height 204, 2 fitting rows and 1 needed
            // row, so it is kept. 5 columns gives height 245, 2 fitting and 2 needed, so it is
            // kept. 4 columns gives height 309, 1 fitting and 2 needed, so the loop stops. The
            // result is 5 columns and 2 rows.
            for (int iCol = col; iCol > 0; iCol--)
            {
                //1行のセッティング譜。もし、1行にしきれるなら、そっちの設定方が良い
                //こっちの方が良い状態が見つかるまでめっちゃ戻る。
                int ch_w = Math.Max((int)((((width + margin) / iCol - margin) / childWidthHeightRatio) + 0.5), minHeight);     // 有効なチャネルの幅
                int fitRow = (height + margin) / (ch_w + margin);          // 行

                if (fitRow >= ((childVisiableNum + iCol - 1) / iCol))          // 行とch数あってるかしらん
                {
                    suitableColumn = iCol;
                    suitableRow = (childVisiableNum + iCol - 1) / iCol;
                }
                else
                {
                    // If even the first column count does not fit, row holds only the rows that
                    // fit, at least 1. CalcRow later derives the full row count for scrolling on
                    // its own.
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

        private void CalcRow(int childVisiableNum)
        {
            // ColがColRatioによって行ごとに変化する
            double PreColMax = Math.Ceiling(column - column * preoffsetColRatio);
            // For example, 6 visible meters over 5 columns gives ceil(1.2) = 2 rows.
            zoomrow = (int)Math.Ceiling(childVisiableNum / PreColMax);
        }

        /// <summary>
        /// サイズ変更の初期化
        /// </summary>
        private void InitValues()
        {
            // The limits, ratios and preRow return to their unzoomed state.
            this.limitLargeflag = false;
            this.limitSmallfalg = false;
            this.preoffsetColRatio = 0;
            this.preoffsetRowRatio = 0;
            this.preRow = 0;
            this.preSize = new Size(0, 0);
            this.sizeChangeFlag = false;
        }

        /// <summary>
        /// メータセットを作る
        /// </summary>
        private void CreateDigitalMeterSets()
        {
            Rectangle[] rects;
            // NUM_WavePerGroup meter sets are created, one per wave slot of a group.
            this.InitDigitalMeterXYWH(DataHelper.NUM_WavePerGroup, out rects);

            for (int i = 0; i < DataHelper.NUM_WavePerGroup; ++i)
            {
                // Each set is given this control as its parent and is not stored in a field;
                // UpdateSetting finds it again through children by wave index.
                AnalogMeterSet meterSet = new AnalogMeterSet(this, rects[i].Left, rects[i].Top, rects[i].Width, rects[i].Height, null);
                meterSet.Visible = false;
            }
        }

        /// <summary>
        /// ロジカルChNoに対応するタグ情報を返す
        /// </summary>
        /// <param name="provider">プロバイダ</param>
        /// <param name="logicalChNo">ロジカルChNo</param>
        /// <returns>タグ情報</returns>
        private static TagInfo GetProviderTag(IDataProvider provider, long logicalChNo)
        {
            // This is a linear search that stops at the first tag whose channel number matches. It
            // returns null when no tag matches, and UpdateSetting then hides the meter.
            TagInfo tag = null;
            for (int i = 0; i < provider.TagNum && tag == null; ++i)
            {
                if (provider.Tags[i].channelInfo.no == logicalChNo)
                {
                    tag = provider.Tags[i];
                }
            }
            return tag;
        }
    }
}
