/*
 * A tile that shows an image, a title and a hyperlink. Each of its three dependency properties has
 * a change callback that pushes the new value into the matching named element: link, image or
 * text. Clicking the hyperlink opens the absolute address through Process.Start and marks the
 * navigation handled.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;

namespace DALRETRO.CommonControls
{
    public partial class VideoItem
    {
        public static readonly DependencyProperty NavigateUriProperty =
            DependencyProperty.Register(nameof(NavigateUri), typeof(Uri), typeof(VideoItem), new PropertyMetadata(NavigateUri_Changed));

        /// <summary>
        /// The as cast turns a value of the wrong type into null instead of throwing.
        /// </summary>
        private static void NavigateUri_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((VideoItem)sender).link.NavigateUri = e.NewValue as Uri;
        }

        public Uri NavigateUri
        {
            get { return (Uri)GetValue(NavigateUriProperty); }
            set { SetValue(NavigateUriProperty, value); }
        }

        
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(nameof(ImageSource), typeof (ImageSource), typeof (VideoItem), new PropertyMetadata(ImageSource_Changed));

        /// <summary>
        /// Copies each new source into the image element. A value that is not an ImageSource clears
        /// the image.
        /// </summary>
        private static void ImageSource_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((VideoItem)sender).image.Source = e.NewValue as ImageSource;
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }


        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof (string), typeof (VideoItem), new PropertyMetadata(Title_Changed));

        /// <summary>
        /// The new title goes straight into the text element, and a null title leaves it empty.
        /// </summary>
        private static void Title_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((VideoItem)sender).text.Text = e.NewValue as string;
        }
        
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }


        /// <summary>
        /// The named elements link, image and text exist only after InitializeComponent, and the
        /// change callbacks rely on them.
        /// </summary>
        public VideoItem()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The absolute URI is passed to Process.Start, so the address opens outside this
            // application.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops the hyperlink from navigating by itself as well.
            e.Handled = true;
        }
    }
}
