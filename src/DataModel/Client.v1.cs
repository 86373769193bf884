#pragma warning disable 1591

namespace DataModel
{
	/// <summary>
	/// Every member here and in the interfaces below declares both get and set, so an implementing
	/// type must expose each one as writable as well as readable.
	/// </summary>
	internal interface IAccountAccessV1
	{
		string accountType_id { get; set; }
		string userInfo_id { get; set; }
		string accountProfile_id { get; set; }
	}

	/// <summary>
	/// account_status is the only member that is not a string. It is a plain int, so this contract
	/// sets no range or meaning for its values.
	/// </summary>
	internal interface IAccountInviteV1
	{
		string first_name { get; set; }
		string last_name { get; set; }
		string invitee_id { get; set; }
		string inviter_id { get; set; }
		string account_type_id { get; set; }
		string account_profile_id { get; set; }
		int account_status { get; set; }
	}

	/// <summary>
	/// Holds whole UserInfo and AccountAccess instances rather than their ids, so one value carries
	/// both records together. Nothing in the contract stops either property from being null.
	/// </summary>
	internal interface IAccountManagementDataV1
	{
		DataModel.UserInfo User { get; set; }
		DataModel.AccountAccess AccountAccess { get; set; }
	}

	internal interface IAccountPartnerV1
	{
		string account_profile_id { get; set; }
		string partner_detail_id { get; set; }
		int partner_status { get; set; }
		string username { get; set; }
		string password { get; set; }
	}

	internal interface IAccountProfileV1
	{
		string userOwner_id { get; set; }
		string account_name { get; set; }
	}

	/// <summary>
	/// Repeats date_added, last_modified, is_deleted and sync_status from IBaseEntityV1 but leaves
	/// out id, account_id and added_to_server. A settings type therefore cannot stand in where the
	/// full base-entity shape is expected.
	/// </summary>
	internal interface IAccountSettingsV1
	{
		System.DateTime date_added { get; set; }
		System.DateTime last_modified { get; set; }
		bool is_deleted { get; set; }
		int sync_status { get; set; }
		bool display_pins { get; set; }
		bool world_view_privacy_status { get; set; }
		bool metric_units { get; set; }
		bool screen_power { get; set; }
		bool screen_tips { get; set; }
		int map_type { get; set; }
	}

	internal interface IAccountTypeV1
	{
		string name { get; set; }
		int type { get; set; }
	}

	/// <summary>
	/// data_file is a byte array, so the whole uploaded payload travels and sits in memory with the
	/// record rather than being referenced.
	/// </summary>
	internal interface IAccountUploadV1
	{
		System.DateTime received_date { get; set; }
		string file_name { get; set; }
		string subject { get; set; }
		string body { get; set; }
		string from_email { get; set; }
		int processed_status { get; set; }
		byte[] data_file { get; set; }
	}

	/// <summary>
	/// Public, unlike most contracts in this namespace, so code outside the assembly can use it.
	/// Its bounds and area are non-nullable doubles.
	/// </summary>
	public interface IAppliedImageDataV1
	{
		double min_lat { get; set; }
		double max_lat { get; set; }
		double min_lon { get; set; }
		double max_lon { get; set; }
		byte[] appliedData { get; set; }
		string name { get; set; }
		string job_id { get; set; }
		string layertype_id { get; set; }
		double area { get; set; }
	}

	internal interface IAppliedImageV1
	{
		string job_id { get; set; }
		string name { get; set; }
		/// <summary>
		/// These bounds are float, while IAppliedImageDataV1 uses double, so copying from that
		/// shape into this one narrows each value to about seven significant digits.
		/// </summary>
		float min_lat { get; set; }
		float max_lat { get; set; }
		float min_lon { get; set; }
		float max_lon { get; set; }
		string layertype_id { get; set; }
		/// <summary>
		/// area is nullable here but a plain double in IAppliedImageDataV1, so moving a record into
		/// that shape needs a rule for a null area.
		/// </summary>
		float? area { get; set; }
	}

