/*
 * An expandable list of entities of type T that keeps its adapter in step with edits made in
 * InputActivity. Add and Edit register a receiver for the "ACTIVITY_CLOSED" broadcast and start
 * InputActivity with title, type, layout and class name extras; when the broadcast arrives the
 * receiver unregisters, rebuilds the item through listviewDetails and adds, replaces or removes it
 * in adapter.items by id. A child tap raises OnClick or, with no handler, opens Edit. SetMyAdapter
 * must be called before Refresh, ExpandAll or any click, since they all read adapter.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Linq;
using ZennoRio.GeneralControls.Base;
using ZennoRio.Helpers;

namespace ZennoRio.SetupTab
{
    //A generic class to be used for ZennoRio common dialogs and controls that are called from various activities.
    //ListViewBase is a ExpandableListView that contains classes of type 'T'
    public abstract class ListViewBase<T> : ExpandableListView where T : DataModel.BaseEntity
    {
        //a call back event for Item Click
        public EventHandler<ListViewArgs<T>> OnClick;

        //a broadcast event receiver to be used for dialog complete callback
        private ActivityBroadcast broadcastReceiver;

        /// <summary>
        /// Set by a subclass or caller; Edit and the broadcast handler move items to and from
        /// intents through it, so it must be set before Edit.
        /// </summary>
        public ListViewDetailsBase<T> listviewDetails;
        public Context context { get; set; }
        public int InputLayout { get; set; }
        /// <summary>
        /// Id of the entity to select when SetMyAdapter runs; set it before that call.
        /// </summary>
        public string SelectId { get; set; }
        /// <summary>
        /// When true, OnMeasure sizes the list to its full content height instead of the height it
        /// is given.
        /// </summary>
        public bool IsExpanded { get; set; }

        public ListAdapterBase<T> adapter { get; set; }

        public ListViewBase(Context context)
            : base(context)
        {
            Load(context);
        }

        public ListViewBase(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Load(context);
        }

        public ListViewBase(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Load(context);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if(!IsExpanded)
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
                return;
            }

            // Int32.MaxValue >> 2 is the largest size a MeasureSpec can hold, so AT_MOST with it
            // lets every row be measured; the result is written into LayoutParameters, which must
            // already be set.
            int expandSpec = MeasureSpec.MakeMeasureSpec(Int32.MaxValue >> 2, MeasureSpecMode.AtMost);
            base.OnMeasure(widthMeasureSpec, expandSpec);
            LayoutParameters.Height = MeasuredHeight;
        }

        //initialize members
        private void Load(Context context)
        {
            this.context = context;

            //setup events for item Click
            ChildClick += Item_OnClick;
            this.FastScrollEnabled = true;
            this.IsExpanded = false;

            //consume group clicks so the groups stay expanded
            SetOnGroupClickListener(new OnGroupClickListener());

            //setup Broadcast receiver for input dialog called from various activities
            SetBroadcast();
        }

        private void SetBroadcast()
        {
            //create our broadcast receiver
            broadcastReceiver = new ActivityBroadcast();
            //handle the messages sent back from the input activity
            broadcastReceiver.OnBroadcastReceive -= OnBroadcastReceived;
            broadcastReceiver.OnBroadcastReceive += OnBroadcastReceived;
        }

        //general receiver to catch the broadcast - after add, edit or delete button click on the Input Dialog
        private void OnBroadcastReceived(object sender, OnActivityBroadcastArg arg)
        {
            // Unregistering first makes each registration good for one broadcast, whatever its
            // action or result; every Add or Edit registers again.
            UnregisterBroadcast();

            if (arg.intent.Action != "ACTIVITY_CLOSED")
                return;

            int result = arg.intent.GetIntExtra("Result", (int)Result.Ok);
            // Only Result.Ok goes on. A missing Result extra also reads as Result.Ok, so it goes
            // on too.
            if (result != (int)Result.Ok)
                return;

            if (listviewDetails == null)
                return;

            T item = listviewDetails.ItemFromIntent(arg.intent);
            // A missing Type extra gives -1, which matches no case, so nothing changes.
            enumInputDialogType type = (enumInputDialogType)arg.intent.GetIntExtra("Type", -1);
            switch (type)
            {
                case enumInputDialogType.Add:
                    AddComplete(item);
                    break;
                case enumInputDialogType.Edit:
                    EditComplete(item);
                    break;
                case enumInputDialogType.Delete:
                    RemoveComplete(item);
                    break;
            }
        }

        public void SetMyAdapter(IExpandableListAdapter adapter)
        {
            SetAdapter(adapter);
            // The adapter must be a ListAdapterBase<T>, or this cast throws.
            this.adapter = (ListAdapterBase<T>)adapter;
            // SelectId is handed to the adapter before the groups are expanded and the stored
            // child is selected.
            this.adapter.SelectId = SelectId;
            ExpandAll();
            SelectChild();
        }

        private void SelectChild()
        {
            if(string.IsNullOrEmpty(SelectId))
                return;

            T item = adapter.items.FirstOrDefault(x => x.id == SelectId);
            if (item == null)
                return;

            int[] position = adapter.GetPositionFromItem(item);
            // The first two entries are used as group and child position; passing true expands
            // that group.
            SetSelectedChild(position[0], position[1], true);
        }

        public virtual void Refresh()
        {
            // The base GetDatabaseInfo returns an empty list, so without an override Refresh
            // empties the list.
            List<T> list = GetDatabaseInfo();
            adapter.SetList(list);
            ExpandAll();
        }

        public virtual void Add()
        {
            // The receiver is registered before the activity starts so its closing broadcast is
            // caught.
            RegisterBroadcast();

            Intent intent = new Intent(context, typeof(InputActivity));
            intent.PutExtra("Title", context.Resources.GetString(Resource.String.@add));
            intent.PutExtra("Type", (int)enumInputDialogType.Add);
            intent.PutExtra("Layout", InputLayout);
            intent.PutExtra("ClassType", typeof(T).ToString());
            context.StartActivity(intent);
        }

        //Called from item selection OnClick
        public virtual void Edit(T item)
        {
            RegisterBroadcast();

            Intent intent = new Intent(this.Context, typeof(InputActivity));
            intent.PutExtra("Title", this.Context.Resources.GetString(Resource.String.edit));
            intent.PutExtra("Type", (int)enumInputDialogType.Edit);
            intent.PutExtra("Layout", InputLayout);
            intent.PutExtra("ClassType", typeof(T).ToString());
            // listviewDetails writes the item's fields into the intent, which is why Edit needs it
            // set.
            listviewDetails.ItemToIntent(item, ref intent);
            this.Context.StartActivity(intent);
        }

        public virtual void Remove(T item)
        {
            // Removes only from the adapter's list, matched by id, without opening the input
            // activity.
            RemoveComplete(item);
        }

        public virtual void AddComplete(T item)
        {
            // New items are appended at the end of adapter.items and the groups re-expanded after
            // refresh.
            adapter.items.Add(item);
            adapter.Refresh();
            ExpandAll();
        }

        public virtual void RemoveComplete(T item)
        {
            // An item with an empty id or one not in the list leaves the list unchanged.
            T oldItem = GetOldItem(item);
            if (oldItem == null)
                return;

            adapter.items.Remove(oldItem);
            adapter.Refresh();
        }

        public virtual void EditComplete(T item)
        {
            T oldItem = GetOldItem(item);
            if (oldItem == null)
                return;

            int index = adapter.items.IndexOf(oldItem);
            // Replacing in place keeps the edited item at its old index.
            adapter.items[index] = item;
            adapter.Refresh();
            ExpandAll();
        }

        protected virtual List<T> GetDatabaseInfo()
        {
            List<T> list = new List<T>();
            return list;
        }

        public void SetEmptyView(IViewParent parent)
        {
            SetEmptyView(parent, Resource.String.there_are_no_records);
        }

        public void SetEmptyView(IViewParent parent, int text)
        {
            TextView empty = new TextView(context);
            empty.LayoutParameters = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent);
            empty.SetTextColor(Color.Black);
            empty.SetText(text);
            empty.TextSize = 20;
            // Starts hidden; as the list's EmptyView it is shown when the adapter has no rows.
            empty.Visibility = ViewStates.Gone;
            empty.Gravity = GravityFlags.Center;

            // With no parent the view is built but neither added nor attached as EmptyView.
            if (parent == null)
                return;

            ((ViewGroup)parent).AddView(empty);
            base.EmptyView = empty;
        }

        public int GetIndexFromItem(T item)
        {
            return this.adapter.GetIndexFromItem(item);
        }

        public T GetItemFromIndex(int index)
        {
            return this.adapter.GetItemFromIndex(index);
        }

        private T GetOldItem(T newitem)
        {
            DataModel.BaseEntity bb = newitem;

            if (string.IsNullOrEmpty(bb.id))
                return null;

            // Ids are compared as strings and the first match is returned.
            foreach (T item in this.adapter.items)
                if (item.id == bb.id)
                    return item;

            return null;
        }

        public void ExpandAll()
        {
            // Every group is expanded, since group clicks are consumed and cannot open them.
            int count = adapter.GroupCount;
            for (int i = 0; i < count; i++)
                ExpandGroup(i);
        }

        public void RegisterBroadcast()
        {
            IntentFilter filter = new IntentFilter();
            filter.AddAction("ACTIVITY_CLOSED");
            // The filter lets only the "ACTIVITY_CLOSED" action reach OnBroadcastReceived.
            this.Context.RegisterReceiver(broadcastReceiver, filter);
        }

        public void UnregisterBroadcast()
        {
            try
            {
                if (broadcastReceiver == null)
                    throw new Exception("Broadcastreceiver is null");

                // Android throws when the receiver is not registered; that and a null receiver are
                // logged, not rethrown.
                this.Context.UnregisterReceiver(broadcastReceiver);
            }
            catch (Exception ex)
            {
                Utility.Log("Error in ListViewBase.UnregisterBroadcast. " + ex.Message + ". \n\n" + ex.StackTrace);
            }
        }

        //OnClick Event Handler for device selection item touch
        private void Item_OnClick(object s, ExpandableListView.ChildClickEventArgs eventArg)
        {
            var item = adapter.GetItemFromPosition(eventArg.GroupPosition, eventArg.ChildPosition);

            // eventArg.Id is the row id, cast to int to fill ListViewArgs.Index.
            if (OnClick != null) //child click event set
                OnClick(this, new ListViewArgs<T>((int)eventArg.Id, eventArg.GroupPosition, eventArg.ChildPosition, item));
            else
                Edit(item);
        }

        //dialog event protocol
        public struct InputDialogEvent
        {
            public enumInputDialogType type { get; set; }
            public T item { get; set; }
        }

        class OnGroupClickListener : Java.Lang.Object, ExpandableListView.IOnGroupClickListener
        {
            public bool OnGroupClick(ExpandableListView parent, View clickedView, int groupPosition, long id)
            {
                // Returning true marks the click as handled, so ExpandableListView does not
                // collapse or expand the group.
                return true;
            }
        }
    }

    /// <summary>
    /// Carries a tapped child: Index is the row id and GroupPosition and ChildPosition locate it in
    /// the adapter when raised by Item_OnClick.
    /// </summary>
    public class ListViewArgs<T> : EventArgs
    {
        //index in the adapter of device selected
        public int Index { get; set; }

        public int GroupPosition { get; set; }
        public int ChildPosition { get; set; }

        public T Item { get; set; }

        public ListViewArgs() { }

        public ListViewArgs(int index, T item)
        {
            this.Index = index;
            this.Item = item;
        }

        public ListViewArgs(int index, int groupPosition, int childPosition, T item)
        {
            this.Index = index;
            this.GroupPosition = groupPosition;
            this.ChildPosition = childPosition;
            this.Item = item;
        }
    }
}
