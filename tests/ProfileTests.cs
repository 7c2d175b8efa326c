/*
 * Builds single profiles from one-minute chart bars of small trade lists and checks what they
 * yield: value area, rows, time counts, and developing and naked points. Build turns each
 * "minute,price,size" into a trade at 10:mm:30 with a tick of 1, so each listed minute makes one
 * bar. It then hands the chart bars first..last to a Profile through a DataProvider and a
 * ProfilesCollection.
 */
using System.Linq;
using ChartingPlugin.Draw;
using ChartingPlugin.Profile;
using ChartingPlugin.Settings;
using Xunit;

namespace ChartingPlugin.Tests
{
	/// <summary> The rules a profile rests on, with the chart bars of the stand-in host and the real level making. </summary>
	public class ProfileTests
	{
		/// <summary> A profile of the chart bars first..last (1-minute bars of trades "minute,price,size"; tick 1). </summary>
		static Profile.Profile Build(VolumeProfileSettings settings, int first, int last, params string[] trades)
		{
			var host = new TestHost(trades.Select(_t => _t.Split(',')).Select(_f => string.Format("2024-01-08 10:{0:00}:30,{1},{2}", int.Parse(_f[0]), _f[1], _f[2])), "1m", 1);
			var proxy = new BarDataAccessorProxy();
			proxy.SetImpl(new DrawSymbolBarsProvider(host.Chart.Chart), false);
			var provider = new DataProvider(settings, proxy) { Instrument = host.Symbol.Symbol, Bars = host.Chart.Chart };
			var bars = host.Source.Chart.Bars;
			// Takes last - first + 1 bars, so first..last is inclusive; the request spans the same
			// two bars.
			return new Profile.Profile(new DataRequest(bars[first], bars[last], RequestClass.MultipleFromTo), bars.Skip(first).Take(last - first + 1).ToList(),
				new ProfilesCollection(provider, settings, new ProfileS_Geometry()), null);
		}

		static string Levels(IProfile p)
		{
			return string.Join(" ", p.TPO.Select(_l => _l.Price + ":" + _l.Value));
		}

		[Fact]
		public void ValueAreaGrowsFromThePocByTheLargerNextRow()
		{
			// The rows are 10:1 11:5 12:10 13:6 14:2, total 24. From the POC 12, the larger
			// neighbour 13 gives 16; then 11 beats 14 and gives 21, which the expected value area
			// shows is enough. That leaves 10 below and 14 above.
			var p = Build(new VolumeProfileSettings { ProfType = ProfileType.Volume }, 0, 0, "0,10,1", "0,11,5", "0,12,10", "0,13,6", "0,14,2");
			Assert.Equal("12", p.POC.Price.ToString());
			Assert.Equal("11 12 13", string.Join(" ", p.ValueArea.Select(_l => _l.Price)));
			Assert.Equal(new decimal[] { 24, 21, 1, 2 }, new[] { p.TotalValue, p.VAVolume, p.BelowVAVolume, p.AboveVAVolume });
			Assert.Equal("10", p.MinVolume.Price.ToString());
		}

		[Fact]
		public void LevelsAreRowsOfPointsPerRowTicks()
		{
			// Rows of 2 ticks start at even prices: 9 goes to 8, 10 and 11 make 5, and 12 and 13
			// make 9.
			var p = Build(new VolumeProfileSettings { ProfType = ProfileType.Volume, PointsPerRow = 2 }, 0, 0, "0,9,1", "0,10,2", "0,11,3", "0,12,4", "0,13,5");
			Assert.Equal("8:1 10:5 12:9", Levels(p));
			Assert.Equal("12", p.POC.Price.ToString());
		}

		[Fact]
		public void TimeCountsABarOnceForEachRowItTouches()
		{
			// Bar 0 spans 10..12 and bar 1 spans 11..13, so 11 counts for bar 0 even though no
			// trade hit it. With 2-tick rows, each bar touches rows 10 and 12 once.
			var trades = new[] { "0,10,1", "0,12,1", "1,13,1", "1,11,1" };
			Assert.Equal("10:1 11:2 12:2 13:1", Levels(Build(new VolumeProfileSettings { ProfType = ProfileType.Time }, 0, 1, trades)));
			Assert.Equal("10:2 12:2", Levels(Build(new VolumeProfileSettings { ProfType = ProfileType.Time, PointsPerRow = 2 }, 0, 1, trades)));
		}

		[Fact]
		public void DevelopingPocFollowsEachBar()
		{
			var settings = new VolumeProfileSettings { ProfType = ProfileType.Volume };
			settings.VisualSettings.Current.DevelopPOC.Style = Style.Visible;
			// Cumulative volume: 10 leads with 5, then 12 with 8, then 10 again with 5+4 = 9.
			var p = Build(settings, 0, 2, "0,10,5", "1,12,8", "2,10,4");
			Assert.Equal("0:10 1:12 2:10", string.Join(" ", p.DevelopPOC.Select(_d => _d.BarInfo.BarNumber + ":" + _d.Price)));
		}

		[Fact]
		public void NakedPointsStayOpenUntilALaterBarTradesThrough()
		{
			var settings = new VolumeProfileSettings { ProfType = ProfileType.Volume };
			settings.VisualSettings.Current.ExtendedPOC.Style = Style.Visible;
			// The profile covers bar 0 only (10:5, 11:1). Bar 2 trades at 10 and closes the naked
			// POC, while bars 1 and 2 never trade at 11.
			var p = Build(settings, 0, 0, "0,10,5", "0,11,1", "1,12,1", "2,10,1");
			Assert.Equal("10", p.NakedPOC.Price.ToString());
			Assert.False(p.NakedPOC.IsOpened);
			Assert.Equal(2, p.NakedPOC.BarInfo.BarNumber);
			Assert.Equal("11", p.NakedMinVolume.Price.ToString());
			Assert.True(p.NakedMinVolume.IsOpened);
			// Once marked last, the profile is expected to report no naked POC.
			p.IsLast = true;
			Assert.Null(p.NakedPOC);
		}
	}
}