	/// <summary>
	/// Pairs one id with an array of snapshots. An array's length is fixed once created, so the
	/// full set must be built before it is assigned.
	/// </summary>
	internal interface IAssetSnapQueryStatusV1
	{
		string SessionWorkId { get; set; }
		DataModel.AssetSnapshot[] Snapshots { get; set; }
	}

	/// <summary>
	/// series_id is an int here, as in IFieldPositionV1 and ISessionWorkV1, and IQueryStatusV1
	/// reports last_series_id as an int too. All four must change together if this type changes.
	/// </summary>
	internal interface IAssetSnapshotV1
	{
		string sessionWork_id { get; set; }
		double lat { get; set; }
		double lon { get; set; }
		double alt { get; set; }
		bool applyOn { get; set; }
		int series_id { get; set; }
		double Heading { get; set; }
	}

	/// <summary>
	/// Groups the timestamp, deletion flag, id, account id and sync members. No interface here
	/// extends it, so a type that needs these alongside another contract must implement both
	/// interfaces itself.
	/// </summary>
	internal interface IBaseEntityV1
	{
		System.DateTime date_added { get; set; }
		System.DateTime last_modified { get; set; }
		bool is_deleted { get; set; }
		string id { get; set; }
		string account_id { get; set; }
		int sync_status { get; set; }
		bool added_to_server { get; set; }
	}

	internal interface IBizViewV1
	{
		string company_name { get; set; }
		string business_cat_id { get; set; }
		string address { get; set; }
		string telephone_num { get; set; }
		string fax_num { get; set; }
		string email_add { get; set; }
		string website_url { get; set; }
		double latitude { get; set; }
		double longitude { get; set; }
		int approval_status { get; set; }
	}

	/// <summary>
	/// Carries one Field with an array of FieldPosition records. The array keeps whatever order the
	/// assigning code gives it, since nothing here sorts it.
	/// </summary>
	internal interface IBoundaryV1
	{
		DataModel.Field field { get; set; }
		DataModel.FieldPosition[] fieldPositions { get; set; }
	}

	internal interface IBuildingV1
	{
		string farm_id { get; set; }
		string building_type_id { get; set; }
		string name { get; set; }
		double latitude { get; set; }
		double longitude { get; set; }
		string partner_id { get; set; }
		double radius { get; set; }
		byte[] imageThumb { get; set; }
		string comments { get; set; }
	}

	internal interface IBusinessCatetoryV1
	{
		string business_cat { get; set; }
	}

	internal interface ICategoryTypeV1
	{
		string typeName { get; set; }
		string category_id { get; set; }
	}

	internal interface ICategoryV1
	{
		string name { get; set; }
		string imageName { get; set; }
	}

	internal interface IChemicalTypeV1
	{
		string name { get; set; }
	}

	internal interface IChemicalV1
	{
		string name { get; set; }
	}

	internal interface IClientV1
	{
		string account_id { get; set; }
		string name { get; set; }
	}

	internal interface IContactDetailsV1
	{
		string main_id { get; set; }
		string contact_type_id { get; set; }
		string value { get; set; }
	}

	internal interface IContactTypesV1
	{
		string description { get; set; }
		int sort_order { get; set; }
	}

	internal interface ICountryV1
	{
		string country { get; set; }
		string code { get; set; }
	}

	internal interface ICropInpJobCompV1
	{
		string crop_input_id { get; set; }
		string job_id { get; set; }
	}

	internal interface ICropInputV1
	{
		string description { get; set; }
		double rate { get; set; }
		int type { get; set; }
	}

	/// <summary>
	/// pounds_per_bushel is nullable, so an unset value reads as null. By contrast, rate in
	/// ICropInputV1 is a plain double and an unset auto-property reads as 0.
	/// </summary>
	internal interface ICropV1
	{
		string name { get; set; }
		string color_hex { get; set; }
		double? pounds_per_bushel { get; set; }
	}

	internal interface IExportDataV1
	{
		int export_type { get; set; }
		int export_format { get; set; }
		string object_id { get; set; }
		string user_id { get; set; }
		string export_email { get; set; }
		int processed_status { get; set; }
		int units { get; set; }
	}

	internal interface IFarmV1
	{
		string name { get; set; }
		string client_id { get; set; }
	}

	internal interface IFertilizerTypeV1
	{
		string name { get; set; }
	}

