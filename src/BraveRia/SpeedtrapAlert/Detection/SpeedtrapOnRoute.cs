using System;
using System.Collections.Generic;
using BraveRia.SpeedtrapAlert.Speedtraps;
using Spherical = BraveRia.Spherical;

namespace BraveRia.SpeedtrapAlert.Detection
{
	public class RequestSpeedtrapsStatsEventArgs
	{
		public IEnumerable<Speedtrap> Speedtraps { get; set; }
	}

	public class SpeedtrapOnRoute : IComparable<SpeedtrapOnRoute>
	{
		public Speedtrap Speedtrap { get; set; }

		public int Node { get; set; }

		public double DistanceFromNode { get; set; }
		public double AltSpeedLimit { get; set; } = -1; // alternative speedlimit, -1 if not set


		/// <summary>
		/// With no camera attached, the alternative limit is used, and it is -1 when not set.
		/// </summary>
		public double SpeedLimit
		{
			get
			{
				if (Speedtrap == null)
					return AltSpeedLimit;

				return Speedtrap.SpeedLimit;
			}
		}

		// returns approximate distance from path start to speedtrap
		public double DistanceFromStart(IReadOnlyList<Spherical.ICartesian> polyline)
		{
			double dist = 0;

			for (int i = 1; i <= Node; i++)
			{
				var cos = Spherical.SphericalExtension.Cosine(polyline[i - 1], polyline[i]);

				// Earth radius in meters
				dist += Math.Acos(cos) * Spherical.Geomath.EarthRadius;
			}

			return dist + DistanceFromNode;
		}

		// it's totaly safe to use Math.Sign whan calculating distances!!
		// but they should be of the same length
		public int CompareTo(SpeedtrapOnRoute other)
		{
			// null sorts after every other item.
			if (other == null)
				return -1;

			if (Node != other.Node)
				return Node - other.Node;
			
			// Sign keeps small fractional distances from being lost in an int cast; 0.3 m apart
			// still gives 1.
			return Math.Sign(DistanceFromNode - other.DistanceFromNode);
		}
	}
}
