/*
 * Lets the app push its own locations into a Google Maps location layer: the map hands over a
 * listener through Activate and takes it back with Deactivate.
 */
using System;
using Android.Locations;
using Android.Graphics;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Java.Lang;

namespace SpeedtrapAlertAndroid.Map
{
    public class MapLocationSource : Java.Lang.Object, ILocationSource
    {
        ILocationSourceOnLocationChangedListener _Listener = null;

        public void Activate(ILocationSourceOnLocationChangedListener listener)
        {
            _Listener = listener;
        }

        public void Deactivate()
        {
            _Listener = null;
        }

        /// <summary>
        /// Drops the location if the map has not activated the source or has deactivated it.
        /// </summary>
        public void RaiseOnLocationChangedEvent(Location location)
        {
            if (_Listener != null)
                _Listener.OnLocationChanged(location);
        }
    }
}
