/*
 * Drives the VolumeProfile plug-in through TestHost with six trades and checks the results through
 * snapshots, saved strings and painted bitmaps. Each test builds its own host, so tests share no
 * state. A profile's numbers are read from CreateSnapshot. Drawing is checked by counting the
 * pixels that change between two paints.
 */
using System;
using System.Drawing;
using System.Linq;
using ChartingPlugin.Settings;
using PowerLanguage;
using Xunit;

namespace ChartingPlugin.Tests
{
	/// <summary> The plug-in's jobs, through VolumeProfile in the stand-in host. </summary>
	public class PluginTests
	{
		// volume by price: 99.75:5, 100.00:20, 100.25:45, 100.50:25; total 95
		static readonly string[] s_trades =
		{
			"2026-12-01 09:30:10,100.00,10", "2026-12-01 09:30:40,100.25,30", "2026-12-01 09:31:20,100.50,25",
			"2026-12-01 09:31:50,100.25,15", "2026-12-01 09:32:30,99.75,5", "2026-12-01 09:32:40,100.00,10",
		};

		/// <summary>
		/// Builds visible volume-profile settings of the given kind and unit with a count of 1. For
		/// the Interval kind, the count is set on the Every entry.
		/// </summary>
		static VolumeProfileSettings Settings(IntervalSettings.EKind kind = IntervalSettings.EKind.Last, IntervalUnit unit = IntervalUnit.Sessions)
		{
			var s = new VolumeProfileSettings { Visible = true, ProfType = ProfileType.Volume };
			s.IntervalSettings.Kind = kind;
			s.IntervalSettings.Interval.Units = unit;
			((IntervalEvery)s.IntervalSettings[kind == IntervalSettings.EKind.Interval ? IntervalSettings.EKind.Every : kind]).Count = 1;
			return s;
		}

		/// <summary>
		/// Single fails the test unless the snapshot holds exactly one profile.
		/// </summary>
		static Snapshot.VolumeProfilesSnapshots.ProfileSnapshot Only(VolumeProfile plugin)
		{
			return ((Snapshot.VolumeProfilesSnapshots)plugin.CreateSnapshot(1)).Profiles.Single();
		}

		/// <summary>
		/// Counts the differing pixels over a's width and height, so b must be at least as large as
		/// a.
		/// </summary>
		static int Differs(Bitmap a, Bitmap b)
		{
			int n = 0;
			for (int x = 0; x < a.Width; ++x)
				for (int y = 0; y < a.Height; ++y)
					if (a.GetPixel(x, y) != b.GetPixel(x, y)) ++n;
			return n;
		}

		[Fact]
		public void ProfileOfTheLastSessionIsComputedAndDrawn()
		{
			var t = new TestHost(s_trades);
			// Painted before Start, so it shows the chart without a profile.
			var empty = t.Paint();
			var plugin = t.Start(Settings());
			var p = Only(plugin);
			// The POC 100.25 holds 45 of 95. Its larger neighbour, 100.50 with 25 (against 20 at
			// 100.00), brings the value area to 70, and the expected bounds show that this is
			// enough.
			Assert.Equal(new object[] { 100.25, 100.50, 100.25, 95m }, new object[] { p.POC, p.VAHigh, p.VALow, p.Total });
			Assert.True(Differs(empty, t.Paint()) > 100);
		}

		[Fact]
		public void EveryBarHasItsProfile()
		{
			var plugin = new TestHost(s_trades).Start(Settings(IntervalSettings.EKind.Every, IntervalUnit.Bars));
			var totals = ((Snapshot.VolumeProfilesSnapshots)plugin.CreateSnapshot(1)).Profiles.Select(_p => _p.Total);
			// The expected totals are the trades grouped by minute: 10+30, 25+15 and 5+10.
			Assert.Equal(new[] { 40m, 40m, 15m }, totals);
		}

