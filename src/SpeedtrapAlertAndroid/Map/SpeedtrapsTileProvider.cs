/*
 * Renders map tiles that show speedtraps as coloured dots, and holds map objects with their
 * removal logic. GetTile finds the speedtraps for a tile by its packed x/y key in SpeedtrapGroups.
 * It projects each speedtrap into tile pixels with the Mercator formula, draws a circle or square
 * per point and returns the bitmap as PNG bytes. Reset empties the shared groups, after which
 * every tile is NoTile. SpeedtrapMapMarker and PolylineWithLimit remove and dispose the markers
 * and lines they own, then null them so repeated calls do nothing.
 */
using Android.Graphics;
using Android.Gms.Maps.Model;
using System;
using System.Collections.Generic;
using BraveRia.Helpers;
using BraveRia.SpeedtrapAlert.Speedtraps;
using BraveRia.Spherical;

namespace SpeedtrapAlertAndroid.Map
{
    public class SpeedtrapsTileProvider : Java.Lang.Object, ITileProvider
    {
        public int MaxZoom { get; set; }
        public float TILE_SIZE = 256; // px
        public IDictionary<long, List<Speedtrap>> SpeedtrapGroups { get; set; }
        public Dictionary<int, long> DefaultPOITypesMarkerKeys { get; set; }

        protected float _PixelDensity = 1f;

        public SpeedtrapsTileProvider(IDictionary<long,List<Speedtrap>> speedtrapGroups, float pixelDensity)
        {
            _PixelDensity = pixelDensity;
            SpeedtrapGroups = speedtrapGroups;
        }
        
        public Tile GetTile(int x, int y, int zoom)
        {
            // key for speedtrap groups
            var key = ((long)x << 32) + y;

            if (SpeedtrapGroups == null || !SpeedtrapGroups.TryGetValue(key, out List<Speedtrap> group))
                return TileProvider.NoTile;

            // tile size in pixels
            int size = (int)(TILE_SIZE * _PixelDensity);

            // Near the deepest zoom, dots are drawn larger and smoothed. With MaxZoom 18, zoom 13
            // and above qualifies.
            bool antiAlias = (zoom + 5) >= this.MaxZoom;

            // north/west tile bounds
            var bounds = x.MercatorTileBounds(y, zoom);
            double w = bounds[0];
            double deltaLon = bounds[2] - w;

            double n1 = Math.Sin(bounds[1]);
            // north pixels position in the tile
            double n = (0.5 - Math.Log((1 + n1) / (1 - n1)) / (4 * Math.PI)) * Math.Pow(2, zoom);

            Bitmap image = Bitmap.CreateBitmap(size, size, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(image);
            Paint paint = new Paint
            {
                AntiAlias = antiAlias
            };
            paint.SetStyle(Paint.Style.Fill);
            Rect rect = new Rect();

            // Dot radius in pixels: 2 or 1, scaled by density. diameter is the full dot width, e.g.
            // density 2 with antiAlias gives radius=4 and diameter=8.
            int radius = (int)((antiAlias ? 2f : 1f) * _PixelDensity);
            int diameter = radius * 2;

            // draw only every n-th point of large groups
            int count = group.Count;
            // Thins dense tiles: 5000 points draw every 2nd one (2500 dots), and 20000 points draw
            // every 4th one.
            int step = (count > 10000) ? 4 : ((count > 1000) ? 2 : 1);

            Speedtrap speedtrap;
            uint markerColor;

            for (int i = 0; i < count; i += step)
            {
                speedtrap = group[i];

                if (speedtrap.Alert != null)
                    markerColor = speedtrap.Alert.ColorArgb;
                else
                {
                    // The low 32 bits of the long hold the ARGB colour. This dictionary must be
                    // set before any speedtrap without an Alert is drawn, since the constructor
                    // does not set it.
                    if (DefaultPOITypesMarkerKeys.TryGetValue(speedtrap.SpeedtrapType, out long poiTypeKey))
                        markerColor = (uint)(poiTypeKey & 0xFFFFFFFF);
                    else
                        markerColor = 0xD0D50000; // varning red by default
                }

                // && binds tighter than ||, so the dot is faded to alpha 0x40 when it is realtime
                // with reliability below 0.5, or when bike mode is on and the trap is not for
                // bikes.
                if (speedtrap.Reliability < 0.5d && speedtrap.IsRealtime || (Speedtrap.BikeMode && !speedtrap.ForBikes))
                    markerColor = markerColor.SetAlpha(0x40);

                paint.Color = Color.Argb((int)markerColor.Alpha(), (int)markerColor.Red(), (int)markerColor.Green(), (int)markerColor.Blue());

                // The longitude fraction across the tile is scaled to pixels, and the radius is
                // subtracted to get the dot's left edge.
                var px = (int)(Math.Floor(size * Math.Abs((speedtrap.Lon - w) / deltaLon))) - radius;

                n1 = Math.Sin(speedtrap.Lat);
                // Same projection as n. The offset from the tile's north edge in tiles, multiplied
                // by size, gives pixels.
                var py = (int)(((0.5 - Math.Log((1 + n1) / (1 - n1)) / (4 * Math.PI)) * Math.Pow(2, zoom) - n) * size) - radius;

                // Clamps the dot inside the tile: with size 512 and diameter 8, px 510 becomes
                // 504.
                if (px < 0) px = 0;
                else if ((px + diameter) > size) px = size - diameter;
                if (py < 0) py = 0;
                else if ((py + diameter) > size) py = size - diameter;
                
                // DrawCircle takes a centre point, so the radius is added back to the top-left
                // corner.
                if (antiAlias)
                {
                    px += radius;
                    py += radius;
                    canvas.DrawCircle(px, py, radius, paint);
                }
                else
                {
                    rect.Left = px;
                    rect.Right = px + diameter;
                    rect.Top = py;
                    rect.Bottom = py + diameter;
                    canvas.DrawRect(rect, paint);
                }
            }
            var stream = new System.IO.MemoryStream();

            image.Compress(Bitmap.CompressFormat.Png, 100, stream);
            // The tile holds only the PNG bytes, so the drawing objects are released here.
            paint.Dispose();
            canvas.Dispose();
            image.Dispose();
            return new Tile(size, size, stream.GetBuffer());
        }

        public void Reset()
        {
            // Clears the dictionary passed to the constructor, which other holders also see. Until
            // SpeedtrapGroups is set again, GetTile returns NoTile.
            SpeedtrapGroups.Clear();
            SpeedtrapGroups = null;
        }
    }

