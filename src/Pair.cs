/*
 * Holds pairs of values: a one-type pair that acts as an inclusive range with value equality and a
 * matching hash, a two-type pair fixed at construction, and an extension that inverts a color.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ChartingPlugin
{
    /// <summary> Two values of one type: a range with value equality. </summary>
    public class Pair<T>
    {
        public Pair(T first, T second)
        {
            First = first;
            Second = second;
        }

        public T First { get; set; }
        public T Second { get; set; }

        /// <summary>
        /// Both ends are inclusive, so Pair(3, 7) contains 3 and 7; when First is above Second
        /// nothing is contained.
        /// </summary>
        public bool Contains(T value)
        {
            var cmp = Comparer<T>.Default;
            return 0 <= cmp.Compare(value, First) && 0 <= cmp.Compare(Second, value);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Pair<T>;
            return null != other && EqualityComparer<T>.Default.Equals(First, other.First) && EqualityComparer<T>.Default.Equals(Second, other.Second);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The multiply by 397 and the xor may overflow, and unchecked makes them wrap
                // instead of throwing.
                return (EqualityComparer<T>.Default.GetHashCode(First) * 397) ^ EqualityComparer<T>.Default.GetHashCode(Second);
            }
        }
    }

    public class Pair<T1, T2>
    {
        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T1 First { get; private set; }
        public T2 Second { get; private set; }
    }

    public static class ColorExt
    {
        public static Color Invert(this Color c)
        {
            // Alpha is kept and each channel is mirrored: (255, 10, 200, 0) becomes (255, 245, 55,
            // 255).
            return Color.FromArgb(c.A, 255 - c.R, 255 - c.G, 255 - c.B);
        }
    }
}
