// Stand-in for the ZennoRio data cloud server: the contract operations the app calls, answered from the store.
// Each method has the name of an IZennoRioDataCloudService operation and its parameters after
// (username, password, debug); Dispatch checks the credentials before it calls one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using DataModel;
using ZennoRio;

namespace CloudService
{
	public partial class Ops
	{
		// The user whose username and password came with the call under way; null if they match no one.
		public UserInfo Caller;

		public UserInfo Login(string username, string password)
		{
			var u = UserByName(username);
			return u != null && !u.is_deleted && !string.IsNullOrEmpty(password) && u.password == password ? u : null;
		}

		UserInfo UserByName(string username)
		{
			return string.IsNullOrEmpty(username) ? null : db.FindWithQuery<UserInfo>("select * from UserInfo where usr_email = ? collate nocase", username);
		}

		// Other users' passwords never leave the server.
		UserInfo Blank(UserInfo u)
		{
			if (u != null && (Caller == null || u.id != Caller.id))
				u.password = "";
			return u;
		}

		RegisteredUserData Registered(UserInfo u)
		{
			var access = db.Table<AccountAccess>().Where(a => a.userInfo_id == u.id).ToArray();
			var profIds = new HashSet<string>(access.Select(a => a.accountProfile_id));
			var profs = db.Table<AccountProfile>().ToList().Where(p => profIds.Contains(p.id) || p.userOwner_id == u.id).ToArray();
			profIds.UnionWith(profs.Select(p => p.id));
			var userIds = new HashSet<string>(db.Table<AccountAccess>().ToList().Where(a => profIds.Contains(a.accountProfile_id)).Select(a => a.userInfo_id));
			userIds.UnionWith(profs.Select(p => p.userOwner_id));
			userIds.Remove(u.id);
			var users = db.Table<UserInfo>().ToList().Where(x => userIds.Contains(x.id)).Select(Blank).ToArray();
			return new RegisteredUserData { User = Blank(u), Users = users, AccountAccess = access, AccountProfiles = profs };
		}

		#region Registration and users
		public UserQueryStatus RegisterNewUser(UserInfo uInfo, AccountProfile acountProfile, AccountAccess accountAccess)
		{
			if (uInfo == null || string.IsNullOrEmpty(uInfo.usr_email) || string.IsNullOrEmpty(uInfo.password))
				return new UserQueryStatus();
			if (UserByName(uInfo.usr_email) != null)
				return new UserQueryStatus { UserNameTaken = true };
			var prof = acountProfile ?? new AccountProfile();
			var acc = accountAccess ?? new AccountAccess();
			uInfo.id = NewId(uInfo.id);
			prof.id = NewId(prof.id);
			string account = NewId(Or(prof.account_id, Or(uInfo.account_id, acc.account_id)));
			uInfo.account_id = Or(uInfo.account_id, account);
			prof.account_id = Or(prof.account_id, account);
			acc.account_id = Or(acc.account_id, account);
			prof.userOwner_id = Or(prof.userOwner_id, uInfo.id);
			acc.userInfo_id = Or(acc.userInfo_id, uInfo.id);
			acc.accountProfile_id = Or(acc.accountProfile_id, prof.id);
			Put(uInfo);
			Put(prof);
			Put(acc);
			return new UserQueryStatus { Valid = true };
		}

		public bool UsernameAvailable(string usrname)
		{
			return UserByName(usrname) == null;
		}

		public bool ValidateUser()
		{
			return Caller != null;
		}

		public RegisteredUserData GetRegisteredUser(string usrname, string psword)
		{
			var u = Login(usrname, psword);
			return u == null ? null : Registered(u);
		}

		public RegisteredUserData GetUpdatedUserData(string id, DateTime last_sync)
		{
			var u = Find<UserInfo>(id);
			return u == null ? null : Registered(u);
		}