    /// <summary>
    /// Sorting compares QuadKey only.
    /// </summary>
    public class SpeedtrapMapMarker : IComparable<SpeedtrapMapMarker>
    {
        public long     QuadKey { get; set; }
        public Speedtrap  Speedtrap { get; set; }
        public Marker   Marker { get; set; }
        public Marker   Shape1 { get; set; } // shape around marker for realtime POIs
        public Marker   Shape2 { get; set; } // shape around marker for realtime POIs

        public int MarkerSizeType { get; set; }

        /// <summary>
        /// Nulling the fields afterwards makes a second call a no-op.
        /// </summary>
        public void RemoveFromMap()
        {
            if (Marker != null)
            {
                Marker.Remove();
                Marker.Dispose();
            }
            if (Shape1 != null)
            {
                Shape1.Remove();
                Shape1.Dispose();
            }
            if (Shape2 != null)
            {
                Shape2.Remove();
                Shape2.Dispose();
            }
            Marker = null;
            Shape1 = null;
            Shape2 = null;
        }
        
        /// <summary>
        /// Removes only the two shapes and keeps the main marker on the map.
        /// </summary>
        public void RemoveDetails()
        {
            if (Shape1 != null)
            {
                Shape1.Remove();
                Shape1.Dispose();
            }
            if (Shape2 != null)
            {
                Shape2.Remove();
                Shape2.Dispose();
            }
            Shape1 = null;
            Shape2 = null;
        }

        public void RemoveMarker()
        {
            if (Marker != null)
            {
                Marker.Remove();
                Marker.Dispose();
            }
            Marker = null;
        }

        public int CompareTo(SpeedtrapMapMarker other)
        {
            return this.QuadKey.CompareTo(other.QuadKey);
        }
    }

    public class PolylineWithLimit
    {
        public Marker LimitSign { get; set; } // little pole sign with speed limit
        public Polyline Route   { get; set; } // circle around
        public LatLng Location  { get; set; } // route will aways have the same radius of circle
        public int Limit        { get; set; } 
        public bool MetricUnits { get; set; }

        /// <summary>
        /// Also resets Location and Limit, so the object holds no limit data afterwards.
        /// </summary>
        public void RemoveFromMap()
        {
            if(LimitSign != null)
            {
                LimitSign.Remove();
                LimitSign.Dispose();
            }
            if (Route != null)
            {
                Route.Remove();
                Route.Dispose();
            }
            LimitSign = null;
            Route = null;
            Location = null;
            Limit = 0;
        }

        /// <summary>
        /// Removes only the sign and leaves the Route line in place.
        /// </summary>
        public void RemoveDetails()
        {
            if (LimitSign != null)
            {
                LimitSign.Remove();
                LimitSign.Dispose();
            }
            LimitSign = null;
        }
    }
}
