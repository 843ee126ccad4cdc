// Stand-in for the host's WPFTransactionsCommon.Utils.CustomMessageBoxExtended: a WPF dialog with a message,
// a caption, an icon and three buttons captioned by the caller.
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;

namespace WPFTransactionsCommon.Utils
{
    public static class CustomMessageBoxExtended
    {
        /// <summary>
        /// Shows the dialog and returns Yes, No or Cancel for the button pressed (None when it is closed).
        /// </summary>
        public static MessageBoxResult ShowYesNoCancel(string message, string caption, string yesText, string noText, string cancelText, MessageBoxImage icon)
        {
            MessageBoxResult result = MessageBoxResult.None;
            var dialog = new Window { Title = caption, SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
            foreach (var choice in new[] { Tuple.Create(yesText, MessageBoxResult.Yes), Tuple.Create(noText, MessageBoxResult.No), Tuple.Create(cancelText, MessageBoxResult.Cancel) })
            {
                var button = new Button { Content = choice.Item1, MinWidth = 75, Margin = new Thickness(4) };
                button.Click += (sender, e) =>
                {
                    result = choice.Item2;
                    dialog.Close();
                };
                buttons.Children.Add(button);
            }

            var body = new DockPanel { Margin = new Thickness(8) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            body.Children.Add(buttons);
            Icon systemIcon = GetSystemIcon(icon);
            if (systemIcon != null)
            {
                var image = new Image { Width = 32, Height = 32, Margin = new Thickness(0, 0, 8, 0) };
                image.Source = Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                DockPanel.SetDock(image, Dock.Left);
                body.Children.Add(image);
            }
            body.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });
            dialog.Content = body;
            dialog.ShowDialog();
            return result;
        }

        private static Icon GetSystemIcon(MessageBoxImage icon)
        {
            switch (icon)
            {
                case MessageBoxImage.Warning:
                    return SystemIcons.Warning;
                case MessageBoxImage.Error:
                    return SystemIcons.Error;
                case MessageBoxImage.Information:
                    return SystemIcons.Information;
                case MessageBoxImage.Question:
                    return SystemIcons.Question;
                default:
                    return null;
            }
        }
    }
}
