// Stand-in for MultiCharts: the PowerLanguage SDK data types that the plug-in calls
// (prices in ticks, bars, price levels, resolutions, data requests). Not the real SDK.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PowerLanguage
{
	/// <summary> Data and chart resolutions. Ticks/Seconds/Days share the values of TickData/MinuteData/DailyData
	/// (the "build from" choices 0, 1 and 4 of the settings). </summary>
	public enum EResolution
	{
		TickData = 0, Tick = 0, Ticks = 0,
		MinuteData = 1, Seconds = 1,
		HourData = 2,
		DailyData = 4, Days = 4,
		VoiceData = 10, NewsData, TimeContactData, Record, MarketProfile,
		TickDataExtended, VoiceDataExtended, NewsDataExtended, TimeContactDataExtended, RecordExtended,
		MarketProfileExtended, MinuteDataExtended, HourDataExtended, DailyDataExtended,
		Minutes = 40, Week, Weeks = Week, Month, Months = Month, Year, Years = Year, Quarter, Quarters = Quarter,
		Volume, TradesCount, Flips, VolumeUSD, TradesCountUSD, TicksUSD, FlipsUSD, FlipsRecalc, FlipsRecalcUSD,
		SecondsUSD, MinutesUSD, VolumeMinusUpVolume, VolumeMinusUpVolumeUSD,
	}

	/// <summary> Tick size of an instrument. </summary>
	public sealed class PriceCtx
	{
		public PriceCtx(double tickSize)
		{
			TickSize = tickSize;
			var s = tickSize.ToString("0.##########", CultureInfo.InvariantCulture);
			Decimals = s.Contains(".") ? s.Length - s.IndexOf('.') - 1 : 0;
		}
		public double TickSize { get; private set; }
		public int Decimals { get; private set; }
	}

	/// <summary> A price as a whole number of ticks. </summary>
	public sealed class Price : IComparable<Price>, IEquatable<Price>
	{
		readonly PriceCtx m_ctx;

		public Price(double value, PriceCtx ctx) : this((long)Math.Round(value / ctx.TickSize), ctx) { }
		Price(long ticks, PriceCtx ctx) { Int = ticks; m_ctx = ctx; }

		public long Int { get; private set; }
		public double Dbl { get { return Math.Round(Int * m_ctx.TickSize, m_ctx.Decimals); } }

		public Price GetNewPrice(double value) { return new Price(value, m_ctx); }

		public static Price operator +(Price p, int ticks) { return new Price(p.Int + ticks, p.m_ctx); }
		public static Price operator -(Price p, int ticks) { return new Price(p.Int - ticks, p.m_ctx); }

		public int CompareTo(Price other) { return Int.CompareTo(other.Int); }
		public bool Equals(Price other) { return !ReferenceEquals(null, other) && Int == other.Int; }
		public override bool Equals(object obj) { return Equals(obj as Price); }
		public override int GetHashCode() { return Int.GetHashCode(); }
		public static bool operator ==(Price a, Price b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
		public static bool operator !=(Price a, Price b) { return !(a == b); }
		public static bool operator <(Price a, Price b) { return a.Int < b.Int; }
		public static bool operator >(Price a, Price b) { return a.Int > b.Int; }
		public static bool operator <=(Price a, Price b) { return a.Int <= b.Int; }
		public static bool operator >=(Price a, Price b) { return a.Int >= b.Int; }

		public override string ToString() { return Dbl.ToString("F" + m_ctx.Decimals, CultureInfo.InvariantCulture); }
	}

	/// <summary> One bar: time is the time of its end. </summary>
	public class Bar
	{
		public DateTime Time { get; set; }
		public double Open { get; set; }
		public double High { get; set; }
		public double Low { get; set; }
		public double Close { get; set; }
		public double TotalVolume { get; set; }
		public double UpVolume { get; set; }
		public double DownVolume { get; set; }
		public uint TickID { get; set; }
		public uint TotalResolution { get; set; }
		public bool EndOfSession { get; set; }
		public Bar Copy() { return (Bar)MemberwiseClone(); }
	}

	/// <summary> Volume traded at one price of a bar. </summary>
	public class PriceLevel
	{
		public double Price { get; set; }
		public double TotalVolume { get; set; }
		public double UpVolume { get; set; }
		public double DownVolume { get; set; }
		public PriceLevel Copy() { return (PriceLevel)MemberwiseClone(); }
	}

	/// <summary> A bar with its volume by price. </summary>
	public class BarPriceLevels
	{
		public BarPriceLevels() { Bar = new Bar(); Levels = new List<PriceLevel>(); }
		public Bar Bar { get; set; }
		public List<PriceLevel> Levels { get; set; }
		/// <summary> Index of the chart bar this bar belongs to. </summary>
		public int Index { get; set; }
		public DateTime Time { get; set; }
		public uint TickID { get; set; }
		public uint TotalRes { get; set; }
		/// <summary> A deep copy (the loader hands out copies, so later trades do not change what it gave). </summary>
		public BarPriceLevels Copy()
		{
			var c = (BarPriceLevels)MemberwiseClone();
			c.Bar = Bar.Copy();
			c.Levels = Levels.ConvertAll(_l => _l.Copy());
			return c;
		}
	}

	public struct ChartPoint
	{
		public ChartPoint(double price) : this(DateTime.MinValue, price) { }
		public ChartPoint(DateTime time, double price) : this() { Time = time; Price = price; }
		public DateTime Time { get; set; }
		public double Price { get; set; }
	}

	public class Resolution
	{
		public Resolution() { Attributes = new Dictionary<int, int>(); }
		public EResolution Type { get; set; }
		public uint Size { get; set; }
		public Dictionary<int, int> Attributes { get; private set; }
	}

	/// <summary> What to load: the instrument, the resolution, the range, and whether to go on in real time. </summary>
	public class InstrumentDataRequest
	{
		public InstrumentDataRequest() { Resolution = new Resolution(); }
		public string Symbol { get; set; }
		public Resolution Resolution { get; set; }
		public DateTime From { get; set; }
		public DateTime To { get; set; }
		public bool Subscribe2RT { get; set; }
		/// <summary> Up/down volume of the levels as ask/bid traded volume instead of up/down ticks. </summary>
		public bool AskBidTraded { get; set; }
	}

	public interface IDataLoaderResult
	{
		InstrumentDataRequest Request { get; }
		/// <summary> True once the history is loaded. </summary>
		bool IsCompleted { get; }
		/// <summary> History: all bars. Real time: the bar that the last trade changed, in full. </summary>
		BarPriceLevels[] Data { get; }
		/// <summary> Real time only: the last trade alone, as a bar with the same time and index; null for history. </summary>
		BarPriceLevels Increment { get; }
	}

	public class InstrumentSettings
	{
		public InstrumentSettings() { Resolution = new Resolution(); DataFeed = string.Empty; }
		public Resolution Resolution { get; set; }
		public string DataFeed { get; set; }
	}

	public interface IInstrumentSettingsTZI
	{
		string TimeZoneInstrument { get; }
	}

	public static class SessionsParser
	{
		public static TimeZoneInfo ParseTZI(string tzi)
		{
			if (string.IsNullOrEmpty(tzi)) return null;
			try { return TimeZoneInfo.FindSystemTimeZoneById(tzi); }
			catch (Exception) { return null; }
		}
	}
}
