/*
 * Keeps the last screen rectangle of each drawn profile, keyed by profile, and answers how far a
 * point lies from the nearest one. AddArea replaces any earlier entry for the same profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using PowerLanguage;
using ChartingPlugin.Profile;

namespace ChartingPlugin.Draw
{
    class ProfileS_Geometry
    {
        public ProfGeometry AddArea(IProfile _prof, Rectangle _rc)
        {
            return m_data[_prof] = new ProfGeometry(_prof, _rc);
        }

        /// <summary>
        /// Returns double.MaxValue when no area is registered. Otherwise it returns the smallest
        /// absolute point-to-rectangle distance over all stored profiles.
        /// </summary>
        public double GetDistance(int x, int y)
        {
            if (0 >= m_data.Count)
            {
                return double.MaxValue;
            }

            return m_data.Values.Min(profGeometry => profGeometry.GetDistance(x, y));
        }

        public void Clear()
        {
            m_data.Clear();
        }

        public class ProfGeometry
        {
            public readonly IProfile Profile = null;
            public Rectangle Area;

            public RectangleF AreaF { get { return (RectangleF)Area;}}

            public ProfGeometry(IProfile profile, Rectangle area)
            {
                Profile = profile;
                Area = area;
            }

            public double GetDistance(Point pt)
            {
                return GetDistance(pt.X, pt.Y);
            }

            public double GetDistance(int x, int y)
            {
                Point pt = new Point(x, y);

                double res = Math.Abs(Geometry2D.DistanceFromPoint2Rect(pt, Area));

                return res;
            }
        }

        private readonly Dictionary<IProfile, ProfGeometry> m_data = new Dictionary<IProfile, ProfGeometry>();
    }
}
