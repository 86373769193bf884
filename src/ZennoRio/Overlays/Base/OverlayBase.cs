/*
 * Holds the state every map overlay shares (id, context, visibility, selection, pin display, type
 * and category) and turns the visibility flag into map work. Show and Hide only change flags; Draw
 * then calls Add with the map for a visible overlay, or Remove for a hidden one.
 * OverlaySelectedArgs carries an overlay type and a selection flag for the selection event.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using System;

namespace ZennoRio.Overlays.Base
{
    public abstract partial class OverlayBase : IOverlay
    {
        // bubble the events up to the parent
        public System.EventHandler<OverlaySelectedArgs> OnOverlaySelected;

        public string Id { get; set; }
        public Context Context { get; set; }

        public bool IsSelected { get; set; }
        public bool IsVisible { get; set; }
        public bool ShowPins { get; set; }

        public enumOverlayType OverlayType { get; set; }

        public string Category { get; set; } // used to group the pins in the scouting overlay, Primarily for Legend

        /// <summary>
        /// New overlays start hidden, unselected and without pins, so Draw removes rather than adds
        /// them until Show is called.
        /// </summary>
        public OverlayBase(string id)
        {
            this.Id = id;
            this.IsSelected = false;
            this.IsVisible = false;
            this.ShowPins = false;
        }

        public virtual void Show()
        {
            this.IsVisible = true;
        }

        public virtual void Hide()
        {
            this.IsVisible = false;
            this.IsSelected = false;
        }

        public void Draw(GoogleMap Map)
        {
            if (this.IsVisible)
            {
                this.Add(Map);
            }
            else
            {
                this.Remove();
            }
        }
    }

    public class OverlaySelectedArgs : EventArgs
    {
        public enumOverlayType Type { get; set; }
        public bool IsSelected { get; set; }

        public OverlaySelectedArgs()
        {
        }

        public OverlaySelectedArgs(enumOverlayType t, bool b)
        {
            this.Type = t;
            this.IsSelected = b;
        }
    }
}
