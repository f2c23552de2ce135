// Stand-in for Hardcodet.Wpf.TaskbarNotification (the Windows notification-area icon), which is
// not served here. There is no tray to draw in: TaskbarIcon holds the properties App.xaml sets and
// records the last balloon it was asked to show; the tray raises no balloon events by itself.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>The symbol shown in a balloon tip.</summary>
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    /// <summary>The application's icon in the notification area.</summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public static readonly DependencyProperty ToolTipTextProperty =
            DependencyProperty.Register(nameof(ToolTipText), typeof(string), typeof(TaskbarIcon));

        public static readonly DependencyProperty IconSourceProperty =
            DependencyProperty.Register(nameof(IconSource), typeof(ImageSource), typeof(TaskbarIcon));

        public static readonly DependencyProperty LeftClickCommandProperty =
            DependencyProperty.Register(nameof(LeftClickCommand), typeof(ICommand), typeof(TaskbarIcon));

        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.Register(nameof(DoubleClickCommand), typeof(ICommand), typeof(TaskbarIcon));

        public event RoutedEventHandler TrayBalloonTipClicked;

        public event RoutedEventHandler TrayBalloonTipClosed;

        public string ToolTipText
        {
            get => (string)GetValue(ToolTipTextProperty);
            set => SetValue(ToolTipTextProperty, value);
        }

        public ImageSource IconSource
        {
            get => (ImageSource)GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }

        public ICommand LeftClickCommand
        {
            get => (ICommand)GetValue(LeftClickCommandProperty);
            set => SetValue(LeftClickCommandProperty, value);
        }

        public ICommand DoubleClickCommand
        {
            get => (ICommand)GetValue(DoubleClickCommandProperty);
            set => SetValue(DoubleClickCommandProperty, value);
        }

        public string BalloonTitle { get; private set; }

        public string BalloonMessage { get; private set; }

        public BalloonIcon BalloonSymbol { get; private set; }

        /// <summary>True once the icon has been taken out of the tray.</summary>
        public bool IsDisposed { get; private set; }

        /// <summary>Shows a balloon tip; the last one shown stays readable.</summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            BalloonTitle = title;
            BalloonMessage = message;
            BalloonSymbol = symbol;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
