/*
 * Screen that lists the current account's clients. Tapping a row opens SelectEditMenuActivity,
 * with the row index as the request code. Its result either makes that client current and rebuilds
 * the overlays, or opens the client for editing. ThreadRunSync pulls clients from the server, and
 * RefreshComplete then reloads the list view.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using ZennoRio.SetupTab;

using DataModel;

namespace ZennoRio
{
  [Activity(Label = "Clients")]
  public class ClientListActivity : ListActivityBase<Client>
  {
    private ClientListView listView = null;

    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);

      SetContentView(Resource.Layout.ClientListView);

      listView = FindViewById<ClientListView>(Resource.Id.ClientListView);
      // This has to run after listView is found, because it writes SelectId on it so the current
      // client can be marked.
      GetSelectedId();
      listView.SetEmptyView(listView.Parent, Resource.String.msgAccountListEmpty);
      listView.OnClick += listView_OnClick;      
      listView.Initialize();
    }

    protected override void OnResume()
    {
      base.OnResume();
      // Refresh runs on every resume, which includes returning from the select/edit menu.
      Refresh(null);
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
      base.OnOptionsItemSelected(item);

      int buttonId = item.ItemId;
      switch (buttonId)
      { 
        case Resource.Id.menuAdd:
          listView.Add();
          break;
      }

      // Returning true reports the menu item as handled, whatever its id.
      return true;
    }

    protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
    {
      base.OnActivityResult(requestCode, resultCode, data);

      if (resultCode != Result.Ok)
      {
        return;
      }

      // The request code is the row index passed in listView_OnClick, which maps the result back
      // to the tapped client. Null means no item exists at that index.
      Client _client = listView.GetItemFromIndex(requestCode);
      if (_client == null)
      {
        return;
      }

      ////Get Button Click
      int buttonId = data.GetIntExtra("Button", -1);
      switch ((enumSelectEditMenuButtons)buttonId)
      {
        default:
          break;
        case enumSelectEditMenuButtons.Select:
          AccountMgr.Instance.SetCurrentClient(_client);
          // The overlays are removed, reset and initialized in this order right after the current
          // client changes, and only then does the screen close.
          ZennoRio.Overlays.OverlayMgr.Instance.RemoveAllOverlay();
          ZennoRio.Overlays.OverlayMgr.Instance.Reset();
          ZennoRio.Overlays.OverlayMgr.Instance.Initialize();
          Finish();
          break;
        case enumSelectEditMenuButtons.Edit:
          listView.Edit(_client);
          break;      
      }
    }

    public override void RefreshComplete()
    {
      base.RefreshComplete();
      listView.Refresh();
    }

    /// <summary>
    /// Method perform the list refresh in a seperate thread.
    /// </summary>
    public override void ThreadRunSync()
    {
      DorteTro.IZennoRioDataCloudService connection = SyncServiceConnectionFactory.GetConnection();
      {
        SyncMgr.Instance.SyncClientsFromServer(true, connection);
      }
    }

    private void GetSelectedId()
    {
      if (AccountMgr.Instance.CurrentClient != null)
      {
        listView.SelectId = AccountMgr.Instance.CurrentClient.id;
      }
    }

    /// <summary>
    /// Call back for when the list is clicked.
    /// </summary>
    /// <param name="sender">Sender Value</param>
    /// <param name="e">Event Args</param>
    void listView_OnClick(object sender, SetupTab.ListViewArgs<Client> e)
    {
      int _index = listView.GetIndexFromItem(e.Item);
      var intent = new Intent(this, typeof(SelectEditMenuActivity));
      // The row index doubles as the request code that OnActivityResult reads back.
      StartActivityForResult(intent, _index);
    }
  }
}
