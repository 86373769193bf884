/*
 * Adds to the partial SyncMgr class one public event that handlers of delegate type
 * SetUpDateUpdateDel can subscribe to.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Media;
using Java.IO;
using System.Net.Sockets;
#pragma warning disable 4014
namespace ZennoRio
{
    public partial class SyncMgr
    {
        /// <summary>
        /// The event stays null until a handler subscribes, so code raising it must check for null
        /// first.
        /// </summary>
        public event SetUpDateUpdateDel OnSetupRefreshed;
    }
}
