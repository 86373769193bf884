/*
 * Keeps one shared, lazily created manager that owns the list of map overlays, loads field,
 * own-position and scouting overlays from the local SQLite database, and redraws them onto the
 * GoogleMap. Callers set Map and Context, call Initialize to build each overlay type once (guarded
 * by static flags), toggle visibility through the Show and Hide methods, then call Draw, which
 * clears the map and has each overlay add or remove itself. GPS location changes are posted to the
 * main looper to move the position overlay, and overlay selection events are re-raised through
 * OnOverlaySelected.
 */
using ZennoRio.Classes;
using ZennoRio.Overlays.Base;
using DataModel;
using Java.Lang;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;

namespace ZennoRio.Overlays
{

    public sealed class OverlayMgr
    {

        public System.EventHandler<OverlaySelectedArgs> OnOverlaySelected;
        
        private static readonly Lazy<OverlayMgr> lazy = new Lazy<OverlayMgr>(() => new OverlayMgr());
        public static OverlayMgr Instance { get { return lazy.Value; } }

        /// <summary>
        /// Private, so Instance is the only way to obtain the manager. The GPS handler subscribed
        /// here reads Context.MainLooper, so Context must be set before the first location change
        /// arrives.
        /// </summary>
        OverlayMgr()
        {
            // Initialize the List of Overlays
            OverlayList = new List<OverlayBase>();

            // USE THIS TO MOVE ANIMATION SMOOTHLY    manual add to workaround an intermittent dup issue
            GpsMgr.Instance.OnLocationChange -= this.GpsMgr_OnLocationChange;
            GpsMgr.Instance.OnLocationChange += this.GpsMgr_OnLocationChange;
        }

        #region Public Properties
        /// <summary>
        /// Reference to the Map so the Overlay know the View Obj where to draw onto
        /// </summary>
        public GoogleMap Map { get; set; }

        /// <summary>
        /// Can be Activity or Fragment -- E.g., MapFragment
        /// </summary>
        public Context Context { get; set; }

        /// <summary>
        /// Static per-type flags. Each Init method sets its flag only after overlays of that type
        /// were built, and Initialize skips a type while its flag is set. Reset, ResetFields and
        /// ResetScouting clear the flags to force a reload.
        /// </summary>
        public static bool InitizedFields { get; set; }
        public static bool InitizedPos { get; set; }
        public static bool InitizedScouting { get; set; }
        #endregion

