/*
 * Opens one SQLite connection for the process, held by a lazily built singleton, and makes sure
 * the schema and reference rows exist before any caller gets that object. The first read of
 * Instance runs the private constructor, which calls LoadDatabase. LoadDatabase builds the file
 * path, opens Conn and creates every listed table. It then rebuilds the Country, UserType and
 * BusinessCatetory tables if creating them throws. Last, it seeds Country, UserType and
 * AccountType rows, but only into a table that is empty. Every database step locks on Conn, so any
 * other code locking the same connection object waits while that step runs. The file path is
 * published through the static rootDbPath, and two private helpers read table metadata through the
 * same connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using SQLite;

using DataModel;

namespace ZennoRio
{
    /// <summary>
    /// Sealed and with a private constructor, so Instance is the only way to reach an object of
    /// this type. All schema creation and seeding therefore happens once per process, inside that
    /// single construction, and every caller shares the connection it opened.
    /// </summary>
    public sealed class SqliteDatabaseMgr
    {
        /// <summary>
        /// A Lazy&lt;T&gt; built from a factory alone uses ExecutionAndPublication mode. If several
        /// threads read Instance at once before it exists, the constructor runs once and the other
        /// threads wait for it. If the constructor throws, for example because the database file
        /// cannot be opened or a table cannot be created, the Lazy caches that exception. Every
        /// later read of Instance then rethrows it instead of trying again, so a failed start lasts
        /// for the life of the process.
        /// </summary>
        private static readonly Lazy<SqliteDatabaseMgr> lazy = new Lazy<SqliteDatabaseMgr>(() => new SqliteDatabaseMgr());
        /// <summary>
        /// The first read pays for opening the file, creating or updating every table and seeding
        /// rows. Every later read returns the same object and the same Conn without touching the
        /// database again.
        /// </summary>
        public static SqliteDatabaseMgr Instance { get { return lazy.Value; } }

        /// <summary>
        /// Private, so only the lazy factory above can call it. It runs LoadDatabase synchronously,
        /// so the first read of Instance does not return until the tables and default rows are in
        /// place.
        /// </summary>
        private SqliteDatabaseMgr()
        {
            // Nothing here catches errors. An exception from table creation or seeding escapes the
            // constructor and leaves no instance behind; see the Lazy field for what later reads
            // of Instance then get.
            LoadDatabase();
        }
        
        #region Properties
        
        /// <summary>
        /// Static and separate from Instance: it can be set before or after the singleton is built.
        /// In this class only the Database property reads it.
        /// </summary>
        public static enumDebugFlag dbFlag { get; set; }

        /// <summary>
        /// Casts the enum to its numeric value on every read; nothing is cached. Until something
        /// assigns dbFlag, the static property holds the enum's default value, so Database returns
        /// 0. After dbFlag is set, the next read reflects the new value at once.
        /// </summary>
        public static int Database { get { return (int)dbFlag; } }

        /// <summary>The sync_status values under the name SyncMgr.OperatorsInputs gives them.</summary>
        public class SyncStatus : DataModel.SyncStatus {}

        /// <summary>
        /// Static and settable from outside, but LoadDatabase overwrites it when the singleton is
        /// built, so any value set earlier is replaced by the computed path. The connection is
        /// opened from the value LoadDatabase computes, so assigning rootDbPath later does not move
        /// the open database.
        /// </summary>
        public static string rootDbPath { get; set; }

        /// <summary>
        /// The one connection used by every method in this class and also the object they all lock
        /// on. Each method reads the property when it runs, so it uses whatever connection the
        /// property holds at that moment.
        /// </summary>
        public SQLiteConnection Conn { get; set; }
        #endregion

        /// <summary>
        /// Holds the bare file name that LoadDatabase joins to the personal folder; it is private
        /// and is only assigned in LoadDatabase.
        /// </summary>
        private string DBName { get; set; }
        
        /// <summary>
        /// Runs the whole startup sequence once, from the constructor, and the order of its steps
        /// matters. The path is computed before Conn is opened. The general tables are created
        /// before the three recovery helpers run. Each helper that can drop and recreate a table
        /// runs before the seeding step for that table, so a table emptied by a rebuild gets its
        /// default rows back in the same call. Only the first attempt inside each recovery helper
        /// has a catch; an exception from any other step ends construction.
        /// </summary>
        private void LoadDatabase()
        {
            // A bare file name with no extension; it becomes the last part of rootDbPath.
            DBName = "ZENNORIO_DB";
            
            // GetFolderPath returns the folder the runtime maps to SpecialFolder.Personal, and
            // where that is depends on the platform the app runs on. The database file sits
            // directly inside that folder, with no subfolder.
            var documents = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // Path.Combine adds the separator, giving the personal folder path followed by a
            // separator and ZENNORIO_DB. The result is stored in the static rootDbPath so other
            // code can find the file.
            rootDbPath = Path.Combine(documents, DBName);
            
            // On the only shown path into this method, the object has just been created, so Conn
            // is still null and a new connection is opened. If Conn were already set, that
            // connection would be kept and its own file used, whatever rootDbPath now holds.
            if (Conn == null)
            {
                // sqlite-net opens the file for reading and writing and creates it when it is
                // missing. A first run therefore starts from an empty database that the steps
                // below fill.
                Conn = new SQLiteConnection(rootDbPath);
            }
            // Holding one lock across all the table creations means any other code that locks the
            // same Conn cannot query a half-built schema. The lock is released even when a
            // CreateTable call throws, because the lock statement expands to a try/finally.
            lock (Conn)
            {
                // In sqlite-net, CreateTable<T> creates the table from the mapped type when it is
                // absent. When the table already exists, it compares the columns and adds, with
                // ALTER TABLE ADD COLUMN, any mapped property that has no column yet, leaving
                // existing rows and columns untouched. Running the same list on every start
                // therefore brings an older file up to the current types without losing data.
                Conn.CreateTable<Operator>();
                Conn.CreateTable<Vehicle>();
                Conn.CreateTable<Implement>();
                // None of the calls in this locked block has a catch, unlike the Country, UserType
                // and BusinessCatetory helpers below. If one throws, the tables after it in this
                // list are not created, the three helpers and the seeding never run, and
                // construction of the singleton fails.
                Conn.CreateTable<Activity>();
                Conn.CreateTable<Crop>();
                Conn.CreateTable<CropInput>();
                Conn.CreateTable<Job>();
                Conn.CreateTable<JobSession>();
                Conn.CreateTable<SessionWork>();
                
                Conn.CreateTable<AssetSnapshot>();
                Conn.CreateTable<Farm>();
                Conn.CreateTable<FieldPosition>();
                Conn.CreateTable<Category>();
                Conn.CreateTable<CategoryType>();
                Conn.CreateTable<ScoutingInfo>();
                
                // AccountType is created here, in the plain list. That is what lets
                // PrePopulateDefaultAccountTypeData query and fill it at the end of LoadDatabase
                // without a recovery helper of its own.
                Conn.CreateTable<AccountType>();
                Conn.CreateTable<AccountProfile>();
                Conn.CreateTable<AccountAccess>();
                Conn.CreateTable<AccountInvite>();
                Conn.CreateTable<UserInfo>();

                // Each CreateTable call reads the table's column list to decide whether columns
                // must be added. So every start does one schema check per listed table, even when
                // nothing has changed.
                Conn.CreateTable<LiveView>();
                Conn.CreateTable<ArchivableMessage>();
                Conn.CreateTable<DataSyncObj>();
                Conn.CreateTable<AccountSettings>();
                Conn.CreateTable<BizView>();

                Conn.CreateTable<Product>();
                Conn.CreateTable<PurchasedProduct>();
                Conn.CreateTable<CropInpJobComp>();
                
                Conn.CreateTable<PartnerDetails>();
                Conn.CreateTable<PartnerCategory>();
                Conn.CreateTable<PartnerType>();
                Conn.CreateTable<HandShakeType>();
                Conn.CreateTable<AccountPartner>();

                Conn.CreateTable<Role>();
                Conn.CreateTable<Client>();
                Conn.CreateTable<Field>();
                
                Conn.CreateTable<MachineType>();
                Conn.CreateTable<MachineModel>();
                
                Conn.CreateTable<ImplementType>();
                Conn.CreateTable<ImplementModel>();
                Conn.CreateTable<Fertilizer>();

                Conn.CreateTable<Chemical>();
                Conn.CreateTable<AppliedImageData>();
                Conn.CreateTable<PctLayer>();
                Conn.CreateTable<UnitOfMeasure>();
                Conn.CreateTable<Building>();
                // Last table of the locked block. Once the lock is released, the three helpers
                // below each take it again on their own, so other code locking Conn can run
                // between these steps.
                Conn.CreateTable<GrainTracking>();                
            }
            
            // Runs before PrePopulateDefaultCountryData. If the Country table had to be dropped
            // and rebuilt, it is empty when the seed step checks it, so the built-in list goes
            // back in on this same start.
            UpgradeCountryTable();
            // Same recovery pattern for UserType, again placed ahead of its own seed step so that
            // a rebuilt table is refilled.
            UserTypeTable();
            // BusinessCatetory gets the same drop-and-recreate recovery, but no seed step follows
            // it. A rebuild therefore leaves it empty as far as this class is concerned.
            BusinessCatetoryTable();
            
            // The three seed steps each check only their own table. Run on every start, they
            // insert rows on the first run and after a table has been emptied, and do nothing
            // otherwise. They are independent of each other, but a failure in one stops the ones
            // after it because nothing catches it.
            PrePopulateDefaultCountryData();
            PrePopulateDefaultUserTypeData();
            // AccountType has no rebuild helper. It relies on the CreateTable call in the locked
            // block above, which has already thrown and ended construction if the table could not
            // be created or updated.
            PrePopulateDefaultAccountTypeData();
        }
        
        #region Pre-populate Country table
        /// <summary>
        /// Creates the Country table, or brings it up to date, inside its own try. If CreateTable
        /// throws, for example because the stored table cannot be altered to match the mapped type,
        /// the table is dropped with all its rows and created again from scratch. Either way the
        /// table exists afterwards, unless the second attempt also throws, and that second failure
        /// is not caught.
        /// </summary>
        private void UpgradeCountryTable()
        {
            // The lock covers the attempt, the drop and the recreate. Other code holding the same
            // lock therefore never sees a moment where Country is missing.
            lock (Conn)
            {
                try
                {
                    Conn.CreateTable<Country>();
                }
                catch
                {
                    // The bare catch takes every exception type, not only SQLite errors. Dropping
                    // removes the existing rows too. The seed step later in LoadDatabase puts the
                    // default countries back because the table is then empty, but any other rows
                    // that were in it are not restored.
                    Conn.Execute(@"DROP TABLE Country");
                    // This retry is outside the try. If it fails, the exception leaves the catch
                    // block, the lock is released, and construction of the singleton fails.
                    Conn.CreateTable<Country>();
                }
            }
        }

        /// <summary>
        /// Fills Country with the built-in list the first time the table is found empty; on later
        /// starts the table already has rows and this method inserts nothing.
        /// </summary>
        private void PrePopulateDefaultCountryData()
        {
            // The list is built before taking the lock, so creating the 230 objects and parsing
            // their timestamps does not hold up other code that locks Conn.
            IEnumerable<Country> countries = GetDefaultCountries();
            
            // The emptiness check and the insert share one lock. No other code locking the same
            // Conn can insert rows between the check and the insert and cause a second copy of the
            // defaults.
            lock (Conn)
            {
                // Any() without a predicate looks at every row, whatever its is_deleted value, so
                // seeding happens only when the table has no rows at all. If even one row exists,
                // nothing is inserted and the other defaults stay missing. Example: a freshly
                // rebuilt, empty table receives all 230 rows, while a table holding a single row
                // receives none.
                if (!Conn.Table<Country>().Any())
                {
                    //Id, Code, Country, is_deleted, created, updated, sync
                    Conn.InsertAll(countries);
                }
            }
        } 

        /// <summary>
        /// Returns a new list on each call, in the order written here, and the caller inserts the
        /// rows in that order. Every entry has is_deleted false, sync_status 0 and the same
        /// date_added and last_modified values. Seeded rows therefore start out identical in those
        /// columns and differ only in id, code and country.
        /// </summary>
        private IEnumerable<Country> GetDefaultCountries()
        {
            //Default Country Data
            var countries = new List<Country>();
            // Convert.ToDateTime parses each timestamp string with the current thread culture and
            // yields a DateTime whose Kind is Unspecified. The string uses year-month-day order
            // with a 24-hour time. Each call parses its own copy, so the list does 460 parses of
            // the same text.
            countries.Add(new Country { id = "3808A3DF-881B-4081-B24B-A55AF060D59A", code = "AFG", country = "Afghanistan",    is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F64E53F6-35D1-4BB8-82DD-9662CC03A260", code = "ALB", country = "Albania",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "25104CBA-195F-4CFA-8250-5CA816A67EEE", code = "DZA", country = "Algeria",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "9324F853-40F5-4D33-8DB2-AC9C87863F2F", code = "ASM", country = "American Samoa", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "EB1557F4-8C36-4C24-BC98-0A6B4CC19BD0", code = "AND", country = "Andorra",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "73DBD7C5-E327-4118-9DB9-A785D86305E9", code = "AGO", country = "Angola",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "B7A57E1E-32F3-4E59-8867-7E76E227E738", code = "AIA", country = "Anguilla",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            // Each code is a three-letter upper-case value. Nothing in this method checks that
            // codes or ids are unique, so whether a duplicate would be rejected on insert depends
            // on how Country maps its columns.
            countries.Add(new Country { id = "C9F8AF91-15AE-4FA4-8BFD-D85105499B74", code = "ATA", country = "Antarctica",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "AF87D13F-9D04-4026-95B0-16215AB8B398", code = "ATG", country = "Antigua and Barbuda", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            // Every id is a fixed GUID-form string. A reseed after a rebuild therefore gives each
            // country the same id it had before, and stored values that point at a country id
            // still match.
            countries.Add(new Country { id = "FD7D7B2A-2BB4-420D-B204-4A9AD4CC6510", code = "ARG", country = "Argentina",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "A2BA5779-9123-427A-8098-CA8C6B7BF4EB", code = "ARM", country = "Armenia",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "32E94C6C-0362-4EB4-9FD9-B2A7E6BCE642", code = "ABW", country = "Aruba",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "6E4D7013-F05B-49AC-AAC8-071CF2A55D61", code = "AUS", country = "Australia",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "6478DCF7-7DD5-4404-A630-3C73BA4E1A84", code = "AUT", country = "Austria",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F9BA1454-7723-4729-9E6D-A93736196E32", code = "AZE", country = "Azerbaijan",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "B8ECB9B6-500B-4829-A1C7-6F783CFD015D", code = "BHS", country = "Bahamas",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "31B05166-0A56-48B8-B9EC-D6DB084872A0", code = "BHR", country = "Bahrain",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "11F8CD44-4AA9-4348-989B-8A9B47874119", code = "BGD", country = "Bangladesh",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F682ECF4-3715-4274-9524-04218DA9CEAB", code = "BRB", country = "Barbados",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "FC4E0899-E00E-4F06-A344-64062FF1363F", code = "BLR", country = "Belarus",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "302D8DFB-A2AC-4121-9C30-A63F04AD2548", code = "BEL", country = "Belgium",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "A2B0BDC6-8ADC-411B-8F83-85CB656A022D", code = "BLZ", country = "Belize",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "BAB808EC-1A88-4A19-8C4E-BFE73AC9DDCC", code = "BEN", country = "Benin",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "544B7977-1C48-4042-8E56-B55059E2E290", code = "BMU", country = "Bermuda",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "45AB134C-3E3B-4F2E-BC2A-181927176864", code = "BTN", country = "Bhutan",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "03FF7250-7DCE-48EA-9364-E018A7662509", code = "BOL", country = "Bolivia",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F62750A6-5F07-4297-9733-460FC4E20BEE", code = "BIH", country = "Bosnia and Herzegovina", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "89066CEF-FBFE-4B6C-A03D-A59500DC640B", code = "BWA", country = "Botswana",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "8097F1AE-5033-46BC-B017-7EE583B5CBCF", code = "BRA", country = "Brazil",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "76CE1474-2859-40FB-A5FE-0B32086CAD3E", code = "BGR", country = "Bulgaria",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "D428978D-6C2D-4F57-8E15-C5E01457E06D", code = "BFA", country = "Burkina Faso",   is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "2445797C-FAC8-4135-9771-09A5C95CB470", code = "BDI", country = "Burundi",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "05310A3C-7F6B-4787-ABCA-291CCBD8DC37", code = "KHM", country = "Cambodia",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "897CB11F-B184-477E-9840-613ABC5D1535", code = "CMR", country = "Cameroon",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "1DC96B2B-BA8D-4BFC-8E3F-6259798F4273", code = "CAN", country = "Canada",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F69F44DE-13B4-4318-A99D-5376E9A98061", code = "CPV", country = "Cape Verde",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "10C673EA-D1F3-48FE-BA9E-15A5C10D87F9", code = "CYM", country = "Cayman Islands", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "A2FC322B-BCA9-43C7-BE56-0CB7C39DF83E", code = "CAF", country = "Central African Republic", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "C95D0E71-C01C-4F78-A3A5-1C0821201C73", code = "TCD", country = "Chad",           is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "42D5D9B6-4E7E-44A2-959A-50FA4CE0AE64", code = "CHL", country = "Chile",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "444B334B-9BC0-445A-B6FA-7F74790114D2", code = "CHN", country = "China",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "D1E82BE1-02A1-4A19-A40A-2BFDCEC2C27C", code = "CXR", country = "Christmas Island", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "4773273D-70DA-48F3-96C6-7166A785707B", code = "CCK", country = "Cocos (Keeling) Islands", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "403094E1-8D8C-4B9B-995B-A050709177B7", code = "COL", country = "Colombia",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "73F697E2-11F9-497E-BA4C-9A84DF26A9FD", code = "COM", country = "Comoros",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "A9400089-468B-4EB7-9068-6AD5FFFFC0FF", code = "COG", country = "Congo",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "1375B431-3A2D-4EF1-8F9D-C7A57749FA6D", code = "COD", country = "Congo, Democratic Republic of the", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "29F9364D-A4C9-423E-92D4-4D0DFB83E21C", code = "COK", country = "Cook Islands",    is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "80718272-BE0F-4E60-8D09-629AA10D542F", code = "CRI", country = "Costa Rica",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            // Names may contain apostrophes, commas and parentheses. InsertAll sends every value
            // as a bound parameter, so none of these characters needs escaping in this list.
            countries.Add(new Country { id = "53E4AF6E-FCBF-46AB-9477-07966F381C7F", code = "CIV", country = "Cote d'Ivoire, Ivory Coast", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "AAB30F82-B149-44A3-8C98-ECFD54CE1098", code = "HRV", country = "Croatia",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "6C757F8C-6A41-4166-A793-4BC38B9E7FD3", code = "CUB", country = "Cuba",           is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "227BCFE2-64C8-458B-9375-2CCC4C33CE51", code = "CYP", country = "Cyprus",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "30B2B1A0-EC1A-46A5-93D8-DB34EBA49DA5", code = "CZE", country = "Czech Republic", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "AF0137F8-FD15-404D-9D9D-FF962602487C", code = "DNK", country = "Denmark",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "A8BEAEE9-E036-4834-9915-CC6D1B756385", code = "DJI", country = "Djibouti",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "80DE74DB-4651-4B9D-92F3-73B9EC52C054", code = "DMA", country = "Dominica",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "D66C4F7C-C2CC-4D5D-B913-D4756C708697", code = "DOM", country = "Dominican Republic", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "E01D541C-1EA8-49C3-8AEB-619DCAC38385", code = "ECU", country = "Ecuador",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "7A14A369-F5B6-42CB-ADF0-969F089EA9BB", code = "EGY", country = "Egypt",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "E0C27D45-9ED4-4D35-BE98-1152C6947AF6", code = "SLV", country = "El Salvador",    is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "20B0DF1F-9ADB-4058-9A95-399E54A84803", code = "GNQ", country = "Equatorial Guinea", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "12991764-DDF4-49DF-9981-DFF61619733A", code = "ERI", country = "Eritrea",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "53C34412-9713-402C-BA79-B3BE06758059", code = "EST", country = "Estonia",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "15944399-A184-41EF-B16D-183F1F214036", code = "ETH", country = "Ethiopia",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "DD7DA403-0976-4A54-BDCC-9D1796FB5C0D", code = "FLK", country = "Falkland Islands", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "EA74E881-CC27-4897-BF53-9A94C8EDD79D", code = "FRO", country = "Faroe Islands",   is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "AEFB2636-21EC-4B67-B573-7F31EBEF9CC5", code = "FJI", country = "Fiji",           is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "49829F6C-7DB6-466B-A48D-C816BF7CB578", code = "FIN", country = "Finland",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "8E2E1A9A-05A8-40BB-803D-025D2AD0A946", code = "FRA", country = "France",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "DA1717F1-0050-40B2-9637-F564C5F07EF9", code = "GUF", country = "French Guiana",  is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "139D2334-1E6E-4EC9-92A2-77696D8FB22A", code = "PYF", country = "French Polynesia", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "3561D7E0-C3BB-4B51-9A50-4227DADD7120", code = "ATF", country = "French Southern Territories", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "7C60FA35-807C-4BB8-921F-CDF1C5DEFD49", code = "GAB", country = "Gabon",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "6702261B-627F-42AC-A0A0-8A2FEA3C6EB7", code = "GMB", country = "Gambia",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "BD8DCCB0-7D74-4F86-85ED-4AEE0DB462DA", code = "GEO", country = "Georgia",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "5BB6BD9A-1A5B-4F58-97E1-DE8E5B0E60B5", code = "DEU", country = "Germany",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "FFA9EE56-C3A9-405B-BBCB-B8AC72CDDA29", code = "GHA", country = "Ghana",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "26139525-D52D-4D8C-AA95-DAEE71EFF759", code = "GIB", country = "Gibraltar",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "E61DEBA3-7BAF-4407-8E7B-10B6C18C5E4E", code = "GRC", country = "Greece",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "1AA3A595-F4C3-4866-A026-53BE1789F497", code = "GRL", country = "Greenland",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "802DA97D-B792-4D56-8BE3-95080352F736", code = "GRD", country = "Grenada",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "E143601A-FBF0-46F4-9EF9-9441E910C811", code = "GLP", country = "Guadeloupe",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "66CEBC29-1453-47E9-8780-F7D83410C7C5", code = "GUM", country = "Guam",           is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "C1837C53-6C97-42C3-BE7C-2F1B93BCF15C", code = "GTM", country = "Guatemala",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "B3DC3C8B-5E0C-4EDE-A954-0C3C6C7A1749", code = "GIN", country = "Guinea",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F52C8869-CF8D-42A4-A2EC-8A496555F83B", code = "GNB", country = "Guinea-Bissau",  is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "7687F5BA-B4EC-4FAB-94F2-12869C15EB44", code = "GUY", country = "Guyana",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "B2A5E3D1-D19C-47CB-B178-E9377E400D2A", code = "HTI", country = "Haiti",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "D3B777DB-1214-4A03-B12F-1373DFAEBF2B", code = "HND", country = "Honduras",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "A806F300-F0C7-4AD3-8365-58412FEE9702", code = "HKG", country = "Hong Kong",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "6041E5FB-61CA-41A5-AD41-4F075001A4CB", code = "HUN", country = "Hungary",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "553D0C43-F303-46AF-94EE-3CB9DB591A6C", code = "ISL", country = "Iceland",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F2D04E10-2B69-4D94-8002-1F0216461DDC", code = "IND", country = "India",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "9EBEAC48-BF05-4810-BEFD-FA2456F54907", code = "IDN", country = "Indonesia",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "C57B1768-BEF0-4463-9127-AAF6AD444461", code = "IRN", country = "Iran",           is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "BC29E471-EC5D-403B-AFF0-98182FE35548", code = "IRQ", country = "Iraq",           is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "C48C15C1-0C83-43C1-8D4C-273E35C740AE", code = "IRL", country = "Ireland",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "7E3901E2-448B-4AE9-8984-0F9FC42A5972", code = "ISR", country = "Israel",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "6E03FCCE-0FB2-4AD9-B26E-B7E121118E95", code = "ITA", country = "Italy",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F1E03097-EBF3-4D3A-B513-FBDBCF9D530A", code = "JAM", country = "Jamaica",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "AD047B45-0E13-4A68-9AF8-6D3F2193B2DF", code = "JPN", country = "Japan",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "95A6D53E-655D-4F75-B01F-CC584B9C6329", code = "JOR", country = "Jordan",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "DA8B0195-E8AD-464E-8DA7-64D56A789BC1", code = "KAZ", country = "Kazakhstan",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "52E6FA9A-261B-4C99-A37A-68866F811ACC", code = "KEN", country = "Kenya",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "A0BF0149-5268-495D-A4FB-EC2176CB9BC2", code = "KIR", country = "Kiribati",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            // Some names are written in an inverted form, such as a leading country word followed
            // by a comma and a qualifier, which keeps the list in alphabetical order by name.
            // SQLite returns rows in no guaranteed order unless a query uses ORDER BY, so the
            // insertion order alone does not preserve this sorting for readers.
            countries.Add(new Country { id = "62DCF40E-B1CC-4FCF-A82D-E08E384A191A", code = "PRK", country = "Korea, North",    is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "BCF84A2C-3CAF-4591-9B4D-B8011B783825", code = "KOR", country = "Korea, South",    is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "EDBEDB00-389F-4A68-8B29-9FBAE1E2C650", code = "KWT", country = "Kuwait",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "66A48977-FDF9-47B8-9E1E-AB43D0920DB7", code = "KGZ", country = "Kyrgyzstan",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "1ABBBDE8-23F8-4915-88D6-C0B0D6C63344", code = "LAO", country = "Laos",           is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "CB91D0E7-959E-47DA-9E82-CFAE99111A78", code = "LVA", country = "Latvia",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "A8F14B82-DFE1-48B1-9CB4-426770BB98FA", code = "LBN", country = "Lebanon",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "E75A2084-9B71-4903-B509-8786D02587BD", code = "LSO", country = "Lesotho",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "3231C986-4F97-405C-B13F-06E6E6233A83", code = "LBR", country = "Liberia",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "D0E34F69-18DC-477C-A367-3B3DFB0EE924", code = "LBY", country = "Libya",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "C22F2295-D32E-448B-93DD-1289812865B7", code = "LIE", country = "Liechtenstein",  is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "17A40FE8-324A-4A96-8FCB-86511C37E031", code = "LTU", country = "Lithuania",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "5AA46CED-5261-4CD7-84B6-FDE363999C9B", code = "LUX", country = "Luxembourg",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "45F3A6F5-877D-4588-9EDF-5D29A38E57CB", code = "MKD", country = "Macedonia",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F2CC7BEE-AA76-4562-A8DD-4DB34EB5BF25", code = "MDG", country = "Madagascar",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "CDAF9450-140A-4D01-80CD-7CF533A11047", code = "MWI", country = "Malawi",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "2F26C8F8-7E2D-4A67-8E98-259BA3CFFBFB", code = "MYS", country = "Malaysia",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "5CA144C0-2942-40D6-B463-11DD24981F04", code = "MDV", country = "Maldives",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "4AC54333-0891-49F8-B56F-192A8572EFF1", code = "MLI", country = "Mali",           is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "C48E472E-362D-4BC7-B55D-06D01636F222", code = "MLT", country = "Malta",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F18966DC-8299-4ED5-B757-C3DC7A7E1B3E", code = "MHL", country = "Marshall Islands", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "366EA6AF-85D6-4D37-A0CB-B7BB6AFDAD15", code = "MTQ", country = "Martinique",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "015772B5-21F3-433C-A370-D2F74A6D58F0", code = "MRT", country = "Mauritania",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "0268E65D-4055-4536-97DB-5A6CAE5FC4A6", code = "MUS", country = "Mauritius",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "10159F6B-1995-4ADA-95D0-A1C8C715AFE5", code = "MYT", country = "Mayotte",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "AA7639F3-63A8-4EC7-A3F8-486891E1BAD7", code = "MEX", country = "Mexico",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "D6D12D78-9093-4136-BBEB-743EB8BEA262", code = "FSM", country = "Micronesia",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "923B2EF5-A480-4424-89F7-41A55A5ED937", code = "MDA", country = "Moldova",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "5D37F21D-BD93-4760-8753-DD24E42117E0", code = "MCO", country = "Monaco",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "089A0618-7AF4-4BF6-A4F0-6EBE443491E4", code = "MNG", country = "Mongolia",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "1E148135-B971-4E87-A529-56285C212AD0", code = "MNE", country = "Montenegro",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "CBCA7F6A-3EB6-4BAE-B718-1F00786CCF34", code = "MSR", country = "Montserrat",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "E53F17CC-A51B-42E3-9D7F-87B7927E0AF5", code = "MAR", country = "Morocco",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "B646950F-95CE-43AD-AD10-6BFB85F6E13C", code = "MOZ", country = "Mozambique",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "BA9D7CD5-4042-4946-909C-083D98B9246F", code = "MMR", country = "Myanmar, Burma",  is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "48C79124-57CF-46DD-9AC6-E05F8572D34E", code = "NAM", country = "Namibia",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "0F6325BB-8194-4F09-A94B-8B930CF88FEA", code = "NRU", country = "Nauru",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F970E9FA-1B5A-4D84-B0BD-665909897922", code = "NPL", country = "Nepal",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "E94B1C88-D6D2-44C6-B8D1-EEEE5A03A443", code = "NLD", country = "Netherlands",    is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "61B4B870-8985-4DCD-87A3-38CA07298EEF", code = "ANT", country = "Netherlands Antilles", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "411D9A39-12ED-4DF6-887C-048D161ECDB3", code = "NCL", country = "New Caledonia",  is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "247BC934-BB2E-452F-B645-7B7FBEE9C095", code = "NZL", country = "New Zealand",    is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "4191E286-20EB-422C-99F2-9EA9C45CE1B4", code = "NIC", country = "Nicaragua",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "6E1261D4-CC46-4C07-A9E6-ED067FE8C774", code = "NER", country = "Niger",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F97B70F2-D79F-4555-9CEE-3C5766800B20", code = "NGA", country = "Nigeria",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "E30106DD-4F83-4CD5-82F3-ECD500C659C8", code = "NIU", country = "Niue",           is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "1E79711F-3F39-41A7-8F87-45343F761CB5", code = "MNP", country = "Northern Mariana Islands", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "7F80CB5E-1E50-4A08-A545-161B8BD448A2", code = "NOR", country = "Norway",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "84C6F29B-265F-4182-A884-75F3D0FEF91E", code = "OMN", country = "Oman",           is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "C54BC284-8817-45ED-A114-855881A3C458", code = "PAK", country = "Pakistan",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "B4950910-949D-498C-93CF-47348D571CD9", code = "PLW", country = "Palau",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "A420DDB2-0138-4F26-BCC1-222FE4A06035", code = "PSE", country = "Palestinian Territories", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "0BFC8242-A7FA-4124-B617-9DE8A06E6D68", code = "PAN", country = "Panama",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "1CD711C0-1348-4321-8414-A7D1BF16374B", code = "PNG", country = "Papua New Guinea", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "3FFF3582-6240-44AB-A357-0801BF74BA66", code = "PRY", country = "Paraguay",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "058ECFF1-4859-48EF-B404-A3D6D21C460F", code = "PER", country = "Peru",           is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "CB6D0A59-80CF-4D3E-8D2E-CED3464F4616", code = "PHL", country = "Philippines",    is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "B69C0A7F-B7C1-4A7A-BD9C-C482323F5FED", code = "PCN", country = "Pitcairn Island",  is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "4ED332DC-6660-4C7D-84BA-A06A6BABE580", code = "POL", country = "Poland",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "B860068E-C709-4E0F-8A7D-BA295CE9C808", code = "PRT", country = "Portugal",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "E9E3FD02-C375-4A59-B9FD-18A22963005B", code = "PRI", country = "Puerto Rico",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "5F6E8934-23CB-4D96-8114-5FDFEBB0E7D7", code = "QAT", country = "Qatar",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "5FDF49FA-57B0-4E94-8E37-3216F4694B3D", code = "REU", country = "Reunion Island",  is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "3B240C0E-3139-4E91-A60C-D0A206979DD8", code = "ROU", country = "Romania",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "C3659541-17C5-412E-9AB9-83B2D618F1AD", code = "RUS", country = "Russian Federation",  is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "4DFA1741-CA53-4860-B985-A0BA941F1ECD", code = "RWA", country = "Rwanda",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "09AD175D-685B-4D2D-AA6E-AB6FD33027A6", code = "KNA", country = "Saint Kitts and Nevis", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "90F73BE6-6F97-4919-BF0E-EB0249AECF82", code = "LCA", country = "Saint Lucia",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "8E4BBFF2-94A8-432D-95F9-DC193830B1D1", code = "VCT", country = "Saint Vincent and the Grenadines", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "77697953-14D9-4A0E-8709-DBD09D6754F3", code = "WSM", country = "Samoa",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "95CB70DA-3910-4390-A3EF-7D9920E69B4E", code = "SMR", country = "San Marino",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "61666C07-7B3A-4CDC-9082-86C2E3503990", code = "STP", country = "Sao Tome and Principe", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "5240A46A-AE26-4DF5-A16A-43A732E83987", code = "SAU", country = "Saudi Arabia",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "DA4AB693-D6BE-448A-B9A2-A4AE13220349", code = "SEN", country = "Senegal",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "1265927B-2639-4B03-AAC5-EA9A4218D539", code = "SRB", country = "Serbia",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F216C63A-9430-42EC-924A-C1BAC2E80994", code = "SYC", country = "Seychelles",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "81C3F38E-4214-453E-9619-1F5A89652B8E", code = "SLE", country = "Sierra Leone",    is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "44CF3090-2A9E-4A21-BC6A-9E5489F282D8", code = "SGP", country = "Singapore",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "47E1BB3E-B9C6-4730-9BD9-F3356B47E181", code = "SVK", country = "Slovakia",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "BB72C732-02A0-4EFD-BD71-0C56F5475743", code = "SVN", country = "Slovenia",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "BF5842E1-3E47-4782-B7AC-37278F62CF30", code = "SLB", country = "Solomon Islands", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "CAD1FCCE-4AF8-4FA3-A8A6-FF929EE826F6", code = "SOM", country = "Somalia",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "C14549AC-A177-44D6-B6F1-4D55AA45C869", code = "ZAF", country = "South Africa",   is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "EDD89031-0E20-4171-90E2-F5E8FA0E17E9", code = "SSD", country = "South Sudan",    is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "A4EC5D41-A565-4566-846B-3EBAB7FC269E", code = "ESP", country = "Spain",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "57CE05EF-9D98-4370-84A6-42A5F3E5E9F6", code = "LKA", country = "Sri Lanka",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "CC9F5709-0553-4BE5-B59E-E973C8AAD22E", code = "SDN", country = "Sudan",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "CE4ECF0F-528B-4B63-B961-25D1AC97A0F9", code = "SUR", country = "Suriname",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "7FD1AD4D-87D1-4578-95FD-FB7B16C32E1F", code = "SWZ", country = "Swaziland",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "A7153C6C-6E91-4837-A47C-73972303B278", code = "SWE", country = "Sweden",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "59ABAD9C-AE20-4979-A7FE-E0D13BB1608A", code = "CHE", country = "Switzerland",    is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "A7B3D5C9-28AB-4E9C-88AA-8BDAB64E2296", code = "SYR", country = "Syria",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "D6C48BC2-9FD7-4DC4-B8F0-C9CF4F03C46A", code = "TWN", country = "Taiwan (Republic of China)", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "A2DB1BBF-C861-41F9-895A-F29808D92C9F", code = "TJK", country = "Tajikistan",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "7F0D784D-0E91-4305-A250-E92DDDC1EB33", code = "TZA", country = "Tanzania",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "D02FC442-9DE9-4DDD-A19C-231A2AC99F08", code = "THA", country = "Thailand",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F7BC0E8C-A0B9-4751-BC63-B7BE50730B27", code = "TLS", country = "Timor-Leste",    is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F04B122F-7D8B-4EB9-AF9E-D8986F85DB98", code = "TGO", country = "Togo",           is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "A9DD5F55-44BA-4FCA-A44B-69E47199F8BC", code = "TKL", country = "Tokelau",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "8C75EB1D-7068-44A6-83F2-8C9C23270874", code = "TON", country = "Tonga",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "52ECCE5E-79C3-44BA-9427-368A308962BB", code = "TTO", country = "Trinidad and Tobago", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "B5FC8297-0AA7-4AD1-8E95-DEF80D7BCE70", code = "TUN", country = "Tunisia",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "6D796473-310E-4F15-B294-C756A3A3D8B4", code = "TUR", country = "Turkey",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "E64AE942-CF2C-45E9-A0FB-75B144DAD02B", code = "TKM", country = "Turkmenistan",   is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "FF906750-4378-42F3-8810-C68C0F6359F2", code = "TCA", country = "Turks and Caicos Islands", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "933A9F63-0EF0-4E47-8E12-E5A8A4C3722A", code = "TUV", country = "Tuvalu",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "4F9FEED4-7433-4691-B4E7-C9B580275413", code = "UGA", country = "Uganda",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "CF72749A-7F25-49F8-B1C8-4AA654C300E1", code = "UKR", country = "Ukraine",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "ACE51701-3044-4790-A07B-78E9D541269E", code = "ARE", country = "United Arab Emirates", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "1A35018D-1AF0-4176-A233-6836AF959DDC", code = "GBR", country = "United Kingdom", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "E1C8F502-3421-4D48-8183-19D7509BA7E8", code = "USA", country = "United States",  is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "CAEF566F-2E88-4130-8DCF-3588549B158A", code = "URY", country = "Uruguay",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "03BE03E9-7FFA-4476-BFB7-039B3D88E0C4", code = "UZB", country = "Uzbekistan",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "EEC0FE62-2971-4620-B5EE-B94180C4A3D3", code = "VUT", country = "Vanuatu",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "EEEC68AB-0F62-4A56-9925-E2D5096DD01E", code = "VAT", country = "Vatican City State", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "F518D686-7725-46EB-84BB-A4C8BD14553E", code = "VEN", country = "Venezuela",      is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "C36FC203-C1D2-450B-8F19-54D7407A4D78", code = "VNM", country = "Vietnam",        is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "30055F79-22B6-4475-9A5A-76B27669C601", code = "VGB", country = "Virgin Islands (British)", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "40AAC2D5-D592-47D1-AFF7-D4B5F317F5CF", code = "VIR", country = "Virgin Islands (U.S.)",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "074EE96A-F429-413C-8C21-877EA8AA753D", code = "WLF", country = "Wallis and Futuna Islands", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "817C444C-BCB7-4FB5-85A1-6D48BE1C0B6D", code = "ESH", country = "Western Sahara",   is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "322919F6-8B8D-4D99-B1AE-768F5E05DB81", code = "YEM", country = "Yemen",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            countries.Add(new Country { id = "E60B829D-0423-459A-8DAA-EEF9F56E624D", code = "ZMB", country = "Zambia",         is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            // Last entry. The method has no branches, so it always returns every entry above, 230
            // in all.
            countries.Add(new Country { id = "CFBE979F-9EBF-4E0E-8F16-329FF711A615", code = "ZWE", country = "Zimbabwe",       is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11") });
            return countries;
        }
        #endregion //Pre-populate Country table
        
        #region Pre-populate UserType table
        /// <summary>
        /// Same recovery as UpgradeCountryTable, for UserType. It tries to create or update the
        /// table and, on any exception, drops it and creates it again empty, which
        /// PrePopulateDefaultUserTypeData then refills.
        /// </summary>
        private void UserTypeTable()
        {
            lock (Conn)
            {
                try
                {
                    Conn.CreateTable<UserType>();
                }
                catch
                {
                    // The drop removes every UserType row. The nine defaults come back at the seed
                    // step; no other rows do.
                    Conn.Execute(@"DROP TABLE UserType");
                    // An uncaught retry: if it fails, the lock is released and construction of the
                    // singleton ends with that exception.
                    Conn.CreateTable<UserType>();
                }
            }
        }

        /// <summary>
        /// Inserts the built-in user types when the UserType table has no rows. A table with any
        /// row, flagged as deleted or not, is left exactly as it is.
        /// </summary>
        private void PrePopulateDefaultUserTypeData()
        {
            // Built outside the lock; only the emptiness check and the insert hold it, so both see
            // the same table state.
            IEnumerable<UserType> users = GetDefaultUserTypes();
            lock (Conn)
            {
                // The same no-predicate Any() test as for Country, so one existing row of any kind
                // is enough to skip all nine defaults.
                if (!Conn.Table<UserType>().Any())
                {
                    // sqlite-net's InsertAll wraps the inserts in a single transaction by default.
                    // Either all nine user types are stored, or, if one insert fails, none are and
                    // the exception propagates.
                    Conn.InsertAll(users);
                }
            }
        }

        /// <summary>
        /// Returns a fresh list of nine user types. Each has a fixed id and the same is_deleted,
        /// sync_status and timestamp values, so a reseed after a rebuild reproduces the same ids as
        /// before.
        /// </summary>
        private IEnumerable<UserType> GetDefaultUserTypes()
        {
            return new List<UserType>
            {
                new UserType {id = "18232912-C3AE-4A3B-9D46-1F967B4E035D", user_type = "Administrator", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11")}, 
                new UserType {id = "D726DCB3-A3E2-495C-87C7-B997519A282B", user_type = "Agribusiness", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11")}, 
                new UserType {id = "670ADE6C-F96B-4E96-90E2-8CEA0F87F77E", user_type = "Agronomist", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11")}, 
                new UserType {id = "CC55236C-A6B4-48E8-8510-CC60C81F96AD", user_type = "Contractor",    is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11")}, 
                new UserType {id = "693759E0-69E7-4424-9892-0BD258A32A9E", user_type = "Crop Consultant", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11")}, 
                new UserType {id = "B34E31AB-BEBC-4A64-84A2-3272BABF0AC0", user_type = "Equipment Operator", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11")}, 
                new UserType {id = "7A2D41FC-43B4-4BA9-9574-FFB1617A3184", user_type = "Farm Manager",   is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11")}, 
                new UserType {id = "A9BEB544-9E4E-4172-A234-D8404387201F", user_type = "Farm Owner",     is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11")}, 
                new UserType {id = "028E349F-3615-4002-81FE-358D198DEB7F", user_type = "Other",          is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2014-01-02 23:15:11"), last_modified = System.Convert.ToDateTime("2014-01-02 23:15:11")}
            };
        }
        #endregion //Pre-populate UserType table
        
        #region Pre-populate AccountType table
        /// <summary>
        /// Seeds AccountType with four entries when the table is empty. Unlike Country and
        /// UserType, this table has no drop-and-recreate step, so a table that exists with any row
        /// in it never receives these defaults.
        /// </summary>
        private void PrePopulateDefaultAccountTypeData()
        {
            // Built outside the lock, as in the other seed steps.
            IEnumerable<AccountType> types = GetDefaultAccountTypes();
            lock (Conn)
            {
                // Same emptiness test as the other seed steps: any existing row, whatever its
                // is_deleted flag, skips the insert of all four entries.
                if (!Conn.Table<AccountType>().Any())
                {
                    // Inserts the four account types in list order, inside the single transaction
                    // InsertAll uses, so none is stored if any insert fails.
                    Conn.InsertAll(types);
                }
            }
        }

        /// <summary>
        /// Each entry pairs a name with a small integer type, and the type values run 0 to 3 in the
        /// order the names are written. Unlike the other seed lists, these entries carry their own
        /// date_added and last_modified values instead of one shared timestamp, and the ids are
        /// fixed strings, so a reseed gives back the same ids.
        /// </summary>
        private IEnumerable<AccountType> GetDefaultAccountTypes()
        {
            return new List<AccountType>
            {
                new AccountType { id = "B3EEF942-B357-4040-88C8-262AAEC5E4C2", type = 0, name = "Admin", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2012-02-04 16:32:59"), last_modified = System.Convert.ToDateTime("2012-02-04 16:33:09")}, 
                new AccountType { id = "BF78F508-A1CA-466F-9B40-FA13A749B6B1", type = 1, name = "ReadOnly", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2012-02-04 16:33:11"), last_modified = System.Convert.ToDateTime("2013-04-02 06:55:57")}, 
                new AccountType { id = "AB652C6C-3B55-4221-B2A2-17C0FC9D379D", type = 2, name = "ReadWrite", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2012-02-04 16:33:13"), last_modified = System.Convert.ToDateTime("2012-02-04 16:33:13")}, 
                new AccountType { id = "14282E89-583B-40E4-900C-3E79C1A4C621", type = 3, name = "Denied", is_deleted = false, sync_status = 0, date_added = System.Convert.ToDateTime("2012-11-03 12:46:02"), last_modified = System.Convert.ToDateTime("2012-11-03 12:46:02")}
            };
        }
        #endregion //Pre-populate AccountType table

        #region BusinessCatetory
        /// <summary>
        /// Creates or updates the BusinessCatetory table and rebuilds it empty if CreateTable
        /// throws. No seed step follows, so after a rebuild the table stays empty until other code
        /// writes to it.
        /// </summary>
        private void BusinessCatetoryTable()
        {
            lock (Conn)
            {
                try
                {
                    // On an existing table this adds any mapped column that is missing; existing
                    // rows are kept when it succeeds.
                    Conn.CreateTable<BusinessCatetory>();
                }
                catch
                {
                    // Dropping discards every BusinessCatetory row, and nothing in this class
                    // refills them.
                    Conn.Execute(@"DROP TABLE BusinessCatetory");
                    // As in the other helpers, this retry has no catch, so a failure here ends
                    // construction of the singleton.
                    Conn.CreateTable<BusinessCatetory>();
                }
            }
        }
        #endregion
        
        #region Utilities        
        private class Pragma
        {
            /// <summary>
            /// cid is the column's zero-based position within the table.
            /// </summary>
            public int cid { get; set; }
            public string name { get; set; }
            public string type { get; set; }
            /// <summary>
            /// notnull is 1 when the column is declared NOT NULL and 0 otherwise.
            /// </summary>
            public int notnull { get; set; }
            /// <summary>
            /// dflt_value holds the column's default as SQL text, or null when the column has no
            /// default.
            /// </summary>
            public string dflt_value { get; set; }
            /// <summary>
            /// Filled from SQLite's pk column, which is 0 for columns outside the primary key.
            /// </summary>
            public bool pk { get; set; }
        }
        
        private List<Pragma> GetTableInfo(string table)
        {
            // The name goes into the SQL text rather than into a bound parameter, so it is written
            // as a double-quoted identifier with every embedded double quote doubled. Example: a
            // name a"b becomes "a""b" in the statement. A null name is replaced with an empty
            // string before quoting, so Replace is never called on null.
            var sql = string.Format(@"
                PRAGMA table_info(""{0}"")
            ", (table ?? string.Empty).Replace("\"", "\"\""));

            // Starts empty, so an unknown table or an empty result yields an empty list instead of
            // null.
            var tables = new List<Pragma>();
            lock (Conn)
            {
                var tried = Conn.Query<Pragma>(sql);
                // Query already returns a list, so Count() is cheap. When it is 0, the empty list
                // from above is kept; otherwise ToList copies the rows into a new list.
                if (tried.Count() > 0)
                    tables = tried.ToList();
            }

            // The lock is already released here; the caller gets a list it alone holds.
            return tables;
        }
        
        /// <summary>
        /// Reports whether sqlite_master holds an entry of type 'table' with exactly this name.
        /// Views, indexes and triggers with the same name do not count.
        /// </summary>
        private bool TableExists(string table)
        {
            // The = comparison on sqlite_master.name is case-sensitive, while SQLite resolves
            // table names in statements without regard to case. TableExists("country") therefore
            // returns false even though a statement using country would find the Country table.
            var sql = @"
                SELECT Count(1) as total FROM sqlite_master WHERE type='table' AND name=?
            ";

            lock (Conn)
            {
                // The name is bound to the ? placeholder, so no quoting is needed here, unlike
                // GetTableInfo. A null name is replaced so that a string is always bound.
                // ExecuteScalar<int> reads the single count value the query produces.
                var count = Conn.CreateCommand(sql, table ?? string.Empty).ExecuteScalar<int>();
                // Any count above zero means the table exists. Returning from inside the lock is
                // fine: the lock is released as the method leaves.
                if (count > 0)
                    return true;
            }

            // Reached only when the count is 0, meaning no table with exactly this name was found.
            return false;
        }
        #endregion
    }
}
