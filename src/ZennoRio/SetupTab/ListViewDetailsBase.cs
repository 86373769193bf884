using Android.App;
using Android.Widget;
using Android.Views;
using Android.Content;

namespace ZennoRio.SetupTab
{
    /// <summary>
    /// This bridges one item type and the input layout's views. Every member defaults to doing
    /// nothing: ValidateItem accepts everything and ItemFromIntent returns default(T).
    /// </summary>
    public abstract class ListViewDetailsBase<T>
    {
        public T Item { get; set; }
        protected View View { get; set; }

        // call this class without any parameters
        public ListViewDetailsBase() { }

        // or call this class with parameters
        public ListViewDetailsBase(View view, T item = default(T))
        {
            Item = item;
            View = view;
        }

        //Updates the item with data from the row
        public virtual void UpdateItem(enumInputDialogType type) { }
        //Updates the row with data from the item, mainly used for edit dialog box
        public virtual void UpdateRow() { }
        //validate the entry in dialogbox
        public virtual bool ValidateItem(Context context, T item) { return true; }

        /// <summary>
        /// ref lets an override hand back a different Intent instance.
        /// </summary>
        public virtual void ItemToIntent(T item, ref Intent intent) { }
        public virtual T ItemFromIntent(Intent intent) { return default(T); }
    }
}
