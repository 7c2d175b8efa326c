// The example: a chart of a trade file with ChartingPlugin.VolumeProfile, the stand-in host (stubs/) in MultiCharts' place.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ChartingPlugin.Settings;
using PowerLanguage;

static class Program
{
	const string Usage = @"Example.exe TRADES [--option value]...
  TRADES                   one trade a line: yyyy-MM-dd HH:mm:ss,price,size[,Ask|Bid]  ('#' lines skipped)
  --bars 5m                chart bars: 5m = 5 minutes, 100t = 100 trades, 1d = a day (a session)
  --tick 0.25              tick size
  --session 09:30-16:00    a session Mon-Fri (default: a session a day, 00:00-24:00)
  --type Volume            Time|Volume|BuySellVolume|Delta|Dominant
  --breakdown UpDownTicks  UpDownTicks|AskBidTraded
  --rows 1                 ticks a row
  --every 1:Sessions       a profile every N Bars|Sessions|Weeks; or --last N:Units (one profile),
                           or --from ""yyyy-MM-dd HH:mm"" --to ""yyyy-MM-dd HH:mm""
  --va 70                  value area %
  --draw FROM:TO           a drawn profile between two bar indexes
  --replay 20              the file's last N trades come in real time (at most all but the first)
  --workspace FILE         written on exit, loaded at start; its settings win over the options
                           (default: workspace.txt beside TRADES)
  --png FILE               paint once into FILE and exit";

