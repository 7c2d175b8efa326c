/*
 * Draws one volume profile onto a chart with GDI+: level bars, value area, POC and minimum-volume
 * levels, an open/close bar, the price range, text labels, developing and extended lines, a "no
 * data" message, and a selection highlight with info text. prepare_draw (or prepare_draw_selected
 * for the selection pass) sets the shared horizontal span fields that every helper reads, so it
 * must run before them in each pass. Each level's pixel height comes from converting its price and
 * the next price step to Y through the chart environment. Right alignment is produced by mirroring
 * rectangles inside the span from m_X_from to m_X_to. Per-price rectangles and cached zoom data
 * are passed back into the DrawContextEx as drawing proceeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using ChartingPlugin.Profile;
using PowerLanguage;
using System.Drawing.Drawing2D;
using ChartingPlugin.Settings;

namespace ChartingPlugin.Draw
{
    /// <summary>
    /// Abstract base for profile drawers. The geometry fields below are overwritten by each prepare
    /// call, so drawing calls for different profiles on one instance must not interleave.
    /// </summary>
    abstract class VolumeProfileDrawerBase : IProfileDrawer
    {
        protected static readonly StyleComparer _styleComparer = new StyleComparer();

        /// <summary>
        /// Supplies alignment, bar width calculation, string format, and the argument used to build
        /// every pen and brush.
        /// </summary>
        protected VolumeProfileSettings m_main_sett;
        /// <summary>
        /// m_X_from is the base X of the bars. m_X_from_Dev is the start X for developing and
        /// extended lines; it differs from m_X_from only for RequestClass.Last. m_X_to is the far
        /// edge of the span, and m_Width_from_to is the full bar width from CalcWidth. Set by
        /// prepare_draw or prepare_draw_selected.
        /// </summary>
        protected float m_X_from, m_X_from_Dev, m_X_to, m_Width_from_to;

        /// <summary>
        /// Stored once in IProfile.DrawContext by draw_no_data. It records when it was created and
        /// fades the "no data" text from half opacity to transparent over 30 seconds.
        /// </summary>
        internal class ProfileDrawContext
        {
            /// <summary>
            /// 127.5, half of full opacity.
            /// </summary>
            const double StartAlpha = 255d / 2;
            static readonly double s_whole_life_period_ms = TimeSpan.FromSeconds(30).TotalMilliseconds;

            /// <summary>
            /// True only while the fade is still running, that is, during the first 30 seconds
            /// after construction.
            /// </summary>
            public Boolean WillBeVissible
            {
                get 
                {
                    return 0 < Alpha;
                }
            }
            /// <summary>
            /// Returns a new brush on each access, so the caller must dispose it; draw_no_data does
            /// so with using.
            /// </summary>
            public Brush NoDataBrush
            {
                get
                {
                    return new SolidBrush(Color.FromArgb((int)Alpha, Color.Gray));
                }
            }

            /// <summary>
            /// Alpha falls linearly with age. For example, 15 000 ms after creation it is 127.5 *
            /// (30000 - 15000) / 30000 = 63.75, which NoDataBrush truncates to 63. Past 30 s it
            /// stays 0.
            /// </summary>
            double Alpha
            {
                get 
                {
                    double span = (DateTime.Now - m_birthday).TotalMilliseconds;

                    double alpha = StartAlpha;

                    if (span > s_whole_life_period_ms)
                        alpha = 0;
                    else
                        alpha *= (s_whole_life_period_ms - span) / s_whole_life_period_ms;

                    return alpha;
                }
            }

            /// <summary>
            /// Set when the object is constructed, so the fade starts from the first draw_no_data
            /// call for the profile.
            /// </summary>
            private readonly DateTime m_birthday = DateTime.Now;
        }

        #region Draw

        public abstract void Draw(DrawContextEx ctx, IProfile _prof);

        /// <summary>
        /// Rounds X, Y, width and height each to the nearest integer.
        /// </summary>
        internal static Rectangle RoundRect(RectangleF _rc)
        {
            return Rectangle.Round(_rc);
        }

        /// <summary>
        /// Labels either the POC only or every TPO level. The font is either the context's
        /// status-line font or one fitted to a level's pixel height, scaled by the text height
        /// setting and sized for the longest label. Only a fitted font is disposed here, since the
        /// status-line font belongs to the context.
        /// </summary>
        void draw_text(DrawContextEx ctx, IProfile profile, BaseVisualSettingsExt _sett, RectSettings _vol_sett)
        {
            TextSettings sett = _sett.DisplayText;

            if (!sett.Visible)
                return;

            ILevel[] levels = null;
            Font f = null;

            switch (sett.Style)
            {
                case TextStyle.POC: levels = new ILevel[] { profile.POC }; break;
                default:            levels = profile.TPO.ToArray(); break;
            }

            // Fits the font to a rectangle as wide as the bar and as tall as the smallest price
            // step times the text percentage.
            if (!sett.IsDefaultHeight)
            {
                f = calc_rect_font(
                    ctx.Ctx.graphics, 
                    calc_rc_for_text(ctx, profile, _vol_sett, sett), 
                    max_levels_text(levels, sett, ctx.Settings), 
                    m_main_sett.StringAlgnFormat);

                // A fitted font under 6 points would be unreadable, so nothing is drawn for this
                // profile.
                if (f.Size < 6)
                {
                    f.Dispose();
                    return;
                }
            }
            else
            {
                f = ctx.Ctx.StatusLineFont;
            }

            // For the last profile with left alignment, labels may widen past the bar to their
            // full measured width.
            draw_levels_text(ctx, levels, sett, _vol_sett, f, profile.IsLast && ctx.Settings.Aligment == EAlignment.Left);

            if (!sett.IsDefaultHeight)
                f.Dispose();
        }

        /// <summary>
        /// Returns the smallest positive pixel distance between neighbouring price steps near the
        /// chart top, scaled by HeightPcntD. The value is cached in ctx and recomputed only when
        /// the chart height changes or the top-to-bottom price span moves by more than one unit.
        /// </summary>
        double calc_rc_Height(DrawContextEx ctx, IProfile profile, RectSettings _vol_sett)
        {
            // Uses the POC's X only to convert the chart's top (y = 0) and bottom (y =
            // FullRect.Height) back into prices.
            PointF priceDel_1 = ctx.Ctx.Environment.ChartPoint2Point(new ChartPoint( profile.POC.Price.Dbl));
            Price next_price = profile.CreatePrice(ctx.Ctx.Environment.Point2ChartPoint(new PointF(priceDel_1.X, 0)).Price);
            Price last_price = profile.CreatePrice(ctx.Ctx.Environment.Point2ChartPoint(new PointF(priceDel_1.X, ctx.Ctx.FullRect.Height)).Price);

            // Difference between the integer forms of the top and bottom prices, used as the zoom
            // key.
            long zoom = next_price.Int - last_price.Int;

            // Tolerance is ±1. For example, with a cached 200, a zoom of 201 reuses the cache,
            // while 202 or a new chart height triggers recalculation.
            if (ctx.m_last_zoomPrice - 1 > zoom || ctx.m_last_zoomPrice + 1 < zoom || ctx.m_last_chartHeight != ctx.Ctx.FullRect.Height)
            {
                ctx.m_last_chartHeight = ctx.Ctx.FullRect.Height;
                ctx.m_last_zoomPrice = zoom;

                Double dt = Double.NaN;

                var pf = ctx.Ctx.Environment.ChartPoint2Point(new ChartPoint(next_price.Dbl));
                float pnt_1 = pf.Y, first = pnt_1;

                // Samples five steps above and below the top price. pnt_1 - pnt_2 is the pixel gap
                // between consecutive higher prices, and last - first is the gap between
                // consecutive lower ones. The i = 0 pass yields zero gaps, which the > 0 checks
                // skip.
                for (int i = 0; i < 5; ++i)
                {
                    pf = ctx.Ctx.Environment.ChartPoint2Point(new ChartPoint((next_price + i).Dbl));
                    float pnt_2 = pf.Y;
                    float last = ctx.Ctx.Environment.ChartPoint2Point(new ChartPoint((next_price - i).Dbl)).Y;
                    float delt_1 = pnt_1 - pnt_2;
                    float delt_2 = last - first;

                    if (delt_1 > 0)
                        if (Double.IsNaN(dt) || dt > delt_1) dt = delt_1;
                    if (delt_2 > 0)
                        if (Double.IsNaN(dt) || dt > delt_2) dt = delt_2;

                    pnt_1 = pnt_2;
                    first = last;
                }

                // NaN means no positive gap was found, for example when adjacent steps land on the
                // same pixel, so the height becomes 0.
                if (Double.IsNaN(dt))
                    dt = 0;
                else
                    dt *= _vol_sett.HeightPcntD;


                ctx.m_last_zoomMinHeight = dt;
            }

            return ctx.m_last_zoomMinHeight;
        }

        /// <summary>
        /// Only the size matters here, because the rectangle is used for font fitting. Truncate
        /// drops the fractional parts of the width and height.
        /// </summary>
        Rectangle calc_rc_for_text(DrawContextEx ctx, IProfile profile, RectSettings _vol_sett, TextSettings sett)
        {
            double rcHeight = calc_rc_Height(ctx, profile, _vol_sett); // get minimal distance (height) between profile prices

            if (!sett.IsDefaultHeight)
                rcHeight = rcHeight * sett.HeightPcntD;

            RectangleF rc = new RectangleF(0, 0, m_Width_from_to, (float)rcHeight);

            return Rectangle.Truncate(rc);
        }

        /// <summary>
        /// Returns the longest label; on ties the first one wins. The trailing space adds a margin
        /// when fitting. Empty input gives a single space.
        /// </summary>
        string max_levels_text(IEnumerable<ILevel> _data, TextSettings txt_sett, VolumeProfileSettings settings)
        {
            String max = String.Empty;

            foreach (ILevel lv in _data)
            {
                String val = lv.ValueAsString(txt_sett.Style, settings);

                if (val.Length > max.Length)
                    max = val;
            }

            return max + " ";
        }

        /// <summary>
        /// Skips levels outside the visible price window, which is widened by one price step at
        /// each end. Each label rectangle is centred on its level's Y, with a height of one price
        /// step times HeightPcntD.
        /// </summary>
        void draw_levels_text(DrawContextEx ctx, ILevel[] _data, TextSettings txt_sett, RectSettings sett, Font _f, bool isOpened)
        {
            if (_data.Length == 0) return;

            IDrawDataEnviroment env = ctx.Ctx.Environment;

            var real = ctx.Ctx.DrawRect;
            real.Inflate(1, 1);

            // GetNewPrice converts the chart price at 1 px above the top and 1 px below the bottom
            // into the levels' price type. Then +1 and -1 add one step of margin.
            var max_price = (_data.First().Price.GetNewPrice(env.Point2ChartPoint(new PointF(0, -1)).Price)) + 1;
            var min_price = (_data.First().Price.GetNewPrice(env.Point2ChartPoint(new PointF(0, real.Height + 1)).Price)) - 1;

            var fstPrice = env.ChartPoint2Point(new ChartPoint(min_price.Dbl));
            var zeroPrice = env.ChartPoint2Point(new ChartPoint((min_price + 1).Dbl));
            // Pixel height of one price step, at least 1. For example, a 7.4 px step with
            // HeightPcntD of 0.5 gives 3.7, rounded to a height of 4 and a centre offset of 2.
            var delt = Math.Max(1, (float)Math.Round(fstPrice.Y - zeroPrice.Y, MidpointRounding.ToEven));
            var height = (float)Math.Round(delt * sett.HeightPcntD, MidpointRounding.ToEven);
            var cntTransfer = height / 2;

            fstPrice.X = m_X_from;

            var gr = ctx.Ctx.graphics;
            var frmt = m_main_sett.StringAlgnFormat;

            foreach (var lv in _data)
            {
                if (lv.Price.Dbl > max_price.Dbl || lv.Price.Dbl < min_price.Dbl)
                {
                    continue;
                }

                var posY = env.ChartPoint2Point(
                           new ChartPoint(lv.Price.Dbl)).Y - cntTransfer;

                var rc = RoundRect(apply_alligment(
                          new RectangleF(fstPrice.X, posY, m_Width_from_to, height)));

                // At 100 % height, lets the context adjust the rectangle for this price.
                if (sett.HeightIs100Pcnt)
                    ctx.CorrectDrawRCImpl(lv.Price, ref rc);


                string text = lv.ValueAsString(txt_sett.Style, ctx.Settings);

                // Widens the rectangle to the measured text so the label is not clipped.
                if (isOpened)
                {
                    var sz = gr.MeasureString(text, _f);
                    var width = (int)sz.Width;

                    if (rc.Width < width)
                        rc.Width = width;
                }

                gr.DrawString(text, _f,
                   txt_sett.Brush(m_main_sett),
                   rc, frmt);
            }
        }

        /// <summary>
        /// Starts from a 1-point clone and scales the size by the fit ratio until the text
        /// overflows the rectangle, then returns the last size that fit. For example, if the width
        /// ratio is 10 and the height ratio is 20, the next try is size 10. If even size 1
        /// overflows, the 1-point clone is returned. The caller owns the returned font.
        /// </summary>
        internal static Font calc_rect_font(Graphics _gr, RectangleF rc, string text, StringFormat _str_f)
        {
            SizeF sz = rc.Size;

            int font_sz = 1;

            Font f = (Font)s_text_initial_font.Clone(), fit = f;

            while (true)
            {
                SizeF neededSize = _gr.MeasureString(text, f, Int32.MaxValue, _str_f);

                // The current candidate no longer fits, so the previous one (fit) is the answer.
                if (sz.Height < neededSize.Height || sz.Width < neededSize.Width) break;

                // Disposes the earlier fitting font before replacing it, unless it is the same
                // object.
                if (fit != f) fit.Dispose();
                fit = f;

                float mplr = Math.Min(sz.Height / neededSize.Height, sz.Width / neededSize.Width);

                int lSize = (int)Math.Round(font_sz * mplr);

                // Forces the size to grow by at least 1 point each pass, so the loop always ends.
                if (lSize <= font_sz)
                    lSize = font_sz + 1;

                font_sz = lSize;

                f = new Font(f.FontFamily, font_sz);
            }

            // Disposes the oversized candidate that ended the loop.
            if (fit != f) f.Dispose();
            return fit;
        }

        /// <summary>
        /// Draws the centred, fading "no data" text over the full chart height between m_X_from and
        /// m_X_to.
        /// </summary>
        protected void draw_no_data(DrawContext context, IProfile profile)
        {
            var gr = context.graphics;

            float left = m_X_from, top = 0, right = m_X_to;

            RectangleF rc;

            rc = RectangleF.FromLTRB(left, top, right, context.FullRect.Height);

            var ctx = profile.DrawContext as ProfileDrawContext;

            // Reuses an existing context so the fade keeps counting from the first time it was
            // attached.
            if (null == ctx)
                profile.DrawContext = ctx = new ProfileDrawContext();

            using (Font fnt = calc_rect_font(gr, rc, "Volume Profile:\nNo data", s_str_format))
            using (Brush brush = ctx.NoDataBrush)
                gr.DrawString("Volume Profile:\nNo data", fnt, brush, rc, s_str_format);
        }

        internal static readonly StringFormat s_str_format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        /// <summary>
        /// Shared 1-point seed font. calc_rect_font clones it, so this instance itself is never
        /// disposed.
        /// </summary>
        private static readonly Font s_text_initial_font = new Font(SystemFonts.DefaultFont.FontFamily, 1);

        /// <summary>
        /// Paints in order, so later elements cover earlier ones: outlines, open/close bar, price
        /// range, text, developing lines, then extended lines. SelectedAlpha keeps the highest
        /// value computed for any profile in the pass.
        /// </summary>
        protected void draw_final(DrawContextEx _ctx, IProfile _prof, RectSettings _txt, BaseVisualSettingsExt _settings)
        {
            draw_outline(_ctx, _prof, _settings);

            draw_UpDownOC(_ctx, _prof, _settings);

            draw_price_range(_ctx, _prof, _settings, _settings.PriceRange);

            draw_text(_ctx, _prof, _settings, _txt);

            draw_develop(_ctx, _prof, _settings);
            draw_extended(_ctx, _prof, _settings);

            _ctx.SelectedAlpha = Math.Max(_ctx.SelectedAlpha, calc_selected_alpha(_ctx, _prof));
        }

        /// <summary>
        /// Draws the naked POC, the minimum-volume line and both value area edges as horizontal
        /// lines; both VA edges use ExtendedVA.
        /// </summary>
        void draw_extended(DrawContextEx ctx, IProfile profile, BaseVisualSettingsExt _settings)
        {
            if (!_settings.NeedCalcExtended)
                return;

            draw_extended_line(ctx, profile.NakedPOC, _settings.ExtendedPOC);
            draw_extended_line(ctx, profile.NakedMinVolume, _settings.ExtendedMinVolume);
            draw_extended_line(ctx, profile.NakedDownVA, _settings.ExtendedVA);
            draw_extended_line(ctx, profile.NakedUpVA, _settings.ExtendedVA);
        }

        /// <summary>
        /// Draws a horizontal line from m_X_from_Dev to the point's X at its price Y. For an opened
        /// point with the VisibleWithLabel style, it adds the price right-aligned to the chart edge
        /// just above the line. The extra "0" when measuring pads the label by one character.
        /// </summary>
        void draw_extended_line(DrawContextEx ctx, DevelopPoint extended, LineSettings _sett)
        {
            if (null == extended || !_sett.Visible)
                return;

            var np = dev2point(extended, ctx, true);
            var other = new PointF(m_X_from_Dev, np.Y);

            Graphics gr = ctx.Ctx.graphics;

            gr.DrawLine(_sett.Pen(m_main_sett), other, np);

            if (extended.IsOpened && Style.VisibleWithLabel == _sett.Style)
            {
                String txt = extended.Price.ToString();

                Size sz = Size.Round(gr.MeasureString(txt + "0", s_draw_info_font));

                int posY = (int)Math.Round(ctx.Ctx.Environment.ChartPoint2Point(
                    new ChartPoint(extended.Price.Dbl)).Y - sz.Height, MidpointRounding.ToEven);

                Rectangle rc = RoundRect(
                    new RectangleF(ctx.Ctx.FullRect.Right - sz.Width, posY, sz.Width, sz.Height));

                gr.DrawString(txt, s_draw_info_font, _sett.Brush(ctx.Settings), rc);
            }
        }

        void draw_develop(DrawContextEx ctx, IProfile profile, BaseVisualSettingsExt _settings)
        {
            if (!_settings.NeedCalcDevelop)
                return;

            draw_develop_line(ctx, profile.DevelopUPVA, _settings.DevelopVA, profile);
            draw_develop_line(ctx, profile.DevelopDownVA, _settings.DevelopVA, profile);
            draw_develop_line(ctx, profile.DevelopPOC, _settings.DevelopPOC, profile);
            draw_develop_line(ctx, profile.DevelopMinVolume, _settings.DevelopMinVolume, profile);
            
            // Delta developing lines are drawn only when the settings are
            // AvailableDeltaVolumeVisualSettings.
            var dsett = _settings as AvailableDeltaVolumeVisualSettings;

            if (null != dsett)
            {
                draw_develop_line(ctx, profile.DevelopMinDelta, dsett.DevelopMinDelta, profile);
                draw_develop_line(ctx, profile.DevelopMaxDelta, dsett.DevelopMaxDelta, profile);
            }
        }

        /// <summary>
        /// Returns whether the span from p1.X to p2.X overlaps 0 to width, and clamps the ends into
        /// that range only when it does. It expects p1.X ≤ p2.X. For example, with width 800, p1.X
        /// = -20 and p2.X = 50, p1 becomes X = 0 and the result is true.
        /// </summary>
        Boolean CheckDrawXToRect(float width, ref PointF p1, ref PointF p2)
        {
            bool havedeal = (p2.X >= 0 && p1.X <= width);

            if (havedeal)
            {
                if (p1.X < 0) p1 = new PointF(0, p1.Y);
                if (p2.X > width) p2 = new PointF(width, p2.Y);
            }

            return havedeal;
        }

        /// <summary>
        /// Draws a stepped line through the developing points. Each horizontal run ends at the X of
        /// the point where the price changes. Point style draws each run separately, and only if
        /// its Y lies within one pen width of the draw rectangle. Other styles collect the run
        /// endpoints and draw one polyline, which also draws the vertical joins.
        /// </summary>
        void draw_develop_line(DrawContextEx ctx, IList<DevelopPoint> pts, LineSettings sett, IProfile profile)
        {
            if (0 == pts.Count || !sett.Visible)
                return;

            var lines = new List<PointF>();

            // Holds the previous point's price for change detection.
            var most_last = pts.First().Price;

            var np = dev2point(pts.First(), ctx);

            var rect = ctx.Ctx.DrawRect;

            var pen = sett.Pen(m_main_sett);

            var pen_delt = pen.Width;

            // Vertical bounds for Point style: one pen width above the top to one pen width below
            // the bottom.
            var a = -pen_delt;
            var b = pen_delt + rect.Bottom;

            // The first run starts at m_X_from_Dev, at the first point's Y.
            var newPT = new PointF(m_X_from_Dev, np.Y);
            var otherPT = newPT;

            bool draw = false;

            // count from 1
            for (int i = 1; i < pts.Count; ++i)
            {
                var lev = pts[i];

                Price price = lev.Price;

                np = dev2point(lev, ctx, false);

                // Example: prices 100 at X 10, 100 at X 20, then 101 at X 30. The second point
                // only extends otherPT. The third closes the run from m_X_from_Dev to X 30 at the
                // Y of 100, then starts a new run at (30, Y of 101).
                if (price != most_last && newPT.Y != np.Y)
                {
                    draw = true;
                    otherPT = new PointF(np.X, otherPT.Y);

                    if (CheckDrawXToRect(rect.Width, ref newPT, ref otherPT))
                    {
                        if (sett.Style == Style.Point)
                        {
                            if ( otherPT.Y >= a && otherPT.Y <= b )
                                ctx.Ctx.graphics.DrawLine(pen, newPT, otherPT);
                        }
                        else
                        {
                            lines.Add(newPT);
                            lines.Add(otherPT);
                        }
                    }
                    newPT = otherPT = np;
                }
                else
                {
                    draw = false;

                    otherPT = np;
                }

                most_last = price;
            }

            // An unfinished run is drawn here. When the last point itself changed the price, its
            // new run has zero length and is skipped.
            if (!draw)
            {
                if (CheckDrawXToRect(rect.Width, ref newPT, ref otherPT))
                {
                    if (sett.Style == Style.Point)
                    {
                        if (otherPT.Y >= a && otherPT.Y <= b)
                            ctx.Ctx.graphics.DrawLine(pen, newPT, otherPT);
                    }
                    else
                    {
                        lines.Add(newPT);
                        lines.Add(otherPT);
                    }
                }
            }

            // Points are added in pairs, so a non-empty list always has the two points DrawLines
            // needs.
            if (sett.Style != Style.Point && lines.Any())
                ctx.Ctx.graphics.DrawLines(pen, lines.ToArray());
        }

        static PointF dev2point(DevelopPoint input, DrawContextEx ctx)
        {
            return dev2point(input, ctx, false);
        }

        /// <summary>
        /// An opened point is placed at the chart's right edge. Otherwise X comes from
        /// BarIndex2PointX with shift 1 when _last is set, else -1. Y is the price's pixel
        /// position.
        /// </summary>
        static PointF dev2point(DevelopPoint input, DrawContextEx ctx, Boolean _last)
        {
            float posX, posY;

            if (!input.IsOpened)
            {
                posX = ctx.BarIndex2PointX(input.BarInfo, _last ? 1 : -1);
            }
            else
            {
                posX = ctx.Ctx.FullRect.Right;
            }

            posY = ctx.Ctx.Environment.ChartPoint2Point(new ChartPoint(input.Price.Dbl)).Y;

            return new PointF(posX, posY);
        }

        #region draw selected

        void draw_selected(DrawContextEx _ctx, IProfile _prof )
        {
            draw_selection(_prof.LastDrawGeom.Area, _ctx.Alpha, _ctx);
        }

        /// <summary>
        /// Distance beyond which the selection highlight is invisible.
        /// </summary>
        const double X_BOUND = 30;

        /// <summary>
        /// Returns 50 when the mouse is inside the last drawn area and 0 when no area exists.
        /// Outside the area, alpha fades linearly, for example a distance of 12 gives 50 * (30 -
        /// 12) / 30 = 30.
        /// </summary>
        static byte calc_selected_alpha(DrawContextEx _ctx, IProfile _prof)
        {
            byte alpha = 50;

            if (null == _prof.LastDrawGeom)
            {
                alpha = 0;
            }
            else if(!_prof.LastDrawGeom.Area.Contains(_ctx.LastMousePos))
            {
                double dist = _prof.LastDrawGeom.GetDistance(_ctx.LastMousePos);

                if (X_BOUND < dist)
                    alpha = 0;
                else
                    alpha = (byte)(alpha * ((X_BOUND - dist) / X_BOUND));
            }

            return alpha;
        }

        /// <summary>
        /// Returns a square of 2 * pts + 1 pixels centred on the point; pts = 3 gives 7 x 7.
        /// </summary>
        static Rectangle inflate_point(Point pt, int pts)
        {
            Rectangle rc = new Rectangle(pt, new Size(1, 1));

            rc.Inflate(pts, pts);

            return rc;
        }

        /// <summary>
        /// Draws a dash-dot-dot rectangle in the inverted background colour at the given alpha,
        /// clipped to the draw rectangle grown by 1 px. Filled squares mark its four corners.
        /// </summary>
        static void draw_selection(Rectangle _area, byte _apha, DrawContext ctx)
        {
            if (_apha == 0)
                return;

            Color cl = Color.FromArgb(_apha, ctx.BackGround.Invert());

            Pen pn = new Pen(cl, 1);
            
            pn.DashStyle = DashStyle.DashDotDot;

            SolidBrush sb = new SolidBrush(cl);

            RectangleF real = ctx.DrawRect;
            real.Inflate(1, 1);

            // After clipping, an area with no overlap becomes empty.
            _area.Intersect(Rectangle.Round(real));

            ctx.graphics.DrawRectangle(pn, _area);

            Point p1 = _area.Location;
            Point p2 = new Point(_area.Right, _area.Top);
            Point p3 = new Point(_area.Right, _area.Bottom);
            Point p4 = new Point(_area.Left, _area.Bottom);

            // Each call marks its pair's second point, so together the four calls mark all four
            // corners.
            draw_selection_square(ctx, sb, new Pair<Point>(p1, p2));
            draw_selection_square(ctx, sb, new Pair<Point>(p2, p3));
            draw_selection_square(ctx, sb, new Pair<Point>(p3, p4));
            draw_selection_square(ctx, sb, new Pair<Point>(p4, p1));

            pn.Dispose();
            sb.Dispose();
        }

        static void draw_selection_square(DrawContext ctx, Brush brush, Pair<Point> _line)
        {
            ctx.graphics.FillRectangle(brush, inflate_point(_line.Second, 3));
        }

        #endregion

        #endregion

        #region Draw profile

        /// <summary>
        /// Draws a vertical bar from the open price to the close price, centred on m_X_from with
        /// the setting's thickness. Up or down settings are chosen by direction; nothing is drawn
        /// when open equals close.
        /// </summary>
        private void draw_UpDownOC(DrawContext ctx, IProfile profile, BaseVisualSettingsExt _settings)
        {
            Price open = profile.Open;
            Price close = profile.Close;

            if (open == close)
                return;

            LineSettings sett = open < close
                ? _settings.UpOC
                : _settings.DownOC;

            if (!sett.Visible)
                return;

            IDrawDataEnviroment env = ctx.Environment;
            float to;
            float fromy = env.ChartPoint2Point(
                        new ChartPoint(open.Dbl)).Y,
                toy = env.ChartPoint2Point(
                        new ChartPoint(close.Dbl)).Y;

            var thickness = sett.Thickness;

            // Swaps the values so the smaller Y is the top, as FromLTRB needs a positive height.
            if (fromy > toy)
            {
                to = fromy;
                fromy = toy;
                toy = to;
            }

            RectangleF rc = RectangleF.FromLTRB(m_X_from - (thickness / 2f),
                                      fromy,
                                      m_X_from + (thickness / 2f),
                                      toy);

            ctx.graphics.FillRectangle(sett.Brush(m_main_sett), apply_alligment(rc));
        }

        /// <summary>
        /// isMax selects the POC level and settings; otherwise the minimum-volume level is drawn.
        /// </summary>
        protected void draw_POC(DrawContextEx ctx, IProfile profile, BaseVisualSettingsExt _sett, bool isMax)
        {
            draw_levels(ctx, profile,
                         new ILevel[] { isMax ? profile.POC : profile.MinVolume },
                         isMax ? _sett.POC : _sett.MinVolume,
                         DrawKind.Default,
                         _sett);
        }

        private void draw_price_range(DrawContextEx ctx, IProfile profile, BaseVisualSettingsExt _sett, RectSettings _pr_sett)
        {
            draw_levels(ctx, profile,
                         new ILevel[] { profile.TPO.First(), profile.TPO.Last() },
                         _pr_sett,
                         DrawKind.Default,
                         _sett);
        }

        /// <summary>
        /// Default means draw the level body; OutLine and OutLine2 add the two outline styles. The
        /// Plus values include the body, and OutLineAllPlus is 7, meaning all three.
        /// </summary>
        [Flags]
        internal enum DrawKind
        {
            Default = 1, OutLine = 2, OutLine2 = 4,
            OutLinePlus = 1 + OutLine, OutLine2Plus = 1 + OutLine2, OutLineAllPlus = OutLinePlus | OutLine2Plus
        }

        protected void draw_TPO(DrawContextEx ctx, IProfile profile, RectSettings _vol_sett, BaseVisualSettingsExt _sett)
        {
            // Hollow-gram at exactly 100 % height is drawn as joined polygons instead of per-level
            // rectangles.
            if (_vol_sett.Style == Style.HollowGram && 100 == _vol_sett.HeightPcnt)
            {
                draw_TPO_HollowGram(ctx, profile, profile.TPO.ToArray(), _vol_sett);
                return;
            }

            DrawKind drawKind = DrawKind.Default;

            if (_sett.NeedOutLineVolume && _sett.NeedOutLine2Volume)
            {
                drawKind = DrawKind.OutLineAllPlus;
            }
            else if (_sett.NeedOutLineVolume)
            {
                drawKind = DrawKind.OutLinePlus;
            }
            else if (_sett.NeedOutLine2Volume)
            {
                drawKind = DrawKind.OutLine2Plus;
            }

            draw_levels(ctx, profile,
                         profile.TPO.ToArray(),
                         _vol_sett,
                         drawKind,
                         _sett);
        }

        /// <summary>
        /// For each configured outline, frames the rectangle that GetDrawMaxRCImpl returns for the
        /// chosen price. MinMaxDelta frames both delta extremes, and unlisted styles draw nothing.
        /// </summary>
        private void draw_outline(DrawContextEx ctx, IProfile profile, BaseVisualSettingsExt sett)
        {
            foreach (var item in sett.OutLines)
            {
                switch (item.Style)
                {
                    case OutlineStyle.MinMaxDelta:

                        draw_outline(ctx, item, ctx.GetDrawMaxRCImpl(profile.MaxDelta.Price));
                        draw_outline(ctx, item, ctx.GetDrawMaxRCImpl(profile.MinDelta.Price));

                        break;

                    case OutlineStyle.MinDelta:

                        draw_outline(ctx, item, ctx.GetDrawMaxRCImpl(profile.MinDelta.Price));

                        break;

                    case OutlineStyle.MaxDelta:

                        draw_outline(ctx, item, ctx.GetDrawMaxRCImpl(profile.MaxDelta.Price));

                        break;

                    case OutlineStyle.MinVolume:

                        draw_outline(ctx, item, ctx.GetDrawMaxRCImpl(profile.MinVolume.Price));

                        break;

                    case OutlineStyle.POC:

                        draw_outline(ctx, item, ctx.GetDrawMaxRCImpl(profile.POC.Price));

                        break;
                }
            }
        }

        /// <summary>
        /// Builds one outline polygon per run of consecutive prices. Each level adds a step whose
        /// outer X is proportional to value / POC value. A gap, where the next price is above this
        /// price plus one step, closes the polygon and starts a new one. Each polygon starts at the
        /// base edge at the bottom of its first level and returns to the base at the top of its
        /// last.
        /// </summary>
        private void draw_TPO_HollowGram(DrawContextEx ctx, IProfile profile, ILevel[] _data, RectSettings sett)
        {
            if (_data.Length == 0) return;
            if (!sett.Visible) return;

            IDrawDataEnviroment env = ctx.Ctx.Environment;

            decimal basic = profile.POC.Value;

            List<List<Point>> lines = new List<List<Point>>();
            List<Point> curr = new List<Point>();

            lines.Add(curr);

            float prev = 0;
            Price prevPrice = null;
            bool first = true;

            for (int i = 0; i < _data.Length; ++i)
            {
                var lv = _data[i];

                prevPrice = lv.Price + 1;

                // Inside a run, each level's bottom reuses the previous level's top Y, so steps
                // share edges without gaps.
                float y0 = first ? env.ChartPoint2Point(
                   new ChartPoint(lv.Price.Dbl)).Y : prev;

                prev = env.ChartPoint2Point(
                        new ChartPoint(prevPrice.Dbl)).Y;

                var dlt = y0 - prev;

                dlt = Math.Max(1, (float)Math.Round(dlt, MidpointRounding.ToEven));

                var hgh = dlt * sett.HeightPcntD;

                hgh = (float)Math.Round(hgh, MidpointRounding.ToEven);

                var cntTransfer = hgh / 2;
                float yy = y0 - cntTransfer;

                RectangleF r = new RectangleF(m_X_from,
                                            yy,
                                            m_Width_from_to * (float)(lv.Value / basic),
                                            hgh);

                Rectangle rc = RoundRect(apply_alligment(r));

                if (sett.HeightIs100Pcnt)
                    ctx.CorrectDrawRCImpl(lv.Price, ref rc);

                ctx.CorrectDrawMaxRCImpl(lv.Price, rc);

                if (first)
                {
                    // The base edge is the left side for left alignment and the right side
                    // otherwise.
                    curr.Add(new Point(m_main_sett.Aligment == EAlignment.Left ? rc.Left : rc.Right, rc.Bottom));
                }

                first = false;

                int xx = m_main_sett.Aligment == EAlignment.Left ? rc.Right : rc.Left;
                // A horizontal step at the previous Y out to this level's outer edge, then a
                // vertical edge up to its top.
                curr.Add(new Point(xx, curr.Last().Y));
                curr.Add(new Point(xx, rc.Top));

                int next = i + 1;

                if (next == _data.Length)
                {
                    curr.Add(new Point(m_main_sett.Aligment == EAlignment.Left ? rc.Left : rc.Right, rc.Top));
                }
                else if (_data[next].Price > prevPrice)
                {
                    curr.Add(new Point(m_main_sett.Aligment == EAlignment.Left ? rc.Left : rc.Right, rc.Top));

                    curr = new List<Point>();
                    lines.Add(curr);

                    first = true;
                }
            }

            foreach (var line in lines)
            {
                ctx.Ctx.graphics.DrawPolygon(sett.Pen(m_main_sett), line.ToArray());
            }
        }

        protected void draw_VA(DrawContextEx ctx, IProfile profile, BaseVisualSettingsExt _sett)
        {
            ILevel[] _data = profile.ValueArea.ToArray();

            RectSettings sett = _sett.VA;
            
            if (_data.Length == 0) return;
            if (!sett.Visible) return;

            ILevel[] available = null;

            switch (sett.Style)
            {
                // Extended style draws only the first and last value area levels, which
                // draw_levels renders as full-span bands.
                case Style.Extended: available = new[] { _data.First(), _data.Last() }; break;
                default: available = _data; break;
            }

            DrawKind drawKind = DrawKind.Default;

            if (_sett.NeedOutLineVA && _sett.NeedOutLine2VA)
            {
                drawKind = DrawKind.OutLineAllPlus;
            }
            else if (_sett.NeedOutLineVA)
            {
                drawKind = DrawKind.OutLinePlus;
            }
            else if (_sett.NeedOutLine2VA)
            {
                drawKind = DrawKind.OutLine2Plus;
            }

            draw_levels(ctx, profile,
                         available,
                         sett, 
                         drawKind,
                         _sett );
        }

        /// <summary>
        /// Draws each visible level as a rectangle whose height is the pixel gap from its price to
        /// the next step, scaled by HeightPcntD. Its width is proportional to value / POC value, or
        /// the full span for Extended. The bar is mirrored for right alignment, clipped to the draw
        /// rectangle and reported to the context, then filled or framed and outlined according to
        /// _outline.
        /// </summary>
        protected void draw_levels(DrawContextEx ctx, IProfile profile, ILevel[] _data, RectSettings sett, DrawKind _outline, BaseVisualSettingsExt _sett)
        {
            if (_data.Length == 0) return;
            if (!sett.Visible) return;
            decimal basic = profile.POC.Value;
            // A POC value of zero or less would make every width meaningless, so nothing is drawn.
            if (0 >= basic) return;

            RectangleF real = ctx.Ctx.DrawRect;
            real.Inflate(1, 1);

            IDrawDataEnviroment env = ctx.Ctx.Environment;

            var dMinVol = profile.MinVolume.Price.Dbl;
            var dPOC = profile.POC.Price.Dbl;

            var max_price = (_data.First().Price.GetNewPrice(env.Point2ChartPoint(new PointF(0, -1)).Price)) + 1;
            var min_price = (_data.First().Price.GetNewPrice(env.Point2ChartPoint(new PointF(0, real.Height + 1)).Price)) - 1;

            // first marks the start of a contiguous price run. Inside a run, y0 reuses the
            // previous level's top so bars stack exactly.
            bool first = true;

            var prev = 0f;
            Price prevPrice = null;

            var rcPrev = Rectangle.Empty;

            for (var i = 0; i < _data.Length; ++i)
            {
                var lv = _data[i];

                if ((lv.Price.Dbl > max_price.Dbl || lv.Price.Dbl < min_price.Dbl))
                {
                    continue;
                }

                prevPrice = lv.Price + 1;

                var y0 = first
                   ? env.ChartPoint2Point(new ChartPoint(lv.Price.Dbl)).Y
                   : prev;

                prev = env.ChartPoint2Point(new ChartPoint(prevPrice.Dbl)).Y;

                // Example: price 100 at Y 300 and 101 at Y 292 give dlt = 8. With HeightPcntD of
                // 0.75 the height is 6, and the rectangle spans Y 297 to 303.
                var dlt = y0 - prev;

                dlt = Math.Max(1, (float)Math.Round(dlt, MidpointRounding.ToEven));

                var hgh = dlt * sett.HeightPcntD;

                hgh = (float)Math.Round(hgh, MidpointRounding.ToEven);

                var cntTransfer = hgh / 2;
                var yy = y0 - cntTransfer;

                // Example: value 50, POC value 200 and a 120 px width give a 30 px bar.
                Rectangle rc = RoundRect(ChartingPlugin.Settings.Style.Extended == sett.Style
                    ? new RectangleF(m_X_from,
                                            yy,
                                            Math.Max(m_Width_from_to, m_X_to - m_X_from),
                                            hgh)
                    : apply_alligment(
                                     new RectangleF(m_X_from,
                                            yy,
                                            m_Width_from_to * (float)(lv.Value / basic),
                                            hgh)));

                if (sett.HeightIs100Pcnt)
                {
                    // Stretches the rectangle down to the top of the previous one, so bars at 100
                    // % height leave no gaps.
                    if (!first)
                        rc.Height = rcPrev.Y - rc.Y;

                    rcPrev = rc;

                    ctx.CorrectDrawRCImpl(lv.Price, ref rc);
                }


                rc.Intersect(Rectangle.Round(real));

				var next = i + 1;
				// Decides whether the next level starts a new run: true when its price skips past
				// this price plus one step, or when this is the last level.
				first = next < _data.Length ? (_data[next].Price > prevPrice) : true;

                // A rectangle clipped to zero height is kept as 1 px only for Extended, POC and
                // minimum-volume levels. Other levels are still reported to the context but not
                // painted.
                if (rc.Height <= 0)
                {
                    if (ChartingPlugin.Settings.Style.Extended == sett.Style
                        || lv.Price.Dbl == dPOC
                        || lv.Price.Dbl == dMinVol)
                    {
                        rc.Height = 1;
                        ctx.CorrectDrawMaxRCImpl(lv.Price, rc);
                    }
                    else
                    {
                        ctx.CorrectDrawMaxRCImpl(lv.Price, rc);

                        continue;
                    }
                }
                else
                {
                    ctx.CorrectDrawMaxRCImpl(lv.Price, rc);
                }

                if (0 != (_outline & DrawKind.Default))
                {
                    switch (sett.Style)
                    {
                        case Style.HollowGram:
                            ctx.Ctx.graphics.DrawRectangle(sett.Pen(m_main_sett), rc);
                            break;

                        default:
                        {
                            // Extended style uses one uniform brush. Other styles ask the level
                            // for a brush, which may be null; in that case nothing is filled.
                            var br = ChartingPlugin.Settings.Style.Extended == sett.Style
                                      ? sett.Brush(m_main_sett)
                                      : lv.GetBrushForFill(sett, basic, m_main_sett);
                            if (null != br)
                                ctx.Ctx.graphics.FillRectangle(br, rc);
                        } break;
                    }
                }

                if (0 != (_outline & DrawKind.OutLine))
                    draw_outline(ctx, _sett.OutLine, rc);

                if (0 != (_outline & DrawKind.OutLine2))
                    draw_outline(ctx, _sett.OutLine2, rc);
            }
        }

        /// <summary>
        /// Grows the rectangle by half the outline thickness on each side, using integer division,
        /// so thickness 3 adds 1 px. Empty rectangles are skipped.
        /// </summary>
        private void draw_outline(DrawContext ctx, OutLineSettings _outlineSett, Rectangle _rc)
        {
            if (_rc.IsEmpty)
                return;

            int inflate = _outlineSett.Thickness / 2;
            _rc.Inflate(inflate, inflate);

            ctx.graphics.DrawRectangle(_outlineSett.Pen(m_main_sett), _rc);
        }

        private RectangleF apply_alligment(RectangleF rectangleF)
        {
            if (m_main_sett.Aligment == EAlignment.Left)
                return rectangleF;

            return mirrow_rect(rectangleF);
        }

        /// <summary>
        /// Reflects the rectangle across the centre of the span. For example, with from = 100 and
        /// to = 300, a rectangle at X 100 with width 50 moves to X 250 and ends at 300.
        /// </summary>
        private RectangleF mirrow_rect(RectangleF rectangleF)
        {
            rectangleF.X = m_X_to - rectangleF.X + m_X_from - rectangleF.Width;
            return rectangleF;
        }

        /// <summary>
        /// Keeps a rectangle on the alignment side of the span; far_from_edge below places it on
        /// the opposite side.
        /// </summary>
        private RectangleF near_edge(RectangleF rect)
        {
            if (m_main_sett.Aligment == EAlignment.Left)
                return rect;

            return mirrow_rect(rect);
        }

        private RectangleF far_from_edge(RectangleF rect)
        {
            if (m_main_sett.Aligment == EAlignment.Left)
                return mirrow_rect(rect);

            return rect;
        }

        #endregion

        /// <summary>
        /// Recomputes the span from the profile's last drawn area, then draws the highlight and the
        /// info text. It does nothing without a drawn area or without data.
        /// </summary>
        public void DrawSelected(DrawContextEx ctx, IProfile _prof)
        {
            if (!prepare_draw_selected(ctx, _prof))
                return;

            draw_selected(ctx, _prof);
            draw_price_info(ctx, _prof);
        }

        #region draw some info
        /// <summary>
        /// Ordered from largest to smallest, so the first match gives the biggest suffix.
        /// </summary>
        static readonly Pair<decimal, string>[] s_D2S_multipliers = new Pair<decimal, string>[]
        {
            new Pair<decimal, string>(1000000000000, "T"),
            new Pair<decimal, string>(1000000000, "G"),
            new Pair<decimal, string>(1000000, "M"),
            new Pair<decimal, string>(1000, "K")  
        };

        /// <summary>
        /// Example: 1 234 567 exceeds 1 000 000, giving 1.234567 rounded to 1.23 and the output
        /// 1.23M. The comparison is strict, so exactly 1000 prints as 1000. Negative values are
        /// tested by their absolute value.
        /// </summary>
        internal static String Decimal2String(decimal _val, Boolean showEntireNumbers)
        {
            if (!showEntireNumbers)
            {
                foreach (var item in s_D2S_multipliers)
                    if (item.First < Math.Abs(_val))
                    {
                        return Math.Round(
                            _val / item.First, 2).ToString("G") + item.Second;
                    }
            }

            return _val.ToString("G");
        }

        /// <summary>
        /// Shared system default font used for all info text; it is not disposed here.
        /// </summary>
        static readonly Font s_draw_info_font = SystemFonts.DefaultFont;

        /// <summary>
        /// Shown only while the profile is selected with nonzero alpha. Above the area, the total
        /// value with ImF goes on the far side and the top TPO price on the near side. Below, the
        /// interval duration and the bottom TPO price are placed the same way. VA bounds and the
        /// POC are labelled at their own Y.
        /// </summary>
        void draw_price_info(DrawContextEx _ctx, IProfile profile)
        {
            if (!_ctx.IsSelected)
                return;

            DrawContext ctx = _ctx.Ctx;
            byte alpha = _ctx.Alpha;

            if (0 == alpha)
                return;

            Rectangle rc = profile.LastDrawGeom.Area;
            Point pt = rc.Location;

            var msg = String.Format("{0} (ImF = {1})",
                Decimal2String(profile.TotalValue, _ctx.Settings.AlwaysShowEntireNumber),
                profile.ImFAsString());

            SizeF sz = ctx.graphics.MeasureString(msg, s_draw_info_font);

            // Skips all info when the message is wider than 1.5 times the area, for example over
            // 150 px for a 100 px area.
            if (rc.Width * 1.5 < sz.Width)
                return;

            // Moves the text up by its height so it sits just above the area.
            pt.Y -= (int)Math.Round(sz.Height);

            SolidBrush brush = new SolidBrush(Color.FromArgb(alpha, ctx.BackGround.Invert()));

            draw_string(brush, msg, pt, ctx, false);
            draw_string(brush, profile.TPO.Last().Price.ToString(), pt, ctx, true);

            pt = new Point(rc.Left, rc.Bottom);

            draw_string(brush, _ctx.Settings.IntervalSettings.Duration, pt, ctx, false);
            draw_string(brush, profile.TPO.First().Price.ToString(), pt, ctx, true);

            var current = _ctx.Settings.VisualSettings.Current;

            if (current.VA.Visible)
            {
                draw_price_string(brush, profile.ValueArea.Last().Price, ctx, false);
                draw_price_string(brush, profile.ValueArea.First().Price, ctx, false);
            }

            if (current.POC.Visible)
            {
                draw_price_string(brush, profile.POC.Price, ctx, false);
            }

            brush.Dispose();
        }

        void draw_price_string(Brush _brush, Price _price, DrawContext ctx, bool _near_edge)
        {
            var msg = _price.ToString();
            var size = Size.Round(ctx.graphics.MeasureString(msg, s_draw_info_font));

            // Places the label's bottom on the price's Y, so the text sits just above that price.
            int posY = (int)Math.Round(ctx.Environment.ChartPoint2Point(
                new ChartPoint(_price.Dbl)).Y - size.Height, MidpointRounding.ToEven);

            draw_string(_brush, msg, new Point((int)m_X_from, posY), ctx, _near_edge);
        }

        /// <summary>
        /// Measures the text, anchors its rectangle at the point, then places it on the near or far
        /// side of the span by mirroring. Null or empty text is skipped.
        /// </summary>
        void draw_string(Brush _brush, string _str, Point _pt, DrawContext ctx, bool _near_edge)
        {
            if (String.IsNullOrEmpty(_str))
                return;

            var fnt = s_draw_info_font;
            var sz = ctx.graphics.MeasureString(_str, fnt);
            var rc = new RectangleF(_pt, sz);

            rc = _near_edge ? near_edge( rc ) : far_from_edge(rc);
            
            ctx.graphics.DrawString(_str, fnt, _brush, rc);
        }
        #endregion

        /// <summary>
        /// Sets the span from the last drawn area, with m_X_from_Dev equal to m_X_from. The
        /// geometry is set even when the profile has no data, though the result is then false.
        /// </summary>
        bool prepare_draw_selected(DrawContextEx ctx, IProfile profile)
        {
            if (null == profile.LastDrawGeom)
                return false;

            Rectangle rc = profile.LastDrawGeom.Area;

            m_X_from_Dev = m_X_from = rc.Left;
            m_X_to = rc.Right;
            m_Width_from_to = m_main_sett.CalcWidth(m_X_from, m_X_to);

            return profile.HaveData;
        }

        /// <summary>
        /// Computes the span from the drawing start and end indices when IAmDrawing is set,
        /// otherwise from the request bounds. It then computes the bar width and either draws the
        /// no-data message and returns false, or registers the profile's area with the context and
        /// returns true. Any exception is swallowed and yields false.
        /// </summary>
        protected bool prepare_draw(DrawContextEx _ctx, IProfile _prof)
        {
            try
            {
                DrawContext ctx = _ctx.Ctx;

                if( _ctx.Settings.IAmDrawing)
                {
                    m_X_from = m_X_from_Dev =_ctx.BarIndex2PointX(new DataRequest.Bound( DateTime.MinValue, _ctx.Settings.DrawingIndexStart, 0u, 0u));
                    m_X_to = _ctx.BarIndex2PointX(new DataRequest.Bound(DateTime.MinValue, _ctx.Settings.DrawingIndexEnd, 0u, 0u));
                } else {
                
                    Int32 x = 0, nextX=0;
                    _ctx.Bound2PointX_Ext(
                        _prof.Request.From, _prof.Request.To, 
                        _shift_sign: 1, 
                        isProfileByBarAlignment: _prof.Request.Class == RequestClass.MultipleFromTo, 
                        isFromIncrement: false, out x, out nextX);                
                    
                    // For RequestClass.Last, bars span the full rectangle minus FullRCX on each
                    // side, while developing lines still start at the request's X.
                    m_X_from = _prof.Request.Class == RequestClass.Last ? ctx.FullRCX() : x;
                    m_X_from_Dev = x;

                    m_X_to = (_prof.Request.Class == RequestClass.Last) ?
                        ctx.FullRect.Width - ctx.FullRCX()
                        : nextX;
                }

                m_Width_from_to = m_main_sett.CalcWidth(m_X_from, m_X_to);

                if (!_prof.HaveData)
                {
                    draw_no_data(ctx, _prof);
                    return false;
                }

                float priceDel_1 = ctx.Environment.ChartPoint2Point(
                                   new ChartPoint(_prof.TPO.First().Price.Dbl)).Y;

                var  priceDel_2 = ctx.Environment.ChartPoint2Point(
                                   new ChartPoint(_prof.TPO.Last().Price.Dbl)).Y;

                // The registered area runs from m_X_from_Dev to m_X_to and vertically between the
                // Y of the last and first TPO prices.
                Rectangle r = Rectangle.Round(new RectangleF(m_X_from_Dev, priceDel_2, m_X_to - m_X_from_Dev, priceDel_1 - priceDel_2));

                _ctx.AddPofileArea(_prof, r);

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
