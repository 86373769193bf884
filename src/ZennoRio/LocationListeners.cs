/*
 * Adapts Android location callbacks to the app's GpsMgr: MainLocationListener forwards each
 * ILocationListener callback unchanged to the GpsMgr given to its constructor, while
 * MainStatusListener accepts GPS status events and ignores them. Both derive from Java.Lang.Object
 * so the Android location framework can hold and call them as Java listener objects.
 */
using System;
using Android.Widget;
using Android.Views;
using Android.App;
using Android.Content;
using Android.OS;

using Android.Support.V4.View;
using Android.Graphics;
using DataModel;
using ZennoRio.GPS;
using ZennoRio.Overlays;
using ZennoRio.Overlays.Base;
using Android.Graphics.Drawables;

namespace ZennoRio
{
    namespace GPS
    {
        public class MainLocationListener : Java.Lang.Object, Android.Locations.ILocationListener
        {
            GpsMgr gpsMgr = null;
            /// <summary>
            /// gpsMgr is dereferenced in every callback without a check, so it must be non-null.
            /// </summary>
            public MainLocationListener(GpsMgr gpsMgr) : base()
            {
                this.gpsMgr = gpsMgr;
            }

            public void OnLocationChanged(global::Android.Locations.Location location)
            {
                gpsMgr.OnLocationChanged(location);
            }

            public void OnProviderDisabled(string provider)
            {
                gpsMgr.OnProviderDisabled(provider);
            }

            public void OnProviderEnabled(string provider)
            {
                gpsMgr.OnProviderEnabled(provider);
            }

            public void OnStatusChanged(string provider, global::Android.Locations.Availability status, global::Android.OS.Bundle extras)
            {
                gpsMgr.OnStatusChanged(provider, status, extras);
            }
        }

        public class MainStatusListener : Java.Lang.Object, Android.Locations.GpsStatus.IListener
        {
            /// <summary>
            /// The body is empty, so registering this listener has no effect on the app.
            /// </summary>
            public void OnGpsStatusChanged(global::Android.Locations.GpsEvent e)
            {
            }
        }
    }
}
