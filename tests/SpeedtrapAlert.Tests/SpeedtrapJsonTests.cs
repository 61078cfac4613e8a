/*
 * Checks that Speedtrap.FromJSON reads each field of a realtime record into the matching property,
 * and that it gives null for truncated JSON, for a longitude beyond 180 and for null input.
 */
using System;
using BraveRia.SpeedtrapAlert.Speedtraps;
using Xunit;

namespace SpeedtrapAlert.Tests
{
	public class SpeedtrapJsonTests
	{
		[Fact]
		public void FromJSON_RealtimeRecord_GivesSpeedtrapAtPlaceTypeAndDirection()
		{
			var id = Guid.NewGuid();
			var s = Speedtrap.FromJSON("{\"Id\":\"" + id + "\",\"Type\":1,\"Lon\":2.35,\"Lat\":48.85,\"Dir\":90.0,\"DirType\":1,\"Speed\":50,\"Description\":\"Rue \\\"A\\u00e9\\\"\"}");

			Assert.NotNull(s);
			Assert.Equal(id, s.Id);
			Assert.Equal(1, s.SpeedtrapType);
			Assert.Equal(2.35, s.Longitude, 9);
			Assert.Equal(48.85, s.Latitude, 9);
			Assert.Equal(90.0, s.Direction, 9);
			Assert.Equal(1, s.DirType);
			Assert.Equal(50.0, s.SpeedLimit);
			Assert.Equal("Rue \"A\u00e9\"", s.Description);
		}

		[Theory]
		[InlineData("{\"Id\":\"5d3c1f0e-0000-4000-8000-000000000001\",\"Type\":1,\"Lon\":")]
		[InlineData("{\"Id\":\"5d3c1f0e-0000-4000-8000-000000000001\",\"Type\":1,\"Lon\":180.5,\"Lat\":48.85,\"Dir\":90.0,\"DirType\":1}")]
		[InlineData(null)]
		public void FromJSON_MalformedOrOutOfRange_GivesNull(string json)
		{
			Assert.Null(Speedtrap.FromJSON(json));
		}
	}
}
