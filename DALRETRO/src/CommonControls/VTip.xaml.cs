/*
 * A dismissable tip panel. TipText and Color push their values straight into the textBlockTip text
 * and the border background, and a hyperlink click collapses the control and raises CloseTip.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DALRETRO.CommonControls
{
	/// <summary>
	/// Логика взаимодействия для VTip.xaml
	/// </summary>
	public partial class VTip : UserControl
	{
		public static readonly DependencyProperty TipTextProperty = DependencyProperty.Register(
			"TipText",
			typeof(string),
			typeof(VTip),
			new FrameworkPropertyMetadata(
				new PropertyChangedCallback(TipTextProperty_Changed)));

		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
			"Color",
			typeof(Brush),
			typeof(VTip),
			new FrameworkPropertyMetadata(
				new PropertyChangedCallback(ColorProperty_Changed)));

		public VTip()
		{
			InitializeComponent();
		}

		public string TipText
		{
			get => (string)GetValue(TipTextProperty);
			set
			{
				SetValue(TipTextProperty, value);
			}
		}

		public Brush Color
		{
			get => (Brush)GetValue(ColorProperty);
			set
			{
				SetValue(ColorProperty, value);
			}
		}

		private static void TipTextProperty_Changed(
			DependencyObject sender,
			DependencyPropertyChangedEventArgs args)
		{
			VTip vTip = (VTip)sender;
			// A value that is not a string gives null, which clears the text.
			string val = args.NewValue as string;
			vTip.textBlockTip.Text = val;
		}

		private static void ColorProperty_Changed(
			DependencyObject sender,
			DependencyPropertyChangedEventArgs args)
		{
			VTip vTip = (VTip)sender;
			// A value that is not a Brush clears the border background.
			Brush val = args.NewValue as Brush;
			vTip.border.Background = val;
		}

		public event EventHandler CloseTip;

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			// The control hides itself before notifying, so CloseTip handlers see it already
			// collapsed.
			Visibility = Visibility.Collapsed;
			CloseTip?.Invoke(this, new EventArgs());
		}
	}
}
