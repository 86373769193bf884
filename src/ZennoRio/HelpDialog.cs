/*
 * Shows a cancelable help dialog with two buttons. One opens the support web page in a browser,
 * and the other opens an email chooser addressed to support. ShowHelp inflates the layout, wires
 * up both handlers and keeps the created dialog in a field, so each handler can dismiss it after
 * starting its intent.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ZennoRio
{
    public class HelpDialog
    {
        private Context context;
        private View view;
        private Dialog dialog;

        public HelpDialog(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// Each call inflates a new view and replaces the stored dialog, so every handler dismisses
        /// the most recently shown dialog.
        /// </summary>
        public void ShowHelp()
        {
            LayoutInflater li = LayoutInflater.From(context);
            view = li.Inflate(Resource.Layout.dlg_help, null);

            AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(context);
            alertDialogBuilder.SetTitle(Resource.String.help);
            alertDialogBuilder.SetView(view);
            alertDialogBuilder.SetCancelable(true);

            Button btnSupport = view.FindViewById<Button>(Resource.Id.btnSupport);
            Button btnFeedback = view.FindViewById<Button>(Resource.Id.btnFeedback);

            btnSupport.Click += btnSupport_Click;
            btnFeedback.Click += btnFeedback_Click;

            dialog = alertDialogBuilder.Create();
            dialog.Show();
        }

        void btnSupport_Click(object sender, EventArgs e)
        {
            // When no host is reachable, the help dialog stays open and an informational message
            // is shown instead of the browser.
            if (!Reachability.IsHostReachable())
            {
                var dlg = new ZennoRio.Helpers.MessageBox(context);
                dlg.Info(Resource.String.no_internet_connection, Resource.String.feature_requires_internet);
            }
            else
            {
                string Url = "http://help.vendor.example";
                Intent i = new Intent(Intent.ActionView);
                i.SetData(Android.Net.Uri.Parse(Url));
                context.StartActivity(i);
                dialog.Dismiss();
            }
        }

        void btnFeedback_Click(object sender, EventArgs e)
        {
            Intent emailIntent = new Intent(Intent.ActionSend);
            // The message/rfc822 type limits the chooser to apps that handle email. The subject
            // comes from string resources, and the recipient is passed as an array because
            // ExtraEmail expects one.
            emailIntent.SetType("message/rfc822");
            emailIntent.PutExtra(Android.Content.Intent.ExtraSubject, context.Resources.GetString(Resource.String.support_subject));
            emailIntent.PutExtra(Android.Content.Intent.ExtraEmail, new[] { "support@vendor.example" });
            Intent mailer = Intent.CreateChooser(emailIntent, "");
            context.StartActivity(mailer);
            dialog.Dismiss();
        }
    }
}