	internal interface IFertilizerV1
	{
		string name { get; set; }
	}

	internal interface IFieldPositionV1
	{
		string field_id { get; set; }
		double lat { get; set; }
		double lon { get; set; }
		double alt { get; set; }
		int series_id { get; set; }
	}

	internal interface IFieldV1
	{
		string field_name { get; set; }
		double field_area { get; set; }
		string farm_id { get; set; }
	}

	/// <summary>
	/// Only weight_estimation_enum_id and moisture are nullable. weight, latitude and longitude are
	/// plain doubles, so an unset reading shows as 0 and cannot be told apart from a real zero.
	/// </summary>
	internal interface IGrainTrackingV1
	{
		string field_id { get; set; }
		string building_id { get; set; }
		double latitude { get; set; }
		double longitude { get; set; }
		string crop_id { get; set; }
		double weight { get; set; }
		string weight_uom_id { get; set; }
		int? weight_estimation_enum_id { get; set; }
		string operator_id { get; set; }
		string vehicle_id { get; set; }
		string ticket_number { get; set; }
		string contract_type_id { get; set; }
		bool payment_received { get; set; }
		string comments { get; set; }
		double? moisture { get; set; }
		byte[] imageData { get; set; }
	}

	internal interface IHandShakeBaseV1
	{
		string partner_id { get; set; }
		string account_profile_id { get; set; }
	}

	internal interface IHandShakeDealerConnectV1
	{
		string user_id { get; set; }
		string phone_number { get; set; }
		string email_address { get; set; }
		string full_name { get; set; }
		string address { get; set; }
		string user_type { get; set; }
	}

	internal interface IHandShakeTypeV1
	{
		string name { get; set; }
	}

	internal interface IImplementModelV1
	{
		string name { get; set; }
	}

	internal interface IImplementTypeV1
	{
		string name { get; set; }
	}

	internal interface IImplementV1
	{
		string name { get; set; }
		float width { get; set; }
		string implement_type_id { get; set; }
		string implement_model_id { get; set; }
	}

	/// <summary>
	/// This contract, IJobServerSyncStatusV1 and IJobSessionStatusV1 share a shape: a Success flag
	/// plus a timestamp, with Id added here. The timestamp is named last_modified, LastModified and
	/// date respectively, so mapping one to another must match each name by hand.
	/// </summary>
	internal interface IInsertStatusV1
	{
		bool Success { get; set; }
		string Id { get; set; }
		System.DateTime last_modified { get; set; }
	}

	internal interface IInvitationNoticeV1
	{
		string AccountName { get; set; }
		string InviteID { get; set; }
		string InviterFirst { get; set; }
		string InviterLast { get; set; }
		string InviterEmail { get; set; }
		string InviteeFirst { get; set; }
		string InviteeLast { get; set; }
		string InviteeEmail { get; set; }
	}

	/// <summary>
	/// amount is a float, so it keeps about seven significant digits. For example, 123456.78f is
	/// stored as 123456.78125. date_paid is nullable, so an invoice can be held with no date set.
	/// </summary>
	internal interface IInvoiceV1
	{
		string user_id { get; set; }
		string partner_id { get; set; }
		float amount { get; set; }
		System.DateTime? date_paid { get; set; }
		string description { get; set; }
		string transaction_number { get; set; }
	}

	internal interface IJobServerSyncStatusV1
	{
		bool Success { get; set; }
		System.DateTime LastModified { get; set; }
	}

	internal interface IJobSessionQueryStatusV1
	{
		string JobId { get; set; }
		DataModel.JobSession[] jobSessions { get; set; }
	}

	internal interface IJobSessionStatusV1
	{
		bool Success { get; set; }
		System.DateTime date { get; set; }
	}

	internal interface IJobSessionV1
	{
		string job_id { get; set; }
		string operator_id { get; set; }
		string vehicle_id { get; set; }
		double worked_hours { get; set; }
		double worked_area { get; set; }
		System.DateTime? end_date { get; set; }
	}

