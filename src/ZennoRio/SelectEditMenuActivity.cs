/*
 * Transparent menu that offers select, edit or cancel. Each button finishes the activity with
 * Result.Ok and an int extra "Button" holding the chosen enum value, which ClientListActivity
 * reads in OnActivityResult.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace ZennoRio
{
  [Activity(Label = "Select", Theme = "@style/Theme.Transparent")]
  public class SelectEditMenuActivity : Activity
  {
    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);
      SetContentView(Resource.Layout.SelectEditMenu);
      SetupButtons();
    }

    /// <summary>
    /// Setup Button Actions
    /// </summary>
    private void SetupButtons()
    {
      Button btnSelect = FindViewById<Button>(Resource.Id.btnTxtSelect);
      btnSelect.Click += (object sender, EventArgs e) =>
      {
        CreateIntent(enumSelectEditMenuButtons.Select);
      };

      Button btnEdit = FindViewById<Button>(Resource.Id.btnTxtEdit);
      btnEdit.Click += (object sender, EventArgs e) =>
      {
        CreateIntent(enumSelectEditMenuButtons.Edit);
      };

      Button btnCancel = FindViewById<Button>(Resource.Id.btnTxtCancel);
      btnCancel.Click += (object sender, EventArgs e) =>
      {
        // Cancel still returns Result.Ok, so the caller tells the choices apart by the Button
        // extra rather than by the result code.
        CreateIntent(enumSelectEditMenuButtons.Cancel);
      };
    }

    /// <summary>
    /// Create Activity result based on the button pressed.
    /// </summary>
    /// <param name="button">Clicked Button</param>
    private void CreateIntent(enumSelectEditMenuButtons button)
    {
      Intent intent = new Intent();
      // The enum is sent as its int value, and the receiver casts it back to
      // enumSelectEditMenuButtons.
      intent.PutExtra("Button", (int)button);      
      SetResult(Result.Ok, intent);
      Finish();
    }
  }
}
