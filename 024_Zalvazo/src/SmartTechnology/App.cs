/*
 * Catches exceptions that reach the WPF dispatcher unhandled, shows their text to the user, then
 * shuts the application down.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace SmartTechnology
{
    public partial class App : System.Windows.Application
    {
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Dispatcher logger = sender as Dispatcher;

            // A null InnerException concatenates as empty text; otherwise its ToString output,
            // stack trace included, is appended.
            string error = "Smart Technology has stopped working.\n" +
                            "You can reoprt this error by emailing the text below to support@vendor.example\n\n\n\n" +
                            "Exception\n" +
                            "" + e.Exception.Message +
                            "\n\nInnterException\n" +
                            "" + e.Exception.InnerException;

            MessageBox.Show(error, "Smart Technology", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);

            // A sender that is not a Dispatcher casts to null, so shutdown is skipped.
            if (logger != null)
                logger.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
            // Marking the exception handled stops WPF's default crash; shutdown stays queued.
            e.Handled = true;
        }
    }
}