	/// <summary>
	/// crop_inputs nests CropInpJobComp entries, whose contract ICropInpJobCompV1 has its own
	/// job_id. Each nested entry therefore holds a job id beside the parent's.
	/// </summary>
	internal interface IJobV1
	{
		string implement_id { get; set; }
		string field_id { get; set; }
		string activity_id { get; set; }
		string crop_id { get; set; }
		DataModel.CropInpJobComp[] crop_inputs { get; set; }
		string comments { get; set; }
		System.DateTime? due_date { get; set; }
		System.DateTime? last_worked_date { get; set; }
		int job_type { get; set; }
		int status { get; set; }
		double area_worked { get; set; }
		string vehicle_id { get; set; }
		string operator_id { get; set; }
		bool has_applied_image { get; set; }
		string task_id { get; set; }
		string partner_id { get; set; }
		int season { get; set; }
	}

	internal interface ILayerTypeV1
	{
		string description { get; set; }
	}

	internal interface ILiveViewV1
	{
		string operator_id { get; set; }
		string activity_name { get; set; }
		string op_first_name { get; set; }
		string op_last_name { get; set; }
		string field_name { get; set; }
		string job_id { get; set; }
		double latitude { get; set; }
		double longitude { get; set; }
		double worked_area { get; set; }
		double speed { get; set; }
		bool jobIsLive { get; set; }
		bool is_visible { get; set; }
		string user_id { get; set; }
	}

	internal interface ILogV1
	{
		string process { get; set; }
		string message { get; set; }
		string stacktrace { get; set; }
		string logsource_id { get; set; }
		string logtype_id { get; set; }
	}

	internal interface IMachineModelV1
	{
		string name { get; set; }
	}

	internal interface IMachineTypeV1
	{
		string name { get; set; }
	}

	/// <summary>
	/// message_type is a plain int, not the MessageType enum declared below. Converting between
	/// them takes an explicit cast; for example, (MessageType)1 yields AccountPermissionsChanged.
	/// </summary>
	internal interface IMessageV1
	{
		int message_type { get; set; }
		string tag_id { get; set; }
		bool is_read { get; set; }
		bool is_archived { get; set; }
		string user_id { get; set; }
		string message_text { get; set; }
		DataModel.AccountInvite AccountInvite { get; set; }
	}

	/// <summary>
	/// Offers four value slots of different types side by side: double_val, int_val, string_val and
	/// bool_val. The contract itself does not tie type or has_rates to which slot holds data.
	/// </summary>
	internal interface IMeterV1
	{
		string job_id { get; set; }
		string snapshot_id { get; set; }
		string name { get; set; }
		int type { get; set; }
		bool has_rates { get; set; }
		double double_val { get; set; }
		int int_val { get; set; }
		string string_val { get; set; }
		bool bool_val { get; set; }
		DataModel.Section[] Sections { get; set; }
	}

    /// <summary>
    /// The only contract here with a method. Hydrate receives an open SqlDataReader and returns a
    /// bool rather than opening a reader itself, so the caller must call Read to reach a row first.
    /// SqlDataReader throws InvalidOperationException when values are read before that.
    /// </summary>
    public interface INamedObj
    {
        string name { get; set; }
        bool Hydrate(System.Data.SqlClient.SqlDataReader drow);
    }

    internal interface IOperatorV1
	{
		string firstName { get; set; }
		string lastName { get; set; }
	}

	internal interface IPartnerCategoryV1
	{
		string name { get; set; }
	}

	internal interface IPartnerConnectRespV1
	{
		bool success { get; set; }
		string connect_message { get; set; }
		DataModel.AccountPartner accountPartner { get; set; }
	}

	internal interface IPartnerDetailsRolesV1
	{
		DataModel.PartnerDetails ParterDetails { get; set; }
		DataModel.Role[] Roles { get; set; }
	}

	internal interface IPartnerDetailsV1
	{
		string partner_type_id { get; set; }
		string handshake_type_id { get; set; }
		string name { get; set; }
		string description_1 { get; set; }
		string description_2 { get; set; }
		bool is_active { get; set; }
	}

	internal interface IPartnerRoleV1
	{
		string role_id { get; set; }
		string partner_detail_id { get; set; }
	}

	internal interface IPartnerTypeV1
	{
		string partner_category_id { get; set; }
		string name { get; set; }
	}

