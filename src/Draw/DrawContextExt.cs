/*
 * Converts data-request bounds into horizontal pixel positions on the chart, by bar index or by
 * time, with offsets that depend on the profile-by-bar alignment setting. Every BarIndex2PointX
 * and DateTime2PointX overload funnels into Bound2PointX. Only the bool overload passes a
 * left/right flag, and that flag is what switches on the alignment offsets. Bound2PointX_Ext
 * computes both edges of a span in one call and clamps the bar numbers to the loaded bars.
 * FullDraw reports whether the draw rectangle covers the full rectangle.
 */
using System;
using System.Linq;
using PowerLanguage;
using ChartingPlugin.Settings;

namespace ChartingPlugin.Draw
{
	internal static class DrawContextExt
	{
		public static float FullRCX(this DrawContext ctx)
		{
			return ctx.FullRect.X + 3;
		}

		public static int BarIndex2PointX(this DrawContextEx ctx, DataRequest.Bound bound)
		{
			return BarIndex2PointX(ctx, bound, 1);
		}

		/// <summary>
		/// _shift_sign multiplies the half-bar offset, so -1 moves the point left by the amount
		/// that +1 moves it right.
		/// </summary>
		public static int BarIndex2PointX(this DrawContextEx ctx, DataRequest.Bound bound, int _shift_sign)
		{
			return ctx.Bound2PointX(true, bound, _shift_sign, null);
		}

		public static int BarIndex2PointX(this DrawContextEx ctx, DataRequest.Bound bound, bool isLeftBound)
		{
			return ctx.Bound2PointX(true, bound, 1, isLeftBound);
		}

		public static int DateTime2PointX(this DrawContextEx ctx, DataRequest.Bound bound)
		{
			return ctx.Bound2PointX(false, bound, 1, null);
		}

		public static int DateTime2PointX(this DrawContextEx ctx, DataRequest.Bound bound, int _shift_sign)
		{
			return ctx.Bound2PointX(false, bound, _shift_sign, null);
		}

		/// <summary>
		/// _by_index_or_time true positions by bar number; false positions by the bound's time
		/// unless the bound is opened.
		/// </summary>
		private static int Bound2PointX(this DrawContextEx ctx, bool _by_index_or_time, DataRequest.Bound bound, int _shift_sign, bool? isLeftBound)
		{
			IDrawDataEnviroment env = ctx.Ctx.Environment;
			int last_bar_index = (int)env.Bars.Count - 1;
			int last_point_x = env.BarIndex2PointX((uint)last_bar_index);
			int index = bound.BarNumber;
			int addx = 0;
			// Alignment offsets apply only when a side is given; otherwise a half-bar centering
			// shift is added unless IAmDrawing is set.
			if (isLeftBound.HasValue)
			{
				switch (ctx.Settings.ProfileByBarAlignment)
				{
					case ProfileByBarAlign.Center:
						// Example: a bar space of 9 with sign 1 gives 4.5, which Math.Round rounds
						// to the even value 4.
						addx = (int)Math.Round(ctx.MinBarSpaceFor(index) / 2.0 * _shift_sign, 0);
						break;

					case ProfileByBarAlign.Left:
						addx = 0;
						break;

					case ProfileByBarAlign.Right:
						addx = ctx.BarSpaceFor(index + 1);
						break;

					case ProfileByBarAlign.LeftBound:
						int c = env.ChartBarCloseDistance;
						addx = isLeftBound.Value ? c : -c;
						break;

					case ProfileByBarAlign.RightBound:
						int c1 = env.ChartBarCloseDistance;
						// A left edge that lies before the first bar snaps to bar 0 plus the close
						// distance and skips the bar-space offset.
						if (isLeftBound.Value && index < 0)
						{
							return env.BarIndex2PointX(0) + c1;
						}
						addx = ctx.BarSpaceFor(index + 1) + (isLeftBound.Value ? c1 : -c1);
						break;
				}
			}
			else if (!ctx.Settings.IAmDrawing)
			{
				addx = (int)Math.Round(ctx.MinBarSpaceFor(index) / 2.0 * _shift_sign, 0);
			}

			// Opened bounds are positioned by bar number even when time positioning was requested.
			if (_by_index_or_time || (bound.Opened))
			{
				index = bound.BarNumber;
				// A negative index goes to bar 0 with no offset. An index past the last bar is
				// extrapolated using the last bar's spacing: last x 500, spacing 8 and 3 bars past
				// give 524 plus addx.
				return index < 0
					? env.BarIndex2PointX(0)
					: index <= last_bar_index
						? env.BarIndex2PointX((uint)index) + addx
						: last_point_x + (index - last_bar_index) * ctx.BarSpaceFor(last_bar_index) + addx;
			}
			// Maps the bound's time through a chart point at price 0 and rounds the resulting X
			// after adding the offset.
			return (int)Math.Round(env.ChartPoint2Point(new ChartPoint(bound.Time, 0)).X + addx, 0);
		}

