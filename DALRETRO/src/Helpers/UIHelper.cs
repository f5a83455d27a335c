using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using DevExpress.Data.Filtering;

namespace DALRETRO.Helpers
{
    public static class UIHelper
    {
        /// <summary>
        /// Depth-first, pre-order: a matching child is yielded before its own descendants, and a
        /// null root yields nothing. Enumeration is lazy, so the tree is walked only as far as the
        /// caller reads.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first descendant of type T with the given name in depth-first order, or
        /// null. The parent itself is never tested.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent, string childName)
   where T : DependencyObject
        {
            if (parent == null) return null;
            T foundChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                T childType = child as T;
                // If the child is of the requested type and has the requested name
                if (childType != null && (child as FrameworkElement)?.Name == childName)
                {
                    foundChild = childType;
                    break;
                }

                // recursively drill down the tree
                foundChild = FindVisualChild<T>(child, childName);

                // If the child is found, break so we do not overwrite the found child. 
                if (foundChild != null) break;
            }

            return foundChild;
        }

        /// <summary>
        /// Matches the exact type only, so a subclass of T is passed over. The starting element is
        /// not tested, and null comes back when no such ancestor exists.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            // получаем родительский объект
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            // поднимаемся по визуальному дереву, пока не найдём объект искомого типа
            // или не дойдём до корня
            while (parentObject != null && parentObject.GetType() != typeof(T))
                parentObject = VisualTreeHelper.GetParent(parentObject);

            return parentObject as T;
        }

        /// <summary>
        /// The element of the given name among the element and its logical descendants (also when
        /// the element was made from a template and is not shown), or null.
        /// </summary>
        public static DependencyObject GetElementByName(this FrameworkElement element, string name)
        {
            return LogicalTreeHelper.FindLogicalNode(element, name);
        }
    }
}
