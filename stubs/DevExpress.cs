// Stand-in for the DevExpress controls (DevExpress.XtraEditors and DevExpress.XtraSplashScreen),
// which no registry serves: a small replacement that hands on to Windows Forms.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class PanelControl : Panel, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}

namespace DevExpress.XtraSplashScreen
{
    public static class SplashScreenManager
    {
        private static Form splash;

        public static void ShowForm(Type formType)
        {
            splash = (Form)Activator.CreateInstance(formType);
            splash.Show();
        }

        public static void CloseForm()
        {
            splash?.Close();
            splash = null;
        }
    }
}
