using System;
using System.Windows;

namespace DALRETRO.CommonControls
{
	public partial class VTip
	{
		/// <summary>
		/// Адрес разметки подсказки, который задают окна (например, "/DALRETRO;tips/MergeConsignors.xaml").
		/// </summary>
		public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
			"Source",
			typeof(Uri),
			typeof(VTip));

		public Uri Source
		{
			get => (Uri)GetValue(SourceProperty);
			set => SetValue(SourceProperty, value);
		}
	}
}
