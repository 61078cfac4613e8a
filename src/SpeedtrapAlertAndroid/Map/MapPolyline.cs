/*
 * Wraps map shapes so each can be taken off the map and its native handle released, and holds
 * speed-limit data with the path drawn for it.
 */
using Android.Gms.Maps.Model;
using Java.Util;

namespace SpeedtrapAlertAndroid.Map
{
    public class MapPolyline : IMapShape
    {
        public Polyline Polyline { get; set; }
        
        public void RemoveFromMap()
        {
            if (Polyline != null)
            {
                // Remove must come before Dispose, because Dispose releases the managed wrapper
                // that Remove is called through.
                Polyline.Remove();
                Polyline.Dispose();
            }
        }
    }

    public class MapPolygon : IMapShape
    {
        public Polygon Polygon { get; set; }

        public void RemoveFromMap()
        {
            if (Polygon != null)
            {
                Polygon.Remove();
                Polygon.Dispose();
            }
        }
    }

    public class MapRouteWithLimits
    {
        public int     Limit       { get; set; }
        public bool    MetricUnits { get; set; }
        public LatLng  Location    { get; set; }
        /// <summary>
        /// ArrayList here is Java.Util.ArrayList, because only Java.Util is imported, not
        /// System.Collections.
        /// </summary>
        public ArrayList     Path    { get; set; } // path of the road or just circle around
    }
}
