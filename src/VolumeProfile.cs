/*
 * Keeps one volume-profile object per chart instrument and one per user-drawn profile region,
 * keyed by instrument handle and drawing id. Load deserializes saved text into pending settings
 * keyed by data stream. AddInstrument and AddDrawingVP consume those entries and remove them, and
 * Save serializes the live objects back. Each per-symbol object registers with the host's
 * custom-draw registrator while visible, rebuilds when history loads or settings change, and feeds
 * real-time bars and ticks into its profile collection. It then draws either the profiles or a
 * status message; repaint requests are coalesced by a 200 ms Redrawer timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PowerLanguage;
using System.Drawing;
using System.Diagnostics;
using ChartingPlugin.Draw;

namespace ChartingPlugin
{
	/// <summary>
	/// Plugin container
	/// </summary>
	public sealed class VolumeProfile : IChartingPlugin
	{
		/// <summary>
		/// Settings loaded before external loading initiated.
		/// Used in case of the UI interaction with settings only.
		/// </summary>
		readonly Dictionary<IntPtr, Settings.VolumeProfileSettings> m_delayed_settings = new Dictionary<IntPtr, Settings.VolumeProfileSettings>();
		/// <summary>
		/// Pending chart settings from Load, keyed by data stream number; each entry is used once
		/// and removed by TryGetSettings.
		/// </summary>
		readonly Dictionary<int, Settings.VolumeProfileSettings> m_loaded_settings = new Dictionary<int, Settings.VolumeProfileSettings>();
		/// <summary>
		/// Chart-level profile for each instrument handle.
		/// </summary>
		Dictionary<IntPtr, VolumeProfilePerSymbol> m_symbols = new Dictionary<IntPtr, VolumeProfilePerSymbol>();
		/// <summary>
		/// Drawn profiles grouped by instrument handle, then by drawing id.
		/// </summary>
		Dictionary<IntPtr, Dictionary<long, VolumeProfilePerSymbol>> m_drawings_for_symbols = new Dictionary<IntPtr, Dictionary<long, VolumeProfilePerSymbol>>();
		/// <summary>
		/// Pending drawing settings from Load, keyed by data stream and then drawing id;
		/// AddDrawingVP removes entries as it uses them and drops a stream's group once it is
		/// empty.
		/// </summary>
		readonly Dictionary<int, Dictionary<long, Settings.VolumeProfileSettings>> m_loaded_draw_settings = new Dictionary<int, Dictionary<long, Settings.VolumeProfileSettings>>();

		volatile bool disposed;

		IChartPluginHost m_host;

		#region IDisposable Members

		public void Dispose()
		{
			if (disposed) 
				return;

			disposed = true;
		}

		#endregion

		#region IChartingPlugin Members

		public void Initialize(IChartPluginHost _host)
		{
			m_host = _host;
		}
		public void UnInitialize()
		{
			// The local copy keeps the loop walking every instrument after the field is cleared;
			// each instrument's drawings are disposed before its chart profile.
			var symbols = m_symbols;
			m_symbols = null;
			foreach (var kvp in symbols)
			{
				if (m_drawings_for_symbols.ContainsKey(kvp.Key))
				{
					foreach (var kvpDraw in m_drawings_for_symbols[kvp.Key])
						kvpDraw.Value.Dispose();
				}
				kvp.Value.Dispose();
			}

			m_drawings_for_symbols.Clear();
		}
		public void AddInstrument(SymbolObject _val)
		{
			// May be null; the per-symbol constructor then falls back to the default settings.
			var loaded = TryGetSettings(_val);
				
			var vps = new VolumeProfilePerSymbol(_val, m_host, loaded);
			m_symbols[_val.ID] = vps;
		}
		/// <summary>
		/// Looks for settings by instrument handle in the delayed map first, then by data stream in
		/// the loaded map, and returns null if neither has an entry; a found entry is removed so it
		/// is applied only once.
		/// </summary>
		Settings.VolumeProfileSettings TryGetSettings(SymbolObject _val)
		{
			if (m_delayed_settings.ContainsKey(_val.ID))
			{
				Trace.TraceInformation("VolumeProfile: Use Delayed settings - Key: {0}", _val.ID);
				var ret = m_delayed_settings[_val.ID];
				m_delayed_settings.Remove(_val.ID);
				return ret;
			}

			if (m_loaded_settings.ContainsKey(_val.Symbol.DataStream))
			{
				Trace.TraceInformation("VolumeProfile: Use loading settings - Key: {0}", _val.Symbol.DataStream);
				var ret = m_loaded_settings[_val.Symbol.DataStream];
				m_loaded_settings.Remove(_val.Symbol.DataStream);
				return ret;
			}

			Trace.TraceInformation("VolumeProfile: Not find use settings - ID: {0}, DataStream: {1}", _val.ID, _val.Symbol.DataStream);
			// Null here, which the constructor replaces with Defaults.
			return default(Settings.VolumeProfileSettings);
		}
		public void RemoveInstrument(IntPtr _id)
		{
			// Dispose unregisters the profile from the host before it leaves the map.
			m_symbols[_id].Dispose();
			m_symbols.Remove(_id);

			if (m_drawings_for_symbols.ContainsKey(_id))
			{
				foreach (var kvp in m_drawings_for_symbols[_id])
					kvp.Value.Dispose();
				// Only the inner map is emptied; the handle's key stays and a later AddDrawingVP
				// for it reuses the same map.
				m_drawings_for_symbols[_id].Clear();
			}
		}

		/// <summary>
		/// Picks the first chart profile whose data stream matches, or returns null when none does.
		/// </summary>
		public object CreateSnapshot(int data_number)
		{
			var sym = m_symbols.Values.FirstOrDefault(_sym => _sym.DataN == data_number);
			if (null == sym)
				return null;

			return new Snapshot.VolumeProfilesSnapshots(sym);
		}

		/// <summary> Volume per symbol </summary>
		public IPerSymbolPlugin this[IntPtr _id]
		{
			// Returns null instead of throwing for an unknown handle.
			get { try { return m_symbols.ContainsKey(_id) ? m_symbols[_id] : null; } catch (KeyNotFoundException) { return null; }}
		}
		public IPropertiesWnd InstrumentProperties(IntPtr _id)
		{
			// For a known instrument its live settings window is returned.
			if (m_symbols.ContainsKey(_id))
				return m_symbols[_id].Properties;

			// For an instrument not yet added, fresh defaults are parked under its handle so edits
			// made in this window are picked up by TryGetSettings when AddInstrument follows; a
			// second call for the same handle replaces the parked settings.
			var vp_settings = Settings.VolumeProfileSettings.Defaults;
			m_delayed_settings[_id] = vp_settings;
			return vp_settings.Window;
		}

		public string Save()
		{
			// Chart profiles are stored by data stream; each drawing group is stored under the
			// data stream of its first drawing, and empty groups are skipped because First would
			// throw on them.
			var srlzr = new SerializeSettingsHelperNew();

			// Chart VP
			foreach (var kvpSym in m_symbols.Values)
				srlzr.Items[kvpSym.DataN] = kvpSym.SettingsForSave;

			// Draw VP
			foreach (var item in m_drawings_for_symbols.Values)
				if (item.Any())
					srlzr.DrawingItems[item.First().Value.DataN] = item.ToDictionary(_kvp => _kvp.Key, _kvp => _kvp.Value.SettingsForSave);

			return srlzr.AsString;
		}
		public void Load(string _from)
		{
			// Empty or whitespace input leaves all pending settings untouched.
			if (string.IsNullOrWhiteSpace(_from))
			{
				Trace.TraceInformation("VolumeProfile: data is null, loading failed.");
				return;
			}

			var srlzr = new SerializeSettingsHelperNew(_from);

			// Chart VP
			foreach (var kvp in srlzr.Items)
			{
				// Each data stream is deserialized separately, so one bad entry is logged and
				// skipped without losing the others.
				try
				{
					Trace.TraceInformation("Deserialize VP Key: {0} START", kvp.Key);
					// A repeated key overwrites the earlier pending entry.
					m_loaded_settings[kvp.Key] = Settings.VolumeProfileSettings.Deserialize(kvp.Value);
					Trace.TraceInformation("Deserialize VP Key: {0} SUCCESS", kvp.Key);
				}
				catch (Exception _ex)
				{
					Trace.TraceInformation("Deserialize VP Key: {0} FAIL - Data: {1}", kvp.Key, kvp.Value);
					Trace.TraceError(_ex.Message);
				}
			}

			//Draw VP
			foreach (var kvp in srlzr.DrawingItems)
			{
				// ToDictionary runs inside the try, so one failing drawing drops that data
				// stream's whole drawing group.
				try
				{
					Trace.TraceInformation("Deserialize VPD Key: {0} START", kvp.Key);
					m_loaded_draw_settings[kvp.Key] = kvp.Value.ToDictionary(_kvp => _kvp.Key, _kvp => Settings.VolumeProfileSettings.Deserialize(_kvp.Value));
					Trace.TraceInformation("Deserialize VPD Key: {0} SUCCESS", kvp.Key);
				}
				catch (Exception _ex)
				{
					Trace.TraceInformation("Deserialize VPD Key: {0} FAIL - Data: {1}", kvp.Key, kvp.Value);
					Trace.TraceError(_ex.Message);
				}
			}
		}

		/// <summary>
		/// Starts from drawing defaults and swaps in pending settings for this data stream and
		/// drawing id. For example, pending {2: {10: a, 11: b}}: adding drawing 10 on stream 2
		/// leaves {2: {11: b}}, and adding 11 next removes key 2.
		/// </summary>
		public void AddDrawingVP(SymbolObject _val, long _drawID, IVPDrawController _controller)
		{
			//--- Load Settings if exist
			var settings = Settings.VolumeProfileSettings.DrawDefaults;
			if(m_loaded_draw_settings.ContainsKey(_val.Symbol.DataStream) && m_loaded_draw_settings[_val.Symbol.DataStream].ContainsKey(_drawID))
			{
				settings = m_loaded_draw_settings[_val.Symbol.DataStream][_drawID];
				m_loaded_draw_settings[_val.Symbol.DataStream].Remove(_drawID);

				if (0 == m_loaded_draw_settings[_val.Symbol.DataStream].Count)
					m_loaded_draw_settings.Remove(_val.Symbol.DataStream);
			}

			var vps = new VolumeProfilePerSymbol(_val, m_host, settings);
			// Marks the settings as a drawing and flags history as loaded before the object is
			// stored.
			vps.IdentifyDrawing(_controller);

			if (!m_drawings_for_symbols.ContainsKey(_val.ID))
				m_drawings_for_symbols.Add(_val.ID, new Dictionary<long, VolumeProfilePerSymbol>());

			// Dictionary.Add throws if this drawing id is already present for the handle.
			m_drawings_for_symbols[_val.ID].Add(_drawID, vps);
		}
		public void RemoveDrawingVP(IntPtr _id, long _drawID)
		{
			// Trace.Assert only reports a failed check; it does not itself throw, so a missing key
			// still fails at the indexer below.
			Trace.Assert(m_drawings_for_symbols.ContainsKey(_id));
			Trace.Assert(m_drawings_for_symbols[_id].ContainsKey(_drawID));

			m_drawings_for_symbols[_id][_drawID].Dispose();
			m_drawings_for_symbols[_id].Remove(_drawID);
		}
		public void EditDrawingVP(IntPtr _id, long _drawID, DateTime _start, DateTime _end, long _indexStart, long _indexEnd)
		{
			Trace.Assert(m_drawings_for_symbols.ContainsKey(_id));
			Trace.Assert(m_drawings_for_symbols[_id].ContainsKey(_drawID));

			var vps = m_drawings_for_symbols[_id][_drawID];
			// The index and bound writes below run with settings events suspended; finally resumes
			// them even when an assert or the end adjustment throws.
			vps.SuspendSettingsEvnt();

			// Start must be written before End, because the DrawingIndexEnd setter recomputes the
			// bar count from the current start.
			vps.DrawingIndexStart = (int)_indexStart;
			vps.DrawingIndexEnd = (int)_indexEnd;

			try
			{
				Trace.Assert(DateTime.MinValue != _start);
				Trace.Assert(DateTime.MinValue != _end);
				vps.LeftBound = _start;
				// The end time is adjusted by chart resolution with false here; the
				// settings-changed handler calls the same method with true when it reports bounds
				// back to the controller.
				vps.RightBound = Settings.IntervalSettings.AdjustEndIntervalByRes(vps.ResolutionType, _end, false);
			}
			catch (Exception _ex)
			{
				// A failure is reported through the assert instead of propagating to the caller.
				Trace.Assert(false, _ex.Message);
			}
			finally
			{
				vps.ResumeSettingsEvnt();
			}
		}
		public void EditDrawingVP(IntPtr _id, long _drawID, bool _visible)
		{
			Trace.Assert(m_drawings_for_symbols.ContainsKey(_id));
			Trace.Assert(m_drawings_for_symbols[_id].ContainsKey(_drawID));

			var vps = m_drawings_for_symbols[_id][_drawID];
			vps.Visible = _visible;
		}

		public IPropertiesWnd VPDrawingProperties(IntPtr _id, long _drawID)
		{
			Trace.Assert(m_drawings_for_symbols.ContainsKey(_id));
			Trace.Assert(m_drawings_for_symbols[_id].ContainsKey(_drawID));

			return m_drawings_for_symbols[_id][_drawID].Properties;
		}

		#endregion

		/// <summary>
		/// Coalesces repaint requests: Redraw only sets a flag, and the 200 ms timer calls the
		/// owner's ReDraw on each tick while the flag stays set; only OnDrawn, called when a draw
		/// proceeds, clears it.
		/// </summary>
		private class Redrawer:IDisposable
		{
			#region IDisposable Members

			public void Dispose()
			{
				if (disposed) 
					return;
				
				disposed = true;
				m_timer.Dispose();
			}

			#endregion

			/// <summary>
			/// A Windows Forms timer raises Tick through the message loop of the thread that
			/// created it.
			/// </summary>
			readonly System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer();
			readonly VolumeProfilePerSymbol m_owner;

			public bool NeedRedraw { get { return m_need_redraw; } }

			public Redrawer(VolumeProfilePerSymbol mOwner)
			{
				m_owner = mOwner;
				m_timer.Tick += (sender, args) => { if (NeedRedraw) m_owner.ReDraw(); };
				m_timer.Interval = 200;
				m_timer.Enabled = true;
			}

			public void Redraw()
			{
				m_need_redraw = true;
			}

			internal void OnDrawn()
			{
				m_need_redraw = false;
			}

			volatile bool m_need_redraw;
			volatile bool disposed;
		}

		/// <summary>
		/// Serves as both the hit-tested draw object added to the host and the custom drawer
		/// registered with the registrator, for either a chart instrument or a drawn region.
		/// </summary>
		internal sealed class VolumeProfilePerSymbol : DrawObjectBase, IDisposable, IChartCustomDrawer, IPerSymbolPlugin
		{
			[NonSerialized]
			readonly Settings.BarDataAccessorProxy m_proxy = new Settings.BarDataAccessorProxy();
			/// <summary>
			/// Sentinel meaning that the mouse is not over the chart; MouseLeave restores it.
			/// </summary>
			static readonly Point s_last_mouse_pos_def = new Point(int.MaxValue, int.MaxValue);
			Point m_last_mouse_pos = s_last_mouse_pos_def;

			readonly SymbolObject m_symbol;
			readonly IChartPluginHost m_host;
			IChartCustomDrawRegistrator m_registrator;
			readonly Redrawer m_rdrw;
			readonly Settings.VolumeProfileSettings m_settings;
			readonly DataProvider m_provider;
			readonly Profile.ProfilesCollection m_profiles;
			/// <summary>
			/// Geometry shared with the profile collection; it is cleared on full draws and used
			/// for hit-testing.
			/// </summary>
			readonly Draw.ProfileS_Geometry m_last_prof_geom;

			volatile bool m_history_loaded;
			volatile bool m_not_supported_chart_t;
			volatile bool m_not_supported_break_down_type;
			volatile bool m_loading;
			volatile bool m_is_play_back;
			volatile bool disposed;

			/// <summary>
			/// X position of bar 0 at the previous draw, used to detect horizontal scrolling.
			/// </summary>
			int m_last_draw_x_for_0_bar;
			System.Windows.Forms.Timer m_no_draw_timer;
			Draw.VolumeProfileDrawerBase.ProfileDrawContext m_no_draw_ctx;

		// PowerLanguage.Instrument is not equal "(!=) null" in fact it seems to be a problem =( )=
		public EResolution ResolutionType 
		{ 
			get 
			{
               if (null == m_symbol)
                    return EResolution.Tick;

				return m_symbol.Symbol.Request.Resolution.Type;
			}
		}

			/// <summary>
			/// Shared by all instances and created lazily through NoDataBrush.
			/// </summary>
			static Brush s_no_data_brush = null;

			/// <summary>
			/// Builds the provider and the profile collection on the same settings, wires the
			/// symbol, provider and settings events, and registers last, once every field it
			/// touches exists.
			/// </summary>
			public VolumeProfilePerSymbol(SymbolObject mSymbol, IChartPluginHost mHost, Settings.VolumeProfileSettings delayedSettings)
			{
				m_symbol = mSymbol;
				m_host = mHost;
				m_settings = delayedSettings ?? Settings.VolumeProfileSettings.Defaults;
				m_provider = new DataProvider(m_settings, m_proxy);
				m_last_prof_geom = new Draw.ProfileS_Geometry();
				m_profiles = new Profile.ProfilesCollection(m_provider, m_settings, m_last_prof_geom);

				m_symbol.SymbolChanged += _SymbolChanged;
				m_symbol.HistoryLoaded += _HistoryLoaded;
				m_symbol.PlayBackExist += _HistoryLoaded;
				m_symbol.ReloadStart   += _ReloadStart;
				m_symbol.ReloadEnd     += _ReloadEnd;

				m_provider.ENewRTBar += _NewRTBar;
				m_provider.EUpdateRTBar += _NewTick;
				m_provider.ELoaded += (request, bars) =>
				{
					m_loading = false;
				};
				m_provider.ELoading += (request, bars) =>
				{
					m_loading = true;
				};

				// Any settings change first unregisters, which also resets the interval, provider
				// and profiles.
				m_settings.EBeforeDataChanged += (sender, args) => _unregister();
				m_settings.EDataChanged += (sender, args) =>
				{
                    // For a drawn region, visibility and bounds go back to the controller: a timed
                    // end sends From and the adjusted To, otherwise From and a bar count.
                    if (m_settings.IAmDrawing)
                    {
                        m_VP_drawing_controller.StatusChanged(m_settings.Visible);

                        var fromTo = (Settings.IntervalFromTo)m_settings.IntervalSettings[Settings.IntervalSettings.EKind.Interval];
                        if (fromTo.IsTimedEnd)
                            m_VP_drawing_controller.HorizontalBoundsChanged(
                                fromTo.From,
                                Settings.IntervalSettings.AdjustEndIntervalByRes(ResolutionType, fromTo.To, true)
                                );
                        else
                            m_VP_drawing_controller.HorizontalBoundsChangedEx(fromTo.From, fromTo.Bars);
                    }

					// Re-registers and rebuilds only when visible; while hidden, _register leaves
					// the object unregistered.
					_register();
					if (m_settings.Visible)
						Build();
				};

				m_rdrw = new Redrawer(this);
				m_settings.EVisualChanged += (sender, args) => m_rdrw.Redraw();
				m_profiles.EDataChanged += (_full) => m_rdrw.Redraw();

				MouseMove  += VolumeProfilePerSymbol_MouseMove;
				MouseLeave += VolumeProfilePerSymbol_MouseLeave;
				_register();
			}

			/// <summary>
			/// Synchronized on an instance method locks this object while handlers are added or
			/// removed.
			/// </summary>
			public event Profile.TProfileChanged EDataChanged
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add { m_profiles.EDataChanged += value; }
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				remove { m_profiles.EDataChanged -= value; }
			}

			/// <summary>
			/// Bars arriving while unregistered are ignored; the interval settings see each new bar
			/// before the profiles do.
			/// </summary>
			void _NewRTBar(BarPriceLevels _new, BarPriceLevels _prev)
			{
				if (null != m_registrator)
				{
					m_settings.IntervalSettings.OnNewBar(_new);
					m_profiles.NewBar(_new, _prev);
				}
			}

			internal string SettingsForSave { get { return Settings.VolumeProfileSettings.Serialize(m_settings); } }
			public IPropertiesWnd Properties
			{
				get 
                {
                    // Fills the symbol resolution the first time the window is requested, when it
                    // is still zero or negative.
                    if(0 >= m_settings.SymbolResolution)
                        m_settings.SymbolResolution = (int)m_symbol.Symbol.Settings.Resolution.Type;

                    return m_settings.Window; 
                }
			}

			public int DataN { get { return m_symbol.Symbol.DataStream; } }

			internal void ReDraw()
			{
				if (null != m_registrator)
					m_registrator.ReDraw();
			}

			void _NewTick(BarPriceLevels _increment, BarPriceLevels _full_bar)
			{
				if (null != m_registrator)
					m_profiles.NewTick(_increment, _full_bar);
			}

			/// <summary>
			/// Both history-loaded and playback events land here; drawings ask the controller for
			/// their bounds instead of building directly.
			/// </summary>
			void _HistoryLoaded(object sender, EventArgs e)
			{
				m_history_loaded = true;
				if (m_settings.IAmDrawing)
					m_VP_drawing_controller.PleaseUpdateMyBounds();
				else
					Build();
			}

			/// <summary>
			/// Draw paints nothing until history is reported loaded again.
			/// </summary>
			void _ReloadStart(object sender, EventArgs e)
			{
				m_history_loaded = false;
			}

			void _ReloadEnd(object sender, EventArgs e)
			{
			}

			/// <summary>
			/// Clears the status-message context and resets all state, then re-checks resolution,
			/// break-down type and playback. Bars are read only when all checks pass and history is
			/// loaded.
			/// </summary>
			void Build()
			{
				m_no_draw_ctx = null;
				if (null != m_registrator)
				{
					Reset();
					_check_resolution();
					_check_break_down_type();
					_detect_playback();
					if(!m_not_supported_chart_t && !m_is_play_back && !m_not_supported_break_down_type && m_history_loaded)
						extract_bar_info(m_registrator.Environment.Bars);
				}
			}

			void _check_break_down_type()
			{
				m_not_supported_break_down_type = false;
				// One specific data feed combined with the ask/bid/traded break-down is flagged
				// unsupported.
				if (m_symbol.Symbol.Settings.DataFeed.Equals("TradeStation") && Settings.BreakDownVolume.AskBidTraded == m_settings.BreakDownV)
					m_not_supported_break_down_type = true;
			}

			void _check_resolution()
			{
				m_not_supported_chart_t = false;
				var rtype = m_symbol.Symbol.Settings.Resolution.Type;
				// For week, month, quarter and year charts a non-bar interval unit is switched to
				// bars after a message box; other resolutions pass unchanged.
				switch (rtype)
				{
					case EResolution.Week:
					case EResolution.Month:
					case EResolution.Year:
					case EResolution.Quarter:
						if (Settings.IntervalUnit.Bars != m_settings.IntervalSettings.Interval.Units)
						{
							ProductPathInfo.ProductPathInfo.MessageBox(Resource.CheckResolution, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
							m_settings.IntervalSettings.Interval.Units = Settings.IntervalUnit.Bars;
						}
						break;
				}
			}

			void _detect_playback()
			{
				var bs = m_registrator.Environment.Bars;
				// Playback is assumed when PureCount exceeds Count; for example 500 against 300
				// sets the flag.
				m_is_play_back = bs.PureCount > bs.Count;
			}
			/// <summary>
			/// Always unregisters first, so there is at most one registration and a hidden object
			/// ends up unregistered. Resolution and time zone are synced into the settings before
			/// registering, and the provider receives the instrument and bars afterwards.
			/// </summary>
			void _register()
			{
				_unregister();

				if (!m_settings.Visible)
					return;

				var rtype = m_symbol.Symbol.Settings.Resolution.Type;
				m_settings.SymbolResolution = (int)rtype;
				m_settings.IntervalSettings.AdjustFromToIntervalByRes(rtype);

				if (m_symbol.Symbol.Settings is IInstrumentSettingsTZI)
				{
					var tzi = SessionsParser.ParseTZI((m_symbol.Symbol.Settings as IInstrumentSettingsTZI).TimeZoneInstrument);
					// The time zone is replaced only when it parses and differs from the
					// interval's current one.
					if (null != tzi && !tzi.Equals(
						((Settings.IntervalFromTo)m_settings.IntervalSettings[Settings.IntervalSettings.EKind.Interval]).TimeZoneSettings
						))
						((Settings.IntervalFromTo)m_settings.IntervalSettings[Settings.IntervalSettings.EKind.Interval]).SetTimeZone(tzi, false);
				}

				m_registrator = m_host.GetRegistrator(m_symbol.Symbol);
				m_registrator.Register(this);
				m_host.AddDrawObject(m_symbol.Symbol, this);

				m_provider.Instrument = m_symbol.Symbol;
				m_provider.Bars = m_registrator.Environment.Bars;
			}
			void _unregister()
			{
				// Resets even when no registration exists.
				Reset();

				if (null != m_registrator)
				{
					m_host.RemoveDrawObject(m_symbol.Symbol, this);
					m_registrator.Unregister(this);
					m_registrator = null;
				}
			}

			void Reset()
			{
				m_settings.IntervalSettings.Reset();
				m_provider.Reset();
				m_profiles.Reset();
			}

			void _SymbolChanged(Symbol _new)
			{
				// The handler name is kept, but the new symbol argument is not used here;
				// re-registration reads from m_symbol.
				m_history_loaded = false;
				_register(); // add new history data
			}

			#region IDisposable Members

			/// <summary>
			/// Unregisters first so the host stops drawing this object, then disposes the timers,
			/// detaches handlers and disposes the provider last.
			/// </summary>
			public void Dispose()
			{
				if (disposed)
					return;

				disposed = true;
				_unregister();
				m_rdrw.Dispose();
				if (null != m_no_draw_timer)
					m_no_draw_timer.Dispose();
				m_provider.ENewRTBar -= _NewRTBar;
				m_provider.EUpdateRTBar -= _NewTick;

				m_symbol.PlayBackExist -= _HistoryLoaded;
				m_symbol.HistoryLoaded -= _HistoryLoaded;
				m_symbol.SymbolChanged -= _SymbolChanged;
				m_symbol.ReloadStart   -= _ReloadStart;
				m_symbol.ReloadEnd     -= _ReloadEnd;

				m_provider.Dispose();
			}
			#endregion

			#region DrawObject

			public void Draw(DrawContext context, EDrawPhases phase)
			{
				if (!m_history_loaded)
					return;

			    // Drawing happens in exactly one phase, chosen by DrawAfterBars.
			    bool after_bars = m_settings.DrawAfterBars;
				if(after_bars)
				{
					if(EDrawPhases.AfterBars != phase)
						return;
				}
				else
				{
					if(EDrawPhases.AfterRealTimeBar != phase)
						return;
				}

				if(null == m_registrator)
					return;

				if(0u < context.Environment.Bars.Count)
				{
					// Bar 0's x is recorded on every draw. If it moved during a partial draw of a
					// full-screen profile, for example from 120 to 95, the dirty area is widened
					// to the full rectangle and this pass is skipped so everything repaints.
					int new_0_val = context.Environment.BarIndex2PointX(0u);
					int old_0_val = m_last_draw_x_for_0_bar;
					m_last_draw_x_for_0_bar = new_0_val;
					if(old_0_val != new_0_val && !context.FullDraw() && m_settings.FullScreenProfile)
					{
						context.DirtyRect = context.FullRect;
						return;
					}
				}

				// Partial draws are clipped to the dirty rectangle.
				if(!context.FullDraw())
					context.graphics.SetClip(Rectangle.Round(context.DrawRect), System.Drawing.Drawing2D.CombineMode.Replace);

				draw(context);
			}

			void extract_bar_info(IDrawSymbolBars bars)
			{
				// Interval settings receive the bars only when the wrapped bar set is not empty.
				m_proxy.SetImpl(new Settings.DrawSymbolBarsProvider(bars), false);
				if (0u == m_proxy.Count)
					return;

				m_settings.IntervalSettings.AcceptBars(m_proxy, m_symbol.Symbol);
			}

            /// <summary>
            /// Lazily creates the status-message context and a one-second timer that keeps
            /// requesting redraws. The timer disposes itself once the context is cleared by Build
            /// or reports it will not be visible.
            /// </summary>
            Draw.VolumeProfileDrawerBase.ProfileDrawContext no_draw_ctx
            {
                get
                {
                    if (null == m_no_draw_ctx)
                    {
                        m_no_draw_ctx = new Draw.VolumeProfileDrawerBase.ProfileDrawContext();
                        if (null != m_no_draw_timer)
                            m_no_draw_timer.Dispose();
                        m_no_draw_timer = new System.Windows.Forms.Timer{Interval = 1000};
                        m_no_draw_timer.Tick += (sender, args) =>
                        {
                            if (null != m_registrator)
                                m_registrator.ReDraw();
                            if(null == m_no_draw_ctx || !m_no_draw_ctx.WillBeVissible)
                                m_no_draw_timer.Dispose();
                        };
                        m_no_draw_timer.Start();
                    }

                    return m_no_draw_ctx;
                }
            }
		    /// <summary>
		    /// A pending redraw during a partial, non-final draw is escalated to a full repaint;
		    /// otherwise the flag is cleared. Status messages are checked in order: unsupported
		    /// chart, unsupported break-down, loading, playback, and only then are the profiles
		    /// drawn.
		    /// </summary>
		    void draw(DrawContext context)
		    {
				if(!m_settings.Visible)
					return;

                if (m_rdrw.NeedRedraw && !context.FullDraw() && !context.FinalDraw)
				{
					context.DirtyRect = context.FullRect;
					return;
				}
				m_rdrw.OnDrawn();

                if (m_not_supported_chart_t)
                {
                    draw_not_supported_chart_t(context, no_draw_ctx);
                    return;
                }

                if (m_not_supported_break_down_type)
                {
                    draw_not_supported_break_down_type(context, no_draw_ctx);
                    return;
                }

				if(m_loading)
				{
					if(m_settings.IAmDrawing)
					{
						// For a drawn region the loading message is confined to the x-range
						// between the interval's From and To.
						var dcex = new Draw.DrawContextEx(context, m_last_prof_geom, default(Point), false, m_settings);
						int _left = dcex.DateTime2PointX(new DataRequest.Bound(((Settings.IntervalFromTo)m_settings.IntervalSettings[Settings.IntervalSettings.EKind.Interval]).From, 0, 0u, 0u));
						int _right = dcex.DateTime2PointX(new DataRequest.Bound(((Settings.IntervalFromTo)m_settings.IntervalSettings[Settings.IntervalSettings.EKind.Interval]).To, 0, 0u, 0u));
						draw_load_data_section(context, _left, _right);
					}
					else
						draw_load_data(context);
					return;
				}

				_detect_playback();
				if(m_is_play_back)
				{
                    draw_play_back_not_supported(context, no_draw_ctx);
					return;
				}

				// Full draws clear the hit-test geometry so it is rebuilt from this pass.
				if(context.FullDraw())
					m_last_prof_geom.Clear();
                // Drawings take selection from their controller and ignore mouse position; chart
                // profiles use the host's selected object and the last mouse position.
                var selected = m_settings.IAmDrawing ? m_VP_drawing_controller.IsSelected() : object.ReferenceEquals(this, m_host.Selected);
				Point mouse = m_settings.IAmDrawing ? new Point(0, 0) :  m_last_mouse_pos;
                m_profiles.Draw(context, mouse, selected);
			}

		    void draw_play_back_not_supported(DrawContext context, Draw.VolumeProfileDrawerBase.ProfileDrawContext _draw_ctx)
            {
				draw_string(context, Resource.Play_back_not_supported, _draw_ctx);
			}

			void draw_load_data(DrawContext context)
			{
                draw_string(context, string.Format(Resource.Load_data, Settings.window.PropertiesWnd.EResolutionLoadString((EResolution)m_provider.Request.Resolution.Attributes[1133])), null);
			}

			void draw_load_data_section(DrawContext context, float _left, float _right)
			{
                draw_string_section(context, string.Format(Resource.Load_data, Settings.window.PropertiesWnd.EResolutionLoadString((EResolution)m_provider.Request.Resolution.Attributes[1133])), null, _left, _right);
			}

		    static void draw_not_supported_chart_t(DrawContext context, Draw.VolumeProfileDrawerBase.ProfileDrawContext _draw_ctx)
            {
                draw_string(context, Resource.Not_supported_chart, _draw_ctx);
			}

            static void draw_not_supported_break_down_type(DrawContext context, Draw.VolumeProfileDrawerBase.ProfileDrawContext _draw_ctx)
            {
                draw_string(context, Resource.Not_supported_break_down_type, _draw_ctx);
            }

		    /// <summary>
		    /// Created once and shared by every instance as a mostly transparent gray.
		    /// </summary>
		    static Brush NoDataBrush { get { return s_no_data_brush = (s_no_data_brush ?? new SolidBrush(Color.FromArgb(0x26,Color.Gray))); } }
		    /// <summary>
		    /// The font is sized to fit the message in the whole chart rectangle; a given context's
		    /// brush takes precedence over the shared one.
		    /// </summary>
		    static void draw_string(DrawContext context, string _message, Draw.VolumeProfileDrawerBase.ProfileDrawContext _draw_ctx)
            {
				var g = context.graphics;
				var rc = context.FullRect;

                using (var font = ChartingPlugin.Draw.VolumeProfileDrawerBase.calc_rect_font(g, rc, _message, ChartingPlugin.Draw.VolumeProfileDrawerBase.s_str_format))
                    g.DrawString(_message, font, _draw_ctx != null ? _draw_ctx.NoDataBrush : NoDataBrush, rc, ChartingPlugin.Draw.VolumeProfileDrawerBase.s_str_format);
			}

			/// <summary>
			/// Same as draw_string but limited to the horizontal span from _left to _right.
			/// </summary>
			static void draw_string_section(DrawContext context, string _message, Draw.VolumeProfileDrawerBase.ProfileDrawContext _draw_ctx, float _left, float _right)
			{
				var g = context.graphics;
				var rc = context.FullRect;
				rc.X = _left;
				rc.Width = _right - _left;

                using (var font = ChartingPlugin.Draw.VolumeProfileDrawerBase.calc_rect_font(g, rc, _message, ChartingPlugin.Draw.VolumeProfileDrawerBase.s_str_format))
                    g.DrawString(_message, font, _draw_ctx != null ? _draw_ctx.NoDataBrush : NoDataBrush, rc, ChartingPlugin.Draw.VolumeProfileDrawerBase.s_str_format);
			}

			/// <summary> Name </summary>
			public override string Name { get { return "Volume Profile"; } }

			/// <summary>
			/// Drawn regions always report no hit; chart profiles measure against the last drawn
			/// geometry.
			/// </summary>
			public override double GetDistance(int x, int y)
			{
				if(null == m_last_prof_geom)
					return double.MaxValue;

				if(m_settings.IAmDrawing)
					return double.MaxValue;

				return m_last_prof_geom.GetDistance(x, y);
			}

			public override IDrawObjectCommand[] Commands
			{
				// Builds a new array on each read; its single command opens the host's properties
				// for this symbol.
				get 
				{
                    return new IDrawObjectCommand[]{
                        new DrawObjectCommandImpl(
                                () => m_host.ShowPropertiesFor(m_symbol.Symbol), 
                                "Format Volume Profile",
                                "Volume Profile Properties",
                                true
                            )
                        };
                }
			}

			#endregion

			internal ICollection<Profile.IProfile> Profiles { get { return m_profiles.Items; } }
			public Profile.IProfile Last { get { return m_profiles.Last; } }

			public bool Visible { get { return m_settings.Visible; } set { m_settings.Visible = value; } }

			//---------- Object's drawing specific --------
			IVPDrawController m_VP_drawing_controller;
		/// <summary>
		/// Drawings are treated as having history loaded from the start, so Draw is not blocked
		/// waiting for history events.
		/// </summary>
		public void IdentifyDrawing(IVPDrawController _controller)
		{
            m_VP_drawing_controller = _controller;
			m_settings.IAmDrawing = true;
			m_history_loaded = true;
			ActualizeDrawingSettings();
		}
		public void ActualizeDrawingSettings()
		{
			m_settings.ActualizeDrawingSettings();
		}
		public void SuspendSettingsEvnt()
		{
			m_settings.SuspendEvents();
		}
		public void ResumeSettingsEvnt()
		{
			m_settings.ResumeEvents();
		}
		public DateTime LeftBound { get { return ((Settings.IntervalFromTo)m_settings.IntervalSettings[Settings.IntervalSettings.EKind.Interval]).From; } set { ((Settings.IntervalFromTo)m_settings.IntervalSettings[Settings.IntervalSettings.EKind.Interval]).From = value; } }
		public DateTime RightBound { get { return ((Settings.IntervalFromTo)m_settings.IntervalSettings[Settings.IntervalSettings.EKind.Interval]).To; } set { ((Settings.IntervalFromTo)m_settings.IntervalSettings[Settings.IntervalSettings.EKind.Interval]).To = value; } }
		public int DrawingIndexStart { get { return m_settings.DrawingIndexStart; } set { m_settings.DrawingIndexStart = value; } }
		/// <summary>
		/// Setting the end also sets the interval's bar count to end minus start; for example start
		/// 100 and end 130 give 30 bars.
		/// </summary>
		public int DrawingIndexEnd { get { return m_settings.DrawingIndexEnd; } set { m_settings.DrawingIndexEnd = value;
		((Settings.IntervalFromTo)m_settings.IntervalSettings[Settings.IntervalSettings.EKind.Interval]).Bars = value - m_settings.DrawingIndexStart; } }

			/// <summary>
			/// Requests a redraw only when the pointer is over the profile geometry; drawings never
			/// hit, so they never redraw here.
			/// </summary>
			void VolumeProfilePerSymbol_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
			{
				m_last_mouse_pos = e.Location;
				if(double.MaxValue > GetDistance(e.X, e.Y))
					m_rdrw.Redraw();
			}
			void VolumeProfilePerSymbol_MouseLeave(object sender, System.Windows.Forms.MouseEventArgs e)
			{
				// Redraws once when the pointer leaves after having a position, so hover effects
				// are cleared.
				if(s_last_mouse_pos_def != m_last_mouse_pos)
				{
					m_last_mouse_pos = s_last_mouse_pos_def;
					m_rdrw.Redraw();
				}
			}
        }
	}
}
