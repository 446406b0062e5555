/*
 * Opens the command-line page in a window and ends the process when that window closes. Any view a
 * page creates later gets its own window through the same ShowDocument path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Awesomium.Core;

namespace JALBEVIKClient
{
    public static class Program
    {
        // JALBEVIKClient.exe URL [PROFILE]
        [STAThread]
        public static void Main(String[] args)
        {
            Application.EnableVisualStyles();
            // With two or more arguments the second one is the profile; any further arguments are
            // ignored.
            Application.Run(ShowDocument(args.Length > 1 ? new WebDocument(args[0], args[1]) : new WebDocument(args[0])));
        }

        // A page's new window, handed to every WebControl by WebDocument.
        public static void OnShowNewView(object sender, ShowCreatedWebViewEventArgs e)
        {
            ShowDocument(new WebDocument(e.NewViewInstance));
        }

        /// <summary>
        /// Each document gets a fresh 1024 by 768 form filled by the document, shown before it is
        /// returned.
        /// </summary>
        public static Form ShowDocument(WebDocument document)
        {
            var form = new Form { Size = new Size(1024, 768) };
            document.Dock = DockStyle.Fill;
            form.Controls.Add(document);
            form.Show();
            return form;
        }
    }
}