		public UserInfo[] GetUsersLike(string usrname)
		{
			return db.Table<UserInfo>().ToList().Where(u => !string.IsNullOrEmpty(usrname) && (u.usr_email ?? "").IndexOf(usrname, StringComparison.OrdinalIgnoreCase) >= 0).Select(Blank).ToArray();
		}

		static bool Like(string value, string part)
		{
			return string.IsNullOrEmpty(part) || (value ?? "").IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		// Users matching the names who have no access to the profile yet.
		public UserInfo[] GetUsersToInviteByName(string firstName, string lastName, string account_profile_id)
		{
			if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName))
				return new UserInfo[0];
			var have = new HashSet<string>(db.Table<AccountAccess>().Where(a => a.accountProfile_id == account_profile_id && !a.is_deleted).ToList().Select(a => a.userInfo_id));
			return db.Table<UserInfo>().Where(u => !u.is_deleted).ToList().Where(u => Like(u.first_name, firstName) && Like(u.last_name, lastName) && !have.Contains(u.id)).Select(Blank).ToArray();
		}

		void SaveStats(UserStats s)
		{
			db.Execute("delete from UserStats where usr_id = ?", s.usr_id);
			db.Insert(s);
		}

		public void AddUpdateUserStats(UserStats uStats)
		{
			if (uStats == null)
				throw new FaultException("No UserStats was sent.");
			uStats.usr_id = Or(uStats.usr_id, Caller.id);
			SaveStats(uStats);
		}

		public bool UpdateAndroidAppVersion(string currentVersion, string newVersion)
		{
			var s = db.Table<UserStats>().Where(x => x.usr_id == Caller.id).FirstOrDefault() ?? new UserStats { usr_id = Caller.id };
			s.app_version = newVersion;
			SaveStats(s);
			return true;
		}
		#endregion

		#region Accounts and invites
		public AccountProfile GetAccountProfileFromOwnerId(DateTime last_sync, string usrID)
		{
			return Since<AccountProfile>(last_sync, p => p.userOwner_id == usrID).FirstOrDefault();
		}

		public AccountAccess[] GetAccountAccess(DateTime last_sync, string usrID)
		{
			return Since<AccountAccess>(last_sync, a => a.userInfo_id == usrID).ToArray();
		}

		public AccountManagementData[] GetAccountAccessByProfile(DateTime last_sync, string account_profile)
		{
			return Since<AccountAccess>(last_sync, a => a.accountProfile_id == account_profile)
				.Select(a => new AccountManagementData { User = Blank(Find<UserInfo>(a.userInfo_id)), AccountAccess = a })
				.Where(d => d.User != null).ToArray();
		}

		public InsertStatus ModifyAccountAccessPermissions(AccountAccess accountAcc)
		{
			return Put(accountAcc);
		}

		// The invitee learns of an invite from a message naming it (tag_id), when MessageType has AccountInvite.
		public InsertStatus AddAccountInvite(AccountInvite accInvite)
		{
			var st = Put(accInvite);
			var invitee = Find<UserInfo>(accInvite.invitee_id);
			Message.MessageType type;
			if (invitee != null && Enum.TryParse("AccountInvite", out type) && !db.Table<ArchivableMessage>().Where(m => m.tag_id == accInvite.id).Any())
			{
				var prof = Find<AccountProfile>(accInvite.account_profile_id);
				Put(new ArchivableMessage {
					account_id = invitee.account_id, user_id = invitee.id, tag_id = accInvite.id, message_type = (int)type,
					message_text = (Caller.first_name + " " + Caller.last_name).Trim() + " invites you to " + (prof == null ? "an account" : prof.account_name) });
			}
			return st;
		}

		public List<AccountInvite> GetAccountInvitesApp(Site site, DateTime last_sync, bool? is_deleted, string account_id)
		{
			return ByDate<AccountInvite>(last_sync, account_id).Where(i => is_deleted == null || i.is_deleted == is_deleted).ToList();
		}

