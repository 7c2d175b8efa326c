using System;
using System.Linq;
using PowerLanguage;
using ChartingPlugin.Settings;

namespace ChartingPlugin
{
	/// <summary> Loads the data that covers the profiles' requests and hands each request its bars, then the real-time bars. </summary>
	class DataProvider : IDisposable
	{
		readonly VolumeProfileSettings m_settings;
		readonly BarDataAccessorProxy m_proxy;
		QuoteData m_quotes;
		BarPriceLevels m_last;

		public event QuoteData.TQuoteLoaded ELoading;
		public event QuoteData.TQuoteLoaded ELoaded;
		public event Action<BarPriceLevels, BarPriceLevels> ENewRTBar;
		public event Action<BarPriceLevels, BarPriceLevels> EUpdateRTBar;

		public DataProvider(VolumeProfileSettings settings, BarDataAccessorProxy proxy)
		{
			m_settings = settings;
			m_proxy = proxy;
			DataLoader = new PLDataLoader.DataLoader_();
		}

		public Symbol Instrument { get; set; }
		public IDrawSymbolBars Bars { get; set; }
		public IBarDataAccessor ChartBars { get { return m_proxy; } }
		public InstrumentDataRequest Request { get; private set; }
		public PLDataLoader.DataLoader_ DataLoader { get; private set; }

		/// <summary> Loads from the begin of the first request's first bar to the end of the last request, and on in real time
		/// while the last request is open or ends after the last bar. </summary>
		public void Load(DataRequest[] requests)
		{
			Reset();
			if (0 == requests.Length)
				return;

			var chart = Instrument.Request.Resolution;
			var res = VolumeProfileSettings.GetBuildResolution(m_settings.BreakDownV,
				VolumeProfileSettings.GetMaxBuildResolution(chart.Type, chart.Size), (EResolution)m_settings.BuildResolution);
			DataRequest first = requests[0], last = requests[requests.Length - 1];
			Request = new InstrumentDataRequest
			{
				Symbol = Instrument.Request.Symbol,
				Resolution = new Resolution { Type = res, Size = 1 },
				From = 0 < first.FromBarNumber ? Bars[(uint)first.FromBarNumber - 1].Time : DateTime.MinValue,
				To = last.To.Time,
				Subscribe2RT = RequestClass.SingleFromTo != last.Class || last.To.Opened || last.To.Time > Bars[Bars.Count - 1].Time,
				AskBidTraded = BreakDownVolume.AskBidTraded == m_settings.BreakDownV,
			};
			Request.Resolution.Attributes[1133] = (int)res;

			foreach (var r in requests)
				ELoading?.Invoke(r, null);
			m_quotes = new QuoteData(this, requests);
			m_quotes.RequestData();
		}

		internal static int lower_bound(int count, Func<int, bool> before)
		{
			int lo = 0, hi = count;
			while (lo < hi)
			{
				int mid = (lo + hi) / 2;
				if (before(mid))
					lo = mid + 1;
				else
					hi = mid;
			}
			return lo;
		}

		/// <summary> The chart bar a loaded bar belongs to: the first that ends at or after it. </summary>
		int chart_index(BarPriceLevels bar)
		{
			return lower_bound((int)Bars.Count, i =>
			{
				var c = Bars[(uint)i];
				return c.Time < bar.Time || c.Time == bar.Time && c.TickID < bar.TickID;
			});
		}

		public void ProcessData(IDataLoaderResult result, DataRequest[] requests)
		{
			var bars = result.Data;
			foreach (var bar in bars)
				bar.Index = chart_index(bar);

			if (null != result.Increment)
			{
				var prev = m_last;
				m_last = bars[0];
				result.Increment.Index = m_last.Index;
				if (null == prev || prev.Index < m_last.Index)
					ENewRTBar?.Invoke(m_last, prev);
				else
					EUpdateRTBar?.Invoke(result.Increment, m_last);
				return;
			}

			m_last = bars.LastOrDefault();
			foreach (var r in requests)
			{
				int to = RequestClass.SingleFromTo == r.Class ? int.MaxValue : r.ToBarNumber;
				int from = lower_bound(bars.Length, i => bars[i].Index < r.FromBarNumber);
				ELoaded?.Invoke(r, new ArraySegment<BarPriceLevels>(bars, from, bars.Length - from)
					.TakeWhile(_b => _b.Index <= to).Where(_b => r.InRange(new DataRequest.Bound(_b))).ToArray());
			}
		}

		/// <summary> Cancels the load; a load that did not end ends empty. </summary>
		public void Reset()
		{
			if (null != m_quotes)
			{
				if (!m_quotes.DataLoaded)
					ELoaded?.Invoke(DataRequest.Empty, new BarPriceLevels[0]);
				m_quotes.Dispose();
			}
			m_quotes = null;
			m_last = null;
		}

		public void Dispose()
		{
			Reset();
		}
	}
}
