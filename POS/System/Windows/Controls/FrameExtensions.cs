/*
 * Frame helpers: the shown page's DataContext, or null for non-FrameworkElement content; and
 * back-history clearing.
 */
using System.Windows;
using System.Windows.Controls;
namespace System.Windows.Controls
{ 

public static class FrameExtensions
{
    public static object GetDataContext(this Frame frame)
    {
        if (frame.Content is FrameworkElement element)
        {
            return element.DataContext;
        }
        return null;
    }
    /// <summary>
    /// Removes back entries until none remain, so Back cannot return to earlier pages.
    /// </summary>
    public static void CleanNavigation(this Frame frame)
    {
        while (frame.CanGoBack)
        {
            frame.RemoveBackEntry();
        }
    }
}
}
