/*
 * Lists crops from the local database, optionally narrowed to those used by current-year jobs.
 * Initialize stores the filter flag before loading, because GetDatabaseInfo reads it, and then
 * hands the list to a CropListAdapter. The add, edit and remove overrides do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using ZennoRio.SetupTab;
using ZennoRio.GeneralControls.Base;

using DataModel;

/// <summary>
/// Class provide custom list
/// </summary>
namespace ZennoRio
{
  public class CropListView : ListViewBase<Crop>
  {
    private bool onlyJobCrops = false;

    public CropListView(Context context)
      : base(context)
    {
    }

    public CropListView(Context context, IAttributeSet attrs)
      : base(context, attrs)
    {
    }

    public CropListView(Context context, IAttributeSet attrs, int defStyle)
      : base(context, attrs, defStyle)
    {
    }

    /// <summary>
    /// Create an instance of the Crop View
    /// </summary>
    /// <param name="onlyJobCrops"></param>
    public void Initialize(bool onlyJobCrops = false) 
    {
      this.onlyJobCrops = onlyJobCrops;

      List<Crop> _list = GetDatabaseInfo();
      SetMyAdapter(new CropListAdapter(context, _list, Resource.Layout.CropRowView));    
    }

    /// <summary>
    /// Get Crop information from the local database.
    /// </summary>
    /// <returns>List of Crops</returns>
    protected override List<Crop> GetDatabaseInfo()
    {

      List<Crop> _objlist = new List<Crop>();
      
      lock (SqliteDatabaseMgr.Instance.Conn)
      {
        List<string> cropList = new List<string>();

        if (this.onlyJobCrops)
        {
          // Job seasons are matched against the current UTC calendar year.
          int year = System.DateTime.UtcNow.Year;

          // Collects the distinct crop ids of non-deleted jobs in this season that carry the fixed
          // activity id.
          var jobList = 
            (from x in SqliteDatabaseMgr.Instance.Conn.Table<Job>() 
            where x.is_deleted == false            
            && x.season == year
            && x.activity_id == "b22681e3-382d-44ec-876e-fdcf85033c22"
            select x.crop_id).Distinct();           
         
          if(jobList != null && jobList.Any())
          {
            cropList = jobList.ToList();
          }
        }

        var objTable = SqliteDatabaseMgr.Instance.Conn.Table<Crop>().Where(z => z.is_deleted == false).OrderBy(y => y.name);

        // Filtering applies only when the jobs gave crop ids. The name-ordered crop table is
        // loaded into memory and then kept only where its id is in that list, which keeps the name
        // order.
        if(cropList.Any() && objTable.Any())
        {
          var filteredList = objTable.ToList().Where(x => cropList.Contains(x.id));

          // If no crop matches the job ids, the code falls through and returns every non-deleted
          // crop, the same as with the filter off.
          if(filteredList.Any())
          {
            return filteredList.ToList();
          }
        }        

        if (objTable.Count() > 0)
        {
          _objlist = objTable.ToList();
        }       
      }

      return _objlist;
    }

    public override void Add()
    {
    }

    public override void Remove(Crop item)
    {
    }

    public override void Edit(Crop item)
    {
    }

    public override void AddComplete(Crop ide)
    {
    }

    public override void RemoveComplete(Crop ide)
    {
    }

    public override void EditComplete(Crop ide)
    {
    }
  }
}
