using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ValvaVel.Silverlight.Core.View
{
  /// <summary>
  /// Both walks visit visual children only, depth first. Descendants come out in pre-order: a
  /// parent comes before its own children.
  /// </summary>
  public static class DependencyObjectExtensions
  {
    /// <summary>
    /// Returns all descendants in the visual tree of the given type.
    /// </summary>
    public static IEnumerable<T> AllChildren<T>(this DependencyObject o) where T : DependencyObject
    {
      return AllChildren<T>(o, null);
    }

    /// <summary>
    /// Returns all descendants in the visual tree of the given type, only visiting children that pass the test.
    /// </summary>
    /// <param name="stopTest">When provided, a child and its descendants are skipped if this returns false.</param>
    public static IEnumerable<T> AllChildren<T>(this DependencyObject o, Func<DependencyObject, bool> stopTest) where T : DependencyObject
    {
      // A null root gives null, not an empty list, so callers must check for null.
      if (o == null)
      {
        return null;
      }

      var children = new List<T>();
      int count = VisualTreeHelper.GetChildrenCount(o);
      for (int i = 0; i < count; i++)
      {
        var child = VisualTreeHelper.GetChild(o, i);
        // A child that fails the test is pruned together with its whole subtree, not only left out
        // of the result itself.
        if (stopTest == null || stopTest(child))
        {
          if (child is T)
          {
            children.Add(child as T);
          }

          children.AddRange(AllChildren<T>(child, stopTest));
        }
      }

      return children;
    }

    /// <summary>
    /// Returns the first descendant in the visual tree of the given type, searching depth first.
    /// </summary>
    public static T FirstChild<T>(this DependencyObject o) where T : DependencyObject
    {
      // A node of type T is returned before any of its descendants are searched, so the result is
      // the first match in pre-order.
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(o); i++)
      {
        var child = VisualTreeHelper.GetChild(o, i);
        if (child != null && child is T)
        {
          return (T)child;
        }

        T found = FirstChild<T>(child);
        if (found != null)
        {
          return found;
        }
      }

      return default(T);
    }
  }
}
