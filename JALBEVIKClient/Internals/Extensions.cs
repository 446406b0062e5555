/*
 * Runs an action on the thread that owns a control, and maps a JavaScript dialog's flags to the
 * matching MessageBox buttons and icon. Both mapping methods test only HasCancelButton, so the
 * buttons and the icon always agree.
 */
using System;
using System.Windows.Forms;
using Awesomium.Core;

namespace JALBEVIKClient.Internals
{
    public static class Extensions
    {
        public static void InvokeOnUiThreadIfRequired(this Control control, Action action)
        {
            // Invoke blocks the caller until the action has run on the control's thread; on that
            // thread the action just runs in place.
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }

        // A dialog with a Cancel button is a confirm; any other is an alert.
        public static MessageBoxButtons GetMessageBoxButtons(this JSDialogFlags flags)
        {
            return flags.HasFlag(JSDialogFlags.HasCancelButton) ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK;
        }

        public static MessageBoxIcon GetMessageBoxIcon(this JSDialogFlags flags)
        {
            // BeforeUnload alone, or None, gives OK with the Information icon.
            return flags.HasFlag(JSDialogFlags.HasCancelButton) ? MessageBoxIcon.Question : MessageBoxIcon.Information;
        }
    }
}
