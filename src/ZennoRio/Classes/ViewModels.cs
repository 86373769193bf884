using SQLite;

using DataModel;

namespace ZennoRio.Classes
{
	/// <summary>
	/// A job row of the manual job list, with the names its query joins in (ManualJobListView).
	/// </summary>
	public class JobViewModel : Job
	{
		public string ActivityName { get; set; }
		public string CropName { get; set; }

		[Ignore]
		public string StatusName
		{
			get { return status == (int)JobStatus.Completed ? "Completed" : "Not Completed"; }
		}
	}

	/// <summary>A grain ticket row with its joined names (GrainTrackingListView).</summary>
	public class GrainTrackingViewModel : GrainTracking
	{
		public string FieldName { get; set; }
		public string OperatorName { get; set; }
		public string VehicleName { get; set; }
	}

	/// <summary>A scouting entry with its category's name (OverlayMgr.InitScouting).</summary>
	public class ScoutingViewModel : ScoutingInfo
	{
		public string CategoryName { get; set; }
	}

	/// <summary>
	/// An account the user can reach: LinkGroup 0 is the account itself, 1 a linked one
	/// (AccountListView).
	/// </summary>
	public class LinkedAccount : AccountAccess
	{
		public string AccountName { get; set; }
		public int LinkGroup { get; set; }
		public string TypeName { get; set; }
	}

	/// <summary>A job or scouting row of one field (FieldJobsListView); Type 0 job, 1 prescription, 2 scouting.</summary>
	public class FieldJobsViewModel : BaseEntity
	{
		public int Type { get; set; }
		public string Title1 { get; set; }
		public string Title2 { get; set; }
		public string Title3 { get; set; }
		public string Title4 { get; set; }
		public int Status { get; set; }
		public double Area { get; set; }
	}

	/// <summary>An entry of a fixed pick list: an id and its display name.</summary>
	public class ScoutingSeverityModel : BaseEntity
	{
		public string name { get; set; }

		public ScoutingSeverityModel() { }

		public ScoutingSeverityModel(string id, string name)
		{
			this.id = id;
			this.name = name;
		}
	}

	public class JobStatusModel : BaseEntity
	{
		public string name { get; set; }

		public JobStatusModel() { }

		public JobStatusModel(string id, string name)
		{
			this.id = id;
			this.name = name;
		}
	}

	public class EstimatedWeightModel : BaseEntity
	{
		public string name { get; set; }

		public EstimatedWeightModel() { }

		public EstimatedWeightModel(string id, string name)
		{
			this.id = id;
			this.name = name;
		}
	}

	/// <summary>A row of a ZennoRioListView, shown under its Group.</summary>
	public class ZennoRioListViewModel : BaseEntity
	{
		public string Description { get; set; }
		public string Value { get; set; }
		public int Icon { get; set; }
		public string Group { get; set; }

		public ZennoRioListViewModel() { }

		public ZennoRioListViewModel(string description, string value, int icon)
		{
			Description = description;
			Value = value;
			Icon = icon;
		}
	}
}
