using Android.Gms.Maps.Model;

namespace ZennoRio.Overlays.Base
{
    /// <summary>
    /// Implementers draw on one GoogleMap; Add must come before Show, Hide, Select or Remove can
    /// act.
    /// </summary>
    interface IOverlay
    {
        string Id { get; set; }
        bool IsSelected { get; set; }
        enumOverlayType OverlayType { get; set; }
        void Add(Android.Gms.Maps.GoogleMap Map);
        void Remove();
        void Show();
        void Hide();
        void Select();
        /// <summary>
        /// tests if a LatLng passed in overlaps this overlay
        /// </summary>
        bool isTapOnOverlay(LatLng tap);
    }
}