		public static void Bound2PointX_Ext(
			this DrawContextEx ctx,
			DataRequest.Bound bound_From, DataRequest.Bound bound_To,
			int _shift_sign, bool isProfileByBarAlignment, bool isFromIncrement,
			out int x_left, out int x_right)
		{
			IDrawDataEnviroment env = ctx.Ctx.Environment;
			int last_bar_index = (int)env.Bars.Count - 1;
			int last_point_x =  env.BarIndex2PointX((uint)last_bar_index);

			// isFromIncrement starts the span at the bar after bound_From; both ends are then
			// clamped into the range 0 to Count-1.
			int from = isFromIncrement ? bound_From.BarNumber + 1 : bound_From.BarNumber;
			if (from < 0)
				from = 0;
			else if (from >= env.Bars.Count)
				from = (int)env.Bars.Count - 1;

			int to = bound_To.BarNumber;
			if (to < 0)
				to = 0;
			else if (to >= env.Bars.Count)
				to = (int)env.Bars.Count - 1;

			x_left = env.BarIndex2PointX((uint)from);
			x_right = env.BarIndex2PointX((uint)to);

			int bar_space1 = ctx.BarSpaceFor(from);
			// The right edge uses the spacing of the bar after `to`.
			int bar_space2 = ctx.BarSpaceFor(to + 1);

			// Center alignment and non-alignment calls both fall to the half-bar widening in the
			// else branch.
			if (isProfileByBarAlignment && ctx.Settings.ProfileByBarAlignment != ProfileByBarAlign.Center)
			{
				switch (ctx.Settings.ProfileByBarAlignment)
				{
					case ProfileByBarAlign.Left:
						// When the span starts at bar 0 with a non-negative x, the left edge is
						// pinned to 0 instead of being moved one bar space left.
						if (0 == from && x_left >= 0)
							x_left = 0;
						else
							x_left = x_left - bar_space1;
						break;
					case ProfileByBarAlign.Right:
						x_right = x_right + bar_space2;
						break;
					case ProfileByBarAlign.LeftBound:
						if (0 == from && x_left >= 0)
							x_left = 0;
						else
							x_left = x_left - bar_space1;
						x_right = x_right - env.ChartBarCloseDistance;
						break;
					case ProfileByBarAlign.RightBound:
						x_left = x_left + env.ChartBarCloseDistance;
						x_right = x_right + bar_space2;
						break;
					default:
						break;
				}
			}
			else
			{
				if (0 == from && x_left >= 0)
				{
					// At bar 0 the smaller of the two spacings is halved, and the result is
					// clamped so it never goes below 0.
					x_left = x_left -
								(int)Math.Round(Math.Min(bar_space1,bar_space2) / 2.0 * _shift_sign, 0);
					if (x_left < 0)
						x_left = 0;
				}
				else
				{
					x_left = x_left - (int)Math.Round(bar_space1 / 2.0 * _shift_sign, 0);
				}
				x_right = x_right + (int)Math.Round(bar_space2 / 2.0 * _shift_sign, 0);
			}
		}

		public static bool FullDraw(this DrawContext ctx)
		{
			// Equal rectangles are checked first; otherwise the draw rectangle must contain the
			// full one.
			return ctx.DrawRect == ctx.FullRect || ctx.DrawRect.Contains(ctx.FullRect);
		}
	}
}