		[Fact]
		public void RealTimeTradesUpdateTheProfileAndTheSnapshotStaysFixed()
		{
			var t = new TestHost(s_trades);
			var plugin = t.Start(Settings());
			// Taken before the real-time trade; the last assertion expects it to keep its total of
			// 95.
			var before = plugin.CreateSnapshot(1);
			// Makes 100.00 hold 20+50 = 70, above the 45 at 100.25, and raises the total to 95+50
			// = 145.
			t.Add("2026-12-01 09:33:10,100.00,50");
			var p = Only(plugin);
			Assert.Equal(new object[] { 100.00, 145m }, new object[] { p.POC, p.Total });
			Assert.Equal(95m, ((Snapshot.VolumeProfilesSnapshots)before).Profiles.Single().Total);
		}

		[Fact]
		public void DrawnProfileFollowsItsBoundsAndGoes()
		{
			var t = new TestHost(s_trades);
			var plugin = new VolumeProfile();
			plugin.Initialize(t.Host);
			var none = t.Paint();
			var ctrl = new VPDrawController();
			plugin.AddDrawingVP(t.Symbol, 7, ctrl);
			plugin.EditDrawingVP(t.Symbol.ID, 7, true);
			var bars = t.Source.Chart.Bars;
			// Spans the drawn profile from a minute before the first bar's end to the second bar's
			// end; the controller is expected to receive the new start.
			plugin.EditDrawingVP(t.Symbol.ID, 7, bars[0].Time.AddMinutes(-1), bars[1].Time, 0, 1);
			Assert.Equal(bars[0].Time.AddMinutes(-1), ctrl.From);
			var drawn = t.Paint();
			Assert.True(Differs(none, drawn) > 100);
			// Hiding the profile must restore the empty picture pixel for pixel, and showing it
			// again must draw it anew.
			plugin.EditDrawingVP(t.Symbol.ID, 7, false);
			Assert.Equal(0, Differs(none, t.Paint()));
			plugin.EditDrawingVP(t.Symbol.ID, 7, true);
			Assert.True(Differs(none, t.Paint()) > 100);
			plugin.RemoveDrawingVP(t.Symbol.ID, 7);
			Assert.Equal(0, Differs(none, t.Paint()));
		}

		// rows outside the value area: 100.00 buy 20 (up ticks), 99.75 sell 5 (down ticks)
		[Theory]
		[InlineData(ProfileType.Delta, EAlignment.Left)]
		[InlineData(ProfileType.Dominant, EAlignment.Left)]
		[InlineData(ProfileType.Dominant, EAlignment.Right)]
		public void DeltaAndDominantFillBuyAndSellRowsFromTheirEdge(ProfileType type, EAlignment align)
		{
			// The first trade counts as up because it has no predecessor, and the later 100.00
			// trade follows 99.75, so that row is all buy; 99.75 follows 100.25, so it is sell.
			var t = new TestHost(s_trades);
			var s = Settings();
			s.ProfType = type;
			s.Aligment = align;
			t.Start(s);
			var bmp = t.Paint();
			// Reads the pixel at x on the row whose y the chart maps from the price.
			Func<double, int, Color> at = (price, x) => bmp.GetPixel(x, (int)t.Chart.Environment.ChartPoint2Point(new ChartPoint(price)).Y);
			// near is the aligned edge; far is the opposite side, which the 99.75 row must leave
			// black.
			int near = EAlignment.Left == align ? 10 : 720, far = EAlignment.Left == align ? 720 : 10;
			Assert.True(at(100.00, near).G > 2 * at(100.00, near).R);
			Assert.True(at(99.75, near).R > 2 * at(99.75, near).G);
			Assert.Equal(Color.Black.ToArgb(), at(99.75, far).ToArgb());
		}

		[Fact]
		public void BothOutlinesKeepTheRowsFilled()
		{
			var t = new TestHost(s_trades);
			var s = Settings();
			var visual = (BaseVisualSettingsExt)s.VisualSettings.Current;
			// Outlines every block with both outlines, then checks at x 20 that the rows are still
			// filled rather than black.
			visual.OutLine.Style = visual.OutLine2.Style = OutlineStyle.AllBlocks;
			t.Start(s);
			var bmp = t.Paint();
			foreach (var price in new[] { 100.00, 100.50 }) // a volume row, a value-area row
				Assert.NotEqual(Color.Black.ToArgb(), bmp.GetPixel(20, (int)t.Chart.Environment.ChartPoint2Point(new ChartPoint(price)).Y).ToArgb());
		}

