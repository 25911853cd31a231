/*
 * A WPF dialog that takes the main window and hides that window's Am object, if it has one, while
 * the dialog is shown. OK closes Am and ends the process at once. The close button closes Am and
 * then the dialog, whose Closed handler does the shutdown: it logs, sends a cancel by one of two
 * routes chosen from App flags unless authentication failed, kills any viewer process, and exits.
 */
using System;
using System.Windows;
using System.Windows.Input;

using RPCWebOpener;


namespace GartaZa
{
    /// <summary>
    /// Interaction logic for RPCMessageBox.xaml
    /// </summary>
    public partial class RPCMessageBox : Window
    {
        RPCWebOpener.MainWindow objmainWindow;

        public RPCMessageBox(RPCWebOpener.MainWindow obj)
        {
            InitializeComponent();
            objmainWindow = obj;
            // Am can be null, so every use of it in this class is guarded the same way.
            if (objmainWindow.Am != null)
            {
                objmainWindow.Am.Hide();
            }
        }

        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            // Cursor here is the dialog's own cursor, while Mouse.OverrideCursor applies to the
            // whole application, so the hover change is skipped while the dialog shows the wait
            // cursor.
            if (Cursor != Cursors.Wait)
            {
                Mouse.OverrideCursor = Cursors.Hand;
            }
        }

        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Cursor != Cursors.Wait)
            {
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (objmainWindow.Am != null)
            {
                objmainWindow.Am.Close();
            }
            // This ends the process straight away, without the cancel step done in Window_Closed.
            Environment.Exit(0);
        }

        private void btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (objmainWindow.Am != null)
            {
                objmainWindow.Am.Close();
            }
            // Window_Closed sends the cancel, ends the viewer and exits.
            Close();
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                RPCWebOpener.Log.WriteErrorLog("Cancel or Close clicked");
                // When authentication failed no cancel is sent, but the viewer is still killed and
                // the process still exits.
                if (!RPCWebOpener.App.IsAuthenticationFail)
                {
                    // The classic viewer is cancelled through Am; otherwise the pipe client is
                    // told only if its connection succeeded, with MachineId Base64-decoded first.
                    if (RPCWebOpener.App.bLaunchedClassicCoreViewer == true)
                    {
                        objmainWindow.Am.CancelMessageTo();
                    }
                    else if (RPCWebOpener.App.IsPerformancePipeConnectionSuccess == true)
                    {
                        RPCWebOpener.App.pipeClient?.CancelConnection(RPCWebOpener.MainWindow.Base64Decode(RPCWebOpener.App.MachineId));
                    }
                }
                // An inner try lets a failed Kill, for example on a process that has already
                // ended, still reach Environment.Exit.
                try
                {
                    if (RPCWebOpener.App.viewerProcess != null)
                    {
                        RPCWebOpener.App.viewerProcess.Kill();
                    }
                }
                catch (Exception t) { }

                Environment.Exit(0);
            }
            catch (Exception ex) { Log.WriteErrorLog(ex.Message); }
        }
    }
}
