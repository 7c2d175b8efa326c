/*
 * Wraps a DrawContext with helpers for drawing one profile at a time. Bar spacing is measured from
 * the environment's bar-index-to-X mapping, and each drawn profile's screen area is recorded in
 * the shared geometry. Two per-price rectangle caches let rows at the same price line up across
 * bars. Callers clear the caches with PrepareDrawNewOneProfile before each profile, then correct
 * each row through CorrectDrawRCImpl and CorrectDrawMaxRCImpl. The implicit conversion lets an
 * instance be passed wherever a DrawContext is expected.
 */
using PowerLanguage;
using System.Collections.Generic;
using ChartingPlugin.Profile;
using System.Drawing;
using System;
using System.Collections.Concurrent;
using ChartingPlugin.Settings;

namespace ChartingPlugin.Draw
{
    class DrawContextEx
    {
        private readonly DrawContext m_ctx;
        private readonly ProfileS_Geometry m_geometry;
        private readonly Point m_last_mouse_pos;
        private readonly ConcurrentDictionary<Price, Rectangle> m_draw_rcs = new ConcurrentDictionary<Price, Rectangle>();
        private readonly ConcurrentDictionary<Price, Rectangle> m_draw_max_rcs = new ConcurrentDictionary<Price, Rectangle>();
        private double? m_bar_space = null;

        public bool IsSelected { get; set; }
        public byte SelectedAlpha { get; set; }
        public long m_last_zoomPrice { get; set; }
        public float m_last_chartHeight { get; set; }
        public double m_last_zoomMinHeight { get; set; }

        public Point LastMousePos { get { return m_last_mouse_pos; } }
        public DrawContext Ctx { get { return m_ctx; } }
        public VolumeProfileSettings Settings { get; private set; }

        /// <summary>
        /// Full opacity (255) while selected, otherwise whatever SelectedAlpha holds.
        /// </summary>
        public byte Alpha
        {
            // http://en.wikipedia.org/wiki/Transparency_%28graphic%29
            get { return IsSelected ? (byte)255 : SelectedAlpha; }
        }

        public double BarSpace
        {
            // The value is recomputed on every read and the cached field is overwritten each time,
            // so it never returns an earlier result.
            get 
            {
                m_bar_space = getBarSpace();
                return m_bar_space.Value;
            }
        }

        public int TotalBarsCount { get { return (int)Ctx.Environment.Bars.Count; } }

        /// <summary>
        /// Takes the smallest gap among the last bar, the second-to-last bar and bar 1, so the
        /// narrowest of the checked spacings wins. With at most one bar, the last-index gap is
        /// returned on its own.
        /// </summary>
        private int getBarSpace()
        {
            IDrawSymbolBars bars = Ctx.Environment.Bars;
            int res = getBarSpace(bars.Count - 1);
            if(bars.Count <= 1)
            return res;

            return Math.Min(Math.Min(res, getBarSpace(bars.Count - 2)), getBarSpace(1));
        }
        /// <summary>
        /// Negative indexes map to bar 0, and indexes at or past the last bar map to the last bar's
        /// gap. Otherwise it returns the smaller of the gaps on the left and right of the bar: with
        /// X positions 10, 18 and 30, index 1 gives min(8, 12) = 8.
        /// </summary>
        public int MinBarSpaceFor(int _idx)
        {
            if (_idx < 0)
            {
                return getBarSpace(0);
            }
            else
            {
                IDrawSymbolBars bars = Ctx.Environment.Bars;
                uint next = (uint)_idx + 1;
                return bars.Count <= next ? getBarSpace(bars.Count - 1) : Math.Min(getBarSpace((uint)_idx), getBarSpace(next));
            }
        }

        /// <summary>
        /// The gap is the X of this bar minus the X of the previous bar. For index 0 the raw X is
        /// returned: with X positions 10 and 18, index 1 gives 8 and index 0 gives 10.
        /// </summary>
        private int getBarSpace(uint _idx)
        {
            IDrawDataEnviroment env = Ctx.Environment;
            int current = env.BarIndex2PointX(_idx);
            return (_idx > 0) ? current - env.BarIndex2PointX(_idx - 1) : current;
        }

