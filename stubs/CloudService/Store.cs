// Stand-in for the ZennoRio data cloud server: its SQLite store, kept in the DataModel classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.Text.Json;
using DataModel;
using SQLite;

namespace CloudService
{
	public partial class Ops
	{
		static readonly Type[] Tables = {
			typeof(UserInfo), typeof(AccountProfile), typeof(AccountAccess), typeof(AccountType), typeof(UserType), typeof(Country),
			typeof(BusinessCatetory), typeof(Activity), typeof(Crop), typeof(CropInput), typeof(Category), typeof(CategoryType),
			typeof(Product), typeof(PurchasedProduct), typeof(Client), typeof(Farm), typeof(Field), typeof(FieldPosition),
			typeof(Operator), typeof(Vehicle), typeof(Implement), typeof(ImplementType), typeof(ImplementModel), typeof(MachineType),
			typeof(MachineModel), typeof(Chemical), typeof(Fertilizer), typeof(Job), typeof(CropInpJobComp), typeof(JobSession),
			typeof(SessionWork), typeof(AssetSnapshot), typeof(ScoutingInfoDet), typeof(ArchivableMessage), typeof(AccountInvite),
			typeof(LiveView), typeof(BizView), typeof(Building), typeof(UnitOfMeasure), typeof(GrainTracking), typeof(PartnerCategory),
			typeof(PartnerType), typeof(HandShakeType), typeof(PartnerDetails), typeof(PartnerRole), typeof(Role), typeof(AccountPartner),
			typeof(PctLayer), typeof(BlobFile), typeof(AppliedImageData), typeof(UserStats) };

		readonly SQLiteConnection db;
		readonly Dictionary<Type, DateTime> stamps = new Dictionary<Type, DateTime>();

		public Ops(string dbPath, string seedPath)
		{
			db = new SQLiteConnection(dbPath);
			foreach (var t in Tables)
				db.CreateTable(t);
			if (seedPath != null && File.Exists(seedPath))
				Seed(seedPath);
		}

		public void Close()
		{
			db.Close();
		}

		// Rows of the seed file whose id is not stored yet are stored, stamped with the time of loading.
		void Seed(string path)
		{
			var now = Second(DateTime.UtcNow);
			foreach (var table in JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).RootElement.EnumerateObject())
			{
				var type = typeof(BaseEntity).Assembly.GetType("DataModel." + table.Name) ?? throw new InvalidDataException("seed: no DataModel." + table.Name);
				var map = db.GetMapping(type);
				foreach (BaseEntity row in (Array)JsonSerializer.Deserialize(table.Value.GetRawText(), type.MakeArrayType()))
				{
					if (db.Find(row.id, map) != null)
						continue;
					row.date_added = row.last_modified = now;
					db.Insert(row);
				}
			}
		}

		static DateTime Second(DateTime t)
		{
			return new DateTime(t.Ticks - t.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
		}

		// The store keeps UTC; a time without a zone is taken as UTC.
		static DateTime Utc(DateTime t)
		{
			return t.Kind == DateTimeKind.Local ? t.ToUniversalTime() : DateTime.SpecifyKind(t, DateTimeKind.Utc);
		}

		static string Or(string value, string fallback)
		{
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		static string NewId(string id)
		{
			return Or(id, Guid.NewGuid().ToString());
		}

		// Modification stamps are whole seconds, strictly rising per table: the app asks again from
		// its newest last_modified plus one second, so no two stores of a table share a second.
		DateTime Stamp<T>() where T : BaseEntity, new()
		{
			DateTime last;
			if (!stamps.TryGetValue(typeof(T), out last))
			{
				var newest = db.Table<T>().OrderByDescending(r => r.last_modified).FirstOrDefault();
				last = newest == null ? DateTime.MinValue : newest.last_modified;
			}
			var now = Second(DateTime.UtcNow);
			if (now.Ticks <= last.Ticks)
				now = new DateTime(last.Ticks, DateTimeKind.Utc).AddSeconds(1);
			return stamps[typeof(T)] = now;
		}

		// Insert or replace the rows, all with one new stamp, as rows that are on the server; the reply names the first row.
		InsertStatus Put<T>(params T[] rows) where T : BaseEntity, new()
		{
			if (rows == null || rows.Length == 0 || rows.Any(r => r == null))
				throw new FaultException("No " + typeof(T).Name + " was sent.");
			var stamp = Stamp<T>();
			foreach (var row in rows)
			{
				row.id = NewId(row.id);
				row.last_modified = stamp;
				row.added_to_server = true;
				if (row.date_added == default(DateTime))
					row.date_added = stamp;
				db.InsertOrReplace(row, typeof(T));
			}
			return new InsertStatus { Success = true, Id = rows[0].id, last_modified = stamp };
		}

		T Find<T>(string id) where T : new()
		{
			return id == null ? default(T) : db.Find<T>(id);
		}

		// Rows modified at or after since, oldest first.
		List<T> Since<T>(DateTime since, Expression<Func<T, bool>> and = null) where T : BaseEntity, new()
		{
			since = Utc(since);
			var q = db.Table<T>().Where(r => r.last_modified >= since);
			return (and == null ? q : q.Where(and)).OrderBy(r => r.last_modified).ToList();
		}

		// The server's own rows (no account) and, for a signed-in caller, those of the account.
		T[] ByDate<T>(DateTime since, string account) where T : BaseEntity, new()
		{
			string mine = Caller == null ? null : Or(account, null);
			return Since<T>(since, r => r.account_id == null || r.account_id == "" || r.account_id == mine).ToArray();
		}
	}
}
