/*
 * Runs record screens as rows of tappable list items keyed by button number. A subclass calls
 * AddRow for each button in OnCreate, then SetId or SetValue to fill the rows. A tap on a row with
 * a pick list starts ListSelectActivity, and OnActivityResult stores the answer in ids; a tap on
 * any other row goes to OnButton. Save reads the picks back with IdOf. Answers that are neither
 * picks nor photo requests go to OnResult. The Save and Delete menu items end in Done, which sets
 * Result.Ok and finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Views;
using Android.Widget;
using ZennoRio.Classes;
using ZennoRio.GeneralControls;
using ZennoRio.Helpers;

namespace ZennoRio.MapTab
{
    /// <summary>
    /// Base of the record screens (manual job, grain tracking, scouting). Each button of the screen
    /// is a row of a ZennoRioListView whose id is the button number; a row with a pick list opens
    /// ListSelectActivity with the button as request code. Also the text prompt, the photo and the
    /// Save / Delete menu.
    /// </summary>
    public abstract class RecordActivityBase : ActivityBase
    {
        /// <summary>
        /// Rows of each list view, keyed by its resource id. The same list object is passed to
        /// SetList again whenever a row changes.
        /// </summary>
        private readonly Dictionary<int, List<ZennoRioListViewModel>> lists = new Dictionary<int, List<ZennoRioListViewModel>>();
        /// <summary>
        /// Label string of each button, used as the prompt title and in the Required message.
        /// </summary>
        private readonly Dictionary<int, int> labels = new Dictionary<int, int>();
        /// <summary>
        /// Pick-list view name of each button. A button found here makes its row open
        /// ListSelectActivity and makes its number a pick request code.
        /// </summary>
        private readonly Dictionary<int, string> pickLists = new Dictionary<int, string>();
        /// <summary>
        /// Picked id of each button. It is null when cleared and absent until first set.
        /// </summary>
        private readonly Dictionary<int, string> ids = new Dictionary<int, string>();
        private ImageView photoView;
        /// <summary>
        /// Stay -1 until SetPhotoView runs, so on screens without a photo they match no request
        /// code that StartActivityForResult was given here.
        /// </summary>
        private int photoMenu = -1, photoCamera = -1, photoGallery = -1;

        /// <summary>
        /// Bytes of the current photo: read from the stored file, or JPEG after a camera or gallery
        /// pick. SavePhoto writes them out.
        /// </summary>
        protected byte[] Photo { get; set; }
        protected bool Editing { get; set; }
        // String asking to confirm a delete; 0: the screen offers no delete.
        protected virtual int DeleteMessage { get { return 0; } }

        protected abstract void OnButton(int button);
        protected abstract void Save();
        protected virtual void Delete() { }
        protected virtual void OnResult(int requestCode, Intent data) { }
        protected virtual void PutPickExtras(int button, Intent intent) { }

        /// <summary>
        /// Adds the row of a button to the list view listId; pickList names the list view that
        /// ListSelectActivity shows for it.
        /// </summary>
        protected void AddRow(int listId, Enum button, int label, string pickList = null)
        {
            // The enum value becomes the row id and request code. Button numbers must therefore be
            // unique across all lists of a screen and must differ from its photo codes.
            int b = Convert.ToInt32(button);
            // The first row of a list view also sets the view up: expanded, with one click handler
            // that turns the row id back into the button number.
            if (!lists.ContainsKey(listId))
            {
                lists[listId] = new List<ZennoRioListViewModel>();
                var view = FindViewById<ZennoRioListView>(listId);
                view.IsExpanded = true;
                view.OnClick += (sender, e) => RowClick(int.Parse(e.Item.id));
            }

            labels[b] = label;
            if (pickList != null)
                pickLists[b] = pickList;

            // Rows start empty. SetList is given the whole list again after each added row.
            lists[listId].Add(new ZennoRioListViewModel { id = b.ToString(), Description = Resources.GetString(label), Value = string.Empty, Icon = 0 });
            FindViewById<ZennoRioListView>(listId).SetList(lists[listId]);
        }

        protected void SetValue(Enum button, string value)
        {
            SetValue(Convert.ToInt32(button), value);
        }

        private void SetValue(int button, string value)
        {
            // Every list is searched, so an unknown button changes nothing.
            foreach (var list in lists)
            {
                var row = list.Value.FirstOrDefault(r => r.id == button.ToString());
                if (row == null)
                    continue;

                // A null value shows as an empty row value.
                row.Value = value ?? string.Empty;
                FindViewById<ZennoRioListView>(list.Key).SetList(list.Value);
            }
        }

        protected string ValueOf(Enum button)
        {
            string b = Convert.ToInt32(button).ToString();
            // First throws when the button has no row.
            return lists.Values.SelectMany(l => l).First(r => r.id == b).Value;
        }

        /// <summary>
        /// Keeps the id of a pick-list row and shows its name, or the name given.
        /// </summary>
        protected void SetId(Enum button, string id, string name = null)
        {
            int b = Convert.ToInt32(button);
            // An empty id is stored as null so that IdOf and Required treat it as no pick.
            ids[b] = string.IsNullOrEmpty(id) ? null : id;
            // Without a given name, the row shows what NameOf finds for the id in the button's
            // pick list. pickLists[b] throws for a button added without a pick list, so SetId
            // needs a pick row added earlier.
            SetValue(b, name ?? ListSelectActivity.NameOf(this, pickLists[b], id));
        }

        protected string IdOf(Enum button)
        {
            string id;
            // Unset and cleared buttons both give null.
            return ids.TryGetValue(Convert.ToInt32(button), out id) ? id : null;
        }

        /// <summary>
        /// False, with a message naming the first row, when a required pick is empty.
        /// </summary>
        protected bool Required(params Enum[] buttons)
        {
            foreach (Enum button in buttons)
            {
                if (IdOf(button) != null)
                    continue;

                // The message gets the label of the empty row as its argument.
                new MessageBox(this).Info(Resource.String.oops_empty_entry, labels[Convert.ToInt32(button)]);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks for the text of a row; OK shows it in the row and hands it to done.
        /// </summary>
        protected void Prompt(int button, string value, Action<string> done)
        {
            var txt = new EditText(this) { Id = Resource.Id.txtValue, Text = value ?? string.Empty };
            var dlg = new AlertDialog.Builder(this);
            dlg.SetTitle(Resources.GetString(labels[button]));
            dlg.SetView(txt);
            dlg.SetPositiveButton(Resources.GetString(Resource.String.ok), (sender, e) =>
            {
                // The row shows the raw text before done runs, so done can overwrite it, as the
                // manual job's area does with its units.
                SetValue(button, txt.Text);
                done(txt.Text);
            });
            // Cancel leaves both the row and the record unchanged.
            dlg.SetNegativeButton(Resources.GetString(Resource.String.cancel), (sender, e) => { });
            dlg.Create().Show();
        }

        /// <summary>
        /// Tapping the image opens ScoutingImageMenuActivity; its Camera or Gallery answer starts
        /// the camera or the picture chooser with the given request codes.
        /// </summary>
        protected void SetPhotoView(int viewId, Enum menu, Enum camera, Enum gallery)
        {
            // The screen's own enum supplies these request codes, so they must not equal any of
            // its row buttons.
            photoMenu = Convert.ToInt32(menu);
            photoCamera = Convert.ToInt32(camera);
            photoGallery = Convert.ToInt32(gallery);
            photoView = FindViewById<ImageView>(viewId);
            photoView.Click += (sender, e) => StartActivityForResult(new Intent(this, typeof(ScoutingImageMenuActivity)), photoMenu);
        }

        protected void LoadPhoto(string path)
        {
            // Without a stored image, Photo stays null and the view keeps what it shows.
            if (!Utility.ImageExists(path))
                return;

            Photo = Utility.ReadImageFile(path);
            photoView.SetImageBitmap(BitmapFactory.DecodeByteArray(Photo, 0, Photo.Length));
        }

        protected void SavePhoto(string path)
        {
            // With no photo, no file is written, so an existing file is left in place.
            if (Photo != null)
                Utility.WriteImageFile(Photo, path);
        }

        private void ShowPhoto(Bitmap bitmap)
        {
            if (bitmap == null)
                return;

            // The bitmap is compressed to JPEG at quality 90, so Photo holds file bytes that
            // SavePhoto can write and LoadPhoto can decode.
            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
                Photo = stream.ToArray();
            }
            photoView.SetImageBitmap(bitmap);
        }

        private void PhotoMenuResult(Intent data)
        {
            // The menu answers with a Button extra. Its default of -1 matches no case, so nothing
            // happens.
            switch ((enumScoutingImageMenuButtons)data.GetIntExtra("Button", -1))
            {
                case enumScoutingImageMenuButtons.Camera:
                    // When no app can take pictures, nothing is started.
                    if (ImageUtility.IsThereAnAppToTakePictures(PackageManager))
                        StartActivityForResult(new Intent(MediaStore.ActionImageCapture), photoCamera);
                    break;
                case enumScoutingImageMenuButtons.Gallery:
                    var intent = new Intent();
                    intent.SetType("image/*");
                    intent.SetAction(Intent.ActionGetContent);
                    // The chooser offers any app that returns an image. Its answer arrives with
                    // the gallery request code.
                    StartActivityForResult(Intent.CreateChooser(intent, Resources.GetString(Resource.String.select_picture)), photoGallery);
                    break;
            }
        }

        private void RowClick(int button)
        {
            if (!pickLists.ContainsKey(button))
            {
                OnButton(button);
                return;
            }

            var intent = new Intent(this, typeof(ListSelectActivity));
            intent.PutExtra("List", pickLists[button]);
            // The current pick is sent along; it is null when none is set.
            intent.PutExtra("Id", ids.ContainsKey(button) ? ids[button] : null);
            // Subclasses can add their own extras before the list opens.
            PutPickExtras(button, intent);
            StartActivityForResult(intent, button);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Cancelled pickers and empty answers leave the record unchanged.
            if (resultCode != Result.Ok || data == null)
                return;

            if (pickLists.ContainsKey(requestCode))
            {
                // The id is stored as sent, and the Name extra is shown directly, with no NameOf
                // lookup.
                ids[requestCode] = data.GetStringExtra("Id");
                SetValue(requestCode, data.GetStringExtra("Name"));
            }
            else if (requestCode == photoMenu)
                PhotoMenuResult(data);
            else if (requestCode == photoCamera)
                ShowPhoto((Bitmap)data.Extras.Get("data"));
            else if (requestCode == photoGallery)
                ShowPhoto(ImageUtility.ScaleDownBitmap(ImageUtility.GetImageBitmap(ContentResolver, data.Data), 1024, true));
            else
                OnResult(requestCode, data);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            menu.Add(0, Resource.Id.mnuSave, 1, Resources.GetString(Resource.String.save)).SetShowAsAction(ShowAsAction.Always);
            // Delete appears only for a stored record on a screen with a DeleteMessage. Subclasses
            // set Editing in OnCreate, before the menu is built.
            if (Editing && DeleteMessage != 0)
                menu.Add(0, Resource.Id.mnuDelete, 2, Resources.GetString(Resource.String.delete));

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Save decides itself whether to call Done, so a failed Required check keeps the
                // screen open.
                case Resource.Id.mnuSave:
                    Save();
                    return true;
                case Resource.Id.mnuDelete:
                    var dlg = new AlertDialog.Builder(this);
                    dlg.SetMessage(Resources.GetString(DeleteMessage));
                    dlg.SetPositiveButton(Resources.GetString(Resource.String.yes), (sender, e) =>
                    {
                        // Delete runs before Done, so the caller gets Result.Ok after the record
                        // has been changed.
                        Delete();
                        Done();
                    });
                    dlg.SetNegativeButton(Resources.GetString(Resource.String.no), (sender, e) => { });
                    dlg.Create().Show();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected void Done()
        {
            SetResult(Result.Ok);
            Finish();
        }
    }
}