		AccountInvite Answer(AccountInvite accInvite, int status)
		{
			var inv = accInvite == null ? null : Find<AccountInvite>(accInvite.id);
			if (inv == null)
				throw new FaultException("No such invite.");
			if (inv.invitee_id != Caller.id)
				throw new FaultException("Only the invitee answers an invite.");
			inv.account_status = status;
			Put(inv);
			return inv;
		}

		// An accepted invite gives the invitee access to the profile.
		RegisteredUserData Join(AccountInvite inv)
		{
			if (!db.Table<AccountAccess>().Where(a => a.userInfo_id == inv.invitee_id && a.accountProfile_id == inv.account_profile_id).Any())
			{
				var prof = Find<AccountProfile>(inv.account_profile_id);
				Put(new AccountAccess { userInfo_id = inv.invitee_id, accountProfile_id = inv.account_profile_id, accountType_id = inv.account_type_id,
					account_id = prof == null ? inv.account_id : prof.account_id });
			}
			return Registered(Caller);
		}

		public RegisteredUserData AcceptAccountInvite(AccountInvite accInvite)
		{
			return Join(Answer(accInvite, (int)AccountInvite.InviteStatus.Accepted));
		}

		public UpdatedInviteData AcceptDeclineAccountInvite(AccountInvite accInvite, Message msg)
		{
			var inv = Answer(accInvite, accInvite == null ? 0 : accInvite.account_status);
			if (msg != null)
				msg.last_modified = Put(new ArchivableMessage(msg)).last_modified;
			var reg = inv.account_status == (int)AccountInvite.InviteStatus.Accepted ? Join(inv) : null;
			return new UpdatedInviteData { Success = true, RegUserData = reg, Msg = msg, ActInvite = inv };
		}
		#endregion

		#region Messages
		Message ToMessage(ArchivableMessage a)
		{
			return new Message(a) { AccountInvite = Find<AccountInvite>(a.tag_id) };
		}

		public Message[] GetMessages(DateTime last_sync, string usr_id)
		{
			var u = Find<UserInfo>(usr_id);
			string email = u == null ? usr_id : u.usr_email;
			return Since<ArchivableMessage>(last_sync).Where(m => m.user_id == usr_id || string.Equals(m.user_id, email, StringComparison.OrdinalIgnoreCase)).Select(ToMessage).ToArray();
		}

		public InsertStatus UpdateMessage(Message msg)
		{
			return Put(msg == null ? null : new ArchivableMessage(msg));
		}
		#endregion

		#region Reference lists (the server's own rows, from the seed file)
		public AccountType[] GetAccountTypesByDate(DateTime last_sync) { return ByDate<AccountType>(last_sync, null); }
		public UserType[] GetUserTypes(DateTime last_sync) { return ByDate<UserType>(last_sync, null); }
		public Country[] GetCountries(DateTime last_sync) { return ByDate<Country>(last_sync, null); }
		public BusinessCatetory[] GetBizCategories(DateTime last_sync) { return ByDate<BusinessCatetory>(last_sync, null); }
		public Product[] GetAvailableProducts(DateTime last_sync) { return ByDate<Product>(last_sync, null); }
		public PartnerCategory[] GetPartnerCategoriesByDate(DateTime last_sync) { return ByDate<PartnerCategory>(last_sync, null); }
		public PartnerType[] GetPartnerTypesByDate(DateTime last_sync) { return ByDate<PartnerType>(last_sync, null); }
		public HandShakeType[] GetHandShakeTypesByDate(DateTime last_sync) { return ByDate<HandShakeType>(last_sync, null); }
		public Activity[] GetActivities() { return ByDate<Activity>(DateTime.MinValue, Caller == null ? null : Caller.account_id); }
		public Category[] GetScoutingCategoriesByDate(DateTime last_sync) { return ByDate<Category>(last_sync, Caller == null ? null : Caller.account_id); }
		public CategoryType[] GetScoutingCategoriesTypeByDate(DateTime last_sync, string account_id) { return ByDate<CategoryType>(last_sync, account_id); }
		public Crop[] GetCropsByDate(DateTime last_sync, string account_id) { return ByDate<Crop>(last_sync, account_id); }

