/*
 * Adds display names for the layer type, farm, field and grower to PctLayer; the reader
 * constructor leaves them unset.
 */
using Common.Misc;

namespace DataModel
{
	public class PctLayerView : PctLayer
	{
		
		public string LayerTypeName { get; set; } 
		public string FarmName { get; set; } 
		public string FieldName { get; set; } 
		public string GrowerName { get; set; } 
		
		public PctLayerView () {}
		public PctLayerView (System.Data.SqlClient.SqlDataReader dr):base(dr) { }
	}
}
