/*
 * Caches job, scouting and inbox data in static collections and keeps a per-field timeline of
 * history entries. Each job summary (HistoryDetails) or scouting record (ScoutDetail) is wrapped
 * in a FieldActHistoryEntry or FieldScoutHistoryEntry. FieldHistoryMgr files it under its field id
 * in a SortedList keyed by FieldEntryTimestamp, newest first, and also in a flat lookup by entry
 * id. Each insert first removes any entry with the same id from that field's timeline, then raises
 * the static OnFieldHistoryChanged event after the lock is released. DataCacheMgr.Clear empties
 * the caches under the same lock objects the writers use: FieldHistMgr for the history manager and
 * InboxSyncObj for messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using Android.Views;
using Android.App;
using Android.Content;
using Android.OS;

using Android.Support.V4.View;
using Android.Graphics;
using DataModel;
using JobStatus = DataModel.Job.JobStatus;
using ZennoRio.GPS;
using ZennoRio.Overlays;
using ZennoRio.Overlays.Base;
using Android.Graphics.Drawables;

namespace ZennoRio
{
	// This is a small class that simply holds some detail about a job. After receiving a
	// collection (list) of jobs, the first thing we do right away in the part of the code that
	// performs the rest service request is to convert the Job List into a List of these HistoryDetail objects
	// and then store a small map that will allow us to locate where in that History list of details each
	// job is. 

	public class HistoryDetails
	{
		/// <summary>
		/// For any job that is not Manual, this becomes the timeline time, converted with
		/// ToLocalTime in FieldActHistoryEntry.
		/// </summary>
		public DateTime 		 _dateAdded;
		public string 			 _activity = "Unknown Activity";
		public string 			 _field = "Unknown Field";
		public string 			 _crop = "Unknown Crop";
        public double 			 _area = 0;
		public string            _id = "";
        public string            _fieldID = "";
		public int 	             sync_status = 0;
        public Job.JobType       _jobType;
        public JobStatus         _jobStatus;
        /// <summary>
        /// For Manual jobs this is the timeline time instead of _dateAdded; when null,
        /// GetValueOrDefault yields DateTime.MinValue, so the entry sorts as the oldest in its
        /// field.
        /// </summary>
        public DateTime?         dueDate;

        /// <summary>
        /// Adds one session's area to the running total, e.g. 2.5 then 1.25 gives 3.75; nothing
        /// guards against negative input.
        /// </summary>
        public void IncreaseArea(double sessionArea)
        {
            _area += sessionArea;
        }
    }

	public static class DataCacheMgr
	{
		private static Dictionary<string,int>   _dictHistoryDetails = new Dictionary<string,int>();  // map of job id to index		

		public static Dictionary<string,int> DictHistoryDetails { get{return _dictHistoryDetails;} set{_dictHistoryDetails = value;} }
		

		/// <summary>
		/// Starts out null and is set back to null by Clear, so readers must null-check before use.
		/// </summary>
		private static List<HistoryDetails>     _historyDetails = null;

		public static List<HistoryDetails> HistoryDetails { get{return _historyDetails;} set{_historyDetails = value;} }


        private static FieldHistoryMgr _fieldHistMgr = new FieldHistoryMgr();

        public static FieldHistoryMgr FieldHistMgr { get { return _fieldHistMgr; } set { _fieldHistMgr = value; } }
        

		private static Dictionary<string,int>   _dictManHistoryDetails = new Dictionary<string,int>();  		

		public static Dictionary<string,int> DictManHistoryDetails { get{return _dictManHistoryDetails;} set{_dictManHistoryDetails = value;} }

		private static List<HistoryDetails>     _manHistoryDetails = null;

		public static List<HistoryDetails> ManHistoryDetails { get{return _manHistoryDetails;} set{_manHistoryDetails = value;} }


		private static Dictionary<string,int>   _dictGpsHistoryDetails = new Dictionary<string,int>();  		

		public static Dictionary<string,int> DictGpsHistoryDetails { get{return _dictGpsHistoryDetails;} set{_dictGpsHistoryDetails = value;} }

		private static List<HistoryDetails>     _gpsHistoryDetails = null;

		public static List<HistoryDetails> GpsHistoryDetails { get{ return _gpsHistoryDetails;} set { _gpsHistoryDetails = value; } }

        /// <summary>
        /// DictMessages and DictArchivedMessages have no lock of their own; Clear takes this one
        /// before emptying them.
        /// </summary>
        public static object InboxSyncObj = new Object();  // this object should be locked any time messages are being added or removed from the list.
        private static Dictionary<string, InboxMsg> _dictMessages = new Dictionary<string, InboxMsg>();

        public static Dictionary<string, InboxMsg> DictMessages { get { return _dictMessages; } set { _dictMessages = value; } }

        private static Dictionary<string, InboxMsg> _dictArchivedMessages = new Dictionary<string, InboxMsg>();

        public static Dictionary<string, InboxMsg> DictArchivedMessages { get { return _dictArchivedMessages; } set { _dictArchivedMessages = value; } }  

        /// <summary>
        /// Takes its three locks one after another rather than nested, so no section is held while
        /// waiting for the next.
        /// </summary>
        public static void Clear()
        {
            // Locks the map instance that is current at call time; because the property has a
            // setter, code that swaps the map locks a different object.
            lock (DictHistoryDetails)
            {
                _dictHistoryDetails.Clear();
                // Because the field is nulled here, the HistoryDetails check further down sees
                // null, so the old list is dropped rather than emptied, and any other reference to
                // it keeps its items.
                _historyDetails = null;

                if (ManHistoryDetails != null)
                    ManHistoryDetails.Clear();

                if (GpsHistoryDetails != null)
                    GpsHistoryDetails.Clear();

                if (HistoryDetails != null)
                    HistoryDetails.Clear();
            }           
            
            // Same object that ProcessNewScoutHistoryEntry and ProcessNewFieldHistoryEntry lock,
            // so clearing cannot interleave with an insert unless FieldHistMgr has been replaced
            // in between.
            lock (FieldHistMgr)
            {
                FieldHistMgr.Clear();                
            }

            lock (InboxSyncObj)
            {
                DictArchivedMessages.Clear();
                DictMessages.Clear();
            }
        }

        public static List<string> Countries = new List<string>();
        public static List<string> BizCats = new List<string>();
        public static List<string> UserTypes = new List<string>();
	}

    /// <summary>
    /// Pairs an account invite with its archivable message record for the message dictionaries in
    /// DataCacheMgr.
    /// </summary>
    public class InboxMsg
    {
        public InboxMsg(AccountInvite _ai, ArchivableMessage _msgArch)
        {
            ai = _ai;
            msgArch = _msgArch;
        }

        public AccountInvite ai;
        public ArchivableMessage msgArch;
    }

    public class OperatorDetails
    {
        public string _id = "";
        public string _name = "";
    }

    public class ScoutDetail
    {
        /// <summary>
        /// The parameter order is fieldName then fieldID, the reverse of FieldHistoryEntry's (id,
        /// field_id, field, lastMod); swapping them silently mixes up the name and the key.
        /// </summary>
        public ScoutDetail(string id, 
                           string cat, 
                           string catType, 
                           string severity, 
                           DateTime added, 
                           string fieldName, 
                           string fieldID)
        {
            ID = id;
            Cat = cat;
            CatType = catType;
            Severity = severity;
            Date_added = added;
            FieldID = fieldID;
            FieldName = fieldName;
        }
        
        public DateTime Date_added;
        public string ID = "";
        public string Cat = "";
        public string CatType = "";
        public string Severity = "";
        public string FieldName = "";
        public string FieldID = "";
    }    

    /// <summary>
    /// Sort key for a field timeline: timestamp first, then ID as a tie-breaker, so two entries at
    /// the same instant can coexist.
    /// </summary>
    public class FieldEntryTimestamp : IComparable
    {
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        private string _id;
        private DateTime _timeStamp;

        public FieldEntryTimestamp(string id, DateTime timeStamp)
        {
            _id = id;
            _timeStamp = timeStamp;
        }

        #region IComparable Members
        /// <summary>
        /// The arguments are compared in reverse order (other versus this), so newer sorts first: A
        /// at 10:00 against B at 09:00 gives 09:00.CompareTo(10:00) = -1, and A comes first. When
        /// the times are equal, IDs compare ascending. A key with the same time and the same ID
        /// counts as equal, so SortedList.Add throws on it. Null or any other type raises
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            FieldEntryTimestamp comparaTo = obj as FieldEntryTimestamp;
            if (comparaTo == null)
                throw new ArgumentException("object is not a OrthoTileTimestamp");
            int result = (comparaTo).TimeStamp.CompareTo(this.TimeStamp);
            return (result != 0) ? result : this.ID.CompareTo(comparaTo.ID);
        }
        #endregion

        public override int GetHashCode()
        {
            return this.TimeStamp.GetHashCode() ^ this.ID.GetHashCode();
        }
    }

    /// <summary>
    /// Base class for one row of a field timeline; LastMod is the time that goes into the
    /// FieldEntryTimestamp key.
    /// </summary>
    public class FieldHistoryEntry
    {
        public string FieldID
        {
            get { return fieldID; }
            set { fieldID = value; }
        }

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public DateTime LastMod
        {
            get { return lastMod; }
            set { lastMod = value; }
        }

        private string fieldID = "";
        private string _id = "";
        
        public string Field = "Unknown Field";
        private DateTime lastMod;

        public FieldHistoryEntry(string id, string field_id, string field, DateTime lastMod)
        {
            Field = field;
            LastMod = lastMod;
            ID = id;
            FieldID = field_id;
        }
    }

    public class FieldActHistoryEntry : FieldHistoryEntry 
    {
        /// <summary>
        /// Manual jobs are timed by due date and all others by date added, both converted to local
        /// time: a Manual job with a 2-hour-old due date sorts by that due date, not by when it was
        /// added.
        /// </summary>
        public FieldActHistoryEntry(HistoryDetails HistDetail)
            : base(HistDetail._id, HistDetail._fieldID, HistDetail._field, HistDetail._jobType == Job.JobType.Manual ? HistDetail.dueDate.GetValueOrDefault().ToLocalTime() : HistDetail._dateAdded.ToLocalTime())
        {
            Activity = HistDetail._activity;
            Crop = HistDetail._crop;
            Area = HistDetail._area;
            dueDate = HistDetail.dueDate;
            jobStatus = HistDetail._jobStatus;
            jobType = HistDetail._jobType;

        }
        public string Activity = "Unknown Activity";
        public string Crop = "Unknown Crop";
        public double Area = 0;
        public Nullable<DateTime> dueDate;
        public JobStatus jobStatus;
        public Job.JobType jobType;
    }

    public class FieldScoutHistoryEntry : FieldHistoryEntry
    {
        /// <summary>
        /// Date_added is passed through as is, without the ToLocalTime conversion that job entries
        /// get.
        /// </summary>
        public FieldScoutHistoryEntry(ScoutDetail scoutDetail)
            : base(scoutDetail.ID, scoutDetail.FieldID, scoutDetail.FieldName, scoutDetail.Date_added)
        {
            Cat = scoutDetail.Cat;
            CatType = scoutDetail.CatType;
            Severity = scoutDetail.Severity;
        }

        public string Cat = "";
        public string CatType = "";
        public string Severity = "";
    }

    public class FieldHistoryMgr
    {
        /// <summary>
        /// Field id mapped to that field's timeline, newest first.
        /// </summary>
        public Dictionary<string, SortedList<FieldEntryTimestamp, FieldHistoryEntry>> FieldHistoryLookup
        {
            get { return _fieldHistoryLookup; }
            set { _fieldHistoryLookup = value; }
        }

        /// <summary>
        /// Entry id mapped to the entry, across all fields; one entry per id.
        /// </summary>
        public Dictionary<string, FieldHistoryEntry> FieldEntryLookup
        {
            get { return fieldEntryLookup; }
            set { fieldEntryLookup = value; }
        }


        private Dictionary<string, SortedList<FieldEntryTimestamp, FieldHistoryEntry>> _fieldHistoryLookup = new Dictionary<string, SortedList<FieldEntryTimestamp, FieldHistoryEntry>>();
        private Dictionary<string, FieldHistoryEntry> fieldEntryLookup = new Dictionary<string, FieldHistoryEntry>();
        public delegate void FieldHistoryChanged(string fieldID, string ID);
        /// <summary>
        /// Static, so every FieldHistoryMgr instance raises the same event; handlers receive the
        /// field id and the entry id.
        /// </summary>
        public static event FieldHistoryChanged OnFieldHistoryChanged;

        #region Scouting Methods

        /// <summary>
        /// Entries are processed in array order, and each one raises its own change event.
        /// </summary>
        public void ProcessNewScoutingEntries(ScoutDetail[] scoutDetails)
        {
            foreach (ScoutDetail o in scoutDetails)
                ProcessNewScoutHistoryEntry(o);
        }

        /// <summary>
        /// Upserts one scouting entry. A new field gets a fresh timeline. For a known field, the
        /// old key with the same ID is found and removed before re-adding, because the key holds
        /// the old timestamp and a changed time would otherwise leave a duplicate row.
        /// </summary>
        private void ProcessNewScoutHistoryEntry(ScoutDetail scoutDetail)
        {
            FieldHistoryEntry entry = new FieldScoutHistoryEntry(scoutDetail);
            // Locks the instance held by DataCacheMgr, not this, which is the same object only
            // when this manager is DataCacheMgr.FieldHistMgr.
            lock (DataCacheMgr.FieldHistMgr)
            {                
                SortedList<FieldEntryTimestamp, FieldHistoryEntry> fieldHistory;
                if (!FieldHistoryLookup.ContainsKey(entry.FieldID))
                {
                    fieldHistory = new SortedList<FieldEntryTimestamp, FieldHistoryEntry>();                    
                    fieldHistory.Add(new FieldEntryTimestamp(entry.ID, entry.LastMod), entry);                    
                    FieldHistoryLookup.Add(entry.FieldID, fieldHistory);
                    // The id can already be present from another field; it is removed here so Add
                    // does not throw, but the other field's timeline still holds its old entry.
                    if (FieldEntryLookup.ContainsKey(entry.ID) == true)
                        FieldEntryLookup.Remove(entry.ID);
                    FieldEntryLookup.Add(entry.ID, entry);
                }
                else
                {
                    fieldHistory = FieldHistoryLookup[entry.FieldID];
                    FieldEntryTimestamp ts = FindFieldEntryTimestamp(fieldHistory, entry.ID);
                    if (ts != null && fieldHistory.ContainsKey(ts) == true)
                    {
                        fieldHistory.Remove(ts);
                        FieldEntryLookup.Remove(entry.ID);
                    }                    
                    fieldHistory.Add(new FieldEntryTimestamp(entry.ID, entry.LastMod), entry);                    
                    // Indexer assignment rather than Add, so an id present in FieldEntryLookup but
                    // missing from this timeline is overwritten instead of throwing.
                    FieldEntryLookup[entry.ID] = entry;
                }
            }

            // Raised after the lock is released, so handlers that read the manager under the same
            // lock do not run while this thread holds it.
            SendFieldHistoryChanged(entry.FieldID, entry.ID);
        }

        #endregion

        #region Field Activity Methods


        public void ProcessNewFieldEntries(HistoryDetails[] histDetails)
        {
            foreach (HistoryDetails o in histDetails)
                ProcessNewFieldHistoryEntry(o);
        }        

        /// <summary>
        /// Same upsert steps as ProcessNewScoutHistoryEntry, but it wraps a job's HistoryDetails.
        /// </summary>
        private void ProcessNewFieldHistoryEntry(HistoryDetails HistDetail)
        {
            FieldHistoryEntry entry = new FieldActHistoryEntry(HistDetail);
            lock (DataCacheMgr.FieldHistMgr)
            {                
                SortedList<FieldEntryTimestamp, FieldHistoryEntry> fieldHistory;
                if (!FieldHistoryLookup.ContainsKey(entry.FieldID))
                {
                    fieldHistory = new SortedList<FieldEntryTimestamp, FieldHistoryEntry>();                    
                    fieldHistory.Add(new FieldEntryTimestamp(entry.ID, entry.LastMod), entry);                    
                    FieldHistoryLookup.Add(entry.FieldID, fieldHistory);
                    if (FieldEntryLookup.ContainsKey(entry.ID) == true)
                        FieldEntryLookup.Remove(entry.ID);
                    FieldEntryLookup.Add(entry.ID, entry);
                }
                else
                {
                    fieldHistory = FieldHistoryLookup[entry.FieldID];
                    FieldEntryTimestamp ts = FindFieldEntryTimestamp(fieldHistory, entry.ID);
                    if (ts != null && fieldHistory.ContainsKey(ts) == true)
                    {
                        fieldHistory.Remove(ts);
                        FieldEntryLookup.Remove(entry.ID);
                    }                    
                    fieldHistory.Add(new FieldEntryTimestamp(entry.ID, entry.LastMod), entry);                    
                    FieldEntryLookup[entry.ID] = entry;
                }
            }

            SendFieldHistoryChanged(entry.FieldID, entry.ID);
        }

        #endregion

        /// <summary>
        /// Does nothing when no handler is subscribed; handlers run synchronously on the caller's
        /// thread.
        /// </summary>
        public static void SendFieldHistoryChanged(string fieldID, string ID)
        {
            if (OnFieldHistoryChanged != null)
                OnFieldHistoryChanged(fieldID, ID);
        }

        /// <summary>
        /// Linear scan over the keys, because the key's timestamp is not known from the id alone;
        /// returns the first match or null.
        /// </summary>
        public FieldEntryTimestamp FindFieldEntryTimestamp(SortedList<FieldEntryTimestamp, FieldHistoryEntry> sortedList, string id)
        {
            foreach (FieldEntryTimestamp ts in sortedList.Keys)
            {
                if (ts.ID == id)
                    return ts;
            }

            return null;
        }

        public void RemoveFieldHistoryEntry(Job removeJob)
        {            
            // The key is found by ID with a linear scan, because the stored time is the date
            // added or due date. Throws if field_id has no
            // history list.
            SortedList<FieldEntryTimestamp, FieldHistoryEntry> fieldHistory = this.FieldHistoryLookup[removeJob.field_id];
            FieldEntryTimestamp ts = FindFieldEntryTimestamp(fieldHistory, removeJob.id);
            if (ts != null)
                fieldHistory.Remove(ts);
            // Dictionary.Remove returns false for an absent id rather than throwing; this method
            // takes no lock and raises no change event.
            this.FieldEntryLookup.Remove(removeJob.id);
        }

        /// <summary>
        /// Takes no lock itself; DataCacheMgr.Clear calls it while holding FieldHistMgr.
        /// </summary>
        public void Clear()
        {
            this.FieldHistoryLookup.Clear();
            this.FieldEntryLookup.Clear();
        }
    }    
}
