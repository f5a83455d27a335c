/*
 * Makes an Image act as a clickable button that swaps its picture between normal, hover and
 * disabled images. Every change that can affect the picture (any of the three image properties,
 * IsEnabled, mouse enter and mouse leave) calls SetImage, which picks the image for the current
 * state. Click is raised on mouse down, and the control never takes keyboard focus.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DALRETRO.CommonControls
{
    public class XImageButon : System.Windows.Controls.Image
    {
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.Register("NormalImage",
            typeof(ImageSource), typeof(XImageButon), new FrameworkPropertyMetadata(OnNormalImageChanged));

        public static readonly DependencyProperty HoverImageProperty = DependencyProperty.Register("HoverImage",
            typeof(ImageSource), typeof(XImageButon), new FrameworkPropertyMetadata(OnHoverImageChanged));

        public static readonly DependencyProperty DisabledImageProperty = DependencyProperty.Register("DisabledImage",
            typeof(ImageSource), typeof(XImageButon), new FrameworkPropertyMetadata(OnDisabledImageChanged));

        /// <summary>
        /// Defaults to true, so the hand cursor is shown on hover unless it is turned off.
        /// </summary>
        public static readonly DependencyProperty UseHandCursorProperty = DependencyProperty.Register("UseHandCursor",
            typeof(bool), typeof(XImageButon), new PropertyMetadata(true));

        public XImageButon()
        {
            IsEnabledChanged += XImageButon_IsEnabledChanged;
            // Because it is not focusable, Tab skips it and clicking it does not take focus from
            // other controls.
            Focusable = false;
        }

        public event System.EventHandler Click;

        private void OnClick()
        {
            // Copying the delegate to a local first means the invoke still works if the last
            // handler is removed between the null check and the call.
            var click = Click;
            click?.Invoke(this, new System.EventArgs());
        }

        private void XImageButon_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetImage();
        }

        public ImageSource HoverImage
        {
            get => (ImageSource) GetValue(HoverImageProperty);
            set => SetValue(HoverImageProperty, value);
        }

        private static void OnHoverImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((XImageButon) d).SetImage();
        }

        public ImageSource NormalImage
        {
            get => (ImageSource) GetValue(NormalImageProperty);
            set => SetValue(NormalImageProperty, value);
        }

        private static void OnNormalImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((XImageButon) d).SetImage();
        }

        public ImageSource DisabledImage
        {
            get => (ImageSource) GetValue(DisabledImageProperty);
            set => SetValue(DisabledImageProperty, value);
        }

        private static void OnDisabledImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((XImageButon) d).SetImage();
        }

        public bool UseHandCursor
        {
            get => (bool) GetValue(UseHandCursorProperty);
            set => SetValue(UseHandCursorProperty, value);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (UseHandCursor) Cursor = Cursors.Hand;
            SetImage();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving sets the cursor to Arrow rather than restoring whatever cursor was there
            // before.
            if (UseHandCursor) Cursor = Cursors.Arrow;
            SetImage();
        }

        /// <summary>
        /// Any mouse button fires Click, on press rather than on release.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            OnClick();
        }

        /// <summary>
        /// When disabled, the button shows DisabledImage, or NormalImage if DisabledImage is not
        /// set. When enabled, it shows HoverImage while the mouse is over it and NormalImage
        /// otherwise. For example, with only NormalImage set, a disabled button still shows
        /// NormalImage.
        /// </summary>
        private void SetImage()
        {
            if (!IsEnabled)
            {
                ImageSource disabledImageSource = DisabledImage ?? NormalImage;
                SetImageSource(disabledImageSource);
            }
            else
            {
                if (IsMouseOver)
                    SetImageSource(HoverImage);
                else
                    SetImageSource(NormalImage);
            }
        }

        private void SetImageSource(ImageSource imageSource)
        {
            // Assigning only when the image differs skips needless Source updates when the state
            // changes but the chosen image stays the same, such as when NormalImage also serves as
            // the disabled image.
            if (Source != imageSource)
                Source = imageSource;
        }
    }
}
