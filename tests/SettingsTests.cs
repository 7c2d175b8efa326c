/*
 * Checks how interval settings turn a fixed chart of hourly bars into bar-range requests, and how
 * volume profile settings save, load and report changes. HourBars and the weekday 9-17 session
 * symbol feed IntervalSettings.AcceptBars, whose EResetIntervals event the Requests helper turns
 * into one comparable string. OnNewBar is then driven bar by bar to check EAddIntervals. The last
 * two tests round-trip nested settings through Serialize and Deserialize and count EDataChanged
 * and EVisualChanged events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ChartingPlugin.Settings;
using PowerLanguage;
using Xunit;

namespace ChartingPlugin.Tests
{
	public class SettingsTests
	{
		/// <summary> Hourly bars 9-17 on Thu 4, Fri 5, Mon 8, Tue 9 Jan 2024: four sessions of 8 bars, two weeks. </summary>
		class HourBars : IDrawSymbolBars
		{
			/// <summary>
			/// Hours 10 to 17 on four days give 32 bars, with index = 8 × day position + (hour −
			/// 10), so Fri 5 Jan 12:00 is bar 10 and Mon 8 Jan 15:00 is bar 21; only the 17:00 bar
			/// ends a session.
			/// </summary>
			public readonly List<Bar> Bars = new[] { 4, 5, 8, 9 }.SelectMany(d => Enumerable.Range(10, 8).Select(h =>
				new Bar { Time = new DateTime(2024, 1, d, h, 0, 0), High = 2, Low = 1, EndOfSession = 17 == h })).ToList();
			public uint Count { get { return (uint)Bars.Count; } }
			public uint PureCount { get { return Count; } }
			public Bar this[uint index] { get { return Bars[(int)index]; } }
		}

		static readonly Symbol s_symbol = new Symbol { Sessions = SessionList.Daily(TimeSpan.FromHours(9), TimeSpan.FromHours(17),
			DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday) };

		static string Requests(IntervalSettings settings)
		{
			string got = null;
			// Keeps only the last request set the event reports, joined as "Class From-To" items;
			// if AcceptBars raises no reset, null is returned.
			settings.EResetIntervals += r => got = string.Join(",", r.Select(q => q.Class + " " + q.FromBarNumber + "-" + q.ToBarNumber));
			settings.AcceptBars(new DrawSymbolBarsProvider(new HourBars()), s_symbol);
			return got;
		}

		/// <summary>
		/// Thu 4 and Fri 5 Jan form the first week (bars 0-15) and Mon 8 and Tue 9 the second
		/// (16-31); the last three sessions start at bar 8, and every 10 bars leaves a short final
		/// run 30-31.
		/// </summary>
		[Theory]
		[InlineData(IntervalSettings.EKind.Every, IntervalUnit.Bars, 10, "MultipleFromTo 0-9,MultipleFromTo 10-19,MultipleFromTo 20-29,MultipleFromTo 30-31")]
		[InlineData(IntervalSettings.EKind.Every, IntervalUnit.Sessions, 1, "MultipleFromTo 0-7,MultipleFromTo 8-15,MultipleFromTo 16-23,MultipleFromTo 24-31")]
		[InlineData(IntervalSettings.EKind.Every, IntervalUnit.Weeks, 1, "MultipleFromTo 0-15,MultipleFromTo 16-31")]
		[InlineData(IntervalSettings.EKind.Last, IntervalUnit.Bars, 5, "Last 27-31")]
		[InlineData(IntervalSettings.EKind.Last, IntervalUnit.Sessions, 3, "Last 8-31")]
		[InlineData(IntervalSettings.EKind.Last, IntervalUnit.Weeks, 1, "Last 16-31")]
		public void EveryAndLastGenerateTheirRequests(IntervalSettings.EKind kind, IntervalUnit unit, int count, string expected)
		{
			var settings = new IntervalSettings { Kind = kind };
			// Both Every and Last take their count through the IntervalEvery cast below.
			settings.Interval.Units = unit;
			((IntervalEvery)settings.Interval).Count = count;
			Assert.Equal(expected, Requests(settings));
		}

		[Fact]
		public void SessionsOfBarsThatArriveOnAnEmptyChartAreAdded()
		{
			var settings = new IntervalSettings { Kind = IntervalSettings.EKind.Every };
			settings.Interval.Units = IntervalUnit.Sessions;
			((IntervalEvery)settings.Interval).Count = 1;
			var added = new List<string>();
			settings.EAddIntervals += r => added.Add(r.FromBarNumber + "-" + r.ToBarNumber);
			var chart = new HourBars();
			var bars = chart.Bars.ToList();
			chart.Bars.Clear();
			// The chart is empty when accepted, so each bar reaches the settings only through
			// OnNewBar, with Index as its position after the add.
			settings.AcceptBars(new DrawSymbolBarsProvider(chart), s_symbol);
			foreach (var bar in bars)
			{
				chart.Bars.Add(bar);
				settings.OnNewBar(new BarPriceLevels { Bar = bar, Index = chart.Bars.Count - 1, Time = bar.Time });
			}
			// Only the first bar of each session (0, 8, 16, 24) adds an interval, each spanning
			// that single bar.
			Assert.Equal("0-0,8-8,16-16,24-24", string.Join(",", added));
		}

		[Fact]
		public void FromToGeneratesTimedOrNBarsRequest()
		{
			var settings = new IntervalSettings { Kind = IntervalSettings.EKind.Interval };
			var fromTo = (IntervalFromTo)settings.Interval;
			fromTo.From = new DateTime(2024, 1, 5, 12, 0, 0);
			fromTo.To = new DateTime(2024, 1, 8, 15, 0, 0);
			Assert.Equal("SingleFromTo 10-21", Requests(settings));
			// With an untimed end the range runs Bars on from the start bar: 10 + 4 = 14.
			fromTo.IsTimedEnd = false;
			fromTo.Bars = 4;
			Assert.Equal("SingleFromTo 10-14", Requests(settings));
		}

		[Fact]
		public void ChangedSettingsRoundTrip()
		{
			var s = new VolumeProfileSettings { Visible = true, ProfType = ProfileType.Delta, PointsPerRow = 4, Transparency = 30, BreakDownV = BreakDownVolume.AskBidTraded };
			s.IntervalSettings.Kind = IntervalSettings.EKind.Last;
			s.IntervalSettings.Interval.Units = IntervalUnit.Weeks;
			((IntervalFromTo)s.IntervalSettings[IntervalSettings.EKind.Interval]).To = new DateTime(2024, 1, 8, 15, 0, 0);
			var delta = (TrippleVolumeVisualSettings)s.VisualSettings[ProfileType.Delta];
			delta.UpDelta.Color = Color.Blue;
			delta.POC.Style = Style.Solid;
			delta.DevelopMinDelta.Thickness = 9;
			delta.OutLine2.Style = OutlineStyle.POC;
			var saved = VolumeProfileSettings.Serialize(s);
			var loaded = VolumeProfileSettings.Deserialize(saved);
			Assert.NotEmpty(saved);
			// Equal strings from the loaded copy show that loading restores what saving wrote.
			Assert.Equal(saved, VolumeProfileSettings.Serialize(loaded));
			Assert.Equal(IntervalUnit.Weeks, loaded.IntervalSettings.Interval.Units);
			// Current follows ProfType, which is Delta here.
			Assert.Equal(Color.Blue, ((TrippleVolumeVisualSettings)loaded.VisualSettings.Current).UpDelta.Color);
		}

		[Fact]
		public void ChangesFireDataOrVisualEvent()
		{
			var s = new VolumeProfileSettings();
			int data = 0, visual = 0;
			s.EDataChanged += (o, e) => ++data;
			s.EVisualChanged += (o, e) => ++visual;
			s.IntervalSettings.Kind = IntervalSettings.EKind.Last;
			((IntervalEvery)s.IntervalSettings.Interval).Count = 2;
			((IntervalEvery)s.IntervalSettings[IntervalSettings.EKind.Every]).Count = 2;
			s.VisualSettings[ProfileType.Volume].POC.Color = Color.Blue;
			// The three interval edits are expected to raise two data events, and the single POC
			// colour change one visual event.
			Assert.Equal(2, data);
			Assert.Equal(1, visual);
		}
	}
}
