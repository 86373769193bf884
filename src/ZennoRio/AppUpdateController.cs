using ZennoRio.AccountManagement;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.App;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using DataModel;

namespace ZennoRio
{
	/// <summary>
	/// Application update controller.
	/// Intended to store applicaion version/version update routine in the database.
	/// Prefferable to be executed once per version (i.e. redefined column type).
	/// </summary>
	public static class AppUpdateController {

        /// <summary>
        /// App versions list 
        /// </summary>
        static string[] appVersions;

        /// <summary>
        /// SQLite Database manager
        /// </summary>
        static SqliteDatabaseMgr sqliteMgr;

        /// <summary>
        /// Account manager
        /// </summary>
        static AccountMgr accMgr;
        /// <summary>
        /// Initializes the <see cref="ZennoRio.AppUpdateController"/> class.
        /// </summary>
        static AppUpdateController()
        {
            // Ordered oldest to newest. The routines for every entry after the stored version run
            // in array order, so new versions go at the end.
            appVersions = new string[] { "1.0", "1.1" };
            sqliteMgr = SqliteDatabaseMgr.Instance;
            accMgr = AccountMgr.Instance;
        }

		/// <summary>
		/// Checks if there is new version
		/// </summary>
		/// <returns><c>true</c>, if new version, <c>false</c> otherwise.</returns>
		public static bool IsNewVersion(){
            var user = accMgr.User;
            //check current app version for logged user
            lock (sqliteMgr.Conn)
            {
                // Settings rows are keyed by the signed-in user's email, so accMgr.User must be
                // set before this call.
                var globalData = sqliteMgr.Conn.Table<AccountSettings>().FirstOrDefault(u => u.user_id == user.usr_email);
                if (globalData == null)
                {
                    return true;
                }

                // Any difference counts as new, not only a higher version, so a downgrade also
                // triggers maintenance.
                if (string.IsNullOrEmpty(globalData.CurrentAppVersion) || globalData.CurrentAppVersion != DeviceMgr.Instance.AppVersion)
                {
                    return true;
                }                                           
            }
            return false;
		}


        /// <summary>
        /// Updates the global data application version.
        /// </summary>
        /// <param name="version">Version.</param>
        public static void UpdateGlobalDataAppVersion(string version){
            lock (sqliteMgr.Conn)
            {
                accMgr.CurrentAccountSettings.CurrentAppVersion = version;
                sqliteMgr.Conn.Update(accMgr.CurrentAccountSettings);
            }                
        }

        /// <summary>
        /// Updates the application version maintenance.
        /// </summary>
        public static bool UpdateAppVersionMaintenance(string newVersionString){
            //check newly installed version
            if (!IsNewVersion())
            {
                return true;
            }

            // This stays empty when there is no settings row or no stored version. The loop then
            // starts at the first entry.
            string previousAppVersion = "";

            var user = accMgr.User;
            //check current app version for logged user
            lock (sqliteMgr.Conn)
            {
                var globalData = sqliteMgr.Conn.Table<AccountSettings>().FirstOrDefault(u => u.user_id == user.usr_email);
                if (globalData != null)
                {
                    previousAppVersion =  string.IsNullOrEmpty(globalData.CurrentAppVersion) ? "" : globalData.CurrentAppVersion;
                }
            }

            //get new version number
            string newAppVersion = ExtractVersion(newVersionString);
            // Keeps the text before the last dot, e.g. "1.1.42" becomes "1.1". The version must
            // contain a dot, or Substring gets a length of -1 and throws.
            if (newAppVersion.Length > 0)
            {
                //strip build number
                newAppVersion = newAppVersion.Substring(0, newAppVersion.LastIndexOf('.'));
            }

            //get current app version number
            string currentVersionNum = ExtractVersion(previousAppVersion);
            if (currentVersionNum.Length > 0)
            {
                currentVersionNum = currentVersionNum.Substring(0, currentVersionNum.LastIndexOf('.'));                
            }

            int startPosition = 0;
            if (!string.IsNullOrEmpty(currentVersionNum))
            {
                // FindIndex returns -1 for an unknown stored version, so the loop starts at index
                // 0, the same as a fresh install. Example: stored "1.0.5" gives "1.0", index 0, so
                // only the "1.1" routine runs.
                startPosition = Array.FindIndex(appVersions, item => item == currentVersionNum);
            }

            //run  specific update routines for each installed version not having preformed routine before
            for (int index = startPosition + 1; index < appVersions.Count(); index++)
            {
                //apply routine, return stop execution on error
                if (!RunVersionUpdate(appVersions[index]))
                {
                    // Stops at the first failing routine. Later routines are not attempted.
                    return false;
                }

                //finish update if current installation version is reached
                if (newAppVersion == appVersions[index])
                {
                    // Routines for entries after the installed version are never run.
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the version update.
        /// </summary>
        /// <returns><c>true</c>, if version update was run, <c>false</c> otherwise.</returns>
        /// <param name="version">Version.</param>
        private static bool RunVersionUpdate(string version){
            if (version == "1.1")
            {
                //sync boundaries to cloud
                try {
                    // Static data is loaded before the boundary upload. Any exception from either
                    // call marks this routine as failed.
                    SyncMgr.Instance.AsynchStaticLoad();
                    SyncMgr.Instance.SyncAllBoundariesToCloud(false, null);
                }catch(Exception)
                {
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Extracts the version number from string.
        /// </summary>
        /// <returns>The version.</returns>
        /// <param name="stringRep">String rep.</param>
        public static string ExtractVersion(string stringRep)
        {
            //get build number
            IEnumerable<string> splitStr = Regex.Split(stringRep, @"[^0-9\.]+").Where(c => c != "." && c.Trim() != "");
            // Splits on runs of characters that are neither digits nor dots, drops lone dots and
            // blanks, and keeps the first piece, e.g. "Version 1.1.42 (beta)" gives "1.1.42". Text
            // with no digits gives "".
            if (splitStr.Count() > 0)
            {
                string retVal = splitStr.ElementAt(0);
                return retVal;
            }
            return "";
        }


    }
}
