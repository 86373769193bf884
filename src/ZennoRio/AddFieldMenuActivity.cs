/*
 * Shows a transparent menu for choosing how to add a field: pin the boundary, drive the boundary,
 * or cancel. Each button returns Result.Ok with its enumAddFieldMenuButtons value as the int extra
 * "Button" and closes, so the caller tells the choices apart only by that extra.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Runtime;

using ZennoRio.Helpers;

using DataModel;

namespace ZennoRio
{
    [Activity(Label = "View", Theme = "@style/Theme.Transparent")]
    public class AddFieldMenuActivity : Android.App.Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.SelectAddFieldMenu);

            SetupButtons();
        }

        void SetupButtons()
        {
            Button PinBoundsBtn = FindViewById <Button> (Resource.Id.btnPinBoundary);

            PinBoundsBtn.Click += (sender, e) =>
            {
                CreateIntent(enumAddFieldMenuButtons.PinBoundary);
            };


            Button DriveBoundsBtn = FindViewById <Button> (Resource.Id.btnDriveBoundary);

            DriveBoundsBtn.Click += (sender, e) =>
            {
                CreateIntent(enumAddFieldMenuButtons.DriveBoundary);
            };


            Button cancelBtn = FindViewById <Button> (Resource.Id.editMenuButtonCancel);

            cancelBtn.Click += (sender, e) =>
            {
                CreateIntent(enumAddFieldMenuButtons.Cancel);
            };
        }

        /// <summary>
        /// Cancel also yields Result.Ok; a caller checking only the result code would take it as a
        /// choice.
        /// </summary>
        void CreateIntent(enumAddFieldMenuButtons button)
        {
            Intent intent = new Intent();
            intent.PutExtra("Button", (int)button);
            SetResult(Result.Ok, intent);
            Finish();
        }
    }
}