	[STAThread]
	static void Main(string[] args)
	{
		// TRADES plus option/value pairs always makes an odd count, so none or an even count shows
		// the usage; for example "Example.exe t.csv --tick" has two arguments.
		if (0 == args.Length || 0 == args.Length % 2)
		{
			Console.WriteLine(Usage);
			return;
		}
		var o = new Dictionary<string, string>();
		for (int i = 1; i + 1 < args.Length; i += 2)
			o[args[i].TrimStart('-')] = args[i + 1];
		Func<string, string, string> opt = (k, d) => o.ContainsKey(k) ? o[k] : d;

		var trades = Trade.ReadFile(args[0]);
		// The cap keeps at least the first trade in the history: with 10 trades, "--replay 20"
		// becomes 9.
		int replay = Math.Min(int.Parse(opt("replay", "20")), trades.Count - 1);
		// The default "0-0" parses to two zero spans; "09:30-16:00" gives 09:30 and 16:00.
		var session = opt("session", "0-0").Split('-').Select(TimeSpan.Parse).ToArray();
		// A session list is built only when --session is given, and only for Monday to Friday
		// (DayOfWeek 1 to 5); otherwise null is passed.
		var sessions = o.ContainsKey("session") ? SessionList.Daily(session[0], session[1], Enumerable.Range(1, 5).Select(_d => (DayOfWeek)_d).ToArray()) : null;
		// The history holds every trade but the last replay ones, which stay for the queue below.
		var source = new TradeSource(Path.GetFileNameWithoutExtension(args[0]), trades.Take(trades.Count - replay),
			TradeSource.BarSize(opt("bars", "5m")), double.Parse(opt("tick", "0.25"), CultureInfo.InvariantCulture), sessions);
		var host = new PluginHost();
		var chart = host.Add(source);
		var sym = source.SymbolObject;

		// as "Use as default" in the properties window: the settings of the next profile and the next drawn profile
		VolumeProfileSettings.SaveAsDefaults(MakeSettings(opt, false));
		VolumeProfileSettings.SaveAsDefaults(MakeSettings(opt, true));

		var plugin = new ChartingPlugin.VolumeProfile();
		plugin.Initialize(host);
		// The workspace is read after both default settings are saved and before the instrument is
		// added.
		var ws = opt("workspace", Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), "workspace.txt"));
		if (File.Exists(ws))
			plugin.Load(File.ReadAllText(ws));
		plugin.AddInstrument(sym);
		if (o.ContainsKey("draw"))
		{
			// "--draw 3:10" gives ab = [3, 10], the FROM and TO bar indexes.
			var ab = o["draw"].Split(':').Select(int.Parse).ToArray();
			var ctrl = new VPDrawController();
			plugin.AddDrawingVP(sym, 1, ctrl);
			// a bar's Time is its end: the drawing begins at the end of the bar before FROM (bar 0: its first trade)
			EventHandler edit = (s, e) => plugin.EditDrawingVP(sym.ID, 1, 0 < ab[0] ? source.Chart.Bars[ab[0] - 1].Time : source.Trades[0].Time,
				source.Chart.Bars[ab[1]].Time, ab[0], ab[1]);
			// Each BoundsRequested applies the same FROM and TO again; the direct call sets them
			// once now.
			ctrl.BoundsRequested += edit;
			edit(null, null);
		}
		// The history event is raised only after the plug-in and any drawn profile are attached.
		sym.RaiseHistoryLoaded();

		// The replay trades, in file order, wait here to be added one at a time.
		var pending = new Queue<Trade>(trades.Skip(trades.Count - replay));
		if (o.ContainsKey("png"))
		{
			// For a PNG every pending trade is added at once, so the picture and the printout show
			// the whole file.
			while (0 < pending.Count)
				source.Add(pending.Dequeue());
			using (var bmp = new Bitmap(1000, 600))
			{
				using (var g = Graphics.FromImage(bmp))
					Paint(chart, g, new Rectangle(Point.Empty, bmp.Size));
				bmp.Save(o["png"], ImageFormat.Png);
			}
			Print(plugin);
		}
		else
		{
			Print(plugin);
			var form = new ChartForm { Text = "Volume Profile - " + args[0], ClientSize = new Size(1000, 600) };
			form.Paint += (s, e) => Paint(chart, e.Graphics, form.ClientRectangle);
			chart.Invalidated += (s, e) => form.Invalidate();
			source.Changed += (s, e) => form.Invalidate();
			// MouseLeave below passes -1, -1 as its position.
			form.MouseMove += (s, e) => host.DrawObjects.ToList().ForEach(_o => _o.OnMouseMove(e));
			form.MouseLeave += (s, e) => host.DrawObjects.ToList().ForEach(_o => _o.OnMouseLeave(new MouseEventArgs(MouseButtons.None, 0, -1, -1, 0)));
			// A left click selects what HitTest returns at that point and repaints.
			form.MouseDown += (s, e) => { if (MouseButtons.Left == e.Button) { host.Selected = host.HitTest(e.X, e.Y); form.Invalidate(); } };
			form.ContextMenuStrip = new ContextMenuStrip();
			form.ContextMenuStrip.Opening += (s, e) =>
			{
				var menu = form.ContextMenuStrip;
				menu.Items.Clear();
				var p = form.PointToClient(Cursor.Position);
				// Away from any object the menu offers the first draw object's commands; with no
				// objects it stays empty.
				var obj = host.HitTest(p.X, p.Y) ?? host.DrawObjects.FirstOrDefault();
				foreach (var c in null == obj ? new IDrawObjectCommand[0] : obj.Commands)
				{
					// cmd holds the current item's command for its click handler.
					var cmd = c;
					menu.Items.Add(cmd.Name, null, (_s, _e) => cmd.Execute()).Enabled = cmd.Enabled;
				}
				// A menu without items is not shown.
				e.Cancel = 0 == menu.Items.Count;
			};
			host.PropertiesRequested += _s => ShowProperties(form, () => plugin.InstrumentProperties(sym.ID));
			// The timer runs only while trades wait: each 500 ms tick adds one, so 20 trades take
			// 10 seconds, and the last one stops the timer and prints the profiles.
			var timer = new Timer { Interval = 500, Enabled = 0 < pending.Count };
			timer.Tick += (s, e) =>
			{
				source.Add(pending.Dequeue());
				if (0 == pending.Count)
				{
					timer.Stop();
					Print(plugin);
				}
			};
			Application.Run(form);
			timer.Dispose();
		}
		// The workspace is written after both the PNG path and the window path, and only then is
		// the plug-in shut down.
		File.WriteAllText(ws, plugin.Save());
		plugin.UnInitialize();
		plugin.Dispose();
	}

	static VolumeProfileSettings MakeSettings(Func<string, string, string> opt, bool drawing)
	{
		var s = new VolumeProfileSettings
		{
			IAmDrawing = drawing,
			Visible = true,
			ProfType = (ProfileType)Enum.Parse(typeof(ProfileType), opt("type", "Volume"), true),
			BreakDownV = (BreakDownVolume)Enum.Parse(typeof(BreakDownVolume), opt("breakdown", "UpDownTicks"), true),
			PointsPerRow = int.Parse(opt("rows", "1")),
			VASizePcnt = int.Parse(opt("va", "70")),
		};
		// --last wins over --from; without either, the profile repeats every N units.
		var kind = null != opt("last", null) ? IntervalSettings.EKind.Last : null != opt("from", null) ? IntervalSettings.EKind.Interval : IntervalSettings.EKind.Every;
		s.IntervalSettings.Kind = kind;
		if (IntervalSettings.EKind.Interval == kind)
		{
			var ft = (IntervalFromTo)s.IntervalSettings[kind];
			// --from also needs --to; both are parsed with the invariant culture.
			ft.From = DateTime.Parse(opt("from", null), CultureInfo.InvariantCulture);
			ft.To = DateTime.Parse(opt("to", null), CultureInfo.InvariantCulture);
			ft.IsTimedEnd = true;
		}
		else
		{
			// The option name is the kind in lower case, "last" or "every"; "--last 3:Weeks" gives
			// Count 3 and Units Weeks, with the unit's case ignored.
			var n = opt(kind.ToString().ToLowerInvariant(), "1:Sessions").Split(':');
			var every = (IntervalEvery)s.IntervalSettings[kind];
			every.Count = int.Parse(n[0]);
			every.Units = (IntervalUnit)Enum.Parse(typeof(IntervalUnit), n[1], true);
		}
		return s;
	}

	/// <summary> Paints the chart with all its bars on the rectangle. </summary>
	static void Paint(ChartRegistrator chart, Graphics g, Rectangle rc)
	{
		// The spacing divides the width minus 90 pixels by the bar count plus 3 and clamps it to
		// 2..16: 1000 pixels and 78 bars give 910 / 81 = 11.
		chart.Chart.BarSpacing = Math.Max(2, Math.Min(16, (rc.Width - 90) / ((int)chart.Chart.Count + 3)));
		chart.Paint(g, rc);
	}

	/// <summary> Each profile's range, POC, value area and total, from the plug-in's snapshot for studies. </summary>
	static void Print(ChartingPlugin.VolumeProfile plugin)
	{
		var snap = (ChartingPlugin.Snapshot.VolumeProfilesSnapshots)plugin.CreateSnapshot(1);
		foreach (var p in snap.Profiles)
			Console.WriteLine("{0:yyyy-MM-dd HH:mm} .. {1:yyyy-MM-dd HH:mm}  POC {2}  VA {3} .. {4}  total {5}", p.From, p.To, p.POC, p.VALow, p.VAHigh, p.Total);
	}

	/// <summary> The properties window (WPF: Windows only) in a dialog; OK applies. </summary>
	static void ShowProperties(Form owner, Func<IPropertiesWnd> get)
	{
		// Any exception, including one from get(), is written to the error output instead of
		// leaving the dialog.
		try
		{
			var wnd = get();
			// The extra 30 pixels hold the OK button docked at the bottom.
			using (var dlg = new Form { Text = wnd.Title, ClientSize = wnd.Size + new Size(0, 30) })
			{
				dlg.Controls.Add(new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom });
				// The properties window is placed in the dialog's handle at its origin, at its own
				// size.
				wnd.Hwnd(dlg.Handle, 0, 0, wnd.Size.Width, wnd.Size.Height);
				wnd.Activate();
				if (DialogResult.OK == dlg.ShowDialog(owner))
					wnd.Apply();
				else
					wnd.Cancel();
			}
		}
		catch (Exception ex)
		{
			Console.Error.WriteLine("The properties window needs WPF (Windows): " + ex.Message);
		}
	}

	class ChartForm : Form
	{
		/// <summary>
		/// ResizeRedraw repaints the whole client area on each resize.
		/// </summary>
		public ChartForm() { DoubleBuffered = true; ResizeRedraw = true; }
	}
}
