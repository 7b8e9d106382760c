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
            lfrmMain.Shown += (sender, e) =>
            {
                try
                {
                    lfrmDataAnalysis.Show();
                }
                catch (Exception) when (lfrmDataAnalysis.IsDisposed)
                {
                    // the screen closed itself while it loaded (no database connection); Mono then fails to finish showing it
                }
            };
            return lfrmMain;
        }
    }
}
