/*
 * Draws a line chart of one currency's rate over 20 daily slots as a single DrawingImage.
 * RefreshGraphic is the entry point. PrepareRateData turns the newest-first list into a fixed
 * array of daily slots, filling gaps and padding days with no data. PrepareScale then derives four
 * axis values and a units-per-pixel factor from that array. The drawing step reads the shared
 * fields RateData, ScaleData and fieldRate, so both preparation calls must run before it, as
 * RefreshGraphic does.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using CurrencyLibrary.Core;
using System.Globalization;


namespace CurrencyLibrary.ControlsUI
{
    /// <summary>
    /// Interaction logic for CurrencyChartView.xaml
    /// </summary>
    public partial class CurrencyChartView : UserControl
    {
        /// <summary>
        /// Horizontal distance between neighbouring slots: 19 gaps of 24 put the newest slot at x =
        /// 456, just inside the 460-wide background.
        /// </summary>
        const double ChartWidth = 490;
        /// <summary>
        /// Spacing of the four dotted grid lines at y = 30, 60, 90 and 120, which the value labels
        /// follow.
        /// </summary>
        const double XStep = 24;
        const double YStep = 30;

        /// <summary>
        /// Rate units per pixel, set by PrepareScale. It is -1 when all values are equal, and
        /// RefreshGraphic then draws every point at the fixed height 75.
        /// </summary>
        double fieldRate; /*Диапазон значения на графике*/

        int Np = 20; /*Количество точек на графике*/

        int d; /*Глобальная переменная с  циклов*/

        /// <summary>
        /// Index Np-1 is the most recent day and index 0 the oldest. Each call to PrepareRateData
        /// overwrites all Np slots.
        /// </summary>
        RateItem[] RateData; /*Массив данных*/

        double[] ScaleData; /*Массив со значениями осей*/

        public CurrencyChartView()
        {
            InitializeComponent();
            RateData = new RateItem[Np];
            ScaleData = new double[4];
        }

        /// <summary>
        /// Value -1 marks a padding slot with no rate. IsExist is true only for a day that had its
        /// own entry in the input, not for a day filled in by carrying an older entry's value
        /// forward.
        /// </summary>
        struct RateItem
        {
            public DateTime Data;
            public double Value;
            public bool IsManual;
            public bool IsExist;
        }  /*Структура объекта данных-точки графика*/

        /// <summary>
        /// Walks the list newest first, measuring each entry's gap back from the previous entry's
        /// date (starting at today) and filling slots from the right end. Example: with today T and
        /// a first entry dated T-3, the gap is 3, so slots 19, 18 and 17 get dates T-1, T-2 and T-3
        /// and that entry's value, with IsExist set only on slot 17.
        /// </summary>
        private void PrepareRateData(List<SelectedCurrency> list)
        {  /*Заполнение  массива данных*/
            d = Np-1;
            DateTime PrevDay = DateTime.Today;
            
            foreach (var c in list)
            {
                TimeSpan dif = PrevDay - Convert.ToDateTime(c.EventDate);
                // A gap of 0 or 1 day takes a single slot dated with the entry itself, so an entry
                // for today lands in slot 19.
                if (dif.Days <= 1)
                {
                    RateData[d].Value = (double)c.BaseQty;
                    RateData[d].Data = Convert.ToDateTime(c.EventDate);
                    RateData[d].IsExist = true;
                    RateData[d].IsManual = c.IsManual;
                    d--;
                }
                else
                {
                    for (int i = 1; i <= dif.Days; i++)
                    {
                        RateData[d].Value = (double)c.BaseQty;
                        RateData[d].Data = PrevDay.AddDays(-1 * i);
                        RateData[d].IsExist = false;
                        RateData[d].IsManual = c.IsManual;
                        if (RateData[d].Data == Convert.ToDateTime(c.EventDate)) { RateData[d].IsExist = true; }
                        d--;
                        // Filling stops as soon as the leftmost slot is used, and later entries in
                        // the list are then ignored.
                        if (d < 0) break;
                    }
                }
                PrevDay = Convert.ToDateTime(c.EventDate);
                if (d < 0) break;
            }
            // Leftover slots become padding. The first takes the last entry's date, or today if
            // the list was empty, and each slot further left is one day earlier.
            if (d >= 0)
            {
                RateData[d].Value = -1;
                RateData[d].Data = PrevDay;
                RateData[d].IsExist = false;
                RateData[d].IsManual = false;
                d--;

                while (d >= 0)
                {
                    RateData[d].Value = -1;
                    RateData[d].Data = PrevDay.AddDays(-1);
                    RateData[d].IsExist = false;
                    RateData[d].IsManual = false;
                    PrevDay = RateData[d].Data;
                    d--;
                }
            }
        }

        /// <summary>
        /// Finds the range of the non-padding values and splits it into four tick values, one per
        /// grid line. Example: min 400 and max 490 give fieldRate 1 and ticks 400, 430, 460 and
        /// 490.
        /// </summary>
        private void PrepareScale()
        {  /*Определение значения на осях*/
            double max = 0, min = 1000000;

            for (int i = 0; i < Np; i++)
            {
                if (RateData[i].Value != -1)
                {
                    if (RateData[i].Value > max) max = RateData[i].Value;
                    if (RateData[i].Value < min) min = RateData[i].Value;
                }
            }
            // With no real values, min keeps its start value, so it is reset to 0 and every tick
            // becomes 0.
            if (min == 1000000) min = 0;
            if (max - min > 0)
            {
                // The value range is mapped onto 90 pixels, from y = 120 for min up to y = 30 for
                // max.
                fieldRate = (max - min) / 90;
                ScaleData[0] = min;
                ScaleData[1] = Math.Round(min + (max - min) / 3, 2);
                ScaleData[2] = Math.Round(max - (max - min) / 3, 2);
                ScaleData[3] = max;
            }
            else
            {
                fieldRate = -1;
                ScaleData[0] = min;
                ScaleData[1] = min;
                ScaleData[2] = min;
                ScaleData[3] = min;
            }


        }

        /// <summary>
        /// Rebuilds the data and the scale, then draws ten stacked layers into one DrawingGroup,
        /// where later layers paint over earlier ones; layers 0, 6, 8 and 9 stay empty. The result
        /// replaces Chart's Source, so each call redraws the whole chart.
        /// </summary>
        public void RefreshGraphic(List<SelectedCurrency> list)
        {  /*Обновление и отрисовка графика*/
            PrepareRateData(list);
            PrepareScale();
            LineGeometry lg;
            EllipseGeometry eg;
            RectangleGeometry rect;
            FormattedText formTxt;

            DrawingGroup gd = new DrawingGroup();
            for (int i = 0; i < 10; i++)
            {
                GeometryDrawing gd1 = new GeometryDrawing();
                GeometryGroup gg = new GeometryGroup();

                if (i == 1)
                {   /*Подложка*/
                    gd1.Brush = Brushes.White;
                    gd1.Pen = new Pen(Brushes.White, 1);

                    rect = new RectangleGeometry();
                    rect.Rect = new Rect(0, 0, 460, 150);
                    gg.Children.Add(rect);
                }

                if (i == 2)
                {   /*Пунктирные горизонтальные линии подложки*/
                    gd1.Brush = Brushes.Gray;
                    gd1.Pen = new Pen(Brushes.Gray, 1);
                    gd1.Pen.DashStyle = DashStyles.Dot;
                    
                    DoubleCollection dashes = new DoubleCollection();
                    for (int j = 1; j < 10; j++) dashes.Add(2);

                    // This dash pattern replaces the Dot style set above.
                    gd1.Pen.DashStyle = new DashStyle(dashes, 0);
                    gd1.Pen.EndLineCap = PenLineCap.Round;
                    gd1.Pen.StartLineCap = PenLineCap.Round;
                    gd1.Pen.DashCap = PenLineCap.Round;
                    for (int j = 1; j < 5; j++)
                    {
                        lg = new LineGeometry(new Point(1, j * YStep), new Point(460, j * YStep));
                        gg.Children.Add(lg);
                    }


                }

                if (i == 3)
                {  /*Отрисовка линий графика и загруженных точек*/
                    gd1.Brush = new SolidColorBrush(new Color() { A = 255, R = 54, G = 54, B = 54 });
                    gd1.Pen = new Pen(new SolidColorBrush(new Color() { A = 255, R = 54, G = 54, B = 54 }), 2);
                    gg = new GeometryGroup();
                    // Segment m joins slot m to slot m+1. Padding slots sit at the lowest indexes,
                    // so once a slot has a positive value, its right neighbour holds data too.
                    for (int m = 0; m < (Np - 1); m++)
                    {
                        if (RateData[m].Value > 0)
                        {
                            double d = 75, d1 = 75;
                            if (fieldRate > 0)
                            {
                                // Example: with min 400 and fieldRate 1, a value of 445 gives y =
                                // 120 - 45 = 75.
                                d = 120 - (RateData[m].Value - ScaleData[0]) / fieldRate;
                                d1 = 120 - (RateData[m + 1].Value - ScaleData[0]) / fieldRate;
                            }
                            lg = new LineGeometry(new Point(m * XStep, d), new Point((m + 1) * XStep, d1));
                            gg.Children.Add(lg);
                        }
                    }
                    // Circles mark only days that have their own downloaded entry. Filled-in days
                    // get line segments but no circle.
                    for (int m = 0; m < (Np); m++)
                    {
                        if (RateData[m].IsExist && !RateData[m].IsManual && RateData[m].Value > 0)
                        {
                            double d = 75;
                            if (fieldRate > 0)
                            {
                                d = 120 - (RateData[m].Value - ScaleData[0]) / fieldRate;
                            }
                            eg = new EllipseGeometry(new Point(m * XStep, d), 4, 4);
                            gg.Children.Add(eg);
                        }
                    }
                }

                if (i == 4)
                {  /*Отрисовка точек графика, введённых вручную*/
                    gd1.Brush = new SolidColorBrush(new Color() { A = 255, R = 250, G = 124, B = 40 });
                    gd1.Pen = new Pen(new SolidColorBrush(new Color() { A = 255, R = 250, G = 124, B = 40 }), 2);
                    gg = new GeometryGroup();
                    for (int m = 0; m < (Np); m++)
                    {
                        // Uses the same position rule as the dark circles, but only for entries
                        // flagged IsManual, and draws them in orange.
                        if (RateData[m].IsExist && RateData[m].IsManual && RateData[m].Value > 0)
                        {
                            double d = 75;
                            if (fieldRate > 0)
                            {
                                d = 120 - (RateData[m].Value - ScaleData[0]) / fieldRate;
                            }
                            eg = new EllipseGeometry(new Point(m * XStep, d), 4, 4);
                            gg.Children.Add(eg);
                        }
                    }

                }

                if (i == 5)
                {/*Обрамление графика*/
                    gd1.Brush = Brushes.Transparent;
                    gd1.Pen = new Pen(Brushes.White, 0);

                    rect = new RectangleGeometry();
                    // An invisible frame reaching left to x = -70 and down to y = 165, which
                    // widens the drawing's bounds toward the value labels at x = -60 and the date
                    // labels at y = 150.
                    rect.Rect = new Rect(-70, -5, 495, 170);
                    gg.Children.Add(rect);
                }



                if (i == 7)
                {  /*Отрисовка значений на осях*/
                    gd1.Brush = Brushes.Black;
                    gd1.Pen = new Pen(Brushes.Gray, 0);

                    for (int m = 0; m < 4; m++)
                    {
                        // ScaleData[3 - m] puts the maximum at the top: label m sits at y = m*30 +
                        // 22, beside grid line (m+1)*30.
                        formTxt = new FormattedText(ScaleData[3 - m].ToString("#0.00", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                                    new Typeface("Verdana"), 12, Brushes.Black);
                        Geometry txtGeometry = formTxt.BuildGeometry(new Point(-60, m * YStep + 22));
                        gg.Children.Add(txtGeometry);
                    }
                    // Dates label every second slot, 0 through 18, each shifted 15 pixels left of
                    // its point.
                    for (int m = 0; m < Np-1; m=m+2)
                    {
                        formTxt = new FormattedText(RateData[m].Data.ToString("dd.MM"), CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
                                      new Typeface("Verdana"), 12, Brushes.Black);
                        Geometry txtGeometry = formTxt.BuildGeometry(new Point((m) * XStep - 15, 150));
                        gg.Children.Add(txtGeometry);
                    }
                }

                gd1.Geometry = gg;
                gd.Children.Add(gd1);
            }
            Chart.Source = new DrawingImage(gd);
        }
    }
}
