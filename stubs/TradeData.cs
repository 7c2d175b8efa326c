// Stand-in for MultiCharts: the host's market data. Replaces the data feed and the chart's bar building:
// trades read from a text file, the chart's bars built from them, and the data loader's aggregation of the
// same trades at a requested resolution, with real-time trades added later. Not MultiCharts.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace PowerLanguage
{
	public enum TradeSide { None, Ask, Bid }

	/// <summary> One trade. Number (1, 2, ...), Up (up-tick) and ChartIndex are set by the source that takes it. </summary>
	public class Trade
	{
		public DateTime Time;
		public double Price;
		public double Size;
		public TradeSide Side;
		public uint Number;
		public bool Up;
		public int ChartIndex;
		internal DateTime SessionBegin, SessionEnd;

		/// <summary> One line of a trade file: <c>yyyy-MM-dd HH:mm:ss[.fff],price,size[,Ask|Bid]</c> (invariant culture). </summary>
		public static Trade Parse(string line)
		{
			var f = line.Split(',');
			return new Trade
			{
				Time = DateTime.ParseExact(f[0].Trim(), new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.fff" }, CultureInfo.InvariantCulture, DateTimeStyles.None),
				Price = double.Parse(f[1], CultureInfo.InvariantCulture),
				Size = double.Parse(f[2], CultureInfo.InvariantCulture),
				Side = 3 < f.Length ? (TradeSide)Enum.Parse(typeof(TradeSide), f[3].Trim(), true) : TradeSide.None,
			};
		}

		/// <summary> The trades of a file; blank lines and lines that begin with '#' are skipped. </summary>
		public static List<Trade> ReadFile(string path)
		{
			return File.ReadLines(path).Where(_l => 0 < _l.Trim().Length && !_l.StartsWith("#")).Select(Parse).ToList();
		}
	}

	/// <summary> Builds bars with one price level a price from trades at a resolution: TickData = Size trades a bar,
	/// MinuteData/HourData = Size minutes/hours from the session's begin, DailyData = a bar a session. Bars never span two sessions. </summary>
	public class BarBuilder
	{
		readonly Resolution m_res;
		readonly bool m_ask_bid;
		DateTime m_begin;
		public readonly List<BarPriceLevels> Bars = new List<BarPriceLevels>();

		/// <param name="askBid"> Up/down volume as ask/bid-traded volume for trades with a side (else up/down ticks). </param>
		public BarBuilder(Resolution res, bool askBid) { m_res = res; m_ask_bid = askBid; }

		public void Add(Trade t)
		{
			var last = Bars.LastOrDefault();
			bool new_session = null == last || t.SessionBegin != m_begin;
			var time = t.Time;
			var size = Math.Max(1u, m_res.Size);
			switch (m_res.Type)
			{
				case EResolution.MinuteData:
				case EResolution.HourData:
					var len = TimeSpan.FromMinutes(EResolution.HourData == m_res.Type ? 60 * size : size).Ticks;
					time = t.SessionBegin.AddTicks(((t.Time - t.SessionBegin).Ticks / len + 1) * len);
					if (time > t.SessionEnd)
						time = t.SessionEnd;
					break;
				case EResolution.DailyData:
					time = t.SessionEnd;
					break;
			}
			if (new_session || (EResolution.TickData == m_res.Type ? last.TotalRes >= size : time != last.Time))
			{
				if (new_session && null != last)
					last.Bar.EndOfSession = true;
				m_begin = t.SessionBegin;
				last = new BarPriceLevels { Bar = new Bar { Open = t.Price, High = t.Price, Low = t.Price } };
				Bars.Add(last);
			}
			var b = last.Bar;
			b.Time = last.Time = time;
			b.EndOfSession = time == t.SessionEnd;
			b.High = Math.Max(b.High, t.Price);
			b.Low = Math.Min(b.Low, t.Price);
			b.Close = t.Price;
			b.TickID = last.TickID = t.Number;
			b.TotalResolution = ++last.TotalRes;
			last.Index = t.ChartIndex;

			var level = last.Levels.Find(_l => _l.Price == t.Price);
			if (null == level)
				last.Levels.Add(level = new PriceLevel { Price = t.Price });
			bool up = m_ask_bid && TradeSide.None != t.Side ? TradeSide.Ask == t.Side : t.Up;
			b.TotalVolume += t.Size;
			level.TotalVolume += t.Size;
			if (up) { b.UpVolume += t.Size; level.UpVolume += t.Size; }
			else { b.DownVolume += t.Size; level.DownVolume += t.Size; }
		}
	}

	/// <summary> A data loader's result; the handle that BeginLoadData returns and EndLoadData takes. </summary>
	public class LoaderResult : IDataLoaderResult
	{
		public InstrumentDataRequest Request { get; set; }
		public bool IsCompleted { get; set; }
		public BarPriceLevels[] Data { get; set; }
		public BarPriceLevels Increment { get; set; }
		internal Action Cancel = () => { };
	}

	/// <summary> An instrument's trades, its chart bars and its data loader requests. Registered by name for the loader. </summary>
	public class TradeSource
	{
		static readonly ConcurrentDictionary<string, TradeSource> s_sources = new ConcurrentDictionary<string, TradeSource>();
		static int s_ids;
		readonly List<Action<Trade>> m_listeners = new List<Action<Trade>>();

		public readonly List<Trade> Trades = new List<Trade>();
		/// <summary> The chart's bars (Index = position). </summary>
		public readonly BarBuilder Chart;
		public readonly Symbol Symbol;
		public readonly SymbolObject SymbolObject;
		/// <summary> Raised after a trade was added (chart bars and loader requests updated). </summary>
		public event EventHandler Changed;

		/// <param name="chart"> The chart's resolution (see <see cref="BarSize"/>). </param>
		/// <param name="sessions"> Weekly sessions; null or empty: a session a day, 00:00 to 24:00, the week beginning on Monday. </param>
		public TradeSource(string name, IEnumerable<Trade> trades, Resolution chart, double tickSize, SessionList sessions = null)
		{
			if (null == sessions || 0 == sessions.Count)
				sessions = SessionList.Daily(TimeSpan.Zero, TimeSpan.Zero, DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday,
					DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday);
			Symbol = new Symbol { Name = name, DataStream = 1, Sessions = sessions, PriceCtx = new PriceCtx(tickSize) };
			Symbol.Settings.Resolution = Symbol.Request.Resolution = chart;
			Symbol.Request.Symbol = name;
			SymbolObject = new SymbolObject(new IntPtr(Interlocked.Increment(ref s_ids)), Symbol);
			Chart = new BarBuilder(chart, false);
			foreach (var t in trades)
				Add(t);
			s_sources[name] = this;
		}

		public static TradeSource Find(string name) { return s_sources[name]; }

		/// <summary> A chart resolution: "5m" = 5 minutes (MinuteData), "100t" = 100 trades (TickData), "1d" = a day (DailyData). </summary>
		public static Resolution BarSize(string s)
		{
			var type = s.EndsWith("t") ? EResolution.TickData : s.EndsWith("d") ? EResolution.DailyData : EResolution.MinuteData;
			return new Resolution { Type = type, Size = uint.Parse(s.TrimEnd('t', 'm', 'd')) };
		}

		/// <summary> Takes a trade (history, or later in real time): the price is rounded to the tick, the chart bars and the
		/// subscribed loader requests are updated on this thread. A trade outside the sessions is left out. </summary>
		public void Add(Trade t)
		{
			if (!Symbol.Sessions.Occurrence(t.Time, out t.SessionBegin, out t.SessionEnd))
				return;
			var prev = Trades.LastOrDefault();
			t.Price = new Price(t.Price, Symbol.PriceCtx).Dbl;
			t.Number = (uint)Trades.Count + 1;
			t.Up = null == prev || (t.Price == prev.Price ? prev.Up : t.Price > prev.Price);
			Trades.Add(t);
			Chart.Add(t);
			t.ChartIndex = Chart.Bars.Count - 1;
			Chart.Bars[t.ChartIndex].Index = t.ChartIndex;
			foreach (var l in m_listeners.ToArray())
				l(t);
			if (null != Changed)
				Changed(this, EventArgs.Empty);
		}

		/// <summary> The data loader: calls back at once with the bars between From and To (copies), then, with Subscribe2RT,
		/// once a later trade with the bar it changed (in full) and the trade alone as Increment. </summary>
		internal LoaderResult Load(InstrumentDataRequest request, Action<IDataLoaderResult> callback)
		{
			var bars = new BarBuilder(request.Resolution, request.AskBidTraded);
			foreach (var t in Trades)
				bars.Add(t);
			var result = new LoaderResult
			{
				Request = request,
				IsCompleted = true,
				Data = bars.Bars.Where(_b => request.From <= _b.Time && _b.Time <= request.To).Select(_b => _b.Copy()).ToArray(),
			};
			Action<Trade> on_trade = t =>
			{
				bars.Add(t);
				var inc = new BarBuilder(request.Resolution, request.AskBidTraded);
				inc.Add(t);
				callback(new LoaderResult { Request = request, IsCompleted = true, Data = new[] { bars.Bars.Last().Copy() }, Increment = inc.Bars[0], Cancel = result.Cancel });
			};
			if (request.Subscribe2RT)
			{
				m_listeners.Add(on_trade);
				result.Cancel = () => m_listeners.Remove(on_trade);
			}
			callback(result);
			return result;
		}
	}
}
