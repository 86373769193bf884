/*
 * Shows a modal, indeterminate Android progress dialog during sync that the user cannot cancel,
 * with a title and message that can be replaced through the wrapper methods.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace ZennoRio
{
    public class SyncDialogProgressBar : ProgressDialog
    {
        private Context context;
        public SyncDialogProgressBar(Context context) : base(context)
        {
            this.context = context;
            SetTitle("Sync In Progress");
            SetMessage("Please wait...");
            Indeterminate = true;
            // With cancelable off, the Back key does not dismiss the dialog.
            SetCancelable(false);
            SetOnKeyListener(new MyDialogInterfaceOnKeyListener());            
        }
        public new void Show()
        {
            base.Show();
        }
        public new void SetMessage(string mes)
        {
            base.SetMessage(mes);
        }
        public new void SetTitle(string title)
        {
            base.SetTitle(title);
        }

        class MyDialogInterfaceOnKeyListener : Java.Lang.Object, IDialogInterfaceOnKeyListener
        {
            public bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
            {
                // Returning true consumes only the first Search press (RepeatCount 0); repeats and
                // every other key return false and get default handling.
                if (keyCode == Keycode.Search && e.RepeatCount == 0)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
