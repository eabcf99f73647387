// Stands in for MahApps.Metro, which the package registry does not serve: only the members the
// client calls, on plain WPF.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    public enum SplitViewDisplayMode
    {
        Inline,
        CompactInline
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative
    }

    public enum MetroDialogColorScheme
    {
        Theme
    }

    public class MetroDialogSettings
    {
        public MetroDialogColorScheme ColorScheme { get; set; }
        public bool AnimateShow { get; set; }
    }

    public static class DialogManager
    {
        /// <summary>
        /// Shows the title and message in a message box over the window, or on its own when there
        /// is no window yet.
        /// </summary>
        public static Task ShowMessageAsync(this MetroWindow window, string title, string message, MessageDialogStyle style, MetroDialogSettings settings)
        {
            if (window == null)
            {
                MessageBox.Show(message, title);
            }
            else
            {
                MessageBox.Show(window, message, title);
            }
            return Task.CompletedTask;
        }
    }
}
