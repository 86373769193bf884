/*
 * Extends the applied-image record with display names for the layer type, farm and field.
 */
using System.Data.SqlClient;

namespace DataModel
{
	public class AppliedImageView : AppliedImage
	{
        public AppliedImageView()
        {
        }

        /// <summary>
        /// Only the base class reads the reader; the three name properties here are left unset.
        /// </summary>
        public AppliedImageView(SqlDataReader dr) : base(dr)
        {
          
        }
			

		public string LayerTypeName { get; set; }

		public string FarmName { get; set; }
		public string FieldName { get; set; }
	}
}