        #region Private Properties
        /// <summary>
        /// This is a List of Overlay that needs to be drawn by the OverlayMgr when Draw() is called
        /// </summary>
        List<OverlayBase> OverlayList { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Hides every overlay before clearing the map, so the flags are already off even if Map is
        /// null and Clear throws. Overlays stay in the list, and any exception is only written to
        /// the console.
        /// </summary>
        public void ClearOverlays()
        {
            try
            {
                OverlayList.ForEach(x => x.Hide());
                Map.Clear();
            }
            catch(System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Wires the overlay's selection event into this manager so it bubbles up, and hands it the
        /// current Context, so Context should be set before overlays are added. Ids are not checked
        /// for duplicates, and every id lookup here finds only the first match.
        /// </summary>
        public void AddOverlay(OverlayBase overlay)
        {
            overlay.OnOverlaySelected += Overlay_OnOverlaySelected;
            overlay.Context = Context;
            OverlayList.Add(overlay);
        }
        public void RemoveOverlay(string id)
        {
            // The overlay's Remove runs before it is dropped from the list; an unknown id does
            // nothing.
            OverlayBase overlay = OverlayList.FirstOrDefault(x => x.Id == id);
            if (overlay != null)
            {
                overlay.Remove();
                OverlayList.Remove(overlay);
            }
        }
        public void RemoveAllOverlay(enumOverlayType type)
        {
            // Walks backwards because each removal shrinks the list. Going forward over two Field
            // overlays [A, B], removing A at index 0 shifts B to index 0 while i moves on to 1, so
            // B would be skipped.
            for(int i = OverlayList.Count() - 1 ; i >= 0; i--)
            {
                if (OverlayList[i].OverlayType == type)
                {
                    RemoveOverlay(OverlayList[i].Id);
                }
            }
        }
        public void RemoveAllOverlay()
        {
            for (int i = OverlayList.Count() - 1; i >= 0; i--)
            {
                RemoveOverlay(OverlayList[i].Id);
            }
        }

        public void ShowOverlay(string id)
        {
            OverlayBase overlay = OverlayList.FirstOrDefault(x => x.Id == id);
            if (overlay != null)
            {
                overlay.Show();
            }
        }
        public void ShowAllOverlays(enumOverlayType type)
        {
            foreach (OverlayBase o in OverlayList)
            {
                if (o.OverlayType == type)
                {
                    o.Show();
                }
            }
        }
        public void ShowAllOverlays(enumOverlayType type, string category)
        {
            foreach (OverlayBase o in OverlayList)
            {
                // The category comparison ignores case via ToLower. Overlays without a category
                // never match, and category itself must not be null.
                if (o.Category != null && o.OverlayType == type && o.Category.ToLower() == category.ToLower())
                {
                    o.Show();
                }
            }
        }
        public void ShowAllOverlays()
        {
            OverlayList.ForEach(x => x.Show());
        }
        /// <summary>
        /// Only flips the flag on each overlay; the map changes on the next Draw.
        /// </summary>
        public void ShowPins()
        {
            foreach (OverlayBase o in OverlayList)
            {
                o.ShowPins = true;
            }
        }

        public void HideOverlay(string id)
        {
            OverlayBase overlay = OverlayList.FirstOrDefault(x => x.Id == id);
            if (overlay != null)
            {
                overlay.Hide();
            }
        }
        public void HideAllOverlays(enumOverlayType type)
        {
            foreach (OverlayBase o in OverlayList)
            {
                if (o.OverlayType == type)
                {
                    o.Hide();
                }
            }
        }
        public void HideAllOverlays()
        {
            OverlayList.ForEach(x => x.Hide());
        }
        public void HidePins()
        {
            foreach (OverlayBase o in OverlayList)
            {
                o.ShowPins = false;
            }
        }

        /// <summary>
        /// An unknown id gives false, the same answer as a hidden overlay.
        /// </summary>
        public bool IsVisible(string id)
        {
            // short-circuit
            if (OverlayList == null)
                return false;

            OverlayBase overlay = OverlayList.FirstOrDefault(x => x.Id == id);
            if (overlay == null)
            {
                return false;
            }
            return overlay.IsVisible;
        }

        /// <summary>
        /// Map.Clear wipes every marker and shape, so each call rebuilds the whole map: visible
        /// overlays re-add themselves and hidden ones run Remove. Nothing happens until Map has
        /// been set.
        /// </summary>
        public void Draw()
        {

            // Short-circuit
            if (Map == null)
                return;

            // Clearing the Map will clear all of the map objects
            Map.Clear();

            foreach (OverlayBase o in OverlayList)
            {
                o.Draw(Map);
            }
        }

        /// <summary>
        /// Only clears the flags. Existing overlays stay listed until the next Initialize, where
        /// each Init method removes its type before reloading it.
        /// </summary>
        public void Reset()
        {
            InitizedFields = false;
            InitizedPos = false;
            InitizedScouting = false;
        }
        /// <summary>
        /// Remembers which field overlays were visible, reloads all fields from the database, then
        /// shows the new overlays whose ids match the remembered ones and redraws. Fields that
        /// vanished are skipped by ShowOverlay, and when none were visible Draw is not called here.
        /// </summary>
        public void ResetFields()
        {
            List<OverlayBase> overlayFound = OverlayList.FindAll(x => x.OverlayType == enumOverlayType.Field && x.IsVisible);
            InitizedFields = false;
            InitFields();
            if(overlayFound.Count == 0)
            {
                return;
            }
            foreach(OverlayBase o in overlayFound)
            {
                this.ShowOverlay(o.Id);
            }
            Draw();
        }

        
        /// <summary>
        /// Same pattern as ResetFields, for scouting overlays keyed on scouting record ids.
        /// </summary>
        public void ResetScouting()
        {
            List<OverlayBase> overlayFound = OverlayList.FindAll(x => x.OverlayType == enumOverlayType.Scouting && x.IsVisible);
            InitizedScouting = false;
            InitScouting();
            if(overlayFound.Count == 0)
            {
                return;
            }
            foreach (OverlayBase o in overlayFound)
            {
                this.ShowOverlay(o.Id);
            }
            Draw();
        }

        // Zoom to ALL Overlay's Bounds
        public void ZoomToBounds()
        {
            // Points come only from visible overlays; with none, Zoom receives an empty list and
            // the camera stays put.
            List<LatLng> rtn = new List<LatLng>();

            foreach (OverlayBase overlay in OverlayList)
            {
                // Only do this for the visible ones
                if (overlay.IsVisible)
                {
                    List<LatLng> xtn = GetBounds(overlay);
                    if (xtn.Count > 0)
                        rtn.AddRange(xtn);
                }
            }

            // Do the Zoom
            Zoom(rtn);

        }
        // Zoom to the Overlay's Bounds
        public void ZoomToBounds(string id)
        {
            // Hidden or unknown overlays, and overlays yielding no points, leave the camera
            // unchanged.
            OverlayBase item = OverlayList.FirstOrDefault(x => x.Id == id);

            // Only do this for the visible ones
            if (item == null || !item.IsVisible)
                return;

            List<LatLng> rtn = GetBounds(item);

            // Short-circuit
            if (rtn.Count == 0)
                return;
            List<LatLng> xtn = new List<LatLng>();
            xtn.AddRange(rtn);

            // Do the Zoom
            Zoom(xtn);
        }
        // Zoom to Bounds by Overlay Type
        public void ZoomToBounds(enumOverlayType type)
        {
            List<LatLng> rtn = new List<LatLng>();
            foreach (OverlayBase item in OverlayList)
            {
                if (item.OverlayType == type && item.IsVisible)
                {
                    List<LatLng> xtn = GetBounds(item);
                    if (xtn.Count > 0)
                        rtn.AddRange(xtn);
                }
            }
            Zoom(rtn);
        }

        #endregion

        #region Private Methods

        // From the OverlayBase, retrieve LatLng specific to the OverlayType
        List<LatLng> GetBounds(OverlayBase item)
        {
            // Casts by OverlayType: fields give all their outline points, position and scouting
            // overlays give one location, and other types give nothing. If an overlay's declared
            // type does not match its class, the cast throws, the catch swallows it and the list
            // comes back empty.
            List<LatLng> rtn = new List<LatLng>();
            try
            {
                switch (item.OverlayType)
                {
                    case enumOverlayType.Field:
                        rtn.AddRange(((FieldOverlay)item).Points);
                        break;
                    case enumOverlayType.MyPosition:
                        rtn.Add(((MyPosOverlay)item).Location);
                        break;
                    case enumOverlayType.Scouting:
                        rtn.Add(((ScoutingOverlay)item).Location);
                        break;
                }
            }
            catch { }
            return rtn;
        }

        // Let's zoom!
        void Zoom(List<LatLng> rtn)
        {
            // Short-circuit
            if (rtn.Count == 1)
            {
                // A single point has no extent to fit, so the camera centers on it at a fixed zoom
                // level of 19.
                Map.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(rtn[0], 19));
                return;
            }
            // With two or more points the camera fits their bounding box with 100 pixels of
            // padding on each side. An empty list falls through both branches and nothing moves.
            if (rtn.Count > 1)
            {
                // Do the Zoom here
                LatLngBounds.Builder builder = new LatLngBounds.Builder();
                CameraUpdate cameraUpdate;
                foreach (LatLng loc in rtn)
                {
                    builder.Include(loc);
                }

                cameraUpdate = CameraUpdateFactory.NewLatLngBounds(builder.Build(), 100);
                // AnimateCamera with bounds throws when the map view has not been laid out yet.
                // MoveCamera is tried next, and if it also fails the error is only logged.
                try
                {
                    Map.AnimateCamera(cameraUpdate);

                }
                catch
                {
                    // https://stackoverflow.com/questions/25623169/movecamerastateexception-when-getting-map/25769765
                    try
                    {
                        Map.MoveCamera(cameraUpdate);
                    
                    }
                    catch
                    {
                        Utility.Log("Map Camera Zoom Error");
                    }
                }
            }
        }

        /// <summary>
        /// Each visible overlay containing the tap becomes the candidate, so when several overlap,
        /// the last one in list order wins and earlier hits are left untouched. Every other overlay
        /// that is currently selected gets Select called, and then the winner gets Select once.
        /// Exceptions are written to the console.
        /// </summary>
        public void SelectOverlay(LatLng clickPos)
        {
            try
            {
                OverlayBase selectedOverlay = null; // store to check if its a different one

                // Tell all overlays your are selected here
                foreach (OverlayBase overlay in OverlayList)
                {
                    if (overlay.IsVisible && overlay.isTapOnOverlay(clickPos))
                    {
                        selectedOverlay = overlay;
                    }
                    else
                    {
                        if (overlay.IsSelected)
                            overlay.Select();
                    }
                }

                if (selectedOverlay != null)
                {
                    selectedOverlay.Select();
                }
            }
            catch(System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// We allow this to initialize every time a user navigate to the map page.
        /// Because, we want this to be refresh when the app restart.
        /// The farm header in phoenix-web is too troublesome to set, when refresh the page.
        /// </summary>    
        public void Initialize()
        {
            this.InitFields();
            this.InitMyPos();
            this.InitScouting();
        }

        #region Initialize The Overlays
        bool InitFields()
        {
            // lets not reinit
            if (InitizedFields)
                return true;

            RemoveAllOverlay(enumOverlayType.Field);

            // Initialize for the Fields from Last Use
            List<FieldPosition> lstFieldSimplePos = new List<FieldPosition>();
            // Locking the shared connection serializes this query with other code that locks the
            // same object.
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                string accountId = AccountMgr.Instance.CurrentAccountId;
                Farm farm = AccountMgr.Instance.CurrentFarm;

                // Without a current farm, a fresh random GUID is used as the farm id, so in
                // practice the query matches no stored field.
                if(farm == null)
                    farm = new Farm { id = System.Guid.NewGuid().ToString() };

                string queryStr = @"
                    SELECT p.*
                    FROM Field f
	                    JOIN FieldPosition p ON p.field_id = f.id AND p.is_deleted = 0
                    WHERE f.is_deleted = 0
	                    AND f.account_id = ?
                        AND f.farm_id = ?
                    ORDER BY f.id, p.series_id
                ";
                List<FieldPosition> fpList = SqliteDatabaseMgr.Instance.Conn.Query<FieldPosition>(queryStr, accountId, farm.id);
                // An empty result leaves lstFieldSimplePos empty, so the method returns false
                // below without setting InitizedFields, and the next Initialize retries.
                if (fpList.Count() > 0)
                {
                    lstFieldSimplePos = fpList.ToList();
                }
            }

            // short circuit
            if (lstFieldSimplePos.Count == 0)
                return false;

            // Grouping relies on the ORDER BY: rows for one field arrive together and in series_id
            // order, so a new dictionary entry starts whenever field_id changes. For example, rows
            // (F1,1),(F1,2),(F2,1) give F1 two points and F2 one. A field id reappearing after
            // another one would make Dictionary.Add throw.
            string fieldIdPrev = "";
            Dictionary<string, List<LatLng>> fieldMap = new Dictionary<string, List<LatLng>>();

            foreach (FieldPosition item in lstFieldSimplePos)
            {
                if (fieldIdPrev != item.field_id)
                {
                    fieldMap.Add(item.field_id, new List<LatLng>());
                    fieldIdPrev = item.field_id;
                }

                fieldMap[item.field_id].Add(new LatLng(item.lat, item.lon));
            }

            foreach (KeyValuePair<string, List<LatLng>> dict in fieldMap)
            {
                // One overlay per field, with the field id as the overlay id, which ResetFields
                // relies on to restore visibility.
                FieldOverlay tmp = new FieldOverlay(dict.Key, dict.Value);
                this.AddOverlay(tmp);
            }

            InitizedFields = true;
            return true;
        }

        bool InitMyPos()
        {
            // Lets not reinit
            if (InitizedPos)
                return true;

            // The old position overlay is removed first. Without a user the method then returns
            // false and leaves InitizedPos unset, so a later Initialize retries.
            RemoveAllOverlay(enumOverlayType.MyPosition);

            // Short circuit when no User
            if (AccountMgr.Instance.User == null)
                return false;

            // Add the User to Overlay
            string userId = AccountMgr.Instance.User.id;

            LatLng location;
            // With no GPS fix yet, the overlay starts at (0, 0); GpsMgr_OnLocationChange moves it
            // once a nonzero location arrives.
            if (GpsMgr.Instance.CurrentLocation != null)
            {
                location = new LatLng(GpsMgr.Instance.CurrentLocation.Latitude, GpsMgr.Instance.CurrentLocation.Longitude);
            }
            else
            {
                location = new LatLng(0, 0);
            }

            MyPosOverlay user = new MyPosOverlay(userId, location);
            this.AddOverlay(user);
            InitizedPos = true;
            return true;
        }

        bool InitScouting()
        {
            if (InitizedScouting)
                return true;

            RemoveAllOverlay(enumOverlayType.Scouting);

            List<ScoutingViewModel> lstScoutingModel = new List<ScoutingViewModel>();

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                string accountId = AccountMgr.Instance.CurrentAccountId;
                Farm farm = AccountMgr.Instance.CurrentFarm;

                if (farm == null)
                    farm = new Farm { id = System.Guid.NewGuid().ToString() };

                // Filtering on f.farm_id in WHERE drops scouting rows with no matching field,
                // because their joined farm_id is NULL, despite the LEFT JOIN. Rows come in
                // date_added order.
                string queryStr = @"
                    SELECT s.*
		                ,f.field_name as FieldName
	                    ,c.name as CategoryName
	                    ,t.typeName as TypeName
                    FROM ScoutingInfo s
	                    LEFT JOIN Field f ON f.id = s.field_id
                        LEFT JOIN Category c ON c.id = s.category_id
                        LEFT JOIN CategoryType t ON t.id = s.type_id
                    WHERE s.is_deleted = 0
                        AND s.account_id = ?
                        AND f.farm_id = ?
                    ORDER BY s.date_added
                ";

                List<ScoutingViewModel> scoutingList = SqliteDatabaseMgr.Instance.Conn.Query<ScoutingViewModel>(queryStr, accountId, farm.id);

                if (scoutingList.Count() > 0)
                {
                    lstScoutingModel = scoutingList.ToList();
                }
            }
            // short-circuit
            if (lstScoutingModel.Count == 0)
                return false;

            foreach (ScoutingViewModel item in lstScoutingModel)
            {
                ScoutingOverlay overlay = new ScoutingOverlay(item.id, new LatLng(item.latitude, item.longitude), item.CategoryName);
                this.AddOverlay(overlay);
            }
            InitizedScouting = true;
            return true;
        }

        #endregion

        #endregion

        #region Events
        private void Overlay_OnOverlaySelected(object sender, OverlaySelectedArgs e)
        {
            // Bubble the event up again
            if (OnOverlaySelected != null)
            {
                // The sender received from the overlay's event is passed on unchanged.
                OnOverlaySelected(sender, e);
            }
        }

        private void GpsMgr_OnLocationChange(object sender, OnLocationChangeArg e)
        {
            // Location events may arrive off the UI thread, and map objects must be changed on the
            // main thread, so the update is posted to Context's main looper; Context must be
            // non-null here.
            Handler mainLooper = new Handler(Context.MainLooper);
            Runnable myRunnable = new Runnable(() =>
            {
                LatLng newPos = new LatLng(0, 0);
                // A missing location or exactly (0, 0) is ignored, so this handler never pushes
                // the placeholder position as a real fix.
                if (e.Location == null || (e.Location.Latitude == 0 && e.Location.Longitude == 0))
                {
                    return;
                }
                newPos = new LatLng(e.Location.Latitude, e.Location.Longitude);

                // Only MyPosition overlays move, and no Draw is called here.
                foreach (OverlayBase o in this.OverlayList)
                {
                    switch (o.OverlayType)
                    {
                        case enumOverlayType.MyPosition:
                            ((MyPosOverlay)o).SetLocation(newPos);
                            break;
                    }
                }
            });
            mainLooper.Post(myRunnable);
        }

        #endregion

    }

}
