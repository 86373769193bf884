/*
 * Shows an alert dialog for adding, editing or deleting one entity of type T and hands the result
 * to ButtonEvent subscribers. ShowPrompt inflates Layout, picks a details helper by T's type name,
 * and for Edit fills the view from Item and swaps Cancel for Delete. Save validates and copies the
 * view into the item through the helper before raising the event; Delete does the same with Type
 * set to Delete. Layout, Item and Type must be set before ShowPrompt.
 */
using System;
using System.Linq;
using Android.Content;
using Android.App;
using Android.Views;
using Android.Widget;
using ZennoRio.Helpers;

namespace ZennoRio.SetupTab
{
    //Complete input dialog
    public class InputDialog<T>
    {
        public struct InputDialogEvent
        {
            public enumInputDialogType type { get; set; }
            public object item { get; set; }
            public object sender { get; set; }
            public EventArgs e { get; set; }
        }

        //onClick to be set from extending class
        public delegate void ButtonClick(InputDialogEvent ide);

        public event ButtonClick ButtonEvent;
        public string Title { get; set; }
        public string Message { get; set; }
        public enumInputDialogType Type { get; set; }

        //layout and view management for loading the view
        public int Layout { get; set; }

        public T Item { get; set; }

        private Context context;
        public ListViewDetailsBase<T> listViewDetails;
        View view;

        public InputDialog(Context context)
        {
           this.context = context;
           Type = enumInputDialogType.Add;  
        }

        //loading the actual view - specific layout to its implementation class
        public void ShowPrompt()
        {
            LayoutInflater li = LayoutInflater.From(context);
            // The view must exist before SetupItem, which passes it to the chosen helper.
            view = li.Inflate(Layout, null);
            
            AlertDialog.Builder alertDialog = new AlertDialog.Builder(context);
            alertDialog.SetTitle(Title);
            alertDialog.SetMessage(Message);
            alertDialog.SetView(view);
            alertDialog.SetCancelable(true);
            alertDialog.SetPositiveButton("Save", OnClick);
            // The Cancel handler casts context to Activity, so the dialog must be built from an
            // Activity.
            alertDialog.SetNegativeButton("Cancel", (sender, e) => ((Activity)context).OnBackPressed());

            SetupItem();

            if (Type == enumInputDialogType.Edit)
            {
                listViewDetails.UpdateRow();
                // A second negative button replaces Cancel, so an edit dialog offers Save and
                // Delete only.
                alertDialog.SetNegativeButton("Delete", OnDeleteClick);
            }
                

            alertDialog.Create().Show();
        }

        //Save button click
        private void OnClick(object sender, EventArgs e)
        {
            if (ButtonEvent == null)
                return;

            // A failed validation stops here, before the item is changed from the view.
            if (!listViewDetails.ValidateItem(context, Item))
                return;

            listViewDetails.UpdateItem(Type);

            InputDialogEvent ide = new InputDialogEvent
            {
                type = Type,
                e = e,
                sender = sender,
                item = Item
            };

            //OnClick is passed T - passes the Item from Listview Row Item
            ButtonEvent(ide);
        }

        private void OnDeleteClick(object sender, EventArgs e)
        {
            // Type stays Delete afterwards, and OnClick passes it to UpdateItem and the event.
            Type = enumInputDialogType.Delete;
            OnClick(sender, e);
        }

        private void SetupItem()
        {
            // ToString gives the full type name, so T = DataModel.Farm yields "DataModel.Farm" and
            // the FarmListViewDetails helper; any other T throws.
            string type = typeof(T).ToString();

            switch (type)
            {
                case "DataModel.Client":
                    listViewDetails = new ClientListViewDetails<T>(view, Item);
                    break;
                case "DataModel.Farm":
                    listViewDetails = new FarmListViewDetails<T>(view, Item);
                    break;
                case "DataModel.Vehicle":
                    listViewDetails = new VehicleListViewDetails<T>(view, Item);
                    break;
                case "DataModel.Field":
                    listViewDetails = new FieldListViewDetails<T>(view, Item);
                    break;
                case "DataModel.Implement":
                    listViewDetails = new ImplementListViewDetails<T>(view, Item);
                    break;
                case "DataModel.CropInput":
                    listViewDetails = new CropInputListViewDetails<T>(view, Item);
                    break;
                default:
                    throw new Exception("Unknown Type");
            }

            // Item is read back from the helper so Save and the event use the helper's object.
            Item = listViewDetails.Item;
        }
    }
}
