using Android.Gms.Maps;
using Android.Gms.Maps.Model;

namespace ZennoRio.Overlays.Base
{
	/// <summary>
	/// What each overlay draws and how it reacts: Add puts it on the map, Remove takes it off.
	/// </summary>
	public abstract partial class OverlayBase
	{
		public abstract void Add(GoogleMap Map);

		public abstract void Remove();

		public abstract void Select();

		/// <summary>Overlays that cannot be tapped keep this answer.</summary>
		public virtual bool isTapOnOverlay(LatLng tap)
		{
			return false;
		}
	}
}
