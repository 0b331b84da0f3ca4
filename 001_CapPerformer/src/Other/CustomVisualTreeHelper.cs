/*
 * Searches the WPF visual tree depth-first for the first descendant of a requested type, in two
 * overloads: one over Visual, and one as an extension method over DependencyObject.
 */
using System.Windows;
using System.Windows.Media;

namespace CapPerformer.Other
{
    static class CustomVisualTreeHelper
    {
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default;
            var numberOfChildren = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < numberOfChildren; i++)
            {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(parent, i);
                // A child is tested before its own subtree, and its subtree before later siblings.
                // For example, a matching grandchild under child 0 is returned ahead of a match at
                // child 1.
                child = childVisual is T visualChild ? visualChild : GetVisualChild<T>(childVisual);
                if (child != null)
                {
                    break;
                }
            }
            // The result is null when nothing matches, and parent itself is never tested.
            return child;
        }

        public static T GetVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            T child = default;
            var numberOfChildren = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < numberOfChildren; i++)
            {
                DependencyObject childDependencyObject = VisualTreeHelper.GetChild(parent, i);
                child = childDependencyObject is T visualChild ? visualChild : GetVisualChild<T>(childDependencyObject);
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
    }
}
