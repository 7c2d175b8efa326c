// Stand-in for MultiCharts: the chart window's side of the host. Replaces the chart's coordinate mapping
// (IDrawDataEnviroment), its painting with the plug-in's drawers in the draw phases (IChartCustomDrawRegistrator),
// the plug-in host (IChartPluginHost) and the controller of a drawn volume profile (IVPDrawController). Not MultiCharts.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace PowerLanguage
{
	/// <summary> The chart's bars of a trade source on a pixel rectangle: fixed bar spacing, the last bar at the right,
	/// prices over the range of the visible bars. </summary>
	public class ChartEnvironment : IDrawDataEnviroment, IDrawSymbolBars
	{
		readonly TradeSource m_source;

		public ChartEnvironment(TradeSource source) { m_source = source; BarSpacing = 8; Rect = new Rectangle(0, 0, 800, 400); }

		public TradeSource Source { get { return m_source; } }
		/// <summary> Pixels of the bars. </summary>
		public Rectangle Rect { get; set; }
		public int BarSpacing { get; set; }
		/// <summary> Bars that a play-back has not shown yet (Count = PureCount - Hidden). </summary>
		public uint Hidden { get; set; }

		public IDrawSymbolBars Bars { get { return this; } }
		public uint Count { get { return PureCount - Hidden; } }
		public uint PureCount { get { return (uint)m_source.Chart.Bars.Count; } }
		public Bar this[uint index] { get { return m_source.Chart.Bars[(int)index].Bar; } }
		public int ChartBarCloseDistance { get { return Math.Max(1, BarSpacing / 3); } }

		/// <summary> The first bar that is on the rectangle. </summary>
		public uint FirstVisible { get { return (uint)Math.Max(0, (int)Count - 1 - (Rect.Width - 2 * BarSpacing) / BarSpacing); } }

		public int BarIndex2PointX(uint index) { return Rect.Right - 2 * BarSpacing - ((int)Count - 1 - (int)index) * BarSpacing; }

		/// <summary> Lowest and highest price shown (the visible bars' range and 5% more). </summary>
		public void PriceRange(out double min, out double max)
		{
			min = double.MaxValue;
			max = double.MinValue;
			for (uint i = FirstVisible; i < Count; ++i)
			{
				min = Math.Min(min, this[i].Low);
				max = Math.Max(max, this[i].High);
			}
			if (min > max)
				min = max = 0;
			var pad = Math.Max((max - min) * 0.05, m_source.Symbol.PriceCtx.TickSize);
			min -= pad;
			max += pad;
		}

		/// <summary> x of the first bar whose time is at or after the point's time, y of the price. </summary>
		public PointF ChartPoint2Point(ChartPoint pt)
		{
			double min, max;
			PriceRange(out min, out max);
			int i = m_source.Chart.Bars.FindIndex(0, (int)Count, _b => _b.Time >= pt.Time);
			return new PointF(BarIndex2PointX(i < 0 ? Count : (uint)i), (float)(Rect.Top + (max - pt.Price) / (max - min) * Rect.Height));
		}

		public ChartPoint Point2ChartPoint(PointF pt)
		{
			double min, max;
			PriceRange(out min, out max);
			int i = (int)Math.Round((pt.X - BarIndex2PointX(0)) / BarSpacing);
			var time = 0 == Count ? DateTime.MinValue : this[(uint)Math.Max(0, Math.Min((int)Count - 1, i))].Time;
			return new ChartPoint(time, max - (pt.Y - Rect.Top) / Rect.Height * (max - min));
		}
	}

	/// <summary> Paints a chart: background, drawers (AfterRealTimeBar), the bars, drawers (AfterBars), price and time axes. </summary>
	public class ChartRegistrator : IChartCustomDrawRegistrator
	{
		readonly List<IChartCustomDrawer> m_drawers = new List<IChartCustomDrawer>();
		readonly ChartEnvironment m_env;

		public ChartRegistrator(ChartEnvironment env) { m_env = env; BackGround = Color.Black; Candles = true; }

		public IDrawDataEnviroment Environment { get { return m_env; } }
		public ChartEnvironment Chart { get { return m_env; } }
		public IList<IChartCustomDrawer> Drawers { get { return m_drawers.AsReadOnly(); } }
		public Color BackGround { get; set; }
		/// <summary> Candles, or OHLC bars. </summary>
		public bool Candles { get; set; }
		/// <summary> Raised by ReDraw: the window repaints. </summary>
		public event EventHandler Invalidated;

		public void Register(IChartCustomDrawer drawer) { m_drawers.Add(drawer); }
		public void Unregister(IChartCustomDrawer drawer) { m_drawers.Remove(drawer); }
		public void ReDraw() { if (null != Invalidated) Invalidated(this, EventArgs.Empty); }

		public void Paint(Graphics g, Rectangle full)
		{
			var rc = Rectangle.FromLTRB(full.Left, full.Top + 10, full.Right - 70, full.Bottom - 20);
			m_env.Rect = rc;
			g.Clear(BackGround);
			var font = SystemFonts.DefaultFont;
			var ctx = new DrawContext { graphics = g, Environment = m_env, FullRect = rc, DrawRect = rc, DirtyRect = rc, StatusLineFont = font, BackGround = BackGround };
			g.SetClip(rc);
			foreach (var d in m_drawers.ToArray())
				d.Draw(ctx, EDrawPhases.AfterRealTimeBar);
			g.SetClip(rc);
			draw_bars(g);
			foreach (var d in m_drawers.ToArray())
				d.Draw(ctx, EDrawPhases.AfterBars);
			g.ResetClip();
			draw_axes(g, rc, font);
		}

		float y(double price) { return m_env.ChartPoint2Point(new ChartPoint(price)).Y; }

		void draw_bars(Graphics g)
		{
			int c = m_env.ChartBarCloseDistance;
			for (uint i = m_env.FirstVisible; i < m_env.Count; ++i)
			{
				var b = m_env[i];
				int x = m_env.BarIndex2PointX(i);
				float o = y(b.Open), cl = y(b.Close);
				var pen = b.Close >= b.Open ? Pens.LimeGreen : Pens.Red;
				g.DrawLine(pen, x, y(b.High), x, y(b.Low));
				if (Candles)
					g.FillRectangle(pen.Brush, x - c, Math.Min(o, cl), 2 * c + 1, Math.Max(1, Math.Abs(o - cl)));
				else
				{
					g.DrawLine(pen, x - c, o, x, o);
					g.DrawLine(pen, x, cl, x + c, cl);
				}
			}
		}

		void draw_axes(Graphics g, Rectangle rc, Font font)
		{
			var brush = new SolidBrush(Color.FromArgb(BackGround.ToArgb() ^ 0xFFFFFF));
			double min, max;
			m_env.PriceRange(out min, out max);
			for (int k = 0; k <= 5; ++k)
			{
				var p = new Price(min + (max - min) * k / 5, m_env.Source.Symbol.PriceCtx);
				g.DrawString(p.ToString(), font, brush, rc.Right + 4, y(p.Dbl) - font.Height / 2);
			}
			float next_x = float.MinValue;
			for (uint i = m_env.FirstVisible; i < m_env.Count; ++i)
			{
				int x = m_env.BarIndex2PointX(i);
				if (0 != i && !m_env[i - 1].EndOfSession)
					continue;
				g.DrawLine(Pens.DimGray, x, rc.Top, x, rc.Bottom);
				var s = m_env[i].Time.ToString("MM-dd HH:mm", CultureInfo.InvariantCulture);
				if (x < next_x)
					continue;
				g.DrawString(s, font, brush, x, rc.Bottom + 3);
				next_x = x + g.MeasureString(s, font).Width + 4;
			}
			brush.Dispose();
		}
	}

	/// <summary> The plug-in's host: a chart (registrator) per trade source, the draw objects, the selection. </summary>
	public class PluginHost : IChartPluginHost
	{
		readonly Dictionary<string, ChartRegistrator> m_charts = new Dictionary<string, ChartRegistrator>();
		public readonly List<DrawObjectBase> DrawObjects = new List<DrawObjectBase>();
		/// <summary> Symbols whose properties the plug-in asked to show. </summary>
		public readonly List<Symbol> PropertiesShown = new List<Symbol>();
		public event Action<Symbol> PropertiesRequested;

		/// <summary> Opens a chart of the source's bars. </summary>
		public ChartRegistrator Add(TradeSource source) { return m_charts[source.Symbol.Name] = new ChartRegistrator(new ChartEnvironment(source)); }

		public IChartCustomDrawRegistrator GetRegistrator(Symbol symbol) { return m_charts[symbol.Name]; }
		public void AddDrawObject(Symbol symbol, DrawObjectBase obj) { DrawObjects.Add(obj); }
		public void RemoveDrawObject(Symbol symbol, DrawObjectBase obj) { DrawObjects.Remove(obj); }
		public object Selected { get; set; }
		public void ShowPropertiesFor(Symbol symbol)
		{
			PropertiesShown.Add(symbol);
			if (null != PropertiesRequested)
				PropertiesRequested(symbol);
		}

		/// <summary> The draw object nearest to the point within a few pixels, or null. </summary>
		public DrawObjectBase HitTest(int x, int y)
		{
			return DrawObjects.Where(_o => _o.GetDistance(x, y) <= 5).OrderBy(_o => _o.GetDistance(x, y)).FirstOrDefault();
		}
	}

	/// <summary> The host's side of a drawn volume profile: records what the plug-in tells it. </summary>
	public class VPDrawController : IVPDrawController
	{
		public bool Selected { get; set; }
		public bool? Visible { get; private set; }
		public DateTime From { get; private set; }
		public DateTime To { get; private set; }
		public int Bars { get; private set; }
		/// <summary> Raised by PleaseUpdateMyBounds: the host calls EditDrawingVP with the drawing's bounds. </summary>
		public event EventHandler BoundsRequested;

		public void StatusChanged(bool visible) { Visible = visible; }
		public void HorizontalBoundsChanged(DateTime from, DateTime to) { From = from; To = to; }
		public void HorizontalBoundsChangedEx(DateTime from, int bars) { From = from; Bars = bars; }
		public void PleaseUpdateMyBounds() { if (null != BoundsRequested) BoundsRequested(this, EventArgs.Empty); }
		public bool IsSelected() { return Selected; }
	}
}
