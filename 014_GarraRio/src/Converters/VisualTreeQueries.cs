/*
 * Walks the WPF visual tree through VisualTreeHelper: upward searches follow the parent chain,
 * downward searches go depth-first, visiting each node before its children. VisitDescendants is
 * the shared walker behind GetDescendants, GetFirstDescendant and GetDescendantsOfType, while
 * FindDescendant, FindDescendantByName and CollectDescendants recurse on their own. Returns are
 * null or empty when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Converters;

internal sealed class VisualTreeQueries {
    /// <summary>
    /// The starting element itself is never tested; the search begins at its parent.
    /// </summary>
    public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject {
        element = VisualTreeHelper.GetParent(element);

        while (element != null) {
            if (element is T) {
                return (T)(object)element;
            }

            element = VisualTreeHelper.GetParent(element);
        }

        return null;
    }

    /// <summary>
    /// Also skips the starting element; a match must be both T and a FrameworkElement with exactly
    /// this Name. The loop ends when GetParent yields null.
    /// </summary>
    public static T FindAncestor<T>(DependencyObject element, string name) where T : DependencyObject {
        while (element != null) {
            element = VisualTreeHelper.GetParent(element);
            var frameworkElement = element as FrameworkElement;

            if (element is T && frameworkElement is not null && frameworkElement.Name == name) {
                return (T)(object)element;
            }
        }

        return null;
    }

    /// <summary>
    /// The visitor returns false to stop the walk; the method then returns false, and true only if
    /// every visited node was accepted. With children A and B, where A has a child A1, the order is
    /// A, A1, B.
    /// </summary>
    public static bool VisitDescendants(DependencyObject parent, bool recursive, System.Func<DependencyObject, bool> visitor) {
        int count = VisualTreeHelper.GetChildrenCount(parent);

        for (int index = 0; index < count; index++) {
            var child = VisualTreeHelper.GetChild(parent, index);
            if (!visitor(child)) {
                return false;
            }

            // Keep traversing this element's hierarchy
            if (recursive) {
                if (!VisitDescendants(child, true, visitor)) {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// The starting element is excluded; each level up adds one recursive call.
    /// </summary>
    public static Window FindParentWindow(DependencyObject element) {
        var parent = VisualTreeHelper.GetParent(element);

        // Reached the root of the tree
        if (parent == null) {
            return null;
        }

        // Are we at a Window
        var window = parent as Window;
        if (window is not null) {
            return window;
        }

        // Keep finding our way up
        return FindParentWindow(parent);
    }

    /// <summary>
    /// The visitor always returns true, so every node in range is tested.
    /// </summary>
    public static DependencyObject[] GetDescendants(DependencyObject parent, bool recursive, System.Func<DependencyObject, bool> predicate) {
        var results = new List<DependencyObject>();

        VisitDescendants(parent, recursive, child => {
            if (predicate(child)) {
                results.Add(child);
            }

            return true;
        });

        return results.ToArray();
    }

    public static DependencyObject GetFirstDescendant(DependencyObject parent, bool recursive, System.Func<DependencyObject, bool> predicate) {
        DependencyObject result = null;

        VisitDescendants(parent, recursive, child => {
            // Returning false stops the walk at the first match in visit order.
            if (result == null && predicate(child)) {
                result = child;
                return false;
            }

            return true;
        });

        return result;
    }

    /// <summary>
    /// Finds the descendants of the given type.
    /// </summary>
    /// <typeparam name="T">Type of element to find in the visual tree.</typeparam>
    /// <param name="parent">Element whose descendants are searched.</param>
    /// <param name="recursive">Whether to search below the direct children.</param>
    public static T[] GetDescendantsOfType<T>(DependencyObject parent, bool recursive) {
        // Cast cannot throw because the predicate lets only T instances through.
        return GetDescendants(parent, recursive, (DependencyObject child) => child is T).Cast<T>().ToArray();
    }

    /// <summary>
    /// Depth-first: a match deep under the first child wins over a direct second child. Returns
    /// null when no descendant is a T.
    /// </summary>
    public static T FindDescendant<T>(DependencyObject parent) where T : DependencyObject {
        int count = default, index = default;
        T result = default;

        for (count = VisualTreeHelper.GetChildrenCount(parent), index = 0; index < count; ++index) {
            System.Windows.DependencyObject child = VisualTreeHelper.GetChild(parent, index);
            if (child is T) {
                result = (T) child;
                break;
            }

            // Reached only for a child that is not T; its subtree is searched before its next
            // sibling.
            result = FindDescendant<T>(child);

            if ((object)result != null) {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// A T whose Name differs is not returned, but its subtree is still searched.
    /// </summary>
    public static T FindDescendantByName<T>(DependencyObject parent, string name) where T : DependencyObject {
        int count = default, index = default;
        T result = default;

        for (count = VisualTreeHelper.GetChildrenCount(parent), index = 0; index < count; ++index) {
            DependencyObject child = VisualTreeHelper.GetChild(parent, index);
            var typedChild = child as T;

            if (typedChild is not null) {
                var element = child as FrameworkElement;

                if (element is not null && element.Name == name) {
                    result = (T)child;
                    break;
                }
            }

            result = FindDescendantByName<T>(child, name);
            if ((object)result != null) {
                break;
            }
        }

        return result;
    }

    private static void CollectDescendants<T>(DependencyObject parent, System.Collections.Generic.List<T> list) where T : DependencyObject {
        int num = VisualTreeHelper.GetChildrenCount(parent);

        for (int i = 0; i < num; i++) {
            DependencyObject dependencyObject = VisualTreeHelper.GetChild(parent, i);
            // Every T at every depth is collected, including a T nested under another T.
            if (dependencyObject is T) {
                list.Add((T)dependencyObject);
            }

            // Recursion continues below matches too, unlike FindDescendant.
            CollectDescendants(dependencyObject, list);
        }
    }

    public static System.Collections.Generic.List<T> CollectDescendants<T>(DependencyObject parent) where T : DependencyObject {
        var list = new System.Collections.Generic.List<T>();
        // Fills a fresh list; an element with no children gives an empty list.
        CollectDescendants(parent, list);

        return list;
    }
}
