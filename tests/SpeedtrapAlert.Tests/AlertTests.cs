using BraveRia.SpeedtrapAlert;
using BraveRia.SpeedtrapAlert.Alerts;
using Xunit;

namespace SpeedtrapAlert.Tests
{
	public class AlertTests
	{
		[Fact]
		public void ChangingUnitsConvertsAndSnapsTheDistances()
		{
			var alert = new Alert(1, "camera", UnitsType.Metric);
			alert.Units = UnitsType.Imperial1;
			// variable mode: 825 m rescales to 2600 ft; 400 m snaps on the 50 ft grid and onto the quarter mile
			Assert.Equal(2600, alert.FromMetricDistance(alert.FirstWarningDistance), 6);
			Assert.Equal(1320, alert.FromMetricDistance(alert.ContWarningDistance), 6);
			Assert.Equal(alert.FirstWarningDistance, alert.ToMetricDistance(alert.FromMetricDistance(alert.FirstWarningDistance)), 9);

			Assert.Equal(800, Alert.StickDistanceToMarkerMetric(825, UnitsType.Metric, false));
			Assert.Equal(2000, Alert.StickDistanceToMarkerMetric(2600, UnitsType.Metric, false));
			// 700 ft is pulled onto the eighth of a mile
			Assert.Equal(660, Alert.StickDistanceToMarkerMetric(700 / RegionSystemBase.METERS_TO_FEET, UnitsType.Imperial1, false) * RegionSystemBase.METERS_TO_FEET, 6);
		}

		[Fact]
		public void AProfileWithoutTheAskedCodesHasDangerousParameters()
		{
			Assert.True(new Alert("camera", UnitsType.Metric).CheckDangerousParameters(false, new[] { 1 }));
			Assert.False(new Alert(1, "camera", UnitsType.Metric).CheckDangerousParameters(false, new[] { 1 }));
		}
	}
}
