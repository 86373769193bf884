/*
 * Describes a map layer that sits under a grower, a farm and a field. Each layer carries a display
 * name, an index, a file name, a season and a latitude/longitude bounding box, along with a source
 * link, a timestamp, a layer type and an optional area. It supplies insert and update SQL for
 * pct.tblPctLayer and a reader constructor that calls Hydrate.
 */
using System;
using System.Data.SqlClient;
using SQLite;
using Common.Misc;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name = "PctLayer", Namespace = "https://zennorio.com/v1/PctLayer")]
	public class PctLayer : BaseEntity, IPctLayerV1
	{
		#region [ SQL Code ]
		#region Sync
		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// The insert lists no columns, so these 21 values must follow the table's column
				// order exactly; adding a table column breaks this insert.
				return @"
					INSERT INTO pct.tblPctLayer VALUES (
						@id, getdate(), 0, getdate(), 0, @account_id, @grower_id, @farm_id, @field_id, @name, @layer_index, @filename, @season, @min_lat, @max_lat, @min_lon, @max_lon, @SourceURL, @TimeStamp, @layertype_id, @area
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				// The update sets every property column by id; the parameter names must match the
				// property names that callers bind.
				return @"
					UPDATE pct.tblPctLayer
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[account_id] = @account_id
						,[grower_id] = @grower_id
						,[farm_id] = @farm_id
						,[field_id] = @field_id
						,[name] = @name
						,[layer_index] = @layer_index
						,[filename] = @filename
						,[season] = @season
						,[min_lat] = @min_lat
						,[max_lat] = @max_lat
						,[min_lon] = @min_lon
						,[max_lon] = @max_lon
						,[SourceURL] = @SourceURL
						,[TimeStamp] = @TimeStamp
						,[layertype_id] = @layertype_id
						,[area] = @area
					WHERE id = @id";
			}
		}
		#endregion
		#endregion

		[DataMember]
		public string grower_id
		{
			get;
			set;
		}

		[DataMember]
		public string farm_id
		{
			get;
			set;
		}

		[DataMember]
		public string field_id
		{
			get;
			set;
		}

		[DataMember]
		public string name
		{
			get;
			set;
		}

		[DataMember]
		public int layer_index
		{
			get;
			set;
		}

		[DataMember]
		public string filename
		{
			get;
			set;
		}

		/// <summary>
		/// The season is text here, whereas Task and MachineLogMetadata hold an int season.
		/// </summary>
		[DataMember]
		public string season
		{
			get;
			set;
		}

		/// <summary>
		/// These four floats form the bounding box; the min values are read independently of the
		/// max values, so nothing here checks that min is at most max.
		/// </summary>
		[DataMember]
		public float min_lat
		{
			get;
			set;
		}

		[DataMember]
		public float max_lat
		{
			get;
			set;
		}

		[DataMember]
		public float min_lon
		{
			get;
			set;
		}

		[DataMember]
		public float max_lon
		{
			get;
			set;
		}

		[DataMember]
		public string SourceURL
		{
			get;
			set;
		}

		[DataMember]
		public System.DateTime TimeStamp
		{
			get;
			set;
		}

		[DataMember]
		public string layertype_id
		{
			get;
			set;
		}

		/// <summary>
		/// Only area is nullable, so it can record that no area was stored.
		/// </summary>
		[DataMember()]
		public float? area
		{
			get;
			set;
		}

		public PctLayer() { }

		public PctLayer(SqlDataReader dr)
		{
			Hydrate(dr);
		}

		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);
			grower_id = drow["grower_id"].ToGuidString();
			farm_id = drow["farm_id"].ToGuidString();
			field_id = drow["field_id"].ToGuidString();
			name = drow["name"].ToString();
			layer_index = drow["layer_index"].ToInt();
			filename = drow["filename"].ToString();
			season = drow["season"].ToString();
			min_lat = drow["min_lat"].ToFloat();
			max_lat = drow["max_lat"].ToFloat();
			min_lon = drow["min_lon"].ToFloat();
			max_lon = drow["max_lon"].ToFloat();
			SourceURL = drow["SourceURL"].ToString();
			TimeStamp = drow["TimeStamp"].ToDateTime();
			// layertype_id is read as plain text, while the other ids go through ToGuidString.
			layertype_id = drow["layertype_id"].ToString();
			// A DBNull area becomes null instead of passing through ToFloat.
			area = drow["area"] == System.DBNull.Value ? (float?)null : drow["area"].ToFloat();
			return true;
		}
	}
}