        /// <summary>
        /// Clamps the index into the loaded bars and returns the gap to the previous bar, unlike
        /// MinBarSpaceFor, which also looks at the next bar.
        /// </summary>
        public int BarSpaceFor(int _idx)
        {
            if (_idx < 0)
            {
                return getBarSpace(0);
            }
            else
            {
                IDrawSymbolBars bars = Ctx.Environment.Bars;
                return (uint)_idx >= bars.Count ? getBarSpace(bars.Count - 1) : getBarSpace((uint)_idx);
            }
        }

        public DrawContextEx(DrawContext mCtx, ProfileS_Geometry _geom, Point lastMousePos, bool isSelected, VolumeProfileSettings settings)
        { 
            m_ctx = mCtx;
            m_geometry = _geom;
            m_last_mouse_pos = lastMousePos;
            Settings = settings;
            IsSelected = isSelected;
        }

        /// <summary>
        /// Replaces any earlier geometry entry for the same profile and stores the new record on
        /// the profile.
        /// </summary>
        public void AddPofileArea(IProfile _prof, Rectangle _area)
        {
            _prof.LastDrawGeom = m_geometry.AddArea(_prof, _area);
        }

        public static implicit operator DrawContext(DrawContextEx _this)
        {
            return _this.Ctx;
        }

        public void PrepareDrawNewOneProfile()
        {
            m_draw_rcs.Clear();
            m_draw_max_rcs.Clear();
        }

        /// <summary>
        /// The first rectangle seen at a price is stored. A later, different rectangle at that
        /// price takes the stored Y and Height so the rows align vertically, and the stored entry
        /// grows to the union. The compare-and-swap update is dropped if another thread changed the
        /// entry in between.
        /// </summary>
        public void CorrectDrawRCImpl(Price _p, ref Rectangle _rc, int _inc = 0)
        {
            Rectangle currBarRect;
            if (m_draw_rcs.TryGetValue(_p, out currBarRect))
            {
                if (!_rc.Equals(currBarRect))
                {
                    _rc.Y = currBarRect.Y;
                    _rc.Height = currBarRect.Height;

                    m_draw_rcs.TryUpdate(_p, Rectangle.Union(currBarRect, _rc), currBarRect);
                }
            }
            else
            {
                m_draw_rcs.TryAdd(_p, _rc);
            }

            // Snaps the rectangle to its neighbours without writing the result back to the cache.
            // The top moves to the bottom of the price+1 rectangle minus _inc, and the bottom to
            // the top of the price-1 rectangle minus _inc. Example: a neighbour bottom at 100, a
            // neighbour top at 120 and _inc 1 give Y 99 and Height 20.
            if (_inc != 0)
            {
                Rectangle prevBarRect, nextBarRect;

                if (m_draw_rcs.TryGetValue(_p + 1, out nextBarRect))
                {
                    _rc.Y -= (_rc.Y - (nextBarRect.Y + nextBarRect.Height)) + _inc;
                }

                if (m_draw_rcs.TryGetValue(_p - 1, out prevBarRect))
                {
                    _rc.Height += (prevBarRect.Y - (_rc.Y + _rc.Height)) - _inc;
                }
            }
        }

        /// <summary>
        /// Returns Rectangle.Empty when nothing is stored for the price yet.
        /// </summary>
        public Rectangle GetDrawMaxRCImpl(Price _p)
        {
            Rectangle rc;
            return m_draw_max_rcs.TryGetValue(_p, out rc) ? rc : Rectangle.Empty;
        }

        /// <summary>
        /// The stored rectangle grows to the union only when the new one is taller or wider;
        /// otherwise it is left as it is.
        /// </summary>
        public void CorrectDrawMaxRCImpl(Price _p, Rectangle _rc)
        {
            Rectangle currBarRect;
            if (m_draw_max_rcs.TryGetValue(_p, out currBarRect))
            {
                if (currBarRect.Height < _rc.Height || currBarRect.Width < _rc.Width)
                {
                    m_draw_max_rcs.TryUpdate(_p, Rectangle.Union(currBarRect, _rc), currBarRect);
                }
            }
            else
            {
                m_draw_max_rcs.TryAdd(_p, _rc);
            }
        }
    }
}
