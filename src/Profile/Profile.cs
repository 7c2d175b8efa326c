/*
 * Builds one request's profile from its bars: each bar goes to the context's CreateLevels, which
 * hands the levels back through Accept, where they merge by price. calc then derives the total,
 * POC, minimum volume, minimum and maximum delta, the value area and the developing points.
 * Real-time data comes through NewTick. The owner sets IsLast, and calc_naked gives a finished
 * profile naked points, registered with the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChartingPlugin.Draw;
using ChartingPlugin.Settings;
using PowerLanguage;

namespace ChartingPlugin.Profile
{
  /// <summary> The profile of one request: its levels, POC, value area, developing and naked points. </summary>
  internal class Profile : IProfile, ILevelsAcceptor
  {
    protected DataRequest m_request;
    protected readonly List<BarPriceLevels> m_bar_data = new List<BarPriceLevels>();
    readonly IProfileCtx m_ctx;
    /// <summary>
    /// Sorted by price from low to high, so m_tpo and the value area are in price order too.
    /// </summary>
    readonly SortedDictionary<Price, ILevel> m_levels = new SortedDictionary<Price, ILevel>();
    ILevel[] m_tpo = new ILevel[0];
    ILevel[] m_va = new ILevel[0];
    bool m_is_last;

    public Profile (DataRequest request, ICollection<BarPriceLevels> bars, IProfileCtx ctx, object drawContext)
    {
      m_request = request;
      m_ctx = ctx;
      DrawContext = drawContext;
      Build (bars);
    }

    public IEnumerable<ILevel> ValueArea { get { return m_va; } }
    public ILevel POC { get; private set; }
    public ILevel MinDelta { get; private set; }
    public ILevel MaxDelta { get; private set; }
    public ILevel MinVolume { get; private set; }
    public ICollection<ILevel> TPO { get { return m_tpo; } }
    public Price Open { get; private set; }
    public Price Close { get; private set; }
    public DataRequest Request { get { return m_request; } }
    public bool HaveData { get { return 0 < m_tpo.Length; } }
    public object DrawContext { get; set; }
    public ProfileS_Geometry.ProfGeometry LastDrawGeom { get; set; }
    public decimal TotalValue { get; private set; }
    public decimal VAVolume { get; private set; }
    public decimal AboveVAVolume { get; private set; }
    public decimal BelowVAVolume { get; private set; }
    public List<DevelopPoint> DevelopUPVA { get; } = new List<DevelopPoint> ();
    public List<DevelopPoint> DevelopDownVA { get; } = new List<DevelopPoint> ();
    public List<DevelopPoint> DevelopPOC { get; } = new List<DevelopPoint> ();
    public List<DevelopPoint> DevelopMinVolume { get; } = new List<DevelopPoint> ();
    public List<DevelopPoint> DevelopMinDelta { get; } = new List<DevelopPoint> ();
    public List<DevelopPoint> DevelopMaxDelta { get; } = new List<DevelopPoint> ();
    public DevelopPoint NakedUpVA { get; private set; }
    public DevelopPoint NakedDownVA { get; private set; }
    public DevelopPoint NakedPOC { get; private set; }
    public DevelopPoint NakedMinVolume { get; private set; }

    /// <summary> The last profile is not finished: it has no naked points. </summary>
    public bool IsLast
    {
      get { return m_is_last; }
      set
      {
        // calc_naked runs only when the flag really changes.
        if (m_is_last == value)
          return;
        m_is_last = value;
        calc_naked ();
      }
    }

    public Price CreatePrice (double value)
    {
      return new Price (value, m_ctx.PriceCtx);
    }

    public bool Need2Draw (uint begin, uint end)
    {
      // Last-class profiles are always drawn; others when their bar range overlaps [begin, end],
      // ends included: 10..20 against 18..30 overlaps.
      return RequestClass.Last == m_request.Class || m_request.FromBarNumber <= end && m_request.ToBarNumber >= begin;
    }

    public void Accept (ILevel _lev)
    {
      ILevel level;
      // The first level at a price stays in the map, and later ones at that price are added into
      // it.
      if (m_levels.TryGetValue (_lev.Price, out level))
        level.Aggregate (_lev);
      else
        m_levels.Add (_lev.Price, _lev);
    }

    /// <summary> Builds the levels from the bars; develop points after each chart bar. </summary>
    public void Build (ICollection<BarPriceLevels> bars)
    {
      // The bars are copied before m_bar_data is cleared, because ReBuild passes m_bar_data itself
      // and would otherwise build from an empty list.
      var data = bars.ToArray ();
      m_bar_data.Clear ();
      m_bar_data.AddRange (data);
      m_levels.Clear ();
      m_tpo = m_va = new ILevel[0];
      foreach (var list in new[] { DevelopUPVA, DevelopDownVA, DevelopPOC, DevelopMinVolume, DevelopMinDelta, DevelopMaxDelta })
        list.Clear ();
      for (int i = 0; i < data.Length; ++i)
      {
        m_ctx.CreateLevels (data[i], this);
        // calc runs after the final bar and, when developing points are needed, also wherever the
        // chart bar changes: indexes 5, 5, 6 give calls after the second and third bar.
        if (i + 1 == data.Length || m_ctx.Settings.NeedCalcDevelop && data[i + 1].Index != data[i].Index)
          calc (data[i]);
      }
      if (0 < data.Length)
        extend (data[data.Length - 1]);
      calc_naked ();
    }

    public void NewTick (BarPriceLevels _increment, BarPriceLevels fullBar)
    {
      int n = m_bar_data.Count;
      // The same bar again has the last stored Time and more volume than its increment, so it
      // replaces the stored bar; anything else is appended.
      bool same = 0 < n && m_bar_data[n - 1].Time == fullBar.Time && _increment.Bar.TotalVolume < fullBar.Bar.TotalVolume;
      if (same)
        m_bar_data[n - 1] = fullBar;
      else
        m_bar_data.Add (fullBar);
      extend (fullBar);
      // A Time level counts one per row for each bar, so adding the same bar's rows again would
      // count them twice; the whole profile is rebuilt instead.
      if (same && ProfileType.Time == m_ctx.Settings.ProfType)
      {
        Build (m_bar_data);
        return;
      }
      // For the same bar only the increment is new to the levels; a new bar adds all of its
      // levels.
      m_ctx.CreateLevels (same ? _increment : fullBar, this);
      calc (fullBar);
    }

    public void NewBar (BarPriceLevels _new_bar, BarPriceLevels _prev_bar)
    {
      // The increment equals the full bar, so NewTick's volume test fails and the bar is appended.
      NewTick (_new_bar, _new_bar);
    }

    public virtual void Update (DataRequest request)
    {
      m_request = request;
    }

    public void ReBuild ()
    {
      Build (m_bar_data);
    }

    /// <summary> An open-ended request grows with the bars it is given. </summary>
    void extend (BarPriceLevels bar)
    {
      // The end moves only for a bar past it, and only if the end is open or the request is not
      // SingleFromTo.
      if (bar.Index > m_request.ToBarNumber && (m_request.To.Opened || RequestClass.SingleFromTo != m_request.Class))
        m_request.SetEnd (bar);
    }

    void calc (BarPriceLevels bar)
    {
      m_tpo = m_levels.Values.ToArray ();
      if (0 == m_tpo.Length)
        return;
      TotalValue = m_tpo.Sum (l => l.Value);
      // On equal values Aggregate keeps the earlier, lower-priced level.
      POC = m_tpo.Aggregate ((a, b) => b.Value > a.Value ? b : a);
      MinVolume = m_tpo.Aggregate ((a, b) => b.Value < a.Value ? b : a);
      MinDelta = m_tpo.Aggregate ((a, b) => b.ValueDelta < a.ValueDelta ? b : a);
      MaxDelta = m_tpo.Aggregate ((a, b) => b.ValueDelta > a.ValueDelta ? b : a);

      int lo = Array.IndexOf (m_tpo, POC), hi = lo;
      decimal va = POC.Value, limit = TotalValue * (decimal)m_ctx.Settings.VASizePcntD;
      // Starting at the POC, the area takes the larger neighbor one level at a time (the upper one
      // on a tie, -1 for a missing side). For values [2, 5, 9, 4, 1] and a limit of 14.7, it
      // starts at 9, adds 5, then 4, and stops at 18 with levels 1..3.
      while (va < limit && (0 < lo || hi + 1 < m_tpo.Length))
      {
        decimal up = hi + 1 < m_tpo.Length ? m_tpo[hi + 1].Value : -1, down = 0 < lo ? m_tpo[lo - 1].Value : -1;
        va += up >= down ? m_tpo[++hi].Value : m_tpo[--lo].Value;
      }
      m_va = m_tpo.Skip (lo).Take (hi - lo + 1).ToArray ();
      VAVolume = va;
      BelowVAVolume = m_tpo.Take (lo).Sum (l => l.Value);
      // In that example Below is 2 and Above is 21 - 18 - 2 = 1.
      AboveVAVolume = TotalValue - va - BelowVAVolume;
      Open = CreatePrice (m_bar_data[0].Bar.Open);
      Close = CreatePrice (bar.Bar.Close);

      if (!m_ctx.Settings.NeedCalcDevelop)
        return;
      develop (DevelopPOC, POC, bar);
      // Because of the price order, the area's last level is its top and its first level its
      // bottom.
      develop (DevelopUPVA, m_va[m_va.Length - 1], bar);
      develop (DevelopDownVA, m_va[0], bar);
      develop (DevelopMinVolume, MinVolume, bar);
      develop (DevelopMinDelta, MinDelta, bar);
      develop (DevelopMaxDelta, MaxDelta, bar);
    }

    static void develop (List<DevelopPoint> list, ILevel level, BarPriceLevels bar)
    {
      var pt = new DevelopPoint (level.Price, bar);
      // A point for the same chart bar replaces the last one, so each list holds one point per
      // bar.
      if (0 < list.Count && list[list.Count - 1].BarInfo.BarNumber == bar.Index)
        list[list.Count - 1] = pt;
      else
        list.Add (pt);
    }

    /// <summary> Naked points of a finished profile start open at its last bar. </summary>
    void calc_naked ()
    {
      // The points are cleared first, so an unfinished profile keeps none.
      NakedPOC = NakedUpVA = NakedDownVA = NakedMinVolume = null;
      // A profile is finished when it is not last, or when it is last with a closed SingleFromTo
      // request.
      bool finished = !IsLast || RequestClass.SingleFromTo == m_request.Class && !m_request.To.Opened;
      if (!HaveData || !finished || !m_ctx.Settings.NeedCalcExtended)
        return;
      // Each naked point starts open at the last stored bar; RegisterExtendedPt then checks it
      // against the later chart bars.
      var end = new DataRequest.Bound (m_bar_data[m_bar_data.Count - 1]) { Opened = true };
      m_ctx.RegisterExtendedPt (NakedPOC = new DevelopPoint (POC.Price, end));
      m_ctx.RegisterExtendedPt (NakedUpVA = new DevelopPoint (m_va[m_va.Length - 1].Price, end));
      m_ctx.RegisterExtendedPt (NakedDownVA = new DevelopPoint (m_va[0].Price, end));
      m_ctx.RegisterExtendedPt (NakedMinVolume = new DevelopPoint (MinVolume.Price, end));
    }
  }
}
