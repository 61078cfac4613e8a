/*
 * Holds the speed cameras loaded from radar sources, plus the loaded road networks, and on each
 * location fix works out which cameras lie ahead of the driver and which lie on the matched road
 * route. Incoming cameras get alert types, are sorted, thinned of duplicates by database priority,
 * counted and grouped by sphere tile. DetectSpeedtraps reads the tiles ahead, and SelectSpeedtraps
 * filters them by heading, geometry and distance. GetRoute keeps RoadNetworkQuery following the
 * vehicle and rebuilds it in the background through BuildRoute, which also lists the cameras on
 * that route. _LockObject guards the camera list and tile lookup, and _LockObjectRN guards the
 * road-network list.
 */
using BraveRia.Android.Notifications;
using BraveRia.Spherical;
using BraveRia.Spherical.Grid;
using BraveRia.RoadNetwork;
using BraveRia.SpeedtrapAlert.Alerts;
using BraveRia.SpeedtrapAlert.Speedtraps;
using BraveRia.SpeedtrapAlert.RadarSources.Manager;
using BraveRia.SpeedtrapAlert.RoadNetwork.Manager;
using BraveRia.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BraveRia.SpeedtrapAlert.Detection
{
    /// <summary>
    /// Many methods change camera objects in place (Status, Distance, PairSpeedtrap, section
    /// lengths and geometry). Every list built here, including the tile lookup and the detection
    /// results, therefore sees the same objects and their latest state.
    /// </summary>
    public class DetectionSystem: ModelDataContext, ISpeedtrapsStorage
    {
        /// <summary>
        /// Tolerance in metres for how far a camera's projected straight line may miss its pair in
        /// BuildStraightRoute. SelectSpeedtraps also uses it as the geometry half-width when the
        /// fix is poor and a geometry match is already held.
        /// </summary>
        public const double PATH_DEVIATION              = 50;

        /// <summary>
        /// Mask applied to Speedtrap.QuadKey to build the _GroupedSpeedtraps keys. The masked keys
        /// must equal the QuadKey of the tiles at LEVEL_QUADKEY_DETECTION that GetAreaAheadQuadkeys
        /// and CoverPolylineByTiles return, or the tile lookups find nothing.
        /// </summary>
        protected const long   MASK_QUADKEY_DETECTION   = 0x7FFFFFFF00000000;
        protected const int    LEVEL_QUADKEY_DETECTION  = 14;
        /// <summary>
        /// 40 m/s is 144 km/h. Above it, a camera with no direction (DirType 0) is matched along
        /// the driver's heading instead of needing its bearing to fall inside its sector.
        /// </summary>
        protected const double HIGH_ENOUGH_SPEED        = 40; //m/sec
        /// <summary>
        /// SetDensity sets HighDensity when some detection tile holds at least this many enabled
        /// non-realtime cameras.
        /// </summary>
        protected const int    HIGH_DENSITY_CRITERIA    = 8;
        /// <summary>
        /// Passed through to TestPolyline when GetSpeedtrapsOnRoute matches cameras to the route.
        /// </summary>
        protected const bool   SOFT_STRAIGHT_CONTROL    = false;

        protected List<Speedtrap>                   _RealtimeSpeedtraps = new List<Speedtrap>();
        /// <summary>
        /// Index into _SpeedtrapsOnRoute of the next relevant camera ahead, as found by
        /// DetectSpeedtrapsOnRoute; -1 means there is none.
        /// </summary>
        protected int                               _ClosestSpeedtrapOnRoute = -1;
        /// <summary>
        /// Result of the previous DetectSpeedtraps call. It is fed back into SelectSpeedtraps as
        /// the selected set, so passed cameras and widened sectors carry over between fixes.
        /// </summary>
        protected List<Speedtrap>                   _DetectedSpeedtraps;
        /// <summary>
        /// Active cameras keyed by QuadKey masked with MASK_QUADKEY_DETECTION. It is rebuilt under
        /// _LockObject whenever cameras are added or removed, and is null before the first load and
        /// after ResetState.
        /// </summary>
        protected Lookup<long, Speedtrap>           _GroupedSpeedtraps;
        /// <summary>
        /// Cameras matched along the current route polyline, set by BuildRoute and sorted before
        /// section pairing.
        /// </summary>
        protected List<SpeedtrapOnRoute>            _SpeedtrapsOnRoute;
        /// <summary>
        /// The background BuildRoute task. GetRoute starts a new one only when this is null or
        /// completed, so at most one build runs from there.
        /// </summary>
        protected Task                              _RoadNetworkRequest;
        /// <summary>
        /// Guards Speedtraps, _GroupedSpeedtraps and _DetectedSpeedtraps. It is reentrant, so
        /// methods already holding it can call ApplyDatabasesPriority.
        /// </summary>
        protected object                            _LockObject         = new object();
        /// <summary>
        /// Guards RoadNetworks. ResetState takes it inside _LockObject, so any code that needs both
        /// locks must take them in that order.
        /// </summary>
        protected object                            _LockObjectRN       = new object();



        /// <summary>
        /// Re-sorted after every insert. HideSpeedtrap's latitude window assumes that this sort
        /// order keeps cameras of nearby latitude next to each other.
        /// </summary>
        public List<Speedtrap> Speedtraps { get; protected set; } = new List<Speedtrap>();
        /// <summary>
        /// Ids of realtime cameras already received online. Later online batches use it to treat
        /// repeats as feedback updates instead of new cameras.
        /// </summary>
        public HashSet<Guid> RealtimeSpeedtrapsIds { get; set; } = new HashSet<Guid>();

        /// <summary>
        /// Null while no network is loaded. RemoveRoadNetworks turns an emptied list back into
        /// null, so readers test for null rather than for an empty list.
        /// </summary>
        public List<OSMRoadNetwork> RoadNetworks { get; protected set; }

        /// <summary>
        /// OnRadarsDataReady and AddSpeedtrap do nothing while this is null. UpdateAlerts and
        /// DetectSpeedtrapsOnRoute call it without a null check.
        /// </summary>
        public AlertsManager AlertsManager { get; set; }



        /// <summary>
        /// UpdateStats recomputes these counters from enabled cameras only, while AddSpeedtrap
        /// adjusts them incrementally.
        /// </summary>
        public int  TotalSpeedtraps { get; set; }
        public int  ActiveSpeedtraps { get; set; }
        public int  ActiveRealtimes { get; set; }
        /// <summary>
        /// When true, ApplyDatabasesPriority hides any camera that duplicates one from a source
        /// with a lower Order.
        /// </summary>
        public bool UseDatabasePriority { get; set; }
        public bool HighDensity { get; protected set; }



        /// <summary>
        /// The current road match. It reads as null while BuildRoute rebuilds it and after networks
        /// are removed or reset.
        /// </summary>
        public OSMRoadNetworkQueryResult RoadNetworkQuery { get; protected set; }
        /// <summary>
        /// Speed limit of the current way, 0 when unknown or cleared. WayMaxSpeedDecreased marks a
        /// drop against the previous value.
        /// </summary>
        public double WayMaxSpeed { get; protected set; }
        public bool WayMaxSpeedDecreased { get; protected set; }
        public string WayName { get; protected set; }



        /// <summary>
        /// Raised after bulk changes to the camera list or to camera statuses.
        /// </summary>
        public event EventHandler SpeedtrapsChanged;
        /// <summary>
        /// Raised for a single camera from ChangeSpeedtrap or ForceSpeedtrapUpdate.
        /// </summary>
        public event EventHandler<Speedtrap> SpeedtrapChanged;
        /// <summary>
        /// Raised by AddSpeedtrap after the camera is stored and the view models are refreshed.
        /// </summary>
        public event EventHandler<Speedtrap> SpeedtrapAdded;
        /// <summary>
        /// Raised from SelectSpeedtraps with newly seen type-5 cameras that allow feedback. Each
        /// camera is sent only once, because its Modified stamp is set first.
        /// </summary>
        public event EventHandler<RequestSpeedtrapsStatsEventArgs> RequestSpeedtrapsStats;

        /// <summary>
        /// Carries the Id of a network that BuildRoute dropped as bad.
        /// </summary>
        public event EventHandler<Guid> BadRoadNetworkDetected;

        /// <summary>
        /// Carries the new route query, or null when the route was cleared.
        /// </summary>
        public event EventHandler<OSMRoadNetworkQueryResult> OSMRouteChanged;



        /// <summary>
        /// Hides, by marking them DisabledByDatabase, enabled cameras within 100 m that SameAs
        /// reports equal to the camera at index but that come from a source with a higher Order. It
        /// recurses, so each hidden camera hides its own duplicates too, and with alsoThis the
        /// camera at index is hidden first. Example: the same camera reported by sources of Order 1
        /// and 2, 40 m apart, leaves only the Order 1 copy enabled.
        /// </summary>
        protected void HideSpeedtrap(int index, bool alsoThis)
        {
            int cnt = Speedtraps.Count;

            Speedtrap sp = Speedtraps[index];
            int order = sp.Source.Order;
            double lat = sp.Lat;


            // Central angle of a 100 m arc on the sphere. A latitude gap at or above it ends the
            // neighbour scans.
            const double angle = 100 / Geomath.EarthRadius;

            int i1;
            // Scans toward lower indices until the latitude gap reaches the window. lowerBound
            // ends up as the first index outside the window, or -1 when the scan runs off the
            // start.
            for (i1 = index - 1; i1 >= 0; i1--)
                if (Math.Abs(lat - Speedtraps[i1].Lat) >= angle)
                    break;


            int lowerBound = i1;
            for (i1 = index + 1; i1 < cnt; i1++)
                if (Math.Abs(Speedtraps[i1].Lat - lat) >= angle)
                    break;

            int upperBound = i1;


            // The hidden camera's source counter drops with it. ApplyDatabasesPriority adds it
            // back when it re-enables the camera.
            if (alsoThis)
            {
                sp.Status = SpeedtrapStatus.DisabledByDatabase;
                sp.Source.ActiveSpeedtraps--;
            }


            for (i1 = lowerBound + 1; i1 < index; i1++)
            {
                Speedtrap s = Speedtraps[i1];
                // Cameras that are already hidden or disabled are skipped, which also keeps the
                // recursion from visiting them again.
                if (s.Status != SpeedtrapStatus.Enabled)
                    continue;

                // Only a source with a strictly larger Order loses, so duplicates from sources of
                // equal Order both stay enabled.
                if (s.Source.Order <= order)
                    continue;

                if (!s.SameAs(sp, false))
                    continue;

                if (s.DistanceTo(sp) >= 100)
                    continue;

                // Recursing with the duplicate's own index scans the window around it, which hides
                // duplicates of it that lie outside this window.
                HideSpeedtrap(i1, true);
            }


            for (i1 = index + 1; i1 < upperBound; i1++)
            {
                Speedtrap s = Speedtraps[i1];
                if (s.Status != SpeedtrapStatus.Enabled)
                    continue;

                if (s.Source.Order <= order)
                    continue;

                if (!s.SameAs(sp, false))
                    continue;

                if (s.DistanceTo(sp) >= 100)
                    continue;

                HideSpeedtrap(i1, true);
            }
        }



        /// <summary>
        /// Counts enabled non-realtime cameras per detection tile in the existing lookup and
        /// compares the busiest tile with HIGH_DENSITY_CRITERIA. With no groups the count is 0 and
        /// HighDensity becomes false. The lookup holds the same camera objects, so status changes
        /// show here without rebuilding it.
        /// </summary>
        protected void SetDensity()
        {
            int criteria = _GroupedSpeedtraps.Any() ? _GroupedSpeedtraps.Max(grp => grp.Count(st => st.Status == SpeedtrapStatus.Enabled && !st.IsRealtime)) : 0;
            HighDensity = criteria >= HIGH_DENSITY_CRITERIA;
        }


        /// <summary>
        /// Returns a two-point route from speedtrap to finish when each camera points at the other
        /// within PATH_DEVIATION. A null finish is looked up through PairSpeedtrap, and a missing
        /// or not-enabled finish gives null.
        /// </summary>
        public List<GeoCoordinate> BuildStraightRoute(Speedtrap speedtrap, Speedtrap finish)
        {
            if (finish == null)
            {
                Guid finishId = speedtrap.PairSpeedtrap;
                if (finishId != Guid.Empty)
                    finish = Speedtraps.FirstOrDefault(st => st.Id == finishId);
            }

            if ((finish == null) || (finish.Status != SpeedtrapStatus.Enabled))
                return null;


            double dist = speedtrap.DistanceTo(finish);

            // Projects dist metres from the start along its Dir and requires landing within 50 m
            // of the finish, then repeats the check from the finish along OppositeDir. Example:
            // for cameras 2000 m apart, 50 m allows about 1.4 degrees of heading error, since 2000
            // × sin(1.4°) ≈ 49 m.
            bool condition = (speedtrap.PointTo(dist, speedtrap.Dir).DistanceTo(finish) <= PATH_DEVIATION);
            if (condition)
                condition = (finish.PointTo(dist, finish.OppositeDir).DistanceTo(speedtrap) <= PATH_DEVIATION);


            if (!condition)
                return null;


            List<GeoCoordinate> route = new List<GeoCoordinate>();
            route.Add(new GeoCoordinate(speedtrap));
            route.Add(new GeoCoordinate(finish));

            // Caches the route on the start camera. Later callers that read Route first skip this
            // test.
            speedtrap.Route = route;

            return route;
        }

        /// <summary>
        /// Section chains follow PairSpeedtrap links until a camera already in the chain, so a
        /// cycle ends the walk. A pair of type 100011 or 100016 is treated as a single section.
        /// Each chain member gets SectionsChainLength equal to the total minus the lengths of
        /// earlier members. Example: sections of 2000 m and 3000 m give 5000 m and 3000 m.
        /// </summary>
        public IList<GeoCoordinate> BuildFullSectionRoute(Speedtrap speedtrap, out double length)
        {
            // An unpaired camera is a single section. With a route, ExtraInfo.SectionLength is
            // used, measured from the route when negative, and cached as both section and chain
            // length. Without a route, the camera's own SectionLength is copied to its chain
            // length.
            if (speedtrap.PairSpeedtrap == Guid.Empty)
            {
                var route = speedtrap.Route;
                double l;
                if (route != null)
                {
                    l = speedtrap.ExtraInfo.SectionLength;
                    if (l < 0)
                        l = route.GetLength();
                    speedtrap.ExtraInfo.SectionLength = l;
                    speedtrap.ExtraInfo.SectionsChainLength = l;
                }
                else
                {
                    l = speedtrap.SectionLength;
                    speedtrap.SectionsChainLength = l;
                }

                length = l;
                return route;
            }

            Guid pair = speedtrap.PairSpeedtrap;
            Speedtrap next = Speedtraps.FirstOrDefault(s => s.Id == pair);
            // A missing pair, or a pair of type 100011 or 100016, ends the section at the pair.
            // The length comes from SectionLength if positive, else from the route (building a
            // straight one if needed) and is cached, else it is -1.
            if ((next == null) || (next.SpeedtrapType == 100011) || (next.SpeedtrapType == 100016))
            {
                var route = speedtrap.Route;
                if (route == null)
                    route = BuildStraightRoute(speedtrap, null);

                double l;
                if ((l = speedtrap.SectionLength) > 0)
                    length = l;
                else if (route != null)
                    length = speedtrap.SectionLength = route.GetLength();
                else
                    length = -1;

                return route;
            }


            List<GeoCoordinate> ret = null;

            // The walk starts with two cameras already known to be linked, so a chain built here
            // has at least two members.
            List<Speedtrap> chain = new List<Speedtrap>();


            {
                chain.Add(speedtrap);

                do
                {
                    chain.Add(next);

                    if ((pair = next.PairSpeedtrap) == Guid.Empty)
                        break;

                    next = Speedtraps.FirstOrDefault(s => s.Id == pair);
                }
                while (next != null && !chain.Contains(next));


                double total = 0;

                int cnt = chain.Count;
                // Joins member routes into one polyline, dropping the first point of each later
                // route because it repeats the end of the one before. Lengths come from
                // SectionLength, then from a measured route (cached back), then from the straight
                // distance to the next member. A last member with neither adds nothing.
                for (int i1 = 0; i1 < cnt; i1++)
                {
                    next = chain[i1];

                    var current = next.Route;
                    if (current == null)
                        current = BuildStraightRoute(next, null);

                    if (current != null)
                    {
                        if (ret == null)
                            ret = new List<GeoCoordinate>(current);
                        else
                            ret.AddRange(current.Skip(1));
                    }

                    double l;
                    if ((l = next.SectionLength) > 0)
                        total += l;
                    else if (current != null)
                        total += next.SectionLength = current.GetLength();
                    else if (i1 < cnt - 1)
                        total += next.DistanceTo(chain[i1 + 1]);
                }


                {
                    // Cameras of type 100011 or 100016 get no chain length, and their
                    // SectionLength is not subtracted for the members after them.
                    double t = 0;
                    foreach (Speedtrap st in chain)
                    {
                        if ((st.SpeedtrapType != 100011) && (st.SpeedtrapType != 100016))
                        {
                            st.SectionsChainLength = total - t;
                            t += st.SectionLength;
                        }
                    }
                }

                length = total;
                return ret;
            }
        }

        /// <summary>
        /// Uses the same chain walk and length rules as BuildFullSectionRoute and returns the total
        /// length without joining route points. In the single-section branch it also stores the
        /// result as SectionsChainLength.
        /// </summary>
        public double SetFullSectionLength(Speedtrap speedtrap)
        {
            if (speedtrap.PairSpeedtrap == Guid.Empty)
            {
                var route = speedtrap.Route;
                double l;
                if (route != null)
                {
                    l = speedtrap.ExtraInfo.SectionLength;
                    if (l < 0)
                        l = route.GetLength();
                    speedtrap.ExtraInfo.SectionLength = l;
                    speedtrap.ExtraInfo.SectionsChainLength = l;
                }
                else
                {
                    l = speedtrap.SectionLength;
                    speedtrap.SectionsChainLength = l;
                }

                return l;
            }

            Guid pair = speedtrap.PairSpeedtrap;
            Speedtrap next = Speedtraps.FirstOrDefault(s => s.Id == pair);
            if ((next == null) || (next.SpeedtrapType == 100011) || (next.SpeedtrapType == 100016))
            {
                var route = speedtrap.Route;
                if (route == null)
                    route = BuildStraightRoute(speedtrap, null);

                double l, len;
                if ((l = speedtrap.SectionLength) > 0)
                    len = l;
                else if (route != null)
                    len = speedtrap.SectionLength = route.GetLength();
                else
                    len = -1;

                speedtrap.SectionsChainLength = len;
                return len;
            }


            List<Speedtrap> chain = new List<Speedtrap>();


            {
                chain.Add(speedtrap);

                do
                {
                    chain.Add(next);

                    if ((pair = next.PairSpeedtrap) == Guid.Empty)
                        break;

                    next = Speedtraps.FirstOrDefault(s => s.Id == pair);
                }
                while (next != null && !chain.Contains(next));


                double total = 0;

                int cnt = chain.Count;
                for (int i1 = 0; i1 < cnt; i1++)
                {
                    next = chain[i1];

                    // Building a missing straight route here also stores it on that camera, as
                    // BuildStraightRoute does.
                    var route = next.Route;
                    if (route == null)
                        route = BuildStraightRoute(next, null);

                    double l;
                    if ((l = next.SectionLength) > 0)
                        total += l;
                    else if (route != null)
                        total += next.SectionLength = route.GetLength();
                    else if (i1 < cnt - 1)
                        total += next.DistanceTo(chain[i1 + 1]);
                }


                {
                    double t = 0;
                    foreach (Speedtrap st in chain)
                    {
                        if ((st.SpeedtrapType != 100011) && (st.SpeedtrapType != 100016))
                        {
                            st.SectionsChainLength = total - t;
                            t += st.SectionLength;
                        }
                    }
                }

                return total;
            }
        }


        /// <summary>
        /// Groups enabled cameras that are not hidden on the map by their Mercator tile at zoom. It
        /// returns new lists that hold the shared camera objects.
        /// </summary>
        public Dictionary<long, List<Speedtrap>> GroupSpeedtrapsByMapTiles(int zoom)
        {
            Dictionary<long, List<Speedtrap>> ret = new Dictionary<long, List<Speedtrap>>();

            lock (_LockObject)
            {
                int cnt = Speedtraps.Count;
                for (int i = 0; i < cnt; i++)
                {
                    Speedtrap sp = Speedtraps[i];
                    long key = sp.MercatorMapTileKey(zoom);

                    if ((sp.Status != SpeedtrapStatus.Enabled) || (sp.HideOnMap))
                        continue;

                    List<Speedtrap> list;
                    if (ret.TryGetValue(key, out list))
                        list.Add(sp);
                    else
                        ret[key] = new List<Speedtrap> { sp };
                }
            }

            return ret;
        }

        /// <summary>
        /// Works like GroupSpeedtrapsByMapTiles but keys by QuadKey masked with quadKeyMask. A mask
        /// that keeps fewer bits merges more cameras under each key.
        /// </summary>
        public Dictionary<long, List<Speedtrap>> GroupSpeedtrapsBySphereTiles(long quadKeyMask)
        {
            Dictionary<long, List<Speedtrap>> ret = new Dictionary<long, List<Speedtrap>>();

            lock (_LockObject)
            {
                int cnt = Speedtraps.Count;
                for (int i = 0; i < cnt; i++)
                {
                    Speedtrap sp = Speedtraps[i];
                    long key = sp.QuadKey & quadKeyMask;

                    if ((sp.Status != SpeedtrapStatus.Enabled) || (sp.HideOnMap))
                        continue;

                    List<Speedtrap> list;
                    if (ret.TryGetValue(key, out list))
                        list.Add(sp);
                    else
                        ret[key] = new List<Speedtrap> { sp };
                }
            }

            return ret;
        }


        /// <summary>
        /// Visits cameras in list order under _LockObject until iterator returns false; a null
        /// iterator does nothing. The iterator runs while the lock is held, and adding or removing
        /// cameras from it would break the foreach enumerator.
        /// </summary>
        public void IterateSpeedtraps(Func<Speedtrap, bool> iterator)
        {
            if (iterator == null)
                return;

            lock (_LockObject)
            {
                foreach (Speedtrap st in Speedtraps)
                    if (!iterator(st))
                        break;
            }
        }


        /// <summary>
        /// Re-enables every camera hidden by database priority and restores its source counter.
        /// Then, if UseDatabasePriority is set, each still-enabled camera hides its duplicates in
        /// list order. Doing the full reset first lets a camera come back once the camera that hid
        /// it is removed or disabled. SpeedtrapsChanged is raised only with forceUpdate.
        /// </summary>
        public void ApplyDatabasesPriority(bool forceUpdate)
        {
            lock (_LockObject)
            {
                Speedtraps.ForEach(s =>
                {
                    if (s.Status == SpeedtrapStatus.DisabledByDatabase)
                    {
                        s.Status = SpeedtrapStatus.Enabled;
                        s.Source.ActiveSpeedtraps++;
                    }
                });

                int cnt = Speedtraps.Count;
                if (UseDatabasePriority)
                {
                    for (int i1 = 0; i1 < cnt; i1++) 
                    {
                        Speedtrap st = Speedtraps[i1];
                        // Cameras hidden earlier in this pass are skipped, so a hidden duplicate
                        // never hides others.
                        if (st.Status != SpeedtrapStatus.Enabled)
                            continue;

                        HideSpeedtrap(i1, false);
                    }
                }

                if (forceUpdate)
                    RaiseSpeedtrapsChangedEvent();
            }
        }


        /// <summary>
        /// Does the insert on a worker thread under _LockObject, then refreshes view models and
        /// raises SpeedtrapAdded after the await. It does nothing without AlertsManager or for a
        /// null camera. The counters change incrementally instead of through UpdateStats, and no
        /// priority pass runs for the new camera.
        /// </summary>
        public async void AddSpeedtrap(Speedtrap speedtrap)
        {
            if (AlertsManager == null)
                return;

            if (speedtrap == null)
                return;

            await Task.Run(() => 
            {
                lock (_LockObject)
                {
                    AlertsManager.AssignRadarTypes(new Speedtrap[] { speedtrap });

                    Speedtraps.Add(speedtrap);
                    // Re-sorting keeps the order HideSpeedtrap depends on.
                    Speedtraps.Sort();

                    // The added camera counts only when enabled, as UpdateStats counts.
                    if (speedtrap.Status == SpeedtrapStatus.Enabled)
                    {
                        TotalSpeedtraps++;

                        if (speedtrap.IsRealtime)
                            ActiveRealtimes++;
                        else
                            ActiveSpeedtraps++;
                    }

                    // The tile lookup is rebuilt from the whole list, because a Lookup cannot be
                    // extended after creation.
                    _GroupedSpeedtraps = (Lookup<long, Speedtrap>)Speedtraps.ToLookup(s => s.QuadKey & MASK_QUADKEY_DETECTION);
                    SetDensity();
                }
            });

            UpdateViewModels(1, null);
            RaiseSpeedtrapAddedEvent(speedtrap);
        }


        /// <summary>
        /// Copies likes, dislikes, reliability and lifetime from speedtrap onto the stored camera
        /// with the same Id and raises SpeedtrapChanged. It returns false for null or an unknown
        /// Id. Only the search runs under the lock; the copy happens after the lock is released.
        /// </summary>
        public bool ChangeSpeedtrap(Speedtrap speedtrap)
        {
            Speedtrap sp;
            lock (_LockObject)
            {
                sp = speedtrap == null ? null : Speedtraps.FirstOrDefault(s => s.Id == speedtrap.Id);
            }

            bool ret = (sp != null);
            if (sp != null)
            {
                sp.Likes = speedtrap.Likes;
                sp.Dislikes = speedtrap.Dislikes;
                sp.Reliability = speedtrap.Reliability;
                sp.Lifetime = speedtrap.Lifetime;
                
                RaiseSpeedtrapChangedEvent(sp);
            }

            return ret;
        }


        /// <summary>
        /// Removes every camera whose Source is in sources and zeroes those sources' counters. When
        /// something was removed it re-runs priority, recounts, rebuilds the tile lookup and
        /// density, and notifies listeners. When no camera matched, only the counters change.
        /// </summary>
        public void RemoveSpeedtraps(IEnumerable<IRadarSourceBase> sources)
        {
            if (sources == null)
                return;

            lock (_LockObject)
            {
                int cnt = Speedtraps.RemoveAll(s => sources.Contains(s.Source));
                foreach (IRadarSourceBase src in sources)
                    src.ActiveSpeedtraps = 0;

                if (cnt > 0)
                {
                    // A remaining camera that was hidden behind a removed duplicate is enabled
                    // again here.
                    ApplyDatabasesPriority(false);

                    UpdateStats(Speedtraps);

                    _GroupedSpeedtraps = (Lookup<long, Speedtrap>)Speedtraps.ToLookup(s => s.QuadKey & MASK_QUADKEY_DETECTION);
                    SetDensity();

                    UpdateViewModels(1, null);

                    RaiseSpeedtrapsChangedEvent();
                }
            }
        }


        /// <summary>
        /// Marks every enabled camera of type code as DisabledByType, first subtracting each
        /// source's share from its counter. If no enabled camera has that type, nothing happens.
        /// The tile lookup is not rebuilt because it holds the same objects, so SetDensity sees the
        /// new statuses.
        /// </summary>
        public void DisableSpeedtraps(int code)
        {
            lock (_LockObject)
            {
                if (Speedtraps.Any(s => s.SpeedtrapType == code && s.Status == SpeedtrapStatus.Enabled))
                {
                    var sources = Speedtraps.GroupBy(st => st.Source).Select(grp => grp.Key);
                    if (sources != null)
                    {
                        foreach (IRadarSourceBase src in sources)
                            src.ActiveSpeedtraps -= Speedtraps.Count(st => st.SpeedtrapType == code && st.Source == src && st.Status == SpeedtrapStatus.Enabled);
                    }

                    Speedtraps.ForEach(st =>
                    {
                        if (st.SpeedtrapType == code && st.Status == SpeedtrapStatus.Enabled)
                            st.Status = SpeedtrapStatus.DisabledByType;
                    });


                    // Priority is recomputed because HideSpeedtrap works only from enabled
                    // cameras, so duplicates hidden behind a camera just disabled become enabled
                    // again.
                    ApplyDatabasesPriority(false);

                    UpdateStats(Speedtraps);

                    SetDensity();
                    UpdateViewModels(1, null);

                    RaiseSpeedtrapsChangedEvent();
                }
            }
        }

        /// <summary>
        /// Works like the type overload but matches on Alert and marks DisabledByAlert; a null
        /// alert does nothing.
        /// </summary>
        public void DisableSpeedtraps(Alert alert)
        {
            lock (_LockObject)
            {
                if ((alert != null) && Speedtraps.Any(s => s.Alert == alert && s.Status == SpeedtrapStatus.Enabled))
                {
                    var sources = Speedtraps.GroupBy(st => st.Source).Select(grp => grp.Key);
                    if (sources != null)
                    {
                        foreach (IRadarSourceBase src in sources)
                            src.ActiveSpeedtraps -= Speedtraps.Count(st => st.Alert == alert && st.Source == src && st.Status == SpeedtrapStatus.Enabled);
                    }

                    Speedtraps.ForEach(st =>
                    {
                        if (st.Alert == alert && st.Status == SpeedtrapStatus.Enabled)
                            st.Status = SpeedtrapStatus.DisabledByAlert;
                    });


                    ApplyDatabasesPriority(false);

                    UpdateStats(Speedtraps);

                    SetDensity();
                    UpdateViewModels(1, null);

                    RaiseSpeedtrapsChangedEvent();
                }
            }
        }

        /// <summary>
        /// Re-enables cameras of type code that were DisabledByType, except those whose Alert
        /// exists and is inactive, so enabling a type does not override an alert that is off.
        /// Source counters grow by the same filtered counts before the statuses change.
        /// </summary>
        public void EnableSpeedtraps(int code)
        {
            lock (_LockObject)
            {
                if (Speedtraps.Any(s => s.SpeedtrapType == code && s.Status == SpeedtrapStatus.DisabledByType))
                {
                    var sources = Speedtraps.GroupBy(st => st.Source).Select(grp => grp.Key);
                    if (sources != null)
                    {
                        foreach (IRadarSourceBase src in sources)
                            src.ActiveSpeedtraps += Speedtraps.Count(st => st.SpeedtrapType == code && st.Source == src && ((st.Alert == null) || st.Alert.Active) && st.Status == SpeedtrapStatus.DisabledByType);
                    }

                    Speedtraps.ForEach(st =>
                    {
                        if ((st.SpeedtrapType == code) && ((st.Alert == null) || st.Alert.Active))
                            { if (st.Status == SpeedtrapStatus.DisabledByType) st.Status = SpeedtrapStatus.Enabled; }
                    });


                    ApplyDatabasesPriority(false);

                    UpdateStats(Speedtraps);

                    SetDensity();
                    UpdateViewModels(1, null);

                    RaiseSpeedtrapsChangedEvent();
                }
            }
        }

        /// <summary>
        /// Re-enables cameras that were DisabledByAlert for this alert, leaving disabled those
        /// whose type is in exceptCodes. Counters are added per source with the same filter.
        /// </summary>
        public void EnableSpeedtraps(Alert alert, IEnumerable<int> exceptCodes)
        {
            lock (_LockObject)
            {
                if ((alert != null) && Speedtraps.Any(s => s.Alert == alert && s.Status == SpeedtrapStatus.DisabledByAlert))
                {
                    var sources = Speedtraps.GroupBy(st => st.Source).Select(grp => grp.Key);
                    if (sources != null)
                    {
                        foreach (IRadarSourceBase src in sources)
                            src.ActiveSpeedtraps += Speedtraps.Count(st => st.Alert == alert && st.Source == src && !exceptCodes.Contains(st.SpeedtrapType) && st.Status == SpeedtrapStatus.DisabledByAlert);
                    }

                    Speedtraps.ForEach(st =>
                    {
                        if ((st.Alert == alert) && !exceptCodes.Contains(st.SpeedtrapType))
                            { if (st.Status == SpeedtrapStatus.DisabledByAlert) st.Status = SpeedtrapStatus.Enabled; }
                    });


                    ApplyDatabasesPriority(false);

                    UpdateStats(Speedtraps);

                    SetDensity();
                    UpdateViewModels(1, null);

                    RaiseSpeedtrapsChangedEvent();
                }
            }
        }


        /// <summary>
        /// Rewrites SpeedtrapType from fromType to toType for cameras of the given sources, or of
        /// all sources when sources is null. Counters, priority and grouping are left as they are,
        /// and only SpeedtrapsChanged is raised.
        /// </summary>
        public void ChangeSpeedtrapsType(IEnumerable<IRadarSourceBase> sources, int fromType, int toType)
        {
            lock (_LockObject)
            {
                Speedtraps.ForEach(s =>
                {
                    if (s.SpeedtrapType == fromType)
                    {
                        if ((sources == null) || (sources.Contains(s.Source)))
                            s.SpeedtrapType = toType;
                    }
                });
                    

                RaiseSpeedtrapsChangedEvent();
            }
        }


        /// <summary>
        /// Rebuilds alert assignment for the whole list. Every camera not hidden by database
        /// priority is enabled, alerts are cleared and source counters are zeroed; then
        /// AssignRadarTypes runs over all cameras before priority, counters, tile lookup and
        /// density are recomputed. AlertsManager must be set.
        /// </summary>
        public void UpdateAlerts()
        {
            lock (_LockObject)
            {
                Speedtraps.ForEach(sp =>
                {
                    // Cameras hidden by the database keep that status here. ApplyDatabasesPriority
                    // below re-enables them and evaluates them again.
                    if (sp.Status != SpeedtrapStatus.DisabledByDatabase)
                        sp.Status = SpeedtrapStatus.Enabled;

                    sp.Alert = null;
                });

                var sources = Speedtraps.GroupBy(st => st.Source).Select(grp => grp.Key);
                if (sources != null)
                {
                    foreach (IRadarSourceBase src in sources)
                        src.ActiveSpeedtraps = 0;
                }

                AlertsManager.AssignRadarTypes(Speedtraps);

                ApplyDatabasesPriority(false);

                UpdateStats(Speedtraps);

                _GroupedSpeedtraps = (Lookup<long, Speedtrap>)Speedtraps.ToLookup(s => s.QuadKey & MASK_QUADKEY_DETECTION);
                SetDensity();

                UpdateViewModels(1, null);

                RaiseSpeedtrapsChangedEvent();
            }
        }


        public void ForceSpeedtrapsUpdate()
        {
            RaiseSpeedtrapsChangedEvent();
        }

        public void ForceSpeedtrapUpdate(Speedtrap speedtrap)
        {
            RaiseSpeedtrapChangedEvent(speedtrap);
        }


        /// <summary>
        /// Removes networks whose Id is in the list; a null list does nothing. When something was
        /// removed, the current route, way name and speed limit are cleared and OSMRouteChanged is
        /// raised with null, even if the route ran on a network that stays.
        /// </summary>
        public void RemoveRoadNetworks(IEnumerable<Guid> roadNetworksList)
        {
            bool changed = false;

            if (roadNetworksList != null)
            {
                lock (_LockObjectRN)
                {
                    if (RoadNetworks != null)
                    {
                        changed = (RoadNetworks.RemoveAll(rn => roadNetworksList.Contains(rn.Id)) != 0);

                        if (RoadNetworks.Count == 0)
                            RoadNetworks = null;
                    }
                }
            }

            if (changed)
            {
                RoadNetworkQuery = null;
                WayName = null;
                WayMaxSpeed = 0;
                WayMaxSpeedDecreased = false;
                UpdateViewModels(3, null);
                RaiseOSMRouteChangedEvent(null);
            }
        }

        /// <summary>
        /// Returns the camera index positions after the closest relevant one ahead on the route.
        /// Example: with _ClosestSpeedtrapOnRoute at 3, index 0 gives entry 3 and index 1 gives
        /// entry 4. It returns null with no route, no closest camera, a negative index, or an index
        /// past the end.
        /// </summary>
        public SpeedtrapOnRoute ClosestSpeedtrapOnRoute(int index)
        {
            // The list is read once into a local, so the bounds check and the indexing use the
            // same list even if BuildRoute replaces it meanwhile.
            var route = _SpeedtrapsOnRoute;

            int ind = index + _ClosestSpeedtrapOnRoute;
            if ((route == null) || (_ClosestSpeedtrapOnRoute < 0) || (index < 0) || (ind >= route.Count))
                return null;

            return route[ind];
        }


        /// <summary>
        /// Merges a loaded batch into the camera list. Online batches are processed on a worker
        /// thread and offline ones on the calling thread, both under _LockObject. In both cases
        /// view models refresh and SpeedtrapsChanged fires afterwards. Nothing happens without
        /// AlertsManager or without cameras.
        /// </summary>
        public async void OnRadarsDataReady(object sender, RadarsDataReadyEventArgs e)
        {
            if ((AlertsManager == null) || (e.LoadedSpeedtraps == null))
                return;

            if (e.Online)
            {
                await Task.Run(() => 
                {
                    lock (_LockObject)
                    {
                        // Realtime handling runs only when the batch holds a realtime camera.
                        // Repeats are dropped from the batch, new realtime Ids are remembered, and
                        // expired or zero-reliability realtime cameras are removed from the list.
                        if (e.LoadedSpeedtraps.Any(s => s.IsRealtime))
                        {
                            Speedtrap[] known = e.LoadedSpeedtraps.Where(s => RealtimeSpeedtrapsIds.Contains(s.Id)).ToArray();
                            for (int i1 = 0; i1 < known.Length; i1++) 
                            {
                                var loaded = known[i1];
                                // A repeat with reliability of at most 0.5 updates the stored
                                // copy's feedback, while higher-reliability repeats are simply
                                // dropped. Example: a repeat reporting reliability 0 sets the
                                // stored camera to 0, and the RemoveAll below then removes it.
                                if (loaded.Reliability <= 0.5)
                                {
                                    var stored = this.Speedtraps.FirstOrDefault(s => s.Id == loaded.Id);
                                    if (stored != null)
                                    {
                                        stored.Reliability = loaded.Reliability;
                                        stored.Likes = loaded.Likes;
                                        stored.Dislikes = loaded.Dislikes;
                                        stored.Lifetime = loaded.Lifetime;
                                    }
                                }

                                // This removes from the incoming list, which is why the loop works
                                // on the known snapshot.
                                e.LoadedSpeedtraps.Remove(loaded);
                            }


                            foreach (Guid id in e.LoadedSpeedtraps.Where(s => s.IsRealtime).Select(s => s.Id).ToArray())
                                RealtimeSpeedtrapsIds.Add(id);


                            DateTime now = DateTime.UtcNow;

                            // This runs before the batch is appended, so only cameras already
                            // stored are tested against the current UTC time.
                            Speedtraps.RemoveAll(s => s.IsRealtime && ((s.Lifetime < now) || (s.Reliability <= 0)));
                        }


                        // The rest of the batch, now free of repeats, gets alert types and joins
                        // the list, which is re-sorted for HideSpeedtrap.
                        AlertsManager.AssignRadarTypes(e.LoadedSpeedtraps);

                        Speedtraps.AddRange(e.LoadedSpeedtraps);
                        Speedtraps.Sort();

                        ApplyDatabasesPriority(false);

                        UpdateStats(Speedtraps);

                        _GroupedSpeedtraps = (Lookup<long, Speedtrap>)Speedtraps.ToLookup(s => s.QuadKey & MASK_QUADKEY_DETECTION);
                        SetDensity();
                    }
                });
            }
            else
            {
                lock (_LockObject)
                {
                    AlertsManager.AssignRadarTypes(e.LoadedSpeedtraps);

                    Speedtraps.AddRange(e.LoadedSpeedtraps);
                    Speedtraps.Sort();

                    ApplyDatabasesPriority(false);

                    UpdateStats(Speedtraps);

                    _GroupedSpeedtraps = (Lookup<long, Speedtrap>)Speedtraps.ToLookup(s => s.QuadKey & MASK_QUADKEY_DETECTION);
                    SetDensity();
                }
            }

            UpdateViewModels(1, null);
            RaiseSpeedtrapsChangedEvent();
        }


        /// <summary>
        /// Merges loaded road networks into RoadNetworks under _LockObjectRN, creating the list on
        /// first load.
        /// </summary>
        public void OnRoadNetworkDataReady(object sender, RoadNetworkDataReadyEventArgs e)
        {
            // A failed load still hands on the networks that did load.
            if (e.RoadNetworks != null)
            {
                lock (_LockObjectRN)
                {
                    if (RoadNetworks != null) 
                    {
                        // Networks with matching Ids are replaced rather than duplicated, and the
                        // route leaves a replaced one, so the next fix builds it on the new one.
                        if (RoadNetworks.RemoveAll(rn => e.RoadNetworks.Any(r => r.Id == rn.Id)) != 0)
                            RoadNetworkQuery = null;
                        RoadNetworks.AddRange(e.RoadNetworks);
                    }
                    else
                        RoadNetworks = new List<OSMRoadNetwork>(e.RoadNetworks);
                }
            }
        }


        /// <summary>
        /// Returns tile keys at LEVEL_QUADKEY_DETECTION covering a circle of radius
        /// maxDetectionRange / 2, centred radius − 100 m ahead along the heading. The area reaches
        /// 100 m behind the vehicle and maxDetectionRange − 100 m ahead. Example: 2000 m gives a
        /// 1000 m radius centred 900 m ahead, covering 100 m behind to 1900 m ahead.
        /// </summary>
        public static long[] GetAreaAheadQuadkeys(AleLocation location, double maxDetectionRange)
        {
            double radius = maxDetectionRange / 2;

            double shift = radius - 100;

            return SphereGridTile.CoverCircleByTiles(new Cartesian(location.PointTo(shift, location.Heading)),
                                                     radius / Geomath.EarthRadius,
                                                     LEVEL_QUADKEY_DETECTION)
                                                     .Select(t => t.QuadKey).ToArray();
        }

        /// <summary>
        /// Decides which candidates lie ahead and sets each one's Distance: finite and non-negative
        /// means ahead, infinity means not selected, negative means passed. selected is the
        /// previous result; it supplies the passed cameras and a looser sector for cameras already
        /// held. Returns the cameras ahead ordered by distance, followed by the passed ones.
        /// </summary>
        public List<Speedtrap> SelectSpeedtraps(AleLocation location, List<Speedtrap> speedtrapsByQuadkey, IEnumerable<Speedtrap> selected, double maxDetectionRange)
        {
            foreach (Speedtrap speedtrap in selected)
            {
                // First pass over the previous selection. A camera that was ahead and is now
                // behind keeps its distance as a negative value; every other camera is reset to
                // infinity before being tested again.
                if (double.IsInfinity(speedtrap.Distance))
                    continue;

                if (speedtrap.Distance > 0)
                {
                    double dist = speedtrap.DistanceTo(location);
                    if (IsBehind(location, speedtrap, dist))
                    {
                        speedtrap.Distance = -dist;
                        continue;
                    }
                }

                speedtrap.Distance = double.PositiveInfinity;
            }


            int cnt = speedtrapsByQuadkey.Count;

            List<Speedtrap> mobilesForStats = null;
            // Type-5 cameras that allow feedback and were never stamped get Modified set now, so
            // each is sent to RequestSpeedtrapsStats only once.
            for (int i1 = 0; i1 < cnt; i1++)
            {
                Speedtrap sp = speedtrapsByQuadkey[i1];
                if ((sp.SpeedtrapType == 5) && (sp.Modified == DateTime.MinValue) && sp.AllowsFeedback)
                {
                    sp.Modified = DateTime.Now;

                    if (mobilesForStats == null)
                        mobilesForStats = new List<Speedtrap> { sp };
                    else
                        mobilesForStats.Add(sp);
                }
            }
            if (mobilesForStats != null)
                RaiseRequestSpeedtrapsStatsEvent(mobilesForStats);


            for (int i1 = 0; i1 < cnt; i1++)
            {
                Speedtrap sp = speedtrapsByQuadkey[i1];

                // Cameras with a road geometry, other than section cameras, are matched against
                // that polyline instead of by angle and distance.
                if (sp.HasGeometry && !sp.IsSectionCamera)
                {
                    if (sp.DirType == 2)
                        sp.ExtraInfo.SplitGeometry(sp);
                    else
                    {
                        if (sp.SecondDir >= 0)
                            sp.ExtraInfo.SplitGeometry(sp);
                    }

                    PolylineTestResult geometryTest = sp.ExtraInfo.GeometryTestResult;
                    double halfWidth = sp.ExtraInfo.HalfWidth;
                    // Without a stored half-width the corridor is 30 m. It widens to
                    // PATH_DEVIATION when the fix is poor and a match is already held, which helps
                    // keep that match.
                    if (halfWidth <= 0)
                        halfWidth = location.IsGoodPosition || geometryTest == null ? 30 : PATH_DEVIATION;

                    // A held match is continued on the same polyline (Id 0 the front one,
                    // otherwise the rear one) with a 45-degree heading tolerance. Two or more
                    // failures drop it.
                    if (geometryTest != null)
                    {
                        // Accepts a segment when the heading is within tolerance of the segment's
                        // azimuth, or of the azimuth from the previous vertex into it, or lies
                        // between those two. This lets a bend pass the test.
                        Func<ICartesian, ICartesian, ICartesian, double, double, bool> headingTest = (before, start, finish, angle, azimuth) =>
                        {
                            if (Math.Abs(location.Heading.HeadingsDiff(azimuth, false)) < Math.PI / 4)
                                return true;

                            double a;
                            return (before != null) && 
                                   ((Math.Abs(location.Heading.HeadingsDiff(a = before.AzimuthOnSphere(start), false)) < Math.PI / 4) ||
                                   location.Heading.HeadingInRange(azimuth, a));
                        };

                        geometryTest = location.TestPolyline(geometryTest.Id == 0 ? sp.ExtraInfo.Geometry : sp.ExtraInfo.GeometryFromRearSide, halfWidth / Geomath.EarthRadius, false, headingTest, geometryTest);
                        if (geometryTest.Fails > 1)
                            geometryTest = null;
                    }
                    else
                    {
                        // Acquiring a new match uses a stricter 10-degree tolerance. The front
                        // polyline is tried first, then the rear one, whose result is tagged Id 1
                        // so that later fixes keep testing the rear side.
                        Func<ICartesian, ICartesian, ICartesian, double, double, bool> headingTest = (before, start, finish, angle, azimuth) =>
                        {
                            if (Math.Abs(location.Heading.HeadingsDiff(azimuth, false)) < Math.PI / 18)
                                return true;

                            double a;
                            return (before != null) &&
                                   ((Math.Abs(location.Heading.HeadingsDiff(a = before.AzimuthOnSphere(start), false)) < Math.PI / 18) ||
                                   location.Heading.HeadingInRange(azimuth, a));
                        };

                        geometryTest = location.TestPolyline(sp.ExtraInfo.Geometry, halfWidth / Geomath.EarthRadius, false, headingTest);
                        if ((geometryTest == null) && (sp.ExtraInfo.GeometryFromRearSide != null))
                        {
                            geometryTest = location.TestPolyline(sp.ExtraInfo.GeometryFromRearSide, halfWidth / Geomath.EarthRadius, false, headingTest);
                            if (geometryTest != null)
                                geometryTest.Id = 1;
                        }
                    }

                    sp.ExtraInfo.GeometryTestResult = geometryTest;

                    // For geometry cameras, Distance is the remaining length to the end of the
                    // matched polyline.
                    if (geometryTest != null)
                        sp.Distance = geometryTest.DistanceToEnd();
                }
                else
                {
                    // Point cameras are considered only when their bearing from the driver is
                    // within 90 degrees of the heading.
                    double dir;
                    double dist = location.DistanceAndAzimuthTo(sp, out dir);
                    bool contains = false;

                    if (Math.Abs(dir.HeadingsDiff(location.Heading, false)) < Math.PI / 2)
                    {
                        // Uses half the camera sector. For a camera already selected, a
                        // half-sector under 45 degrees is widened by half so small heading changes
                        // do not drop it. Example: a 40-degree sector gives 20 degrees, widened to
                        // 30.
                        double sector = sp.Sector / 2;

                        contains = selected.Contains(sp);
                        if (contains && sector < Math.PI / 4)
                            sector *= 1.5;

                        #region Determine direction
                        double a;

                        // For a camera with no direction, below HIGH_ENOUGH_SPEED the bearing
                        // itself must fall within the sector and becomes the approach direction;
                        // at higher speed the heading is used. Otherwise the first of Dir,
                        // SecondDir and (for DirType 2) OppositeDir within the sector of the
                        // heading is chosen, and a camera with none of them is skipped.
                        if (sp.DirType == 0)
                        {
                            if (location.KalmanSpeed < HIGH_ENOUGH_SPEED)
                            {
                                a = dir;
                                if (Math.Abs(a.HeadingsDiff(location.Heading, false)) > sector)
                                    continue;
                            }
                            else
                                a = location.Heading;
                        }
                        else
                        {
                            if (Math.Abs(sp.Dir.HeadingsDiff(location.Heading, false)) <= sector)
                                a = sp.Dir;
                            else if ((sp.SecondDir >= 0) && (Math.Abs(sp.SecondDir.HeadingsDiff(location.Heading, false)) <= sector))
                                a = sp.SecondDir;
                            else if ((sp.DirType == 2) && (Math.Abs(sp.OppositeDir.HeadingsDiff(location.Heading, false)) <= sector))
                                a = sp.OppositeDir;
                            else
                                continue;
                        }
                        #endregion

                        SpeedtrapExtra ext = sp.ExtraInfo;
                        Alert alert = sp.Alert;
                        double minDistance = Alert.FirstWarningDistanceMetric(alert, (alert == null) ? UnitsType.Metric : alert.Units);
                        // Cameras already selected always pass. Others must be within the camera's
                        // own Range when one is set. They must also be within maxDetectionRange
                        // when the alert has a variable warning distance, and otherwise within its
                        // first warning distance.
                        if (contains || ((ext == null || ext.Range < 0 || dist <= ext.Range) && (dist <= (Alert.VarDistanceWarning(alert) ? maxDetectionRange : minDistance))))
                        {
                            double halfWidth;
                            // The corridor half-width comes from the camera data; otherwise it is
                            // 75 × (e^(−15000/v²) + 1) beyond half the warning distance, and 75 m
                            // closer in. Example: at 30 m/s the exponential is negligible and the
                            // width is about 75 m. At 100 m/s, e^(−1.5) ≈ 0.22 gives about 92 m,
                            // and the width approaches 150 m at high speed.
                            if (ext != null && ext.HalfWidth > 0)
                                halfWidth = ext.HalfWidth;
                            else if ((location.KalmanSpeed > 0) && (dist > minDistance / 2))
                                halfWidth = 75 * (Math.Exp(-15000 / (location.KalmanSpeed * location.KalmanSpeed)) + 1);
                            else
                                halfWidth = 75;

                            // Reversing the approach direction and stepping dist metres back from
                            // the camera gives where the driver would be if driving straight at
                            // it. Offset then moves that point sideways, with its sign choosing
                            // the side.
                            a = a.OppositeHeading(false);


                            GeoCoordinate shifted = sp.PointTo(dist, a);
                            if (ext != null)
                            {
                                if (ext.Offset < 0)
                                    shifted = shifted.PointTo(-ext.Offset, a - Math.PI / 2);
                                else if (ext.Offset > 0)
                                    shifted = shifted.PointTo(ext.Offset, a + Math.PI / 2);
                            }

                            // The driver must be within the half-width of that projected point.
                            if (location.DistanceTo(shifted) < halfWidth)
                            {
                                // When a route is matched and the current way has WayType 1, the
                                // camera must also lie within the route's first-to-last section
                                // and within 75 m of the route polyline, or it is skipped.
                                var query = RoadNetworkQuery;
                                if (query != null)
                                {
                                    if (query.RoutePolyline != null)
                                    {
                                        var way = query.CurrentWay;
                                        if ((way != null) && (way.WayType == 1))
                                        {
                                            Cartesian cartesian = sp.AsCartesian();
                                            double _;
                                            if ((cartesian.TestSection(query.RoutePolyline.First(), query.RoutePolyline.Last()) <= 0) ||
                                                (cartesian.TestRoute(query.RoutePolyline, -1, 75 / Geomath.EarthRadius, 0, null, out _) < 0))
                                                continue;
                                        }
                                    }
                                }

                                sp.Distance = dist;
                            }
                        }
                    }
                }
            }


            // Passed cameras (negative Distance) and unselected ones (infinite Distance) are left
            // out of this list.
            List<Speedtrap> ret = speedtrapsByQuadkey.Where(st => (!double.IsInfinity(st.Distance) && (st.Distance >= 0)))
                                                     .OrderBy(st => st.Distance)
                                                     .ToList();

            // For these section types a missing SectionLength is filled in by
            // SetFullSectionLength. This happens only when a route exists or a straight route to
            // the pair can be built.
            ret.ForEach(st =>
            {
                if ((st.SpeedtrapType == 100010) ||
                    (st.SpeedtrapType == 100015) ||
                    (st.SpeedtrapType == 4) ||
                    (st.SpeedtrapType == 100014))
                {
                    if (st.HasRoute)
                    {
                        if (st.SectionLength < 0)
                            SetFullSectionLength(st);
                    }
                    else if ((st.PairSpeedtrap != Guid.Empty) && (BuildStraightRoute(st, null) != null))
                        SetFullSectionLength(st);
                }
            });


            // Passed cameras from the previous selection are appended in ascending order, which
            // puts the one farthest behind first.
            ret.AddRange(selected.Where(st => st.Distance < 0).OrderBy(st => st.Distance));


            return ret;
        }


        /// <summary>
        /// True when the camera is behind the driver and near the driver's line. Its Dir, SecondDir
        /// or OppositeDir must be within 0.75 × BackSector of the heading (DirType 0 always
        /// passes). The bearing to it must be at least 90 degrees off the heading, and dist ×
        /// sin(angle) no more than its half-width or 30 m. Example: 100 m away at 170 degrees gives
        /// about 17 m (behind); at 150 degrees it gives 50 m (not behind).
        /// </summary>
        public static bool IsBehind(AleLocation location, Speedtrap speedtrap, double distanceToCamera)
        {
            if ((speedtrap != null) &&
                ((speedtrap.DirType == 0) ||
                 (Math.Abs(speedtrap.Dir.HeadingsDiff(location.Heading, false)) <= speedtrap.BackSector * 0.75) ||
                 ((speedtrap.SecondDir >= 0) && (Math.Abs(speedtrap.SecondDir.HeadingsDiff(location.Heading, false)) <= speedtrap.BackSector * 0.75) ||
                 (Math.Abs(speedtrap.OppositeDir.HeadingsDiff(location.Heading, false)) <= speedtrap.BackSector * 0.75))))
            {
                double dir = location.AzimuthTo(speedtrap);
                dir = Math.Abs(dir.HeadingsDiff(location.Heading, false));
                if (dir >= Math.PI / 2)
                {
                    SpeedtrapExtra ext = speedtrap.ExtraInfo;
                    double halfWidth = (ext != null) && (ext.HalfWidth > 0) ? ext.HalfWidth : 30;

                    double lateralOffset = distanceToCamera * Math.Sin(dir);

                    return (lateralOffset <= halfWidth);
                }
            }

            return false;
        }

        /// <summary>
        /// Finds active cameras along a route polyline and links section cameras in route order.
        /// Candidates come from tiles covering the polyline with a 60 m buffer, and each must match
        /// a segment within 30 m whose direction fits the camera. For section pairs found on the
        /// route, the start camera's PairSpeedtrap and geometry are set from the route points,
        /// which changes the shared camera objects.
        /// </summary>
        public List<SpeedtrapOnRoute> GetSpeedtrapsOnRoute(IReadOnlyList<ICartesian> polyline)
        {
            var covers = SphereGridTile.CoverPolylineByTiles(polyline, LEVEL_QUADKEY_DETECTION, 60 / Geomath.EarthRadius);

            List<Speedtrap> candidates = new List<Speedtrap>();
            lock (_LockObject)
            {
                if (_GroupedSpeedtraps != null)
                {
                    foreach (long qk in covers.Select(t => t.QuadKey))
                    {
                        var grp = _GroupedSpeedtraps[qk];
                        if (grp != null)
                            candidates.AddRange(grp.Where(s => s.IsActive));
                    }
                }
            }


            // The direction test reads sp, which the loop below sets to each candidate before
            // calling TestPolyline.
            Speedtrap sp = null;
            // Tries Dir, then OppositeDir for DirType 2, then SecondDir if set. Each is accepted
            // within 30 degrees of the segment azimuth, of the azimuth into the segment, or when
            // it lies between the two. DirType 0 accepts any segment.
            Func<ICartesian, ICartesian, ICartesian, double, double, bool> directionTest = (before, start, finish, angle, azimuth) =>
            {
                if (sp.DirType == 0)
                    return true;

                bool ok;
                double a;

                ok = Math.Abs(sp.Dir.HeadingsDiff(azimuth, false)) < Math.PI / 6;
                if (!ok)
                {
                    ok = (before != null) &&
                         ((Math.Abs(sp.Dir.HeadingsDiff(a = before.AzimuthOnSphere(start), false)) < Math.PI / 6) || 
                         sp.Dir.HeadingInRange(azimuth, a));
                }
                if (!ok)
                {
                    if (sp.DirType == 2)
                    {
                        ok = Math.Abs(sp.OppositeDir.HeadingsDiff(azimuth, false)) < Math.PI / 6;
                        if (!ok)
                        {
                            ok = (before != null) &&
                                 ((Math.Abs(sp.OppositeDir.HeadingsDiff(a = before.AzimuthOnSphere(start), false)) < Math.PI / 6) ||
                                 sp.OppositeDir.HeadingInRange(azimuth, a));
                        }
                    }
                }
                if (!ok)
                {
                    double secondDir;
                    if ((secondDir = sp.SecondDir) >= 0)
                    {
                        ok = Math.Abs(secondDir.HeadingsDiff(azimuth, false)) < Math.PI / 6;
                        if (!ok)
                        {
                            ok = (before != null) &&
                                 ((Math.Abs(secondDir.HeadingsDiff(a = before.AzimuthOnSphere(start), false)) < Math.PI / 6) ||
                                 secondDir.HeadingInRange(azimuth, a));
                        }
                    }
                }

                return ok;
            };

            List<SpeedtrapOnRoute> result = new List<SpeedtrapOnRoute>();

            Cartesian cartesian = new Cartesian();
            candidates.ForEach(sp1 =>
            {
                cartesian.SetSpherical(sp1.Lat, sp1.Lon);

                sp = sp1;

                // Node is the start index of the matched segment and is negative when the camera
                // is off the route. DistanceFromNode converts the central angle from that vertex
                // into metres.
                int node = cartesian.TestPolyline(polyline, 30 / Geomath.EarthRadius, SOFT_STRAIGHT_CONTROL, directionTest, out _);
                if (node >= 0)
                {
                    result.Add(new SpeedtrapOnRoute()
                    {
                        Speedtrap = sp1,
                        Node = node,
                        DistanceFromNode = cartesian.Angle(polyline[node]) * Geomath.EarthRadius
                    });
                }
            });

            result.Sort();


            // ind1 is the index of an open section start waiting for its end camera, or -1 when
            // none is open.
            int ind1 = -1;
            for (int i1 = 0; i1 < result.Count; i1++)
            {
                SpeedtrapOnRoute spr = result[i1];
                sp = spr.Speedtrap;

                // A section start closes any open start at this camera, then opens a section
                // itself when it has no known length and no geometry.
                if (sp.IsSectionCameraStart)
                {
                    if (ind1 >= 0)
                    {
                        int node = spr.Node;
                        int startNode = result[ind1].Node;
                        List<GeoCoordinate> geom = new List<GeoCoordinate>();
                        // The geometry runs from the start camera's nearest point on its segment,
                        // through the polyline vertices after it up to this camera's node, to this
                        // camera's nearest point on its own segment.
                        geom.Add((startNode < polyline.Count) ? result[ind1].Speedtrap.AsCartesian().NearestOnSection<GeoCoordinate>(polyline[startNode],
                                                                                                                                      polyline[startNode + 1])
                                                              : new GeoCoordinate(result[ind1].Speedtrap));
                        for (int i2 = result[ind1].Node + 1; i2 <= node; i2++)
                            geom.Add(new GeoCoordinate(polyline[i2]));
                        geom.Add((node < polyline.Count) ? spr.Speedtrap.AsCartesian().NearestOnSection<GeoCoordinate>(polyline[node],
                                                                                                                       polyline[node + 1])
                                                         : new GeoCoordinate(spr.Speedtrap));

                        result[ind1].Speedtrap.PairSpeedtrap = sp.Id;
                        result[ind1].Speedtrap.ExtraInfo.Geometry = geom;
                    }

                    if ((sp.SectionLength < 0) && (!sp.HasGeometry))
                        ind1 = i1;
                    else
                        ind1 = -1;
                }
                else if (sp.SpeedtrapType == 100011)
                {
                    // Type 100011 only closes an open start and never opens one.
                    if (ind1 >= 0)
                    {
                        int node = spr.Node;
                        int startNode = result[ind1].Node;
                        List<GeoCoordinate> geom = new List<GeoCoordinate>();
                        geom.Add((startNode < polyline.Count) ? result[ind1].Speedtrap.AsCartesian().NearestOnSection<GeoCoordinate>(polyline[startNode],
                                                                                                                                      polyline[startNode + 1])
                                                              : new GeoCoordinate(result[ind1].Speedtrap));
                        for (int i2 = result[ind1].Node + 1; i2 <= node; i2++)
                            geom.Add(new GeoCoordinate(polyline[i2]));
                        geom.Add((node < polyline.Count) ? spr.Speedtrap.AsCartesian().NearestOnSection<GeoCoordinate>(polyline[node],
                                                                                                                       polyline[node + 1])
                                                         : new GeoCoordinate(spr.Speedtrap));

                        result[ind1].Speedtrap.PairSpeedtrap = sp.Id;
                        result[ind1].Speedtrap.ExtraInfo.Geometry = geom;

                        ind1 = -1;
                    }
                }
                else if (sp.SpeedtrapType == 4)
                {
                    // Type 4 closes an open start only when it lies less than 15000 m along the
                    // route from it; otherwise the open start is dropped. With nothing open, it
                    // opens a section itself under the same conditions as a start.
                    if (ind1 >= 0)
                    {
                        double dist = result[i1].DistanceFromStart(polyline) - result[ind1].DistanceFromStart(polyline);
                        if (dist < 15000)
                        {
                            int node = spr.Node;
                            int startNode = result[ind1].Node;
                            List<GeoCoordinate> geom = new List<GeoCoordinate>();
                            geom.Add((startNode < polyline.Count) ? result[ind1].Speedtrap.AsCartesian().NearestOnSection<GeoCoordinate>(polyline[startNode],
                                                                                                                                          polyline[startNode + 1])
                                                                  : new GeoCoordinate(result[ind1].Speedtrap));
                            for (int i2 = result[ind1].Node + 1; i2 <= node; i2++)
                                geom.Add(new GeoCoordinate(polyline[i2]));
                            geom.Add((node < polyline.Count) ? spr.Speedtrap.AsCartesian().NearestOnSection<GeoCoordinate>(polyline[node],
                                                                                                                            polyline[node + 1])
                                                             : new GeoCoordinate(spr.Speedtrap));

                            result[ind1].Speedtrap.PairSpeedtrap = sp.Id;
                            result[ind1].Speedtrap.ExtraInfo.Geometry = geom;
                        }

                        ind1 = -1;
                    }
                    else if ((sp.SectionLength < 0) && (!sp.HasGeometry))
                        ind1 = i1;
                }
            }

            return result;
        }


        /// <summary>
        /// Finds the closest camera ahead on the route whose speed AlertsManager counts as a
        /// violation or unknown, stores its index in _ClosestSpeedtrapOnRoute, and returns cameras
        /// per kilometre of remaining route. A missing route, node or remaining distance resets the
        /// index to -1 and returns 0.
        /// </summary>
        public double DetectSpeedtrapsOnRoute(OSMRoadNetworkQueryResult query, AleLocation location)
        {
            var route = _SpeedtrapsOnRoute;
            if ((query == null) || (route == null))
            {
                _ClosestSpeedtrapOnRoute = -1;

                return 0;
            }

            int cnt = route.Count;
            if (cnt == 0)
            {
                _ClosestSpeedtrapOnRoute = -1;

                return 0;
            }

            int ind;
            if ((ind = query.CurrentRouteNode) < 0)
            {
                _ClosestSpeedtrapOnRoute = -1;

                return 0;
            }


            double distance;
            if ((distance = query.CurrentDistanceToEnd) <= 0)
            {
                _ClosestSpeedtrapOnRoute = -1;

                return 0;
            }


            // When route testing has failed, the current section is found again from the location
            // within its accuracy.
            if (query.TestRouteFails != 0)
            {
                ind = query.FindClosestSectionOnRoute(location, location.Accuracy);
                if (ind < 0)
                {
                    _ClosestSpeedtrapOnRoute = -1;

                    return 0;
                }
            }


            int ind1 = route.FindIndex(sp => (sp.Node >= ind) && AlertsManager.ViolationSpeedOrUnknown(sp.Speedtrap));
            if (ind1 < 0)
            {
                _ClosestSpeedtrapOnRoute = -1;

                return 0;
            }

            // A camera is ahead when its own distance to the route end (its node's distance minus
            // DistanceFromNode) is no more than the driver's. This loop skips cameras already
            // passed.
            while (ind1 < cnt)
            {
                if (query.RoutePolyline[route[ind1].Node].DistanceFromEnd - route[ind1].DistanceFromNode <= distance)
                    break;

                ind1++;
            }

            while ((ind1 < cnt) && !AlertsManager.ViolationSpeedOrUnknown(route[ind1].Speedtrap))
                ind1++;

            _ClosestSpeedtrapOnRoute = (ind1 >= cnt) ? -1 : ind1;


            // Counts cameras on nodes after the current one over the remaining distance, adding
            // 1000 m when there is only one. Example: 3 cameras in 6000 m give 0.5, and one camera
            // in 2000 m gives 1000 / 3000 ≈ 0.33.
            cnt = route.Count(sp => sp.Node > ind);
            if (cnt == 1)
                distance += 1000;

            return 1000.0 * cnt / distance;
        }


        /// <summary>
        /// Collects active cameras from the tiles ahead, filters them through SelectSpeedtraps and
        /// keeps the result for the next call. density is candidates per tile: 12 cameras over 6
        /// tiles give 2.0.
        /// </summary>
        public List<Speedtrap> DetectSpeedtraps(AleLocation location, double maxDetectionRange, out double density)
        {
            if (_DetectedSpeedtraps == null)
                _DetectedSpeedtraps = new List<Speedtrap>();


            long[] tileQuadKeys = GetAreaAheadQuadkeys(location, maxDetectionRange);

            List<Speedtrap> speedtrapsByQuadkey = new List<Speedtrap>();

            lock (_LockObject)
            {
                if (_GroupedSpeedtraps != null)
                {
                    foreach (long key in tileQuadKeys)
                    {
                        var grp = _GroupedSpeedtraps[key];
                        if (grp != null)
                            speedtrapsByQuadkey.AddRange(grp.Where(sp => sp.IsActive));
                    }
                }
            }


            density = (double)speedtrapsByQuadkey.Count / tileQuadKeys.Length;


            _DetectedSpeedtraps = SelectSpeedtraps(location, speedtrapsByQuadkey, _DetectedSpeedtraps, maxDetectionRange);


            return _DetectedSpeedtraps;
        }

        /// <summary>
        /// Advances the current route with the new fix and returns it, setting changes from
        /// ApplyNewLocation. With no route, or when the fix cannot be applied, it returns null with
        /// changes 0 and may start a background BuildRoute. Without road networks the way name and
        /// speed limit are cleared once.
        /// </summary>
        public OSMRoadNetworkQueryResult GetRoute(AleLocation location, out int changes)
        {
            if (RoadNetworks != null)
            {
                var query = RoadNetworkQuery;

                double speed = location.KalmanSpeed;
                double dir = location.Heading;

                int _changes;
                if ((query != null) && query.ApplyNewLocation(location, dir, speed, location.Accuracy, out _changes))
                {
                    // Example: a limit falling from 90 to 70 sets WayMaxSpeedDecreased, while a
                    // limit of 0 never does.
                    WayMaxSpeedDecreased = ((query.CurrentMaxSpeed > 0) && (WayMaxSpeed > query.CurrentMaxSpeed));
                    WayMaxSpeed = query.CurrentMaxSpeed;
                    WayName = (query.CurrentRouteNode >= 0) ? query.RoutePolyline[query.CurrentRouteNode].Way.WayRefAndName : null;
                    UpdateViewModels(3, null);

                    changes = _changes;

                    // The route is extended early once less than two thirds of its initial length
                    // remains, or less than 400 × speed / 60 m; at 30 m/s that is 200 m.
                    if (query.RouteCanBeContinued && ((query.CurrentDistanceToEnd < query.InitialDistanceToEnd * 2 / 3) || (query.CurrentDistanceToEnd < 400 * speed / 60)))
                    {
                        if ((_RoadNetworkRequest == null) || _RoadNetworkRequest.IsCompleted)
                        {
                            _RoadNetworkRequest = Task.Run(() =>
                            {
                                BuildRoute(location, dir);
                            });
                        }
                    }

                    return query;
                }
                else if ((_RoadNetworkRequest == null) || ((speed > 0) && _RoadNetworkRequest.IsCompleted))
                {
                    // Without a usable route, a build starts when none has run yet, or when the
                    // last one has finished and the vehicle is moving.
                    _RoadNetworkRequest = Task.Run(() => 
                    {
                        BuildRoute(location, dir); 
                    });
                }
            }
            else if (!string.IsNullOrEmpty(WayName) || (WayMaxSpeed != 0))
            {
                WayName = null;
                WayMaxSpeed = 0;
                WayMaxSpeedDecreased = false;
                UpdateViewModels(3, null);
            }

            changes = 0;
            return null;
        }


        /// <summary>
        /// Rebuilds RoadNetworkQuery for location and dir, then updates the cameras on the route
        /// and raises OSMRouteChanged. RoadNetworkQuery reads as null while this runs.
        /// </summary>
        protected void BuildRoute(IGeoCoordinate location, double dir)
        {
            OSMRoadNetworkQueryResult query = RoadNetworkQuery;
            RoadNetworkQuery = null;

            bool hadNoRoute = (query == null) || (query.RoutePolyline == null) || (query.RoutePolyline.Length == 0);

            // Inside the current query's bounds, the query continues on its own network. Otherwise
            // each loaded network that is not marked bad and contains the location is queried
            // until one yields a route, passing the previous query's LimitChangeWayId.
            if ((query == null) || !location.WithinBounds(query.SWPoint, query.NEPoint, 0))
            {
                OSMRoadNetwork[] roadNetworks = null;
                lock (_LockObjectRN)
                {
                    // The list is copied under the lock so the network queries run without holding
                    // it.
                    if (RoadNetworks != null)
                        roadNetworks = RoadNetworks.ToArray();
                }

                if (roadNetworks != null)
                {
                    int cnt = roadNetworks.Length;
                    for (int i1 = 0; i1 < cnt; i1++)
                    {
                        if (!roadNetworks[i1].IsBad && location.WithinBounds(roadNetworks[i1].SWPoint, roadNetworks[i1].NEPoint, 0))
                        {
                            query = roadNetworks[i1].Query(location, dir, (query == null) ? -1 : query.LimitChangeWayId);
                            if ((query != null) && (query.RoutePolyline != null))
                                break;
                        }
                    }

                    // If no network returned a query, the first network flagged bad is removed,
                    // reported and unloaded.
                    if (query == null)  //Bad matrix
                    {
                        OSMRoadNetwork badRoadNetwork = roadNetworks.FirstOrDefault(rn => rn.IsBad);

                        if (badRoadNetwork != null)
                        {
                            lock (_LockObjectRN)
                            {
                                RoadNetworks?.Remove(badRoadNetwork);
                            }

                            RaiseBadRoadNetworkDetectedEvent(badRoadNetwork.Id);

                            badRoadNetwork.UnloadAsync();
                        }
                    }
                }
            }
            else
                query = query.RoadNetwork.Query(query, location, dir);


            // Same sense as hadNoRoute: true means the new query yields no usable route.
            bool hasNoRoute = (query == null) || (query.RoutePolyline == null) || (query.RoutePolyline.Length == 0);

            // The cameras on the new route are set before the new query is published in
            // RoadNetworkQuery.
            if (query?.RoutePolyline != null)
                _SpeedtrapsOnRoute = GetSpeedtrapsOnRoute(query.RoutePolyline);
            else
                _SpeedtrapsOnRoute = null;


            RoadNetworkQuery = query;


            // hadNoRoute and hasNoRoute are both true when there is no usable route, as their
            // names say. The event fires whenever a route now exists, or when the state flips between
            // having and lacking one. Two successive empty results raise nothing.
            if (!hasNoRoute || hadNoRoute ^ hasNoRoute) // != or xor (just to make it completely hard to understand)
            {
                // A lost route also clears the way name and speed limit.
                if (hasNoRoute)
                {
                    WayName = null;
                    WayMaxSpeed = 0;

                    UpdateViewModels(3, null);
                }

                RaiseOSMRouteChangedEvent(query);
            }
        }

        /// <summary>
        /// Announces the current route again, or null when remove is set.
        /// </summary>
        public void ForceRouteUpdate(bool remove)
        {
            RaiseOSMRouteChangedEvent(remove ? null: RoadNetworkQuery);
        }


        /// <summary>
        /// Counts enabled cameras in the given sequence, separating realtime cameras from the rest,
        /// and overwrites the three counters.
        /// </summary>
        protected void UpdateStats(IEnumerable<Speedtrap> speedtraps)
        {
            int total = 0;
            int realtimes = 0;
            int active = 0;

            foreach (Speedtrap sp in speedtraps)
            {
                if (sp.Status == SpeedtrapStatus.Enabled)
                {
                    total++;

                    if (sp.IsRealtime)
                        realtimes++;
                    else
                        active++;
                }
            }

            TotalSpeedtraps = total;
            ActiveSpeedtraps = active;
            ActiveRealtimes = realtimes;
        }


        /// <summary>
        /// Each Raise method copies the delegate before testing it and calls subscribers one at a
        /// time. An exception in one handler stops the handlers after it.
        /// </summary>
        protected void RaiseSpeedtrapsChangedEvent()
        {
            var handler = SpeedtrapsChanged;
            if (handler != null)
            {
                foreach (EventHandler elem in handler.GetInvocationList())
                    elem(this, EventArgs.Empty);
            }
        }

        protected void RaiseSpeedtrapChangedEvent(Speedtrap speedtrap)
        {
            var handler = SpeedtrapChanged;
            if (handler != null)
            {
                foreach (EventHandler<Speedtrap> elem in handler.GetInvocationList())
                    elem(this, speedtrap);
            }
        }

        protected void RaiseSpeedtrapAddedEvent(Speedtrap speedtrap)
        {
            var handler = SpeedtrapAdded;
            if (handler != null)
            {
                foreach (EventHandler<Speedtrap> elem in handler.GetInvocationList())
                    elem(this, speedtrap);
            }
        }

        protected void RaiseRequestSpeedtrapsStatsEvent(IEnumerable<Speedtrap> speedtraps)
        {
            var handler = RequestSpeedtrapsStats;
            if (handler != null)
            {
                RequestSpeedtrapsStatsEventArgs args = new RequestSpeedtrapsStatsEventArgs() { Speedtraps = speedtraps };
                foreach (EventHandler<RequestSpeedtrapsStatsEventArgs> elem in handler.GetInvocationList())
                    elem(this, args);
            }
        }

        protected void RaiseBadRoadNetworkDetectedEvent(Guid id)
        {
            var handler = BadRoadNetworkDetected;
            if (handler != null)
            {
                foreach (EventHandler<Guid> elem in handler.GetInvocationList())
                    elem(this, id);
            }
        }

        protected void RaiseOSMRouteChangedEvent(OSMRoadNetworkQueryResult query)
        {
            var handler = OSMRouteChanged;
            if (handler != null)
            {
                foreach (EventHandler<OSMRoadNetworkQueryResult> elem in handler.GetInvocationList())
                    elem(this, query);
            }
        }


        /// <summary>
        /// Forgets the previous detection result, so the next DetectSpeedtraps starts with no held
        /// or passed cameras.
        /// </summary>
        public void ResetDetectionState()
        {
            lock (_LockObject)
            {
                if (_DetectedSpeedtraps != null)
                    _DetectedSpeedtraps.Clear();
            }
        }

        /// <summary>
        /// Clears cameras, counters, realtime Ids, the tile lookup, route cameras and road
        /// networks, leaving RoadNetworks null. The road-network lock is taken inside the camera
        /// lock.
        /// </summary>
        public void ResetState()
        {
            lock (_LockObject)
            {
                TotalSpeedtraps = 0;
                ActiveSpeedtraps = 0;
                ActiveRealtimes = 0;

                if (_DetectedSpeedtraps != null)
                    _DetectedSpeedtraps.Clear();
                Speedtraps.Clear();
                RealtimeSpeedtrapsIds.Clear();
                _GroupedSpeedtraps = null;
                _SpeedtrapsOnRoute = null;

                lock (_LockObjectRN)
                {
                    if (RoadNetworks != null)
                    {
                        RoadNetworks.Clear();
                        RoadNetworks = null;
                    }
                }
                RoadNetworkQuery = null;
            }
        }
    }
}