		public PartnerDetailsRoles[] GetPartnerDetailsByDate(DateTime last_sync)
		{
			return ByDate<PartnerDetails>(last_sync, null).Select(p => new PartnerDetailsRoles(p,
				db.Table<PartnerRole>().Where(r => r.partner_detail_id == p.id).ToList().Select(r => Find<Role>(r.role_id)).Where(r => r != null).ToArray())).ToArray();
		}
		#endregion

		#region Setup data of an account
		public Client[] GetClientsByDate(DateTime last_sync, string account_id) { return ByDate<Client>(last_sync, account_id); }
		public InsertStatus AddClient(Client client) { return Put(client); }
		public Farm[] GetFarmsByDate(DateTime last_sync, string account_id) { return ByDate<Farm>(last_sync, account_id); }
		public InsertStatus AddFarm(Farm farm) { return Put(farm); }
		public Field[] GetFieldsByDate(DateTime last_sync, string account_id) { return ByDate<Field>(last_sync, account_id); }
		public InsertStatus AddField(Field field) { return Put(field); }
		public Operator[] GetOperatorsByDate(DateTime last_sync, string account_id) { return ByDate<Operator>(last_sync, account_id); }
		public InsertStatus AddOperator(Operator oper) { return Put(oper); }
		public Vehicle[] GetVehiclesByDate(DateTime last_sync, string account_id) { return ByDate<Vehicle>(last_sync, account_id); }
		public InsertStatus AddVehicle(Vehicle vehic) { return Put(vehic); }
		public Implement[] GetImplementsByDate(DateTime last_sync, string account_id) { return ByDate<Implement>(last_sync, account_id); }
		public InsertStatus AddImplement(Implement implement) { return Put(implement); }
		public ImplementType[] GetImplementTypesByDate(DateTime last_sync, string account_id) { return ByDate<ImplementType>(last_sync, account_id); }
		public ImplementModel[] GetImplementModelsByDate(DateTime last_sync, string account_id) { return ByDate<ImplementModel>(last_sync, account_id); }
		public MachineType[] GetMachineTypesByDate(DateTime last_sync, string account_id) { return ByDate<MachineType>(last_sync, account_id); }
		public MachineModel[] GetMachineModelsByDate(DateTime last_sync, string account_id) { return ByDate<MachineModel>(last_sync, account_id); }
		public Chemical[] GetChemicalsByDate(DateTime last_sync, string account_id) { return ByDate<Chemical>(last_sync, account_id); }
		public Fertilizer[] GetFertilizersByDate(DateTime last_sync, string account_id) { return ByDate<Fertilizer>(last_sync, account_id); }
		public CropInput[] GetCropInputsByDate(DateTime last_sync, string account_id) { return ByDate<CropInput>(last_sync, account_id); }
		public InsertStatus AddCropInput(CropInput cropInput) { return Put(cropInput); }
		public InsertStatus AddCrop(Crop crop) { return Put(crop); }
		public InsertStatus AddActivity(Activity activity) { return Put(activity); }
		public List<Building> GetBuildingsApp(DateTime last_sync, string account_id) { return ByDate<Building>(last_sync, account_id).ToList(); }
		public InsertStatus SaveBuildingApp(Building item) { return Put(item); }
		public List<UnitOfMeasure> GetUnitOfMeasuresApp(DateTime last_sync, string account_id) { return ByDate<UnitOfMeasure>(last_sync, account_id).ToList(); }
		public InsertStatus SaveUnitOfMeasureApp(UnitOfMeasure item) { return Put(item); }
		public LiveView[] GetLiveViews(DateTime last_sync, string account_id) { return ByDate<LiveView>(last_sync, account_id); }
		public InsertStatus AddLiveView(LiveView lv) { return Put(lv); }
		public BizView[] GetBizViews(DateTime last_sync) { return Since<BizView>(last_sync).ToArray(); }
		public InsertStatus AddBizView(BizView bv) { return Put(bv); }
		public AccountPartner[] GetAccountPartnersByDate(DateTime last_sync, string account_id) { return ByDate<AccountPartner>(last_sync, account_id); }

