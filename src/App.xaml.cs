/*
 * Shows the main window at startup and treats any command-line arguments as dropped files. A
 * dispatcher hook reports every unhandled UI-thread exception in a message box.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace AutoSplitBuilder
{
    public partial class App : Application
    {
        public App()
        {
            Dispatcher.UnhandledException += OnDispatcherUnhandledException;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MainWindow window = new MainWindow();
            window.Show();

            // Arguments reach the same path as a file dropped onto the window, so a file opened
            // with the app is handled like a drop.
            if (e.Args.Length > 0)
                window.HandleFileDrop(e.Args);
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(
                e.Exception.Message,
                "Unhandled Exception",
                MessageBoxButton.OK,
                MessageBoxImage.Error
            );

            // The exception counts as handled only once the main window has loaded; before that it
            // still propagates.
            e.Handled = MainWindow?.IsLoaded ?? false;
        }
    }
}
