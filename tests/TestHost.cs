using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using PowerLanguage;

namespace ChartingPlugin.Tests
{
	/// <summary> The stand-in host (stubs/) with a chart of trades given as trade-file lines "yyyy-MM-dd HH:mm:ss,price,size[,Ask|Bid]". </summary>
	class TestHost
	{
		/// <summary>
		/// Each host gets a fresh name, because TradeSource registers itself by name and a later
		/// source with the same name replaces the earlier one. Interlocked, as tests may run in
		/// parallel.
		/// </summary>
		static int s_n;
		public readonly TradeSource Source;
		public readonly PluginHost Host = new PluginHost();
		public readonly ChartRegistrator Chart;

		/// <param name="bars"> "1m" minutes, "10t" trades, "1d" a session. </param>
		public TestHost(IEnumerable<string> trades, string bars = "1m", double tick = 0.25, SessionList sessions = null)
		{
			Source = new TradeSource("test" + Interlocked.Increment(ref s_n), trades.Select(Trade.Parse), TradeSource.BarSize(bars), tick, sessions);
			Chart = Host.Add(Source);
		}

		public SymbolObject Symbol { get { return Source.SymbolObject; } }

		/// <summary> A trade arrives in real time. </summary>
		public void Add(string trade) { Source.Add(Trade.Parse(trade)); }

		/// <summary> The plug-in with the instrument added with these settings (as from a workspace) and its history loaded. </summary>
		public VolumeProfile Start(Settings.VolumeProfileSettings settings)
		{
			var plugin = new VolumeProfile();
			plugin.Initialize(Host);
			var ws = new SerializeSettingsHelperNew();
			// Workspace items are keyed by data stream, and the source's symbol is stream 1.
			ws.Items[Symbol.Symbol.DataStream] = Settings.VolumeProfileSettings.Serialize(settings);
			plugin.Load(ws.AsString);
			plugin.AddInstrument(Symbol);
			Symbol.RaiseHistoryLoaded();
			return plugin;
		}

		/// <summary>
		/// The caller owns the returned bitmap.
		/// </summary>
		public Bitmap Paint(int width = 800, int height = 400)
		{
			var bmp = new Bitmap(width, height);
			using (var g = Graphics.FromImage(bmp))
				Chart.Paint(g, new Rectangle(0, 0, width, height));
			return bmp;
		}
	}
}