		[Fact]
		public void SavedWorkspaceGivesTheSameSettings()
		{
			var t = new TestHost(s_trades);
			var s = Settings(IntervalSettings.EKind.Every, IntervalUnit.Bars);
			s.PointsPerRow = 2;
			s.VASizePcnt = 50;
			// The settings saved after Start are loaded into a new plug-in on the same host, and
			// that plug-in must save the same string.
			var saved = t.Start(s).Save();
			var again = new VolumeProfile();
			again.Initialize(t.Host);
			again.Load(saved);
			again.AddInstrument(t.Symbol);
			Assert.Equal(saved, again.Save());
		}

		[Fact]
		public void HoverSelectionAndFormatCommand()
		{
			var t = new TestHost(s_trades);
			var plugin = t.Start(Settings());
			var obj = t.Host.DrawObjects.Single();
			// Before any paint, the object reports no distance at all.
			Assert.Equal(double.MaxValue, obj.GetDistance(400, 200));
			var plain = t.Paint();
			// Scans y 200 from x 0 to 790 in steps of 10 for the point nearest the painted
			// profile.
			double best = Enumerable.Range(0, 80).Min(_x => obj.GetDistance(_x * 10, 200));
			Assert.True(best < 10);
			t.Host.Selected = obj;
			Assert.True(Differs(plain, t.Paint()) > 0);
			// The object's only command is expected to open the properties of the chart's symbol.
			obj.Commands.Single().Execute();
			Assert.Same(t.Symbol.Symbol, t.Host.PropertiesShown.Single());
		}

		[Fact]
		public void NoticesInsteadOfProfiles()
		{
			var t = new TestHost(s_trades);
			// With this data feed, an ask/bid-traded breakdown is expected to yield no profile.
			t.Symbol.Symbol.Settings.DataFeed = "TradeStation";
			var s = Settings();
			s.BreakDownV = BreakDownVolume.AskBidTraded;
			var plugin = t.Start(s);
			Assert.Empty(((Snapshot.VolumeProfilesSnapshots)plugin.CreateSnapshot(1)).Profiles);

			var w = new TestHost(s_trades, "1d");
			// With a one-week chart resolution, the saved settings (item 1) are expected to switch
			// the interval unit from Sessions to Bars.
			w.Symbol.Symbol.Settings.Resolution = new Resolution { Type = EResolution.Week, Size = 1 };
			var saved = w.Start(Settings()).Save();
			var items = new SerializeSettingsHelperNew(saved).Items;
			Assert.Equal(IntervalUnit.Bars, VolumeProfileSettings.Deserialize(items[1]).IntervalSettings.Interval.Units);

			var format = Draw.VolumeProfileDrawerBase.s_str_format;
			using (var bmp = new Bitmap(1, 1))
			using (var g = Graphics.FromImage(bmp))
			using (var font = Draw.VolumeProfileDrawerBase.calc_rect_font(g, new RectangleF(0, 0, 200, 100), "Loading data", format))
			{
				// The notice font chosen for a 200 by 100 rectangle must measure within that
				// rectangle.
				var size = g.MeasureString("Loading data", font, int.MaxValue, format);
				Assert.True(size.Width <= 200 && size.Height <= 100, "the notice's font fits its rectangle");
			}
		}

		[Fact]
		public void RemoveInstrumentReleasesTheChart()
		{
			var t = new TestHost(s_trades);
			var plugin = t.Start(Settings());
			// Removal is expected to leave no drawers on the chart and no draw objects in the
			// host.
			plugin.RemoveInstrument(t.Symbol.ID);
			Assert.Empty(t.Chart.Drawers);
			Assert.Empty(t.Host.DrawObjects);
		}
	}
}
