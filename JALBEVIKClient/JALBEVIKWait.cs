/*
 * Builds a small borderless window that shows only a centred "Loading..." label, sized 240 by 60,
 * kept on top and out of the taskbar.
 */
using System.Drawing;
using System.Windows.Forms;

namespace JALBEVIKClient
{
    // The wait splash that WebDocument shows while a page loads.
    public class JALBEVIKWait : Form
    {
        public JALBEVIKWait()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            // TopMost keeps the splash above the browser window that opens behind it.
            this.TopMost = true;
            this.Size = new Size(240, 60);
            this.Controls.Add(new Label { Text = "Loading...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }
    }
}