	internal interface IPartnerUserInfoV1
	{
		string email { get; set; }
		string password { get; set; }
		string first_name { get; set; }
		string last_name { get; set; }
		string partner_detail_id { get; set; }
	}

	internal interface IPctFarmV1
	{
		string account_id { get; set; }
		string grower_id { get; set; }
		string name { get; set; }
	}

	internal interface IPctFieldV1
	{
		string account_id { get; set; }
		string grower_id { get; set; }
		string farm_id { get; set; }
		string name { get; set; }
	}

	internal interface IPctGrowerV1
	{
		string account_id { get; set; }
		string name { get; set; }
	}

	/// <summary>
	/// season is a string here but an int in IJobV1 and ITaskV1. Matching layers to jobs or tasks
	/// by season therefore needs a conversion, such as int.Parse on this value or ToString on the
	/// other.
	/// </summary>
	internal interface IPctLayerV1
	{
		string grower_id { get; set; }
		string farm_id { get; set; }
		string field_id { get; set; }
		string name { get; set; }
		int layer_index { get; set; }
		string filename { get; set; }
		string season { get; set; }
		float min_lat { get; set; }
		float max_lat { get; set; }
		float min_lon { get; set; }
		float max_lon { get; set; }
		string SourceURL { get; set; }
		System.DateTime TimeStamp { get; set; }
		string layertype_id { get; set; }
		float? area { get; set; }
	}

	internal interface IProductV1
	{
		string description_1 { get; set; }
		string description_2 { get; set; }
		string details { get; set; }
		string product_specs { get; set; }
	}

	internal interface IPurchasedProductV1
	{
		string description { get; set; }
		string product_id { get; set; }
	}

	internal interface IQueryStatusV1
	{
		bool Success { get; set; }
		int Count { get; set; }
		int last_series_id { get; set; }
	}

	/// <summary>
	/// Carries a single User alongside a Users array, plus arrays of access and profile records. No
	/// relation between these arrays is enforced by the contract.
	/// </summary>
	internal interface IRegisteredUserDataV1
	{
		DataModel.UserInfo User { get; set; }
		DataModel.UserInfo[] Users { get; set; }
		DataModel.AccountAccess[] AccountAccess { get; set; }
		DataModel.AccountProfile[] AccountProfiles { get; set; }
	}

	internal interface IRoleV1
	{
		string name { get; set; }
	}

	internal interface IScoutingInfoV1
	{
		string category_id { get; set; }
		string type_id { get; set; }
		string comment { get; set; }
		string photo { get; set; }
		double latitude { get; set; }
		double longitude { get; set; }
		int severity { get; set; }
		byte[] imageData { get; set; }
		string field_id { get; set; }
	}

	/// <summary>
	/// Repeats every IScoutingInfoV1 member and adds category_name, category_type and field_name.
	/// The two interfaces are unrelated types, so values must be copied member by member between
	/// them.
	/// </summary>
	internal interface IScoutingInfoWebV1
	{
		string category_id { get; set; }
		string category_name { get; set; }
		string type_id { get; set; }
		string category_type { get; set; }
		string field_id { get; set; }
		string field_name { get; set; }
		string comment { get; set; }
		string photo { get; set; }
		double latitude { get; set; }
		double longitude { get; set; }
		int severity { get; set; }
		byte[] imageData { get; set; }
	}

	internal interface ISectionV1
	{
		string meter_id { get; set; }
		bool recording_state { get; set; }
		double width { get; set; }
		double left_offset { get; set; }
		double right_offset { get; set; }
	}

	internal interface ISecurityTempV1
	{
		string temp_id { get; set; }
	}

	internal interface ISecurityUserV1
	{
		string userinfo_id { get; set; }
		string partneruserinfo_id { get; set; }
		string securitywebsite_id { get; set; }
	}

	/// <summary>
	/// sort_order is nullable. Ordering with LINQ OrderBy on int? places null entries before any
	/// number.
	/// </summary>
	internal interface ISecurityWebsiteV1
	{
		string name { get; set; }
		string filename { get; set; }
		int website { get; set; }
		string parent_id { get; set; }
		int? sort_order { get; set; }
		bool is_visible { get; set; }
		bool is_public { get; set; }
	}

