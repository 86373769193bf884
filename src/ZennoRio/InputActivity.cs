using Android.App;
using Android.Content;
using Android.OS;

using ZennoRio.SetupTab;
using DataModel;

namespace ZennoRio
{
	/// <summary>
	/// Add/edit host of the setup lists (ListViewBase.Add and Edit): shows InputDialog for the
	/// item type named by the ClassType extra and answers the list with the "ACTIVITY_CLOSED"
	/// broadcast, Result -1 with the saved item, or Result 0 when left with Back.
	/// </summary>
	[Activity(Label = "Input", Theme = "@style/Theme.Transparent")]
	public class InputActivity : ActivityBase
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// The view-less details object of each list, as the list views hold it, reads and
			// writes the item's extras.
			switch (Intent.GetStringExtra("ClassType"))
			{
			case "DataModel.Client":
				Show(new ClientListViewDetails<Client>());
				break;
			case "DataModel.Farm":
				Show(new FarmListViewDetails<Farm>());
				break;
			case "DataModel.Field":
				Show(new FieldListViewDetails<Field>());
				break;
			case "DataModel.Implement":
				Show(new ImplementListViewDetails<Implement>());
				break;
			case "DataModel.Vehicle":
				Show(new VehicleListViewDetails<Vehicle>());
				break;
			case "DataModel.CropInput":
				Show(new CropInputListViewDetails<CropInput>());
				break;
			}
		}

		void Show<T>(ListViewDetailsBase<T> details)
		{
			var type = (enumInputDialogType)Intent.GetIntExtra("Type", 0);
			var dialog = new InputDialog<T>(this)
			{
				Title = Intent.GetStringExtra("Title"),
				Type = type,
				Layout = Intent.GetIntExtra("Layout", 0),
				// An edit brings the item's fields as extras; an add leaves the dialog to make a new item.
				Item = type == enumInputDialogType.Edit ? details.ItemFromIntent(Intent) : default(T)
			};
			// Raised after the item passed its checks and was updated for Save or Delete.
			dialog.ButtonEvent += ide =>
			{
				var intent = new Intent("ACTIVITY_CLOSED");
				intent.PutExtra("Result", (int)Result.Ok);
				intent.PutExtra("Type", (int)ide.type);
				details.ItemToIntent((T)ide.item, ref intent);
				SendBroadcast(intent);
				Finish();
			};
			dialog.ShowPrompt();
		}

		public override void OnBackPressed()
		{
			// Nothing saved: the list's receiver is released without a change.
			var intent = new Intent("ACTIVITY_CLOSED");
			intent.PutExtra("Result", (int)Result.Canceled);
			SendBroadcast(intent);
			base.OnBackPressed();
		}
	}
}
