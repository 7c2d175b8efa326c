// Stand-in for MultiCharts: the chart-plug-in interfaces of the PowerLanguage SDK (instrument, drawing,
// draw objects, plug-in host, properties window, drawn volume profile controller). Not the real SDK.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PowerLanguage
{
	/// <summary> The week's trading sessions of an instrument. </summary>
	public class Symbol
	{
		public Symbol()
		{
			Settings = new InstrumentSettings();
			Request = new InstrumentDataRequest();
			Sessions = new SessionList();
		}
		public string Name { get; set; }
		public int DataStream { get; set; }
		public InstrumentSettings Settings { get; set; }
		public InstrumentDataRequest Request { get; set; }
		public SessionList Sessions { get; set; }
		public PriceCtx PriceCtx { get; set; }
	}

	public delegate void TSymbolChanged(Symbol _new);

	/// <summary> A chart instrument as the host hands it to the plug-in. </summary>
	public class SymbolObject
	{
		public SymbolObject(IntPtr id, Symbol symbol) { ID = id; Symbol = symbol; }
		public IntPtr ID { get; private set; }
		public Symbol Symbol { get; private set; }

		public event TSymbolChanged SymbolChanged;
		public event EventHandler HistoryLoaded;
		public event EventHandler PlayBackExist;
		public event EventHandler ReloadStart;
		public event EventHandler ReloadEnd;

		public void RaiseSymbolChanged(Symbol _new) { Symbol = _new; if (null != SymbolChanged) SymbolChanged(_new); }
		public void RaiseHistoryLoaded() { if (null != HistoryLoaded) HistoryLoaded(this, EventArgs.Empty); }
		public void RaisePlayBackExist() { if (null != PlayBackExist) PlayBackExist(this, EventArgs.Empty); }
		public void RaiseReloadStart() { if (null != ReloadStart) ReloadStart(this, EventArgs.Empty); }
		public void RaiseReloadEnd() { if (null != ReloadEnd) ReloadEnd(this, EventArgs.Empty); }
	}

	public enum EDrawPhases
	{
		/// <summary> Before the bars are painted. </summary>
		AfterRealTimeBar,
		/// <summary> After the bars are painted. </summary>
		AfterBars,
	}

	/// <summary> The chart's bars, oldest first. </summary>
	public interface IDrawSymbolBars
	{
		uint Count { get; }
		/// <summary> Bars loaded, including those a play-back has not shown yet. </summary>
		uint PureCount { get; }
		Bar this[uint index] { get; }
	}

	public interface IDrawDataEnviroment
	{
		IDrawSymbolBars Bars { get; }
		int BarIndex2PointX(uint index);
		PointF ChartPoint2Point(ChartPoint pt);
		ChartPoint Point2ChartPoint(PointF pt);
		/// <summary> Pixels from a bar's middle to its close tick. </summary>
		int ChartBarCloseDistance { get; }
	}

	public class DrawContext
	{
		public Graphics graphics { get; set; }
		public IDrawDataEnviroment Environment { get; set; }
		public RectangleF FullRect { get; set; }
		public RectangleF DrawRect { get; set; }
		public RectangleF DirtyRect { get; set; }
		public bool FinalDraw { get; set; }
		public Font StatusLineFont { get; set; }
		public Color BackGround { get; set; }
	}

	public interface IChartCustomDrawer
	{
		void Draw(DrawContext context, EDrawPhases phase);
	}

	public interface IChartCustomDrawRegistrator
	{
		void Register(IChartCustomDrawer drawer);
		void Unregister(IChartCustomDrawer drawer);
		void ReDraw();
		IDrawDataEnviroment Environment { get; }
	}

	public interface IDrawObjectCommand
	{
		string Name { get; }
		string Description { get; }
		bool Enabled { get; }
		void Execute();
	}

	public class DrawObjectCommandImpl : IDrawObjectCommand
	{
		readonly Action m_action;
		public DrawObjectCommandImpl(Action action, string name, string description, bool enabled)
		{
			m_action = action; Name = name; Description = description; Enabled = enabled;
		}
		public string Name { get; private set; }
		public string Description { get; private set; }
		public bool Enabled { get; private set; }
		public void Execute() { m_action(); }
	}

	/// <summary> An object on the chart that the host hit-tests and sends the mouse to. </summary>
	public abstract class DrawObjectBase
	{
		public event MouseEventHandler MouseMove;
		public event MouseEventHandler MouseLeave;

		public abstract string Name { get; }
		public abstract double GetDistance(int x, int y);
		public abstract IDrawObjectCommand[] Commands { get; }

		public void OnMouseMove(MouseEventArgs e) { if (null != MouseMove) MouseMove(this, e); }
		public void OnMouseLeave(MouseEventArgs e) { if (null != MouseLeave) MouseLeave(this, e); }
	}

	public interface IPropertiesWnd
	{
		IntPtr Hwnd(IntPtr parent, int x, int y, int width, int height);
		Size Size { get; }
		string Title { get; }
		void Activate();
		bool Deactivate();
		void Apply();
		void Cancel();
	}

	public interface IPerSymbolPlugin
	{
	}

	/// <summary> The host's side of a volume profile drawn between two chart points. </summary>
	public interface IVPDrawController
	{
		void StatusChanged(bool visible);
		void HorizontalBoundsChanged(DateTime from, DateTime to);
		void HorizontalBoundsChangedEx(DateTime from, int bars);
		void PleaseUpdateMyBounds();
		bool IsSelected();
	}

	public interface IChartPluginHost
	{
		IChartCustomDrawRegistrator GetRegistrator(Symbol symbol);
		void AddDrawObject(Symbol symbol, DrawObjectBase obj);
		void RemoveDrawObject(Symbol symbol, DrawObjectBase obj);
		object Selected { get; }
		void ShowPropertiesFor(Symbol symbol);
	}

	public interface IChartingPlugin : IDisposable
	{
		void Initialize(IChartPluginHost _host);
		void UnInitialize();
		void AddInstrument(SymbolObject _val);
		void RemoveInstrument(IntPtr _id);
		object CreateSnapshot(int data_number);
		IPerSymbolPlugin this[IntPtr _id] { get; }
		IPropertiesWnd InstrumentProperties(IntPtr _id);
		string Save();
		void Load(string _from);
		void AddDrawingVP(SymbolObject _val, long _drawID, IVPDrawController _controller);
		void RemoveDrawingVP(IntPtr _id, long _drawID);
		void EditDrawingVP(IntPtr _id, long _drawID, DateTime _start, DateTime _end, long _indexStart, long _indexEnd);
		void EditDrawingVP(IntPtr _id, long _drawID, bool _visible);
		IPropertiesWnd VPDrawingProperties(IntPtr _id, long _drawID);
	}
}
