/*
 * Extends PartnerUserInfo with partner details and security users; the reader constructor fills
 * only the base, leaving both of these null.
 */
using System.Collections.Generic;
using Common.Misc;

namespace DataModel
{
	public class PartnerUserInfoPartner : PartnerUserInfo
	{
		public PartnerDetails PartnerDetails { get; set;}
		public List<SecurityUser> SecurityUsers { get; set; }
		public PartnerUserInfoPartner ():base() {}
		public PartnerUserInfoPartner (System.Data.SqlClient.SqlDataReader dr):base(dr) {
		}
	}
}
