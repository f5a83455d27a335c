// Stand-in for DevExpress 12.2's DefaultStyleKeyHelper: the theme style lookup is the suite's own,
// so setting the key does nothing here.
using System;
using System.Windows;

namespace DevExpress.Xpf.Core
{
    public static class DefaultStyleKeyHelper
    {
        public static void SetDefaultStyleKey(FrameworkElement element, Type key)
        {
        }
    }
}
