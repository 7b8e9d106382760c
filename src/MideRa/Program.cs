/*
 * Starts the application by building a maximized MDI main window, attaching one data-analysis
 * child to it and running the message loop on that window. The child is shown only after the main
 * window has been shown. An unhandled UI-thread exception ends the application only while that
 * child is still open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MideRa
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(CreateMainWindow());
        }

        internal static Form CreateMainWindow()
        {
            Form lfrmMain = new Form();
            lfrmMain.Text = "DorreTra";
            lfrmMain.IsMdiContainer = true;
            lfrmMain.Size = new Size(800, 600);
            lfrmMain.WindowState = FormWindowState.Maximized;
            frmDataAnalysis lfrmDataAnalysis = new frmDataAnalysis();
            lfrmDataAnalysis.MdiParent = lfrmMain;
            // Mono's MDI code fails on a screen that closed itself while it loaded (no database connection):
            // the screen is gone and the main window stays
            lfrmMain.Shown += (sender, e) =>
            {
                try
                {
                    lfrmDataAnalysis.Show();
                }
                catch (Exception) when (lfrmDataAnalysis.IsDisposed)
                {
                }
            };
            // Once the child has been disposed, this handler does nothing, so the exception is
            // dropped and the main window stays open.
            Application.ThreadException += (sender, e) =>
            {
                if (!lfrmDataAnalysis.IsDisposed)
                    Application.Exit();
            };
            return lfrmMain;
        }
    }
}
