/*
 * Adds an extension method that collects every logical-tree descendant of type T under a parent.
 * The public method creates one list and passes it to a private recursive overload, which fills it
 * depth-first in pre-order.
 */
using System.Collections.Generic;
using System.Windows;

namespace AuroraUIComponent.Util
{
    public static class WpfUtil
    {
        /// <summary>
        /// 해당 Object의 Logical Tree를 순회하며 특정 Type만 찾아서 리스트로 반환함.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static List<T> GetLogicalChildCollection<T>(this DependencyObject parent) where T : DependencyObject
        {
            List<T> logicalCollection = new List<T>();
            GetLogicalChildCollection(parent, logicalCollection);
            return logicalCollection;
        }

        private static void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject
        {
            // Logical children may include plain objects such as strings; these are neither
            // collected nor descended into.
            var children = LogicalTreeHelper.GetChildren(parent);
            foreach (object child in children)
            {
                if (child is DependencyObject dependencyChild)
                {
                    if (child is T logicalChild)
                    {
                        logicalCollection.Add(logicalChild);
                    }
                    // Recursion happens whether or not the child matched, so nested matches are
                    // included; the parent itself never is.
                    GetLogicalChildCollection(dependencyChild, logicalCollection);
                }
            }
        }
    }
}
