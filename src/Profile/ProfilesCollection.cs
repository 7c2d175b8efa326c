using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ChartingPlugin.Draw;
using ChartingPlugin.Settings;
using PowerLanguage;

namespace ChartingPlugin.Profile
{
  /// <summary> One profile per request of the interval settings; makes the levels of the bars and draws the profiles. </summary>
  internal class ProfilesCollection : IProfileCtx
  {
    readonly DataProvider m_provider;
    readonly VolumeProfileSettings m_settings;
    readonly ProfileS_Geometry m_geom;
    readonly List<Profile> m_items = new List<Profile> ();
    readonly Dictionary<DataRequest, Profile> m_pending = new Dictionary<DataRequest, Profile> ();
    readonly List<DevelopPoint> m_extended = new List<DevelopPoint> ();
    PriceCtx m_price_ctx;
    int m_calc_flags;

    public event TProfileChanged EDataChanged;

    public ProfilesCollection (DataProvider provider, VolumeProfileSettings settings, ProfileS_Geometry geom)
    {
      m_provider = provider;
      m_settings = settings;
      m_geom = geom;
      settings.IntervalSettings.EResetIntervals += on_reset;
      settings.IntervalSettings.EAddIntervals += on_add;
      settings.IntervalSettings.EUpdateIntervals += on_update;
      settings.EReBuildProfiles += (sender, args) => rebuild ();
      settings.EVisualChanged += (sender, args) => { if (m_calc_flags != calc_flags ()) rebuild (); };
      provider.ELoaded += on_loaded;
      m_calc_flags = calc_flags ();
    }

    public ICollection<IProfile> Items { get { return m_items.ToArray<IProfile> (); } }

    public IProfile Last { get { return m_items.LastOrDefault (); } }

    /// <summary> Rows of PointsPerRow ticks: a price of this context is a row. </summary>
    public PriceCtx PriceCtx
    {
      get { return m_price_ctx ?? (m_price_ctx = new PriceCtx (m_provider.Instrument.PriceCtx.TickSize * m_settings.PointsPerRow)); }
    }

    public VolumeProfileSettings Settings { get { return m_settings; } }

    public IBarDataAccessor Bars { get { return m_provider.ChartBars; } }

    public void Reset ()
    {
      m_items.Clear ();
      m_pending.Clear ();
      m_extended.Clear ();
      m_price_ctx = null;
    }

    /// <summary> Developing and naked points are calculated only when shown. </summary>
    int calc_flags ()
    {
      return (m_settings.NeedCalcDevelop ? 1 : 0) + (m_settings.NeedCalcExtended ? 2 : 0);
    }

    void rebuild ()
    {
      m_calc_flags = calc_flags ();
      m_extended.Clear ();
      m_items.ForEach (_p => _p.ReBuild ());
      fire (true);
    }

    void fire (bool _full)
    {
      EDataChanged?.Invoke (_full);
    }

    Profile create (DataRequest request, object drawContext)
    {
      return RequestClass.Last == request.Class
        ? new ProfileLast (request, new BarPriceLevels[0], this)
        : new Profile (request, new BarPriceLevels[0], this, drawContext);
    }

    void mark_last ()
    {
      m_items.ForEach (_p => _p.IsLast = ReferenceEquals (_p, m_items[m_items.Count - 1]));
    }

    void on_reset (params DataRequest[] requests)
    {
      var old = new Dictionary<DataRequest, object> ();
      m_items.ForEach (_p => old[_p.Request] = _p.DrawContext);
      Reset ();
      foreach (var r in requests)
      {
        object draw_ctx;
        old.TryGetValue (r, out draw_ctx);
        m_items.Add (m_pending[r] = create (r, draw_ctx));
      }
      mark_last ();
      m_provider.Load (requests);
      fire (true);
    }

    /// <summary> A real-time interval: it begins with the new bar that follows. </summary>
    void on_add (DataRequest request)
    {
      m_items.Add (create (request, null));
      mark_last ();
      fire (true);
    }

    void on_update (DataRequest request)
    {
      if (0 == m_items.Count)
        return;
      m_items[m_items.Count - 1].Update (request);
      fire (true);
    }

    void on_loaded (DataRequest request, BarPriceLevels[] bars)
    {
      Profile p;
      if (!m_pending.TryGetValue (request, out p))
        return;
      m_pending.Remove (request);
      p.Build (bars);
      fire (true);
    }

    public void NewBar (BarPriceLevels _new, BarPriceLevels _prev)
    {
      real_time (_new, p => p.NewBar (_new, _prev));
    }