		// A field goes up with its boundary points, and comes back with them.
		public InsertStatus AddBoundary(Boundary boundary)
		{
			if (boundary == null || boundary.field == null)
				throw new FaultException("No field was sent.");
			var st = Put(boundary.field);
			var points = boundary.fieldPositions ?? new FieldPosition[0];
			foreach (var p in points)
			{
				p.field_id = Or(p.field_id, boundary.field.id);
				p.account_id = Or(p.account_id, boundary.field.account_id);
			}
			if (points.Length > 0)
				Put(points);
			return st;
		}

		public Boundary[] GetBoundaries(DateTime last_sync, string account_id)
		{
			return ByDate<Field>(last_sync, account_id).Select(f => new Boundary { field = f,
				fieldPositions = db.Table<FieldPosition>().Where(p => p.field_id == f.id).OrderBy(p => p.series_id).ToArray() }).ToArray();
		}

		public PartnerConnectResp ConnectToDealer(HandShakeDealerConnect dealerHandshake)
		{
			var dealer = dealerHandshake == null ? null : Find<PartnerDetails>(dealerHandshake.partner_id);
			if (dealer == null || !dealer.is_active)
				return new PartnerConnectResp { connect_message = "No active dealer has that id." };
			var prof = Find<AccountProfile>(dealerHandshake.account_profile_id);
			var ap = new AccountPartner { account_id = prof == null ? Caller.account_id : prof.account_id, account_profile_id = dealerHandshake.account_profile_id,
				partner_detail_id = dealer.id, username = dealerHandshake.username, password = dealerHandshake.password };
			Put(ap);
			return new PartnerConnectResp { success = true, connect_message = "Connected to " + dealer.name, accountPartner = ap };
		}
		#endregion

		#region Purchases
		public PurchasedProduct[] GetPurchasedProducts(string account_id)
		{
			return db.Table<PurchasedProduct>().Where(p => p.account_id == account_id).ToArray();
		}

		public InsertStatus InsertPurchasedProduct(PurchasedProduct purchProd) { return Put(purchProd); }
		#endregion

		#region Jobs, sessions, work and snapshots
		Job WithInputs(Job j)
		{
			j.crop_inputs = db.Table<CropInpJobComp>().Where(c => c.job_id == j.id).ToArray();
			return j;
		}

		public Job[] GetJobs(string account_id) { return ByDate<Job>(DateTime.MinValue, account_id).Select(WithInputs).ToArray(); }
		public Job[] GetJobsByDate(DateTime last_sync, string account_id) { return ByDate<Job>(last_sync, account_id).Select(WithInputs).ToArray(); }

		public Job[] GetPartnerJobs(DateTime last_sync, string account_id, string partner_id)
		{
			return ByDate<Job>(last_sync, account_id).Where(j => j.partner_id == partner_id).Select(WithInputs).ToArray();
		}

		// The job is stamped by the server; dateOfLastSession is not kept.
		public JobServerSyncStatus AddJob(Job job, DateTime dateOfLastSession)
		{
			var st = Put(job);
			var inputs = job.crop_inputs ?? new CropInpJobComp[0];
			foreach (var c in inputs)
			{
				c.job_id = job.id;
				c.account_id = Or(c.account_id, job.account_id);
			}
			if (inputs.Length > 0)
				Put(inputs);
			return new JobServerSyncStatus { Success = st.Success, LastModified = st.last_modified };
		}

