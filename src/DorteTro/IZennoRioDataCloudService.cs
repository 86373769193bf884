/*
 * Declares the WCF service contract through which clients read and write the program's records:
 * operators, jobs and their sessions and snapshots, implements, vehicles, crops, fields and
 * boundaries, users, accounts and invites, partners, invoices, buildings, units of measure and
 * grain tracking. Most operations take a username, a password and an int debug as their first
 * three arguments, followed by lookup keys, a sync timestamp or the record to store, so each
 * request carries its own login values. Reads return arrays, lists, DataTables or small status
 * wrappers of DataModel types, and writes mostly return InsertStatus or a Boolean. The interface
 * keeps no state, and it fixes no order in which its operations must be called.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ServiceModel;
using System.Xml.XPath;
using System.Security.Permissions;
using Common.Misc;
using DataModel;
using ZennoRio;

namespace DorteTro
{
    /// <summary>
    /// With no Name or Namespace set, WCF uses its default namespace and the interface name as the
    /// contract name, and builds each operation's default action from the namespace, the interface
    /// name and the method name. Renaming the interface or any method changes the action that
    /// existing clients send. Parameter names likewise become the element names in the request
    /// message, so renaming a parameter changes the message shape. WCF also rejects two operations
    /// with the same name when the host opens, so every method here keeps a distinct name.
    /// </summary>
    [ServiceContract]
	public interface IZennoRioDataCloudService
    {
        /// <summary>
        /// One of the few operations that skips the username and password pair. It returns void but
        /// is not marked IsOneWay, so it still runs as request-reply: the caller waits for the
        /// service to finish, and a fault thrown inside it reaches the caller.
        /// </summary>
        [OperationContract] void LogMessage(int debug, string process, string message, string stacktrace);

		#region System functions
        /// <summary>
        /// This operation takes only the username, password and debug arguments. The debug argument
        /// is a plain int, so the contract puts no range on it.
        /// </summary>
        [OperationContract] SystemInfoV1 GetSystemInfo(string username, string password, int debug);
		#endregion

		#region Operator Functions
		/// <summary>
		/// The operator, job, implement, vehicle, crop and field groups share a pattern: a plain
		/// getter keyed by account_id, and a ByDate variant that adds a DateTime last_sync before
		/// account_id. DateTime crosses the wire as xs:dateTime text, which includes a UTC marker
		/// or an offset only when the value's Kind is Utc or Local, so callers should pass
		/// last_sync values of one consistent Kind.
		/// </summary>
		[OperationContract] Operator[] GetOperators(string username, string password, int debug, string account_id);
        [OperationContract] Operator[] GetOperatorsByDate(string username, string password, int debug, DateTime last_sync, string account_id);
        /// <summary>
        /// Stores one Operator per call and reports the outcome in an InsertStatus rather than a
        /// bare Boolean.
        /// </summary>
        [OperationContract] InsertStatus AddOperator(string username, string password, int debug, Operator oper);
		#endregion

		#region Job/Session Functions
        /// <summary>
        /// Adds partner_id to the usual last_sync and account_id keys, so a single call is scoped
        /// by both account and partner.
        /// </summary>
        [OperationContract] Job[] GetPartnerJobs(string username, string password, int debug, DateTime last_sync, string account_id, string partner_id);
		[OperationContract] Job[] GetJobs(string username, string password, int debug, string account_id);
        [OperationContract] Job[] GetJobsByDate(string username, string password, int debug, DateTime last_sync, string account_id);
        /// <summary>
        /// Unlike the other Add operations, this one also takes a DateTime dateOfLastSession
        /// alongside the Job, and it replies with a JobServerSyncStatus instead of an InsertStatus.
        /// </summary>
        [OperationContract] JobServerSyncStatus AddJob(string username, string password, int debug, Job job, DateTime dateOfLastSession);
        /// <summary>
        /// Takes the whole Job object rather than an id. DeletedJob and web_SetJobDeleted further
        /// down take only an id string instead.
        /// </summary>
        [OperationContract] InsertStatus DeleteJob(string username, string password, int debug, Job job);
		/// <summary>
		/// Its name differs from GetJobSessions only by the trailing s. This one takes just job_id
		/// and returns a plain array, while GetJobSessions adds a sync date and a max count and
		/// returns a JobSessionQueryStatus wrapper.
		/// </summary>
		[OperationContract] JobSession[] GetJobSession(string username, string password, int debug, string job_id);
        /// <summary>
        /// The int max travels as a bare number, and the contract does not bound it.
        /// </summary>
        [OperationContract] JobSessionQueryStatus GetJobSessions(string username, string password, int debug, string jobid, DateTime dateOfLastSync, int max);
		/// <summary>
		/// Replies with a JobSessionStatus, a different status type from the InsertStatus that most
		/// Add operations return.
		/// </summary>
		[OperationContract] JobSessionStatus AddJobSession(string username, string password, int debug, JobSession jobSession);
		[OperationContract] SessionWork[] GetSessionWork(string username, string password, int debug, string session_id);
		/// <summary>
		/// Keyed by session_id plus an int series_id and an int max, and it returns a
		/// SessionWorkQueryStatus wrapper rather than the array that GetSessionWork returns.
		/// </summary>
		[OperationContract] SessionWorkQueryStatus GetSessionWorks(string username, string password, int debug, string session_id, int series_id, int max);
		/// <summary>
		/// Returns only a Boolean, so a caller learns whether the call succeeded but receives no
		/// further status detail.
		/// </summary>
		[OperationContract] Boolean AddSessionWork(string username, string password, int debug, SessionWork sessionWork);
		/// <summary>
		/// Snapshots are looked up by jobWorkId with series_id and max here, and by jobId with max
		/// alone in the next operation. Both return the same AssetSnapQueryStatus type.
		/// </summary>
		[OperationContract] AssetSnapQueryStatus GetAssetSnapshots(string username, string password, int debug, string jobWorkId, int series_id, int max);
        [OperationContract] AssetSnapQueryStatus GetAssetSnapshotsForJob(string username, string password, int debug, string jobId, int max);
        /// <summary>
        /// Stores one snapshot and replies with an InsertStatus. The batch operation below takes an
        /// array and answers with a single Boolean for the whole batch.
        /// </summary>
        [OperationContract] InsertStatus AddAssetSnapshot(string username, string password, int debug, AssetSnapshot assetSnap);
		/// <summary>
		/// The whole array travels in one message, so a large batch can exceed the binding's
		/// MaxReceivedMessageSize and reader quotas on the receiving side. When that happens the
		/// call faults before the service method runs.
		/// </summary>
		[OperationContract] Boolean AddAssetSnapshots(string username, string password, int debug, AssetSnapshot[] assetSnaps);
        #endregion

		#region Implement Functions
        /// <summary>
        /// Implements follow the usual pair of getters, and the types and models that describe them
        /// are fetched and stored through their own ByDate and Add operations.
        /// </summary>
        [OperationContract] Implement[] GetImplements(string username, string password, int debug, string account_id);
        [OperationContract] Implement[] GetImplementsByDate(string username, string password, int debug, DateTime last_sync, string account_id);
        [OperationContract] InsertStatus AddImplement(string username, string password, int debug, Implement implement);
        /// <summary>
        /// Unlike the implement getters, the type and model lookups have only a ByDate form;
        /// neither has a getter keyed by account_id alone.
        /// </summary>
        [OperationContract] ImplementType[] GetImplementTypesByDate(string username, string password, int debug, DateTime last_sync, string account_id);
        [OperationContract] InsertStatus AddImplementType(string username, string password, int debug, ImplementType implementType);
        [OperationContract] ImplementModel[] GetImplementModelsByDate(string username, string password, int debug, DateTime last_sync, string account_id);
        [OperationContract] InsertStatus AddImplementModel(string username, string password, int debug, ImplementModel implementModel);
        #endregion

		#region Vehicle Functions
        /// <summary>
        /// Vehicles mirror the implement group: a pair of vehicle getters, and machine types and
        /// machine models fetched through ByDate operations only.
        /// </summary>
        [OperationContract] Vehicle[] GetVehicles(string username, string password, int debug, string account_id);
        [OperationContract] Vehicle[] GetVehiclesByDate(string username, string password, int debug, DateTime last_sync, string account_id);
        [OperationContract] InsertStatus AddVehicle(string username, string password, int debug, Vehicle vehic);
        [OperationContract] MachineType[] GetMachineTypesByDate(string username, string password, int debug, DateTime last_sync, string account_id);
        [OperationContract] InsertStatus AddMachineType(string username, string password, int debug, MachineType machineType);
        [OperationContract] MachineModel[] GetMachineModelsByDate(string username, string password, int debug, DateTime last_sync, string account_id);
        [OperationContract] InsertStatus AddMachineModel(string username, string password, int debug, MachineModel machineModel);
        #endregion

		#region Activities Functions
        /// <summary>
        /// The activity operations take no account_id, unlike the operator, vehicle and crop
        /// groups.
        /// </summary>
        [OperationContract] Activity[] GetActivities(string username, string password, int debug);
        [OperationContract] Activity[] GetActivitiesByDate(string username, string password, int debug, DateTime last_sync);
        [OperationContract] InsertStatus AddActivity(string username, string password, int debug, Activity activity);
		#endregion

		#region Crop Functions
        [OperationContract] Crop[] GetCrops(string username, string password, int debug, string account_id);
        [OperationContract] Crop[] GetCropsByDate(string username, string password, int debug, DateTime last_sync, string account_id);
        [OperationContract] InsertStatus AddCrop(string username, string password, int debug, Crop crop);
        /// <summary>
        /// Crop inputs have only a ByDate getter, which is keyed by last_sync and account_id.
        /// </summary>
        [OperationContract] CropInput[] GetCropInputsByDate(string username, string password, int debug, DateTime last_sync, string account_id);
        [OperationContract] InsertStatus AddCropInput(string username, string password, int debug, CropInput cropInput);
        #endregion

		#region Scouting Category Functions
        /// <summary>
        /// The category getter takes only last_sync, while the category type getter below also
        /// takes account_id.
        /// </summary>
        [OperationContract] Category[] GetScoutingCategoriesByDate(string username, string password, int debug, DateTime last_sync);
        [OperationContract] InsertStatus AddScoutingCategory(string username, string password, int debug, Category cat);
        [OperationContract] CategoryType[] GetScoutingCategoriesTypeByDate(string username, string password, int debug, DateTime last_sync, string account_id);
        [OperationContract] InsertStatus AddScoutingCategoryType(string username, string password, int debug, CategoryType catType);
		#endregion

		#region Scouting Info
        /// <summary>
        /// Scouting records cross the wire as ScoutingInfoDet. The web and portal scouting
        /// operations further down use ScoutingInfoWeb instead.
        /// </summary>
        [OperationContract] ScoutingInfoDet[] GetScoutingInfoByDate(string username, string password, int debug, DateTime last_sync, string account_id);
        [OperationContract] InsertStatus AddScoutingInfo(string username, string password, int debug, ScoutingInfoDet scoutInfo);

		#endregion

        #region Applied Data Function
        /// <summary>
        /// Returns a single AppliedImageData object instead of an array. The call is keyed by
        /// last_sync, account_id and jobId together.
        /// </summary>
        [OperationContract] AppliedImageData GetAppliedData(string username, string password, int debug, DateTime last_sync, string account_id, string jobId);
        #endregion

        #region Field Functions
        /// <summary>
        /// Despite the singular name, it returns an array of Field keyed by account_id.
        /// </summary>
        [OperationContract] Field[] GetField(string username, string password, int debug, string account_id);
        [OperationContract] Field[] GetFieldsByDate(string username, string password, int debug, DateTime last_sync, string account_id);
        [OperationContract] InsertStatus AddField(string username, string password, int debug, Field field);
        /// <summary>
        /// Boundaries are stored one at a time, and can be read back by sync date and account, by
        /// field_id as a single object, or by farm_id as an array.
        /// </summary>
        [OperationContract] InsertStatus AddBoundary(string username, string password, int debug, Boundary boundary);
        [OperationContract] Boundary[] GetBoundaries(string username, string password, int debug, DateTime last_sync, string account_id);
		[OperationContract] Boundary GetBoundaryFromId(string username, string password, int debug, string field_id);
		[OperationContract] Boundary[] GetBoundariesByFarm(string username, string password, int debug, string farm_id);
		/// <summary>
		/// Both export operations return only a bool, so no exported content comes back in the
		/// reply. The output format is chosen by enumExportFormat and the units by UnitType.
		/// </summary>
		[OperationContract] bool ExportField(string username, string password, int debug, string field_id, enumExportFormat exportFormat, UnitType unit);
		[OperationContract] bool ExportFarm(string username, string password, int debug, string farm_id, enumExportFormat exportFormat, UnitType unit);
		/// <summary>
		/// Returns a List, which WCF metadata describes as an array by default, so generated
		/// clients may see an array type here.
		/// </summary>
		[OperationContract] List<ExportData> GetExportData(string username, string password, int debug);
		/// <summary>
		/// Takes one ExportData and returns a bool. The name suggests it both inserts and updates.
		/// </summary>
		[OperationContract] bool ExportDataInsertUpdate(string username, string password, int debug, ExportData u);
		/// <summary>
		/// Stores a single FieldPosition. Positions are read back through GetFieldPositions and
		/// web_GetFieldPosition, both keyed by field_id.
		/// </summary>
		[OperationContract] InsertStatus AddFieldPosition(string username, string password, int debug, FieldPosition fieldPosition);
        #endregion

		#region Farm Functions
		/// <summary>
		/// Farms, clients, chemicals and fertilizers each use a ByDate getter keyed by last_sync
		/// and account_id, paired with a single-record Add that returns InsertStatus.
		/// </summary>
		[OperationContract] Farm[] GetFarmsByDate(string username, string password, int debug, DateTime last_sync, string account_id);
		[OperationContract] InsertStatus AddFarm(string username, string password, int debug, Farm farm);
		#endregion

		#region Client Functions
		[OperationContract] Client[] GetClientsByDate(string username, string password, int debug, DateTime last_sync, string account_id);
		[OperationContract] InsertStatus AddClient(string username, string password, int debug, Client client);
		#endregion
		
		#region Chemical Functions
		/// <summary>
		/// Chemical types and chemicals use separate getters and separate Add operations, and the
		/// fertilizer group below follows the same split.
		/// </summary>
		[OperationContract] ChemicalType[] GetChemicalTypesByDate(string username, string password, int debug, DateTime last_sync, string account_id);
		[OperationContract] InsertStatus AddChemicalType(string username, string password, int debug, ChemicalType chemType);
		[OperationContract] Chemical[] GetChemicalsByDate(string username, string password, int debug, DateTime last_sync, string account_id);
		[OperationContract] InsertStatus AddChemical(string username, string password, int debug, Chemical chemical);
		#endregion

		#region Fertilizer Functions
		/// <summary>
		/// The fertilizer type and fertilizer operations follow the same split as the chemical
		/// group above.
		/// </summary>
		[OperationContract] FertilizerType[] GetFertilizerTypesByDate(string username, string password, int debug, DateTime last_sync, string account_id);
		[OperationContract] InsertStatus AddFertilizerType(string username, string password, int debug, FertilizerType fertType);
		[OperationContract] Fertilizer[] GetFertilizersByDate(string username, string password, int debug, DateTime last_sync, string account_id);
		[OperationContract] InsertStatus AddFertilizer(string username, string password, int debug, Fertilizer fert);
		#endregion

		#region User Functions
        /// <summary>
        /// A user record, an account profile and an account access record all travel in one
        /// request, and the outcome comes back as a UserQueryStatus.
        /// </summary>
        [OperationContract] UserQueryStatus RegisterNewUser(string username, string password, int debug, UserInfo uInfo, AccountProfile acountProfile, AccountAccess accountAccess);
		/// <summary>
		/// Takes only the username, password and debug arguments and returns a Boolean.
		/// </summary>
		[OperationContract] Boolean ValidateUser(string username, string password, int debug);
		/// <summary>
		/// The name to check is passed separately as usrname, distinct from the username argument
		/// that leads the call.
		/// </summary>
		[OperationContract] Boolean UsernameAvailable(string username, string password, int debug, string usrname);
		[OperationContract] RegisteredUserData GetRegisteredUserByUserId(string username, string password, int debug, string usr_id);
		/// <summary>
		/// Carries a second name and password pair, usrname and psword, after the leading username
		/// and password.
		/// </summary>
		[OperationContract] RegisteredUserData GetRegisteredUser(string username, string password, int debug, string usrname, string psword);
		/// <summary>
		/// Combines a user id with a last_sync timestamp and returns a RegisteredUserData.
		/// </summary>
		[OperationContract] RegisteredUserData GetUpdatedUserData(string username, string password, int debug, string id, DateTime last_sync);
		[OperationContract] Boolean DeleteUserAccount(string username, string password, int debug, string id);
		[OperationContract] UserInfo[] GetUsersLike(string username, string password, int debug, string usrname);
        [OperationContract] UserInfo GetUserById(string username, string password, int debug, string userId);
		/// <summary>
		/// The two invite searches both filter by account_profile_id. One matches on a single
		/// usrname string, the other on first and last name.
		/// </summary>
		[OperationContract] UserInfo[] GetUsersToInvite(string username, string password, int debug, string usrname, string account_profile_id);
		[OperationContract] UserInfo[] GetUsersToInviteByName(string username, string password, int debug, string firstName, string lastName, string account_profile_id);
		/// <summary>
		/// Takes no argument beyond the leading three and returns nothing.
		/// </summary>
		[OperationContract] void SetSummaryUnsent(string username, string password, int debug);
		[OperationContract] UserInfo[] GetSummaryUsers(string username, string password, int debug);
        /// <summary>
        /// Skips the username and password pair and takes only debug, the email address and a Site
        /// value.
        /// </summary>
        [OperationContract] Boolean SendForgotPasswordEmail(int debug, string email, Site loc);
        /// <summary>
        /// The notification senders below return void, while SendConfirmation and
        /// SendUserAccountDeleteEmail return Boolean. Since none of these is marked one-way, the
        /// caller still waits for each to finish.
        /// </summary>
        [OperationContract] void SendSummaryEmail(string username, string password, int debug, string email);
		/// <summary>
		/// The invite e-mail operations take an InvitationNotice instead of an address.
		/// GetNewInvites and GetAcceptedInvites return lists of the same type.
		/// </summary>
		[OperationContract] void SendNewInviteEmail(string username, string password, int debug, InvitationNotice n);
		[OperationContract] void SendAcceptedInviteEmail(string username, string password, int debug, InvitationNotice n);
		[OperationContract] void SendConfirmationReminderEmail(string username, string password, int debug, string email);
		[OperationContract] Boolean SendUserAccountDeleteEmail(string username, string password, int debug, string email);
		[OperationContract] List<UserInfo> GetUnconfirmedUsers(string username, string password, int debug);
		/// <summary>
		/// Also skips the username and password pair. It takes a single info string and returns an
		/// int, whose meaning is not given by the signature.
		/// </summary>
		[OperationContract] int ConfirmUser(int debug, string info);
		[OperationContract] List<InvitationNotice> GetNewInvites(string username, string password, int debug);
		[OperationContract] List<InvitationNotice> GetAcceptedInvites(string username, string password, int debug);
		[OperationContract] Boolean SendConfirmation(string username, string password, int debug, string email);
        /// <summary>
        /// Pairs an info string with the new password and a Site value.
        /// </summary>
        [OperationContract] Boolean ResetForgotPassword(string username, string password, int debug, string info, string new_password, Site loc);
		[OperationContract] UserInfo GetUserNotificationSettings(string username, string password, int debug, string userId);
        /// <summary>
        /// The import notification senders each take only an address and differ only in their name.
        /// </summary>
        [OperationContract] void SendImportConfirmationEmail(string username, string password, int debug, string email);
        [OperationContract] void SendImportProcessingEmail(string username, string password, int debug, string email);
		[OperationContract] void SendImportFilesRequiredEmail(string username, string password, int debug, string email);
        [OperationContract] void SendImportFailedEmail(string username, string password, int debug, string email);
        [OperationContract] void SendImportAccountNotRecognisedEmail(string username, string password, int debug, string email);
		/// <summary>
		/// Attachments go inside the same message as the subject and body, so their total size
		/// counts against the binding's message size limit.
		/// </summary>
		[OperationContract] void SendGenericEmail(string username, string password, int debug, string email, string subject, string body, List<EmailAttachment> attachList);
        [OperationContract] void SendImportNotPolygonEmail(string username, string password, int debug, string email);
		/// <summary>
		/// Returns void for a combined add-or-update, so the caller gets no status back.
		/// </summary>
		[OperationContract] void AddUpdateUserStats(string username, string password, int debug, UserStats uStats);
		/// <summary>
		/// The iOS and Android version operations take the current and new versions as free
		/// strings, and the contract fixes no format for either.
		/// </summary>
		[OperationContract] Boolean UpdateIOSAppVersion(string username, string password, int debug, string currentVersion, string newVersion);
		[OperationContract] Boolean UpdateAndroidAppVersion(string username, string password, int debug, string currentVersion, string newVersion);
		/// <summary>
		/// The whole file travels as a byte array inside the message, encoded as base64 under the
		/// default text encoding. Large uploads therefore need binding quotas raised on the
		/// receiving side.
		/// </summary>
		[OperationContract] InsertStatus AddAccountUpload(string username, string password, int debug, AccountUpload accountUpload, byte[] fileData); 
		[OperationContract] List<AccountUpload> GetUnprocessedImportedData(string username, string password, int debug);
        /// <summary>
        /// Lookup keyed by account_id and a filename.
        /// </summary>
        [OperationContract] List<AccountUpload> GetShapeFileFiles(string username, string password, int debug, string account_id, string filename);
        
		/// <summary>
		/// The account profile, access and invite operations below key their reads by owner or user
		/// id together with last_sync.
		/// </summary>
		[OperationContract] InsertStatus AddAccountProfile(string username, string password, int debug, AccountProfile accountProf);
		[OperationContract] AccountProfile GetAccountProfileFromOwnerId(string username, string password, int debug, DateTime last_sync, string usrID);
		[OperationContract] InsertStatus AddAccountAccess(string username, string password, int debug, AccountAccess accountAccess);
		[OperationContract] AccountAccess[] GetAccountAccess(string username, string password, int debug, DateTime last_sync, string usrID);
		/// <summary>
		/// Unlike the access getter above it, this one returns AccountManagementData rather than
		/// AccountAccess, and it is keyed by an account_profile id.
		/// </summary>
		[OperationContract] AccountManagementData[] GetAccountAccessByProfile(string username, string password, int debug, DateTime last_sync, string account_profile);
		[OperationContract] InsertStatus AddAccountInvite(string username, string password, int debug, AccountInvite accInvite);
		/// <summary>
		/// Invites have separate Add and Update operations, and both return InsertStatus, while
		/// RemoveAccountInvite takes only an id and returns a Boolean.
		/// </summary>
		[OperationContract] InsertStatus UpdateAccountInvite(string username, string password, int debug, AccountInvite accInvite);
		[OperationContract] Boolean RemoveAccountInvite(string username, string password, int debug, string id);
		[OperationContract] AccountInvite[] GetAccountInvites(string username, string password, int debug, DateTime last_sync, string usr_id);
		/// <summary>
		/// Accepting an invite returns RegisteredUserData. The accept-or-decline variant below also
		/// takes a Message and returns UpdatedInviteData.
		/// </summary>
		[OperationContract] RegisteredUserData AcceptAccountInvite(string username, string password, int debug, AccountInvite accInvite);
		/// <summary>
		/// The Message parameter is the same Message type that GetMessages returns and
		/// UpdateMessage stores.
		/// </summary>
		[OperationContract] UpdatedInviteData AcceptDeclineAccountInvite(string username, string password, int debug, AccountInvite accInvite, Message msg);		
		/// <summary>
		/// The bool? is_deleted argument may be sent as null, which the signature keeps distinct
		/// from true and false.
		/// </summary>
		[OperationContract] List<AccountInvite> GetAccountInvitesApp(string username, string password, int debug, Site site, DateTime last_sync, bool? is_deleted, string account_id);
		#endregion

		#region Livestock Functions
		/// <summary>
		/// Live views are stored one at a time. The array getter sits here, and the portal's
		/// GetLiveView takes the same keys but returns a List.
		/// </summary>
		[OperationContract] InsertStatus AddLiveView(string username, string password, int debug, LiveView lv);
		[OperationContract] LiveView[] GetLiveViews(string username, string password, int debug, DateTime last_sync, string account_id);
		#endregion

		#region Business Functions
		/// <summary>
		/// The type names here are used exactly as declared, including BusinessCatetory.
		/// </summary>
		[OperationContract] InsertStatus AddBizView(string username, string password, int debug, BizView bv);
		/// <summary>
		/// Keyed only by last_sync. The separate GetAllBizViews operation further down takes no
		/// date at all.
		/// </summary>
		[OperationContract] BizView[] GetBizViews(string username, string password, int debug, DateTime last_sync);
		[OperationContract] BusinessCatetory[] GetBizCategories(string username, string password, int debug, DateTime last_sync);
		#endregion

		#region Message Functions
		[OperationContract] Message[] GetMessages(string username, string password, int debug, DateTime last_sync, string usr_id);
		/// <summary>
		/// Despite the name, it returns InsertStatus like the Add operations do.
		/// </summary>
		[OperationContract] InsertStatus UpdateMessage(string username, string password, int debug, Message msg);
		#endregion

        #region Account Type functions public
        [OperationContract] AccountType[] GetAccountTypesByDate(string username, string password, int debug, DateTime last_sync);
        [OperationContract] InsertStatus AddAccountType(string username, string password, int debug, AccountType accountType);
        #endregion

        /// <summary>
        /// Returns a bare double for a job_id, and the signature does not name the unit of that
        /// area.
        /// </summary>
        [OperationContract] double GetTotalArea(string username, string password, int debug, string job_id);

        #region Lookup
        [OperationContract] UserType[] GetUserTypes(string username, string password, int debug, DateTime last_sync);
        [OperationContract] Country[] GetCountries(string username, string password, int debug, DateTime last_sync);
        /// <summary>
        /// Returns InsertStatus, the same status type that the Add operations use.
        /// </summary>
        [OperationContract] InsertStatus InsertCountry(string username, string password, int debug, Country ctry);
        #endregion

        [OperationContract] BizView[] GetAllBizViews(string username, string password, int debug);

        /// <summary>
        /// Takes a whole AccountAccess record instead of separate permission values.
        /// </summary>
        [OperationContract] InsertStatus ModifyAccountAccessPermissions(string username, string password, int debug, AccountAccess accountAcc);

        #region Purchased Products
        [OperationContract] Product[] GetAvailableProducts(string username, string password, int debug, DateTime last_sync);
        /// <summary>
        /// Purchased products are keyed by account_id, while available products are keyed only by
        /// last_sync.
        /// </summary>
        [OperationContract] PurchasedProduct[] GetPurchasedProducts(string username, string password, int debug, string account_id);
        [OperationContract] InsertStatus InsertPurchasedProduct(string username, string password, int debug, PurchasedProduct purchProd);
        [OperationContract] Product GetProduct(string username, string password, int debug, string product_id);
        #endregion

		#region Partners
		[OperationContract] PartnerCategory[] GetPartnerCategoriesByDate(string username, string password, int debug, DateTime last_sync);
		[OperationContract] PartnerType[] GetPartnerTypesByDate(string username, string password, int debug, DateTime last_sync);
		[OperationContract] HandShakeType[] GetHandShakeTypesByDate(string username, string password, int debug, DateTime last_sync);
		[OperationContract] Role[] GetRolesByDate(string username, string password, int debug, DateTime last_sync);
		/// <summary>
		/// Among these partner lookups only this one takes an account_id; the category, type,
		/// handshake, role and detail getters use last_sync alone.
		/// </summary>
		[OperationContract] AccountPartner[] GetAccountPartnersByDate(string username, string password, int debug, DateTime last_sync, string account_id);
		[OperationContract] PartnerDetailsRoles[] GetPartnerDetailsByDate(string username, string password, int debug, DateTime last_sync);
        /// <summary>
        /// Takes a HandShakeDealerConnect and returns a PartnerConnectResp, unlike the partner
        /// getters above which return arrays.
        /// </summary>
        [OperationContract] PartnerConnectResp ConnectToDealer(string username, string password, int debug, HandShakeDealerConnect dealerHandshake);
		#endregion

		#region image render functions
		/// <summary>
		/// Both image operations skip the username and password pair and return raw bytes keyed by
		/// account_id and id, so response size depends entirely on the stored image.
		/// </summary>
		[OperationContract] byte[] GetImage(int debug, string account_id, string id);
		[OperationContract] byte[] GetImageThumb(int debug, string account_id, string id);
		#endregion

		#region web funcs
        /// <summary>
        /// Despite sitting among the web functions, it returns a single ScoutingInfoDet keyed by
        /// last_sync and account_id.
        /// </summary>
        [OperationContract] ScoutingInfoDet GetSingleScoutingInfo(string username, string password, int debug, DateTime last_sync, string account_id);
        /// <summary>
        /// Takes no key beyond the leading three arguments.
        /// </summary>
        [OperationContract] AccountProfile[] GetAllAccountProfiles(string username, string password, int debug);
        //get activity for web
        [OperationContract] DataTable web_GetActivity(string username, string password, int debug, string id);
        //get field by id for web
        [OperationContract] Field web_GetField(string username, string password, int debug, string id);
        //get all fields for account for web
        [OperationContract] List<Field> web_GetFieldsByAccountId(string username, string password, int debug, string account_id, string farm_id);
        //get crop for web
        [OperationContract] DataTable web_GetCrop(string username, string password, int debug, string id, string account_id);
        //get crop input for web
        [OperationContract] DataTable web_GetCropInput(string username, string password, int debug, string id, string account_id);
        //get FieldPosition for web
        [OperationContract] DataTable web_GetFieldPosition(string username, string password, int debug, string field_id);
        //get Implement for web
        [OperationContract] DataTable web_GetImplement(string username, string password, int debug, string id, string account_id);
        //get Job for web
        [OperationContract] DataTable web_GetJob(string username, string password, int debug, string id, string account_id);
        //get 5 sample jobs
        [OperationContract] DataTable web_Get5SampleJobs(string username, string password, int debug, string account_id);
        //get Job Summary for web
        [OperationContract] DataTable web_GetJobSummary(string username, string password, int debug,
            string id, string account_id, string minDate, string farm_id);
        //get 30 sample Job Summary
        [OperationContract] DataTable web_GetJobSummary30Sample(string username, string password, int debug, string account_id);
        //get JobSession for web
        [OperationContract] DataTable web_GetJobSession(string username, string password, int debug, string id, string account_id, string job_id);
        //get Operator for web
        [OperationContract] DataTable web_GetOperator(string username, string password, int debug, string id, string account_id);
        //get Vehicle for web
        [OperationContract] DataTable web_GetVehicle(string username, string password, int debug, string id, string account_id);
        /// <summary>
        /// The email_sent and confirmed filters are ints rather than bools, so the contract does
        /// not restrict their values to 0 and 1.
        /// </summary>
        [OperationContract] DataTable web_GetUserInfo(string username, string password, int debug, string id, string email, int email_sent, int confirmed);

        //get user units
        [OperationContract] DataTable web_GetUserUnits(string username, string password, int debug, string id);


        //activity graph data
        [OperationContract] DataTable web_GetFieldActivity(string username, string password, int debug, string AccountID, DateTime dateStart, DateTime dateEnd, string farmId);
        /// <summary>
        /// The vehicle, implement, crop input and linked account activity queries take AccountID
        /// and a date range, but no farm filter like the field activity query above.
        /// </summary>
        [OperationContract] DataTable web_GetVehicleActivity(string username, string password, int debug, string AccountID, DateTime dateStart, DateTime dateEnd);
        [OperationContract] DataTable web_GetImplementActivity(string username, string password, int debug, string AccountID, DateTime dateStart, DateTime dateEnd);
        [OperationContract] DataTable web_GetCropInputActivity(string username, string password, int debug, string AccountID, DateTime dateStart, DateTime dateEnd);
        [OperationContract] DataTable web_GetLinkedAccountActivity(string username, string password, int debug, string AccountID, DateTime dateStart, DateTime dateEnd);


        /// <summary>
        /// Returns void, while the portal's DeleteScoutingInfo returns a Boolean for the same kind
        /// of id.
        /// </summary>
        [OperationContract] void web_DeleteScoutingInfo(string username, string password, int debug, string scouting_id);

        //Scouting Stuff
        [OperationContract] ScoutingInfoWeb[] web_GetScoutingInfo(string username, string password, int debug, string account_id, string farm_id);

        /// <summary>
        /// The units value is a free string, and the contract does not fix its format.
        /// </summary>
        [OperationContract] void web_SaveUserUnits(string username, string password, int debug, string id, string units);

        /// <summary>
        /// These setters all return void and take their target as a string id. Because none is
        /// one-way, the caller still waits for each to complete.
        /// </summary>
        [OperationContract] void web_SetUserEmailSent(string username, string password, int debug, string id);
        [OperationContract] void web_SetUserDeleted(string username, string password, int debug, string id);
        [OperationContract] void web_SetJobDeleted(string username, string password, int debug, string id);
        /// <summary>
        /// The summary flag is passed as a string, not a bool.
        /// </summary>
        [OperationContract] void web_SetUserReceiveSummary(string username, string password, int debug, string id, string receiveSummary);
        /// <summary>
        /// Unlike the setters above, this one finds the user by email address instead of by id.
        /// </summary>
        [OperationContract] void web_SetUserReceiveNotices(string username, string password, int debug, string userEmail, string receiveNotices);
		#endregion

		#region Portal
		/// <summary>
		/// The portal operations put the attribute on its own line, but they belong to the same
		/// contract and follow the same naming and wire rules as the rest.
		/// </summary>
		[OperationContract]
		Boolean ValidatePartnerUser(string username, string password, int debug);
		[OperationContract]
		PartnerUserInfo GetPartnerUserInfoByEmail(string username, string password, int debug, string email);
		/// <summary>
		/// A partner user, the partner's details and a list of contacts all travel in one request.
		/// </summary>
		[OperationContract]
		Boolean RegisterPartner(string username, string password, int debug, PartnerUserInfo u, PartnerDetails d, List<ContactDetails> c);
		[OperationContract]
		UserInfo GetUser(string username, string password, int debug, string user_id);
		[OperationContract]
		PartnerUserInfoPartner GetPortalUser(string username, string password, int debug, string id);
		[OperationContract]
		Boolean SavePortalUser(string username, string password, int debug, PartnerUserInfoPartner sw);
		[OperationContract]
		Boolean DeletePortalUser(string username, string password, int debug, string id);
		/// <summary>
		/// The two existence checks take an exclude_id along with the email address.
		/// </summary>
		[OperationContract]
		Boolean CheckPartnerUserInfoExists(string username, string password, int debug, string email, string exclude_id);
		[OperationContract]
		Boolean CheckUserInfoExists(string username, string password, int debug, string email, string exclude_id);
		[OperationContract]
		List<Country> GetPortalCountries(string username, string password, int debug);
		[OperationContract]
		List<UserType> GetPortalUserTypes(string username, string password, int debug);
		[OperationContract]
		Boolean SaveUser(string username, string password, int debug, UserInfo u);
		[OperationContract]
		Boolean DeleteUser(string username, string password, int debug, string id);
		/// <summary>
		/// Takes two ids, partnerid and accountid, rather than a single record id.
		/// </summary>
		[OperationContract]
		Boolean DeleteAccountPartnerComp(string username, string password, int debug, string partnerid, string accountid);
		[OperationContract]
		PartnerDetails GetPartnerDetail(string username, string password, int debug, string id);
		[OperationContract]
		Boolean SavePartnerDetail(string username, string password, int debug, PartnerDetails pd);
		[OperationContract]
		List<PartnerDetails> GetPartners(string username, string password, int debug);
		[OperationContract]
		Farm GetFarmById(string username, string password, int debug, string id);
		[OperationContract]
		ScoutingInfoWeb GetScoutingInfoById(string username, string password, int debug, string id);
		[OperationContract]
		List<ContactDetails> GetContactDetails(string username, string password, int debug, string mainId);
		/// <summary>
		/// The partner details and their contact list are saved together in one call.
		/// </summary>
		[OperationContract]
		Boolean SaveAllPartnerDetails(string username, string password, int debug, PartnerDetails pd, List<ContactDetails> cd);
		/// <summary>
		/// Same parameters as web_GetScoutingInfo, but it returns a List rather than an array. Both
		/// shapes look alike on the wire by default, and the two names must stay distinct.
		/// </summary>
		[OperationContract]
		List<ScoutingInfoWeb> GetScoutingInfo(string username, string password, int debug, string account_id, string farm_id);
		[OperationContract]
		List<LiveView> GetLiveView(string username, string password, int debug, DateTime last_sync, string account_id);
		[OperationContract]
		List<FieldPosition> GetFieldPositions(string username, string password, int debug, string field_id);
		/// <summary>
		/// Returns a JobSummary object, whereas web_GetJobSummary returns a DataTable and takes
		/// extra filters.
		/// </summary>
		[OperationContract]
		JobSummary GetJobSummary(string username, string password, int debug, string id);
		[OperationContract]
		Job GetJob(string username, string password, int debug, string id);
        /// <summary>
        /// Its name differs from GetAssetSnapshotsForJob only by a trailing s, and its parameter is
        /// job_id rather than jobId. Because parameter names shape the message, the two are not
        /// interchangeable on the wire.
        /// </summary>
        [OperationContract]
        AssetSnapQueryStatus GetAssetSnapshotsForJobs(string username, string password, int debug, string job_id, int max);
		/// <summary>
		/// Takes only an id and returns a bool, unlike DeleteJob, which takes the whole Job object.
		/// </summary>
		[OperationContract]
		bool DeletedJob(string username, string password, int debug, string id);
		[OperationContract]
		Boolean DeleteScoutingInfo(string username, string password, int debug, string id);
		[OperationContract]
		Boolean SaveFarm(string username, string password, int debug, Farm u);
		[OperationContract]
		Boolean DeleteFarm(string username, string password, int debug, string id);
		/// <summary>
		/// AppliedImageView is what this operation returns. AppliedImage is the type saved and
		/// fetched through the next two operations.
		/// </summary>
		[OperationContract]
		AppliedImageView GetAppliedImageView(string username, string password, int debug, string id);
		[OperationContract]
		Boolean SaveAppliedImage(string username, string password, int debug, AppliedImage u);
		[OperationContract]
		AppliedImage GetAppliedImage(string username, string password, int debug, string id);
		[OperationContract]
		List<UserInfo> GetUserSearch(string username, string password, int debug, string searchText);
		[OperationContract]
		List<PartnerDetails> GetPartnerDetailSearch(string username, string password, int debug, string searchText);
		[OperationContract]
		Boolean DeletePartnerDetails(string username, string password, int debug, string id);
		[OperationContract]
		SecurityWebsite GetSecurityWebsite(string username, string password, int debug, string id);
		[OperationContract]
		Boolean SaveSecurityWebsite(string username, string password, int debug, SecurityWebsite sw);
		[OperationContract]
		List<SecurityWebsite> GetViewablePages(string username, string password, int debug, string id);
		[OperationContract]
		List<SecurityWebsite> GetPages(string username, string password, int debug, Site site);
		/// <summary>
		/// A Dictionary crosses the wire as a list of key and value pairs, and generated clients
		/// can map it back to a dictionary or an array depending on their settings.
		/// </summary>
		[OperationContract]
		Dictionary<string, long> GetTableCount(string username, string password, int debug, string account_id);
		/// <summary>
		/// The Pct lookups narrow step by step: each one takes the keys of the one before and adds
		/// one more id, from grower_id to farm_id to field_id.
		/// </summary>
		[OperationContract]
		List<PctGrower> GetPctGrowers(string username, string password, int debug, DateTime last_sync, string account_id);
		[OperationContract]
		List<PctFarm> GetPctFarms(string username, string password, int debug, DateTime last_sync, string account_id, string grower_id);
		[OperationContract]
		List<PctField> GetPctFields(string username, string password, int debug, DateTime last_sync, string account_id, string grower_id, string farm_id);
		[OperationContract]
		List<PctLayer> GetPctLayers(string username, string password, int debug, DateTime last_sync, string account_id, string grower_id, string farm_id, string field_id);
        /// <summary>
        /// Blob files are fetched by account_id and filename, and saved whole in one BlobFile
        /// argument, so the file's size counts against message limits.
        /// </summary>
        [OperationContract]
        BlobFile GetBlobFile(string username, string password, int debug, string account_id, string filename);
        [OperationContract]
        bool SaveBlobFile(string username, string password, int debug, BlobFile blob);
		/// <summary>
		/// The Pct layer view and layer operations take a Site argument right after debug.
		/// </summary>
		[OperationContract]
		PctLayerView GetPctLayerView(string username, string password, int debug, Site site, string id);
		[OperationContract]
		List<LayerType> GetLayerTypes(string username, string password, int debug, Site site, DateTime last_sync);
		[OperationContract]
		Boolean SavePctLayer(string username, string password, int debug, Site site, PctLayer u);
		[OperationContract]
		PctLayer GetPctLayer(string username, string password, int debug, Site site, string id);

		//paging
		[OperationContract]
		Paging GetActivitiesByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);
		/// <summary>
		/// Each paged query takes the same four arguments, pageNum, pageSize, sort and filter, and
		/// returns a Paging object. The contract fixes neither whether page numbers start at zero
		/// or one nor the syntax of the sort and filter strings.
		/// </summary>
		[OperationContract]
		Paging GetClientsByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);
		[OperationContract]
		Paging GetCropInputsByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);
		[OperationContract]
		Paging GetFarmsByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);
		[OperationContract]
		Paging GetFieldsByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);
		[OperationContract]
		Paging GetImplementsByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);
		[OperationContract]
		Paging GetPagesByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);
		[OperationContract]
		Paging GetPartnerDetailsByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);
		[OperationContract]
		Paging GetPortalUsersByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);
		[OperationContract]
		Paging GetScoutingByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);
		[OperationContract]
		Paging GetUsersByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);
		[OperationContract]
		Paging GetVehiclesByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);
		[OperationContract]
		Paging GetJohnDeereLayersByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);
		[OperationContract]
		Paging GetPctLayersByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);
		[OperationContract]
		Paging GetInvoicesByPage(string username, string password, int debug, int pageNum, int pageSize, string sort, string filter);

		//invoice
		[OperationContract]
		Invoice GetInvoice(string username, string password, int debug, string id);
		/// <summary>
		/// GetInvoiceView returns an InvoiceView, while GetInvoice returns the Invoice record
		/// itself.
		/// </summary>
		[OperationContract]
		InvoiceView GetInvoiceView(string username, string password, int debug, string id);
		/// <summary>
		/// The invoice list and invoice save operations take a Site argument, but the single
		/// invoice getter and delete operation do not.
		/// </summary>
		[OperationContract]
		List<Invoice> GetInvoices(string username, string password, int debug, Site site, DateTime last_sync, string account_id);
		[OperationContract]
		Boolean SaveInvoice(string username, string password, int debug, Site site, Invoice invoice);
		[OperationContract]
		Boolean DeleteInvoice(string username, string password, int debug, string id);

		//building
		[OperationContract]
		Building GetBuilding(string username, string password, int debug, string id, Site site = Site.ZennoRio);
		/// <summary>
		/// The building, unit of measure and grain tracking groups offer Site-aware operations for
		/// the portal and App variants that take no Site argument at all.
		/// </summary>
		[OperationContract]
		List<Building> GetBuildings(string username, string password, int debug, DateTime last_sync, string account_id, bool? is_deleted, Site site);
		/// <summary>
		/// The default Site value in these signatures is a C# compile-time feature. WCF metadata
		/// does not carry default values, so clients built from generated proxies must pass the
		/// Site argument explicitly.
		/// </summary>
		[OperationContract]
		InsertStatus SaveBuilding(string username, string password, int debug, Building item, Site site = Site.ZennoRio);
		/// <summary>
		/// The App variant takes only last_sync and account_id. It drops the is_deleted and Site
		/// arguments that GetBuildings requires.
		/// </summary>
		[OperationContract]
		List<Building> GetBuildingsApp(string username, string password, int debug, DateTime last_sync, string account_id);
		/// <summary>
		/// Same as SaveBuilding but with no Site argument, so the caller cannot choose a site.
		/// </summary>
		[OperationContract]
		InsertStatus SaveBuildingApp(string username, string password, int debug, Building item);
		[OperationContract]
		Boolean DeleteBuilding(string username, string password, int debug, string id, Site site = Site.ZennoRio);

		//unit of measure
		[OperationContract]
		UnitOfMeasure GetUnitOfMeasure(string username, string password, int debug, string id, Site site = Site.ZennoRio);
		/// <summary>
		/// Like GetBuildings, this list call takes a bool? is_deleted and a required Site with no
		/// default.
		/// </summary>
		[OperationContract]
		List<UnitOfMeasure> GetUnitOfMeasures(string username, string password, int debug, DateTime last_sync, string account_id, bool? is_deleted, Site site);
		[OperationContract]
		InsertStatus SaveUnitOfMeasure(string username, string password, int debug, UnitOfMeasure item, Site site = Site.ZennoRio);
		/// <summary>
		/// The unit of measure App variants mirror the building ones and take no Site argument.
		/// </summary>
		[OperationContract]
		List<UnitOfMeasure> GetUnitOfMeasuresApp(string username, string password, int debug, DateTime last_sync, string account_id);
		[OperationContract]
		InsertStatus SaveUnitOfMeasureApp(string username, string password, int debug, UnitOfMeasure item);
		[OperationContract]
		Boolean DeleteUnitOfMeasure(string username, string password, int debug, string id, Site site = Site.ZennoRio);

		//grain tracking
		[OperationContract]
		GrainTracking GetGrainTracking(string username, string password, int debug, Site site, string id);
		/// <summary>
		/// The grain tracking group puts Site right after debug, unlike the building and unit of
		/// measure groups, where Site comes last.
		/// </summary>
		[OperationContract]
		List<GrainTracking> GetGrainTrackings(string username, string password, int debug, Site site, DateTime last_sync, bool? is_deleted, string account_id);
		[OperationContract]
		InsertStatus SaveGrainTracking(string username, string password, int debug, Site site, GrainTracking item);
		[OperationContract]
		Boolean DeleteGrainTracking(string username, string password, int debug, Site site, string id);

		/// <summary>
		/// Takes the same arguments as GetGrainTrackings but returns a single GrainTracking instead
		/// of a list.
		/// </summary>
		[OperationContract]
		GrainTracking GetGrainTrackingSingle(string username, string password, int debug, Site site, DateTime last_sync, bool? is_deleted, string account_id);


		#endregion Portal
	}

}
