/*
 * Adding a field chains two screens for a result. The add menu returns its button, and only the
 * pin choice opens the map screen. The map returns its points, which ToPositions turns into
 * boundary positions that are handed to the list view's Add. Resuming refreshes through the base
 * class. ThreadRunSync pulls field boundaries from the server over a new sync connection, and
 * RefreshComplete reloads the list.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using ZennoRio.Helpers;
using ZennoRio.SetupTab;

namespace ZennoRio
{
    /// <summary>
    /// Lists the current farm's fields. Add goes through AddFieldMenuActivity and, for pins,
    /// AddFieldMapActivity, whose points become the new field's boundary. Tapping a row edits it.
    /// </summary>
    [Activity(Label = "Fields")]
    public class FieldListActivity : ListActivityBase<DataModel.Field>
    {
        /// <summary>
        /// The request codes tell OnActivityResult which of the two screens is returning.
        /// </summary>
        private const int RequestAddMenu = 0;
        private const int RequestAddMap = 1;

        private FieldListView listView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FieldListActivity);

            listView = FindViewById<FieldListView>(Resource.Id.FieldList);
            listView.SetEmptyView(listView.Parent, Resource.String.press__button_to_add_new_items);
            listView.Initialize();
        }

        protected override void OnResume()
        {
            base.OnResume();
            Refresh(null);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Returns true for every menu item, not only Add.
            base.OnOptionsItemSelected(item);

            if (item.ItemId == Resource.Id.menuAdd)
            {
                // New fields belong to the current farm, so adding is refused when there is none.
                if (AccountMgr.Instance.CurrentFarm == null)
                {
                    MessageBox mb = new MessageBox(this);
                    mb.Info(Resource.String.add_field, Resource.String.please_add_and_select_a_farm_before_adding_a_field);
                }
                else
                {
                    StartActivityForResult(new Intent(this, typeof(AddFieldMenuActivity)), RequestAddMenu);
                }
            }

            return true;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Back or cancel gives a result other than Ok. Returning here also keeps the extras
            // reads below from running on that result.
            if (resultCode != Result.Ok)
            {
                return;
            }

            switch (requestCode)
            {
                case RequestAddMenu:
                    // Only pin boundaries have a screen; drive boundary and cancel do nothing.
                    if ((enumAddFieldMenuButtons)data.GetIntExtra("Button", -1) == enumAddFieldMenuButtons.PinBoundary)
                    {
                        StartActivityForResult(new Intent(this, typeof(AddFieldMapActivity)), RequestAddMap);
                    }
                    break;

                case RequestAddMap:
                    // A missing Points array gives an empty position list.
                    listView.Add(ToPositions(data.GetStringArrayExtra("Points")));
                    break;
            }
        }

        public override void RefreshComplete()
        {
            base.RefreshComplete();
            listView.Refresh();
        }

        public override void ThreadRunSync()
        {
            var service = SyncServiceConnectionFactory.GetConnection();
            SyncMgr.Instance.SyncBoundariesFromServer(true, service);
        }

        /// <summary>
        /// Points alternate latitude and longitude, written in the current culture. FieldListView
        /// sets field_id when the field is added.
        /// </summary>
        private List<DataModel.FieldPosition> ToPositions(string[] points)
        {
            var positions = new List<DataModel.FieldPosition>();
            // The values are read in pairs, and an odd trailing value is ignored. For example,
            // ["45.1", "-93.2", "45.3", "-93.4", "7"] gives two positions with series_id 0 and 1,
            // and the "7" is dropped because 5 < 5 fails. A value that is not a number makes
            // double.Parse throw.
            for (int i = 0; points != null && i + 1 < points.Length; i += 2)
            {
                positions.Add(new DataModel.FieldPosition
                {
                    id = Guid.NewGuid().ToString(),
                    account_id = AccountMgr.Instance.CurrentAccountId,
                    lat = double.Parse(points[i]),
                    lon = double.Parse(points[i + 1]),
                    series_id = i / 2,
                    date_added = DateTime.UtcNow,
                    last_modified = DateTime.UtcNow
                });
            }
            return positions;
        }
    }
}
