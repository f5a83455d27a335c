/*
 * A content control that finds its default style through a key set to its own type.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace DALRETRO.Payments
{
	public class RowDetailContainerControl : ContentControl
	{
		public RowDetailContainerControl()	{DefaultStyleKeyHelper.SetDefaultStyleKey(this, typeof(RowDetailContainerControl));}
	}
}
