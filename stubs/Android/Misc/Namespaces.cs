// Stand-in for the Android platform: namespaces that the app imports but takes no type from. A namespace
// exists only with a type in it, so each holds one internal marker.
namespace Android.Graphics.Drawables { internal static class NamespaceMarker { } }
namespace Android.Media { internal static class NamespaceMarker { } }
namespace Android.Telephony { internal static class NamespaceMarker { } }
namespace Android.Telecom { internal static class NamespaceMarker { } }
namespace Android.Webkit { internal static class NamespaceMarker { } }
namespace Android.Hardware.Camera2 { internal static class NamespaceMarker { } }
namespace Android.Text.Style { internal static class NamespaceMarker { } }
namespace Android.Text.Method { internal static class NamespaceMarker { } }
namespace Android.Support.V4.App { internal static class NamespaceMarker { } }
namespace Android.Support.V4.Content { internal static class NamespaceMarker { } }
namespace Android.Gms.Ads { internal static class NamespaceMarker { } }
namespace Java.IO { internal static class NamespaceMarker { } }
namespace Java.Net { internal static class NamespaceMarker { } }