    public void NewTick (BarPriceLevels _increment, BarPriceLevels _full_bar)
    {
      real_time (_full_bar, p => p.NewTick (_increment, _full_bar));
    }

    /// <summary> A real-time bar closes the naked points it trades through and goes to the last profile when in its range. </summary>
    void real_time (BarPriceLevels bar, Action<IProfile> apply)
    {
      foreach (var pt in m_extended)
        touch (pt, new DataRequest.Bound (bar), bar.Bar.Low, bar.Bar.High);
      m_extended.RemoveAll (_pt => !_pt.IsOpened);
      var last = Last;
      if (null == last || !last.Request.InRange (new DataRequest.Bound (bar)))
        return;
      apply (last);
      fire (false);
    }

    void touch (DevelopPoint pt, DataRequest.Bound at, double low, double high)
    {
      if (pt.IsOpened && at.BarNumber > pt.BarInfo.BarNumber && row (low) <= pt.Price && pt.Price <= row (high))
        pt.BarInfo = at;
    }

    public void RegisterExtendedPt (DevelopPoint pt)
    {
      for (uint i = (uint)(pt.BarInfo.BarNumber + 1); pt.IsOpened && i < Bars.Count; ++i)
      {
        var bar = Bars[i];
        touch (pt, new DataRequest.Bound (bar), bar.Low, bar.High);
      }
      if (pt.IsOpened)
        m_extended.Add (pt);
    }

    /// <summary> The row that holds the price: the price floored to a multiple of PointsPerRow ticks. </summary>
    Price row (double price)
    {
      return new Price (Math.Floor (new Price (price, m_provider.Instrument.PriceCtx).Int / (double)m_settings.PointsPerRow) * PriceCtx.TickSize, PriceCtx);
    }

    /// <summary> Time: a count per row of the bar's range. Otherwise a level per row of the bar's price levels
    /// (a bar without price levels: its volume at its close). </summary>
    public void CreateLevels (BarPriceLevels _bar, ILevelsAcceptor _acceptor)
    {
      var b = _bar.Bar;
      if (ProfileType.Time == m_settings.ProfType)
      {
        for (var p = row (b.Low); p <= row (b.High); p += 1)
          _acceptor.Accept (new TimeLevel (new PriceLevel { Price = p.Dbl }, PriceCtx));
        return;
      }
      var levels = 0 < _bar.Levels.Count ? _bar.Levels
        : new List<PriceLevel> { new PriceLevel { Price = b.Close, TotalVolume = b.TotalVolume, UpVolume = b.UpVolume, DownVolume = b.DownVolume } };
      foreach (var l in levels)
      {
        var r = new PriceLevel { Price = row (l.Price).Dbl, TotalVolume = l.TotalVolume, UpVolume = l.UpVolume, DownVolume = l.DownVolume };
        _acceptor.Accept (ProfileType.Volume == m_settings.ProfType ? (ILevel)new VolumeLevel (r, PriceCtx) : new BuySellCountLevel (r, PriceCtx));
      }
    }

    /// <summary> The profiles in view, then the selection of the hovered one (or of all when selected). </summary>
    public void Draw (DrawContext context, Point mouse, bool selected)
    {
      var ctx = new DrawContextEx (context, m_geom, mouse, selected, m_settings);
      var drawer = m_settings.Drawer;
      var env = context.Environment;
      Func<float, uint> bar_at = x => (uint)DataProvider.lower_bound ((int)env.Bars.Count, i => env.BarIndex2PointX ((uint)i) < x);
      uint begin = bar_at (context.FullRect.Left), end = bar_at (context.FullRect.Right);
      var shown = m_items.Where (_p => _p.Need2Draw (0 < begin ? begin - 1 : 0, end)).ToList ();
      foreach (var p in shown)
      {
        ctx.PrepareDrawNewOneProfile ();
        drawer.Draw (ctx, p);
      }
      foreach (var p in shown.Where (_p => null != _p.LastDrawGeom).OrderBy (_p => _p.LastDrawGeom.GetDistance (mouse)).Take (selected ? shown.Count : 1))
        drawer.DrawSelected (ctx, p);
    }
  }

  /// <summary> Time (market profile): a count of one for a row that a bar touched. </summary>
  internal sealed class TimeLevel : SingleCountLevel
  {
    public TimeLevel (PriceLevel level, PriceCtx ctx)
      : base (level, ctx)
    {
      Value = 1;
    }
  }
}
