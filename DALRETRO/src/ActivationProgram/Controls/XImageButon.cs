/*
 * A WPF Button whose Background is an ImageBrush loaded from a path. BaseImagePath is applied as
 * soon as it is set, HoverEnterImagePath on mouse enter, and HoverLeaveImagePath (or BaseImagePath
 * when that is null) on mouse leave. All three go through SetImage, which ignores null or empty
 * paths, so a missing image leaves the previous background. The four corner-radius properties only
 * store values; this class does not read them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DALRETRO.ActivationProgram.Controls
{
    /// <summary>
    /// Кнопка страниц активации: фон берется из картинки (BaseImagePath, при наведении HoverEnterImagePath,
    /// после ухода HoverLeaveImagePath), углы скругляются по отдельности.
    /// </summary>
    public class XImageButon : Button
    {
        /// <summary>
        /// The change callback runs whenever the value changes, including from XAML, so the base
        /// image shows before any mouse event; default null draws nothing.
        /// </summary>
        public static readonly DependencyProperty BaseImagePathProperty = DependencyProperty.Register("BaseImagePath",
            typeof(string), typeof(XImageButon), new PropertyMetadata(null, (d, e) => ((XImageButon)d).SetImage((string)e.NewValue)));

        /// <summary>
        /// Has no change callback: a new value takes effect only at the next mouse enter.
        /// </summary>
        public static readonly DependencyProperty HoverEnterImagePathProperty = DependencyProperty.Register("HoverEnterImagePath",
            typeof(string), typeof(XImageButon));

        public static readonly DependencyProperty HoverLeaveImagePathProperty = DependencyProperty.Register("HoverLeaveImagePath",
            typeof(string), typeof(XImageButon));

        /// <summary>
        /// Default is 0 for each corner, the default of double.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusLeftTopProperty = DependencyProperty.Register("CornerRadiusLeftTop",
            typeof(double), typeof(XImageButon));

        public static readonly DependencyProperty CornerRadiusLeftBottomProperty = DependencyProperty.Register("CornerRadiusLeftBottom",
            typeof(double), typeof(XImageButon));

        public static readonly DependencyProperty CornerRadiusRightTopProperty = DependencyProperty.Register("CornerRadiusRightTop",
            typeof(double), typeof(XImageButon));

        public static readonly DependencyProperty CornerRadiusRightBottomProperty = DependencyProperty.Register("CornerRadiusRightBottom",
            typeof(double), typeof(XImageButon));

        public string BaseImagePath
        {
            get => (string)GetValue(BaseImagePathProperty);
            set => SetValue(BaseImagePathProperty, value);
        }

        public string HoverEnterImagePath
        {
            get => (string)GetValue(HoverEnterImagePathProperty);
            set => SetValue(HoverEnterImagePathProperty, value);
        }

        public string HoverLeaveImagePath
        {
            get => (string)GetValue(HoverLeaveImagePathProperty);
            set => SetValue(HoverLeaveImagePathProperty, value);
        }

        public double CornerRadiusLeftTop
        {
            get => (double)GetValue(CornerRadiusLeftTopProperty);
            set => SetValue(CornerRadiusLeftTopProperty, value);
        }

        public double CornerRadiusLeftBottom
        {
            get => (double)GetValue(CornerRadiusLeftBottomProperty);
            set => SetValue(CornerRadiusLeftBottomProperty, value);
        }

        public double CornerRadiusRightTop
        {
            get => (double)GetValue(CornerRadiusRightTopProperty);
            set => SetValue(CornerRadiusRightTopProperty, value);
        }

        public double CornerRadiusRightBottom
        {
            get => (double)GetValue(CornerRadiusRightBottomProperty);
            set => SetValue(CornerRadiusRightBottomProperty, value);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // A null or empty hover path leaves the current background in place.
            SetImage(HoverEnterImagePath);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // The ?? only falls back on null; an empty HoverLeaveImagePath makes SetImage do
            // nothing, so the hover image stays.
            SetImage(HoverLeaveImagePath ?? BaseImagePath);
        }

        private void SetImage(string path)
        {
            // Each call builds a new BitmapImage; a string that is not a valid URI throws from the
            // Uri constructor.
            if (!string.IsNullOrEmpty(path))
                Background = new ImageBrush(new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute)));
        }
    }
}