	internal interface ISessionWorkQueryStatusV1
	{
		string SessionId { get; set; }
		DataModel.SessionWork[] SessionWorks { get; set; }
	}

	internal interface ISessionWorkV1
	{
		string session_id { get; set; }
		int series_id { get; set; }
	}

	/// <summary>
	/// WorkedArea is decimal, while IJobSessionV1 and ILiveViewV1 use a double worked_area. Filling
	/// it from those needs an explicit (decimal) cast, which throws OverflowException for NaN or
	/// infinity.
	/// </summary>
	internal interface ISummaryMonthlyV1
	{
		string CropName { get; set; }
		string ActivityName { get; set; }
		decimal WorkedArea { get; set; }
		string Job_Id { get; set; }
		System.DateTime DateAdded { get; set; }
	}

	internal interface ISystemInfoV1
	{
		string DatabaseName { get; set; }
	}

	internal interface ITaskV1
	{
		string Alias { get; set; }
		DataModel.TaskJob[] TaskJobs { get; set; }
		string comment { get; set; }
		int season { get; set; }
		string client_id { get; set; }
		string farm_name { get; set; }
		string field_name { get; set; }
		string task_name { get; set; }
		string crop_name { get; set; }
		string log_task_id { get; set; }
	}

	internal interface IUnitOfMeasureV1
	{
		string name { get; set; }
		string abbr { get; set; }
		bool is_metric { get; set; }
		/// <summary>
		/// conversion_value is decimal, so factors such as 0.4047 are held exactly in base ten,
		/// unlike the double areas elsewhere in this file.
		/// </summary>
		decimal conversion_value { get; set; }
		string unit_of_measure_type_id { get; set; }
	}

	internal interface IUpdatedInviteDataV1
	{
		bool Success { get; set; }
		DataModel.RegisteredUserData RegUserData { get; set; }
		DataModel.Message Msg { get; set; }
		DataModel.AccountInvite ActInvite { get; set; }
	}

	internal interface IUserInfoV1
	{
		string usr_email { get; set; }
		string password { get; set; }
		string first_name { get; set; }
		string last_name { get; set; }
		string country { get; set; }
		string user_type { get; set; }
		string web_units { get; set; }
		bool email_sent { get; set; }
		bool confirmed { get; set; }
		bool SendMonthlySummary { get; set; }
		bool SendAccountNotices { get; set; }
		string comment { get; set; }
	}

	internal interface IUserQueryStatusV1
	{
		bool Valid { get; set; }
		bool UserNameTaken { get; set; }
	}

	/// <summary>
	/// last_login is a non-nullable DateTime, so a record whose login was never set reads as
	/// DateTime.MinValue rather than null.
	/// </summary>
	internal interface IUserStatsV1
	{
		string usr_id { get; set; }
		string app_name { get; set; }
		string app_version { get; set; }
		string make { get; set; }
		string model { get; set; }
		string system_version { get; set; }
		System.DateTime last_login { get; set; }
	}

	internal interface IUserTypeV1
	{
		string user_type { get; set; }
	}

	/// <summary>
	/// DataContract fixes the contract name and namespace that serializers use. Each EnumMember
	/// without a Value is written as its member name, so renaming originator or recipient changes
	/// the serialized text even though 0 and 1 stay the same.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute(Name="InviteDirection", Namespace="https://zennorio.example/v1/InviteDirection")]
	public enum InviteDirection
	{
		[global::System.Runtime.Serialization.EnumMemberAttribute()]
		originator = 0,
		[global::System.Runtime.Serialization.EnumMemberAttribute()]
		recipient = 1,
	}

	/// <summary>
	/// Every member carries EnumMember, which DataContractSerializer requires once an enum is
	/// marked DataContract. A new member added without it would fail to serialize.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute(Name="MessageType", Namespace="https://zennorio.example/v1/MessageType")]
	public enum MessageType
	{
		[global::System.Runtime.Serialization.EnumMemberAttribute()]
		AccountMessage = 0,
		[global::System.Runtime.Serialization.EnumMemberAttribute()]
		AccountPermissionsChanged = 1,
	}
}
