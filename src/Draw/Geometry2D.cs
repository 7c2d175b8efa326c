/*
 * Distance and midpoint helpers on integer System.Drawing points, used to measure how far a point
 * lies from a line or a rectangle's border. DistanceFromPoint2Rect picks a measure from where the
 * point lies relative to the rectangle and delegates to the line, point or inside-rectangle
 * helper.
 */
using System;
using System.Linq;
using System.Drawing;

namespace ChartingPlugin.Draw
{
    internal static class Geometry2D
    {
        /// <summary>
        /// Distance to the infinite line through line1 and line2, as |A·x + B·y + D| / √(A²+B²).
        /// Example: (0,0)–(10,0) gives A=0, B=−10, D=0, so M=(3,4) yields 40/10 = 4. Equal
        /// endpoints make the divisor zero.
        /// </summary>
        public static double DistanceFromPoint2Line(Point M, Point line1, Point line2)
        {
            int A = (line2.Y - line1.Y);
            int B = (line1.X - line2.X);
            int D = line1.Y * (line2.X - line1.X) - line1.X * (line2.Y - line1.Y);

            return Math.Abs((A * M.X + B * M.Y + D)) / Math.Sqrt(A * A + B * B);
        }
        /// <summary>
        /// Рассчитывает расстояние от точки до границы прямоугольника
        /// </summary>
        public static double DistanceFromPoint2Rect(Point _pt, Rectangle rect)
        {
            // Rectangle.Contains excludes the Right and Bottom edges, so points on them fall
            // through to the branches below.
            if (rect.Contains(_pt))
            {
                return DistanceFromPoint2RectInRect(_pt, rect);
            }
            if (_pt.X < rect.Left)
            {
                Point left_top = new Point(rect.Left, rect.Top);
                Point left_bottom = new Point(rect.Left, rect.Bottom);
                // Strictly beside the edge the perpendicular distance applies; otherwise the
                // nearer corner counts, e.g. (−3,−4) against a 10×10 rectangle at the origin gives
                // 5.
                if (_pt.Y> rect.Top && _pt.Y < rect.Bottom)
                {
                    return DistanceFromPoint2Line(_pt, left_top, left_bottom);

                }
                return Math.Min(DistanceFromPoint2Point(_pt, left_top), DistanceFromPoint2Point(_pt, left_bottom));


            }
            else if (_pt.X > rect.Right)
            {
                Point Right_top = new Point(rect.Right, rect.Top);
                Point Right_bottom = new Point(rect.Right, rect.Bottom);
                if (_pt.Y> rect.Top && _pt.Y < rect.Bottom)
                {
                    return DistanceFromPoint2Line(_pt, Right_top, Right_bottom);
                }
                return Math.Min(DistanceFromPoint2Point(_pt, Right_top), DistanceFromPoint2Point(_pt, Right_bottom));


            }
            else
            {
                // X lies between Left and Right inclusive, so the point is above or below and the
                // nearer horizontal edge line wins.
                return Math.Min(DistanceFromPoint2Line(_pt,new Point(rect.Left,rect.Top), new Point(rect.Right,rect.Top)),
                    DistanceFromPoint2Line(_pt,new Point(rect.Left,rect.Bottom), new Point(rect.Right,rect.Bottom)));
            }

        }

        private static double DistanceFromPoint2Point(Point pt1, Point pt2)
        {
            return Math.Sqrt(Math.Pow(pt1.X - pt2.X, 2) + Math.Pow(pt1.Y - pt2.Y, 2));
        }

        private static double DistanceFromPoint2RectInRect(Point _pt, Rectangle rect)
        {
            double min_dist = double.MaxValue;
            Point left_top = rect.Location;
            Point Right_top = new Point(rect.Right, rect.Top);
            Point Right_bottom = new Point(rect.Right, rect.Bottom);
            Point left_bottom = new Point(rect.Left, rect.Bottom);
            min_dist = Math.Min(min_dist, DistanceFromPoint2Line(_pt, left_bottom, left_top));
            min_dist = Math.Min(min_dist, DistanceFromPoint2Line(_pt, left_top, Right_top));
            min_dist = Math.Min(min_dist, DistanceFromPoint2Line(_pt, Right_top, Right_bottom));
            min_dist = Math.Min(min_dist, DistanceFromPoint2Line(_pt, Right_bottom, left_bottom));
            return min_dist;
        }

        /// <summary>
        /// Integer division truncates toward zero, so the result rounds toward coord1: (1,4) gives
        /// 2, (4,1) gives 3.
        /// </summary>
        private static int MiddlePoint(int coord1, int coord2)
        {
            return (coord2 - coord1) / 2 + coord1;
        }
        public static Point MiddlePoint(Point coord1, Point coord2)
        {
            return new Point(MiddlePoint(coord1.X, coord2.X), MiddlePoint(coord1.Y, coord2.Y));
        }
    }
}