		public InsertStatus DeleteJob(Job job)
		{
			var stored = job == null ? null : Find<Job>(job.id) ?? job;
			if (stored != null)
				stored.is_deleted = true;
			return Put(stored);
		}

		static int Max(int max)
		{
			return max > 0 ? max : int.MaxValue;
		}

		public JobSessionQueryStatus GetJobSessions(string jobid, DateTime dateOfLastSync, int max)
		{
			var list = Since<JobSession>(dateOfLastSync, s => s.job_id == jobid).Take(Max(max)).ToArray();
			return new JobSessionQueryStatus { Success = true, JobId = jobid, jobSessions = list, Count = list.Length };
		}

		public JobSessionStatus AddJobSession(JobSession jobSession)
		{
			return new JobSessionStatus { Success = true, date = Put(jobSession).last_modified };
		}

		// series_id is the count of works already received: the app adds up Count to ask for the next page.
		public SessionWorkQueryStatus GetSessionWorks(string session_id, int series_id, int max)
		{
			var list = db.Table<SessionWork>().Where(w => w.session_id == session_id).OrderBy(w => w.series_id).Skip(series_id).Take(Max(max)).ToArray();
			return new SessionWorkQueryStatus { Success = true, SessionId = session_id, SessionWorks = list, Count = list.Length,
				last_series_id = list.Length > 0 ? list.Last().series_id : series_id };
		}

		public bool AddSessionWork(SessionWork sessionWork) { return Put(sessionWork).Success; }

		public AssetSnapQueryStatus GetAssetSnapshots(string jobWorkId, int series_id, int max)
		{
			var list = db.Table<AssetSnapshot>().Where(a => a.sessionWork_id == jobWorkId).OrderBy(a => a.series_id).Skip(series_id).Take(Max(max)).ToArray();
			return new AssetSnapQueryStatus { Success = true, SessionWorkId = jobWorkId, Snapshots = list, Count = list.Length,
				last_series_id = list.Length > 0 ? list.Last().series_id : series_id };
		}

		public bool AddAssetSnapshots(AssetSnapshot[] assetSnaps)
		{
			return assetSnaps != null && (assetSnaps.Length == 0 || Put(assetSnaps).Success);
		}

		public AppliedImageData GetAppliedData(DateTime last_sync, string account_id, string jobId)
		{
			return ByDate<AppliedImageData>(last_sync, account_id).LastOrDefault(a => a.job_id == jobId);
		}

		public BlobFile GetBlobFile(string account_id, string filename)
		{
			return db.Table<BlobFile>().Where(b => b.Container == account_id && b.Name == filename).FirstOrDefault();
		}

		public List<PctLayer> GetPctLayers(DateTime last_sync, string account_id, string grower_id, string farm_id, string field_id)
		{
			return ByDate<PctLayer>(last_sync, account_id).Where(l => (grower_id == null || l.grower_id == grower_id)
				&& (farm_id == null || l.farm_id == farm_id) && (field_id == null || l.field_id == field_id)).ToList();
		}

		#endregion

		#region Scouting and grain tracking
		public InsertStatus AddScoutingInfo(ScoutingInfoDet scoutInfo) { return Put(scoutInfo); }

		public ScoutingInfoDet GetSingleScoutingInfo(DateTime last_sync, string account_id)
		{
			return ByDate<ScoutingInfoDet>(last_sync, account_id).FirstOrDefault();
		}

		public InsertStatus SaveGrainTracking(Site site, GrainTracking item) { return Put(item); }

		public GrainTracking GetGrainTrackingSingle(Site site, DateTime last_sync, bool? is_deleted, string account_id)
		{
			return ByDate<GrainTracking>(last_sync, account_id).FirstOrDefault(g => is_deleted == null || g.is_deleted == is_deleted);
		}
		#endregion
	}
}
