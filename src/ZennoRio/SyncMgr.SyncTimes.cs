/*
 * Rebuilds the in-memory map of per-object sync times from SQLite rows of DataSyncObj, each keyed
 * by an account id and an object name. Fifteen object names go through the same read-or-seed step.
 * When a row exists, its sync_time is copied into lastSyncTimeDict; when none exists, a row dated
 * ten years before the current UTC time is inserted and that value is cached instead. Fourteen of
 * these names use CurrentAccountId, while "Message" uses CurrentHomeAccountId. "Client" and "Farm"
 * are only read, never seeded, so they can end up absent from the map. In this method the
 * dictionary lock is only ever taken inside the connection lock.
 */
using System;
using System.Linq;

namespace ZennoRio
{
    public partial class SyncMgr
    {
        #region Sync Time Management

        // The time stored in the DB is UTC time.
		private void InitLastSyncTimes()
        {
            // The dictionary is emptied first, so no entry from an earlier run can survive; after
            // this method only the names handled below hold values. Clear runs before either lock
            // is taken.
            lastSyncTimeDict.Clear();

            // Read once and reused by the fourteen blocks that follow and by the Client and Farm
            // loop. If the current account changes while the method runs, these blocks still use
            // the captured id.
            var accountId = accountMgr.CurrentAccountId;

            // The connection lock is held across the existence check, the read or insert, and the
            // dictionary update. The check and the insert therefore happen as one step with
            // respect to other code that locks the same connection object.
            lock (sqliteMgr.Conn)
			{
                // The object name is both the dictionary key and the obj_name column value, so it
                // must match exactly whatever key is later read from lastSyncTimeDict.
                const string obj_name = "Vehicle";
				// Any runs as its own query filtered on both account_id and obj_name, so a row for
				// the same name under another account does not count.
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == obj_name))
				{
					// Reached only when Any found a match, which keeps First from throwing on an
					// empty result. If several rows share this account and name, only the first
					// one returned is used.
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == obj_name).First();
					// Nested inside the connection lock, so the order is connection first,
					// dictionary second, the same order used by every block in this method.
					lock(lastSyncTimeDict)
					{
						// After the Clear above the key is normally absent and Add runs. The
						// indexer branch only matters if another thread has written the key since
						// then; in that case the value is overwritten rather than Add throwing on
						// a duplicate key.
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					// There is no row yet for this account and name, so one is created to seed the
					// sync time. The next call of this method will find it and take the Any
					// branch.
					var newDso = new DataSyncObj();
					// The row id is a new GUID in its 36-character hyphenated string form,
					// unrelated to the account or name.
					newDso.id = Guid.NewGuid().ToString();
					newDso.account_id = accountId;
					newDso.obj_name = obj_name;
					// The seed is ten years before the current UTC time. AddYears keeps month, day
					// and time of day, so noon on a given day becomes noon on the same calendar
					// day ten years earlier, and 29 February falls back to 28 February.
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					// The row is written before the dictionary is updated, so when the insert
					// succeeds the cached value has a matching stored row. If Insert throws, this
					// name is left out of the dictionary and the remaining names are not
					// processed.
					sqliteMgr.Conn.Insert(newDso);
					// The cached value is taken from newDso as computed, not reread from the
					// database.
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			// Same read-or-seed step as the Vehicle block, for "Implement". The connection lock is
			// released between names, so other code using the connection can run between blocks.
			lock (sqliteMgr.Conn)
			{
				const string obj_name = "Implement";
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == obj_name))
				{
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == obj_name).First();
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					var newDso = new DataSyncObj();
					newDso.id = Guid.NewGuid().ToString();
					newDso.account_id = accountId;
					newDso.obj_name = obj_name;
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					sqliteMgr.Conn.Insert(newDso);
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			lock (sqliteMgr.Conn)
			{
				const string obj_name = "Crop";
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == obj_name))
				{
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == obj_name).First();
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					var newDso = new DataSyncObj();
					newDso.id = Guid.NewGuid().ToString();
					newDso.account_id = accountId;
					newDso.obj_name = obj_name;
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					sqliteMgr.Conn.Insert(newDso);
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			lock (sqliteMgr.Conn)
			{
				// "CropInput" is matched exactly, so it has its own row and time, independent of
				// "Crop".
				const string obj_name = "CropInput";
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == obj_name))
				{
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == obj_name).First();
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					var newDso = new DataSyncObj();
					newDso.id = Guid.NewGuid().ToString();
					newDso.account_id = accountId;
					newDso.obj_name = obj_name;
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					sqliteMgr.Conn.Insert(newDso);
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			lock (sqliteMgr.Conn)
			{
				const string obj_name = "Job";
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == obj_name))
				{
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == obj_name).First();
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					var newDso = new DataSyncObj();
					newDso.id = Guid.NewGuid().ToString();
					newDso.account_id = accountId;
					newDso.obj_name = obj_name;
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					sqliteMgr.Conn.Insert(newDso);
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			lock (sqliteMgr.Conn)
			{
				const string obj_name = "Field";
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == obj_name))
				{
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == obj_name).First();
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					var newDso = new DataSyncObj();
					newDso.id = Guid.NewGuid().ToString();
					newDso.account_id = accountId;
					newDso.obj_name = obj_name;
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					sqliteMgr.Conn.Insert(newDso);
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			lock (sqliteMgr.Conn)
			{
				const string obj_name = "Category";
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == obj_name))
				{
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == obj_name).First();
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					var newDso = new DataSyncObj();
					newDso.id = Guid.NewGuid().ToString();
					newDso.account_id = accountId;
					newDso.obj_name = obj_name;
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					sqliteMgr.Conn.Insert(newDso);
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			lock (sqliteMgr.Conn)
			{
				// "CategoryType" gets a separate row from "Category" because obj_name is compared
				// for equality, not by prefix.
				const string obj_name = "CategoryType";
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == obj_name))
				{
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == obj_name).First();
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					var newDso = new DataSyncObj();
					newDso.id = Guid.NewGuid().ToString();
					newDso.account_id = accountId;
					newDso.obj_name = obj_name;
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					sqliteMgr.Conn.Insert(newDso);
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			lock (sqliteMgr.Conn)
			{
				const string obj_name = "ScoutingInfo";
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == obj_name))
				{
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == obj_name).First();
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					var newDso = new DataSyncObj();
					newDso.id = Guid.NewGuid().ToString();
					newDso.account_id = accountId;
					newDso.obj_name = obj_name;
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					sqliteMgr.Conn.Insert(newDso);
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			lock (sqliteMgr.Conn)
			{
				const string obj_name = "Building";
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == obj_name))
				{
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == obj_name).First();
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					var newDso = new DataSyncObj();
					newDso.id = Guid.NewGuid().ToString();
					newDso.account_id = accountId;
					newDso.obj_name = obj_name;
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					sqliteMgr.Conn.Insert(newDso);
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			lock (sqliteMgr.Conn)
			{
				const string obj_name = "UnitOfMeasure";
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == obj_name))
				{
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == obj_name).First();
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					var newDso = new DataSyncObj();
					newDso.id = Guid.NewGuid().ToString();
					newDso.account_id = accountId;
					newDso.obj_name = obj_name;
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					sqliteMgr.Conn.Insert(newDso);
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			lock (sqliteMgr.Conn)
			{
				const string obj_name = "GrainTracking";
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == obj_name))
				{
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == obj_name).First();
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					var newDso = new DataSyncObj();
					newDso.id = Guid.NewGuid().ToString();
					newDso.account_id = accountId;
					newDso.obj_name = obj_name;
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					sqliteMgr.Conn.Insert(newDso);
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			lock (sqliteMgr.Conn)
			{
				const string obj_name = "Operator";
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == obj_name))
				{
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == obj_name).First();
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					var newDso = new DataSyncObj();
					newDso.id = Guid.NewGuid().ToString();
					newDso.account_id = accountId;
					newDso.obj_name = obj_name;
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					sqliteMgr.Conn.Insert(newDso);
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			lock (sqliteMgr.Conn)
			{
				const string obj_name = "AccountInvite";
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == obj_name))
				{
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == obj_name).First();
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					var newDso = new DataSyncObj();
					newDso.id = Guid.NewGuid().ToString();
					newDso.account_id = accountId;
					newDso.obj_name = obj_name;
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					sqliteMgr.Conn.Insert(newDso);
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			lock (sqliteMgr.Conn)
			{
				// The home account id is read inside the lock and used only for Message. The
				// Message sync time is stored per home account, while its dictionary key stays
				// plain "Message".
				var homeAccountId = accountMgr.CurrentHomeAccountId;

				const string obj_name = "Message";
				// The filter uses homeAccountId instead of accountId, so two accounts that share a
				// home account read the same Message row.
				if(sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == homeAccountId && u.obj_name == obj_name))
				{
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == homeAccountId && u.obj_name == obj_name).First();
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = dso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, dso.sync_time);
						}
					}
				}
				else
				{
					var newDso = new DataSyncObj();
					newDso.id = Guid.NewGuid().ToString();
					// The seeded row is owned by the home account, matching the filter above, so
					// the next call finds it.
					newDso.account_id = homeAccountId;
					newDso.obj_name = obj_name;
					newDso.sync_time = DateTime.UtcNow.AddYears(-10);
					sqliteMgr.Conn.Insert(newDso);
					lock(lastSyncTimeDict)
					{
						if(lastSyncTimeDict.ContainsKey(obj_name))
						{
							lastSyncTimeDict[obj_name] = newDso.sync_time;
						}
						else
						{ 
							lastSyncTimeDict.Add(obj_name, newDso.sync_time);
						}
					}
				}
			}

			// Clients and farms store their sync times too (ParseClientsFromServer, ParseFarmsFromServer).
			foreach (var name in new[] { "Client", "Farm" })
				lock (sqliteMgr.Conn)
				{
					// FirstOrDefault returns null when no row exists for this account and name.
					// Unlike the blocks above, nothing is inserted in that case.
					var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == name).FirstOrDefault();
					// With no row the name stays absent, since the dictionary was cleared at the
					// start, so any reader of lastSyncTimeDict must expect "Client" or "Farm" to
					// be missing. When a row exists, the indexer adds or overwrites the entry.
					if (dso != null)
						lock (lastSyncTimeDict) lastSyncTimeDict[name] = dso.sync_time;
				}
        }
        #endregion
    }
}
