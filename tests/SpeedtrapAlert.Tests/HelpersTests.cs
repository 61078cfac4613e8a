using System;
using System.Globalization;
using BraveRia.SpeedtrapAlert;
using Xunit;

namespace SpeedtrapAlert.Tests
{
	public class HelpersTests
	{
		[Fact]
		public void SafeSpeedKeepsTheSectionAverageAtTheLimit()
		{
			var start = new DateTime(2024, 1, 1, 12, 0, 0);
			var section = new AverageSpeedSection { TotalDistance = 10000, TimeStart = start };
			section.Update(5000, start.AddSeconds(200));
			Assert.Equal(112, section.SafeSpeed(100, start.AddSeconds(200)));
			Assert.Equal(double.PositiveInfinity, section.SafeSpeed(100, start.AddSeconds(400)));
			Assert.Equal(double.NegativeInfinity, new AverageSpeedSection().SafeSpeed(100, start));
		}

		[Fact]
		public void RegionSystemFormatsInItsUnits()
		{
			var culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			try
			{
				var region = new RegionSystemBase { Labels = "m,km,km/h,ft,mi,mph,yd,mi,mph" };
				Assert.Equal("1.5 km", region.ConvertAndFormatDistance(1500, true));
				Assert.Equal("800 m", region.ConvertAndFormatDistance(800, true));
				region.Units = UnitsType.Imperial1;
				Assert.Equal("1.0 mi", region.ConvertAndFormatDistance(1609.344, true));
				Assert.Equal("984 ft", region.ConvertAndFormatDistance(300, true));
				Assert.Equal("62 mph", region.ConvertAndFormatSpeed(100));
				region.Units = UnitsType.Imperial2;
				Assert.Equal("547 yd", region.ConvertAndFormatDistance(500, false));
				Assert.Equal("--- mi", region.FormatDistance(null, double.PositiveInfinity, true, true));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}
	}
}
