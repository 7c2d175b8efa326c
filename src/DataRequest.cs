/*
 * Describes a span of chart bars to be requested as a pair of Bound endpoints plus a RequestClass.
 * Each Bound pins a bar by time, bar number, tick id and resolution, with an Opened flag, and
 * defines equality, hashing and ordering on those fields. DataRequest builds its interval from
 * bars, asserts that the start bar number does not exceed the end's, lets callers move the end,
 * and uses its class to decide whether incoming data must fall inside the interval.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PowerLanguage;
using System.Runtime.CompilerServices;

namespace ChartingPlugin
{
    using ChartingPlugin.Settings;
    public struct DataRequest : IEquatable<DataRequest>
    {
        /// <summary>
        /// Equality and hashing use Time, BarNumber, TickID and Opened but ignore TotalRes, so
        /// bounds differing only in resolution are equal and hash alike.
        /// </summary>
        public struct Bound : IComparable<Bound>, IEquatable<Bound>
        {
            public DateTime Time;
            public int BarNumber;
            public uint TickID;
            public uint TotalRes;
            public bool Opened;


            #region

            public bool Equals(Bound other)
            {
                return Time.Equals(other.Time) && BarNumber == other.BarNumber && TickID == other.TickID && Opened.Equals(other.Opened);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                return obj is Bound && Equals((Bound)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    int hashCode = Time.GetHashCode();
                    hashCode = (hashCode * 397) ^ BarNumber;
                    hashCode = (hashCode * 397) ^ (int)TickID;
                    hashCode = (hashCode * 397) ^ Opened.GetHashCode();
                    return hashCode;
                }
            }

            public static bool operator ==(Bound left, Bound right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(Bound left, Bound right)
            {
                return !left.Equals(right);
            }
            #endregion

            /// <summary>
            /// Sentinel with maximal time and bar number and Opened set; since Opened true orders
            /// after false in CompareTo, it sorts after any closed bound.
            /// </summary>
            public static Bound Empty
            {
                get { return s_empty; }
            }

            private static readonly Bound s_empty = new Bound(DateTime.MaxValue, int.MaxValue, 0, 0, true);


            public Bound(DateTime time, int barNumber, uint tickId, uint totalRes, bool opened)
            {
                Time = time;
                BarNumber = barNumber;
                TickID = tickId;
                TotalRes = totalRes;
                Opened = opened;
            }

            public Bound(BarPriceLevels bar) : this(bar.Time, bar.Index, bar.TickID, bar.Bar.TotalResolution) { }
            public Bound(BarInfo bar) : this(bar.Time, (int)bar.Index, bar.TickID, bar.TotalRes) { }
            public Bound(DateTime time, int barNumber, uint tickId, uint totalRes) : this(time, barNumber, tickId, totalRes, false) { }

            public static bool operator <(Bound left, Bound right)
            {
                return 0 > left.CompareTo(right);
            }

            public static bool operator <=(Bound left, Bound right)
            {
                return 0 >= left.CompareTo(right);
            }

            public static bool operator >=(Bound left, Bound right)
            {
                return 0 <= left.CompareTo(right);
            }

            public static bool operator >(Bound left, Bound right)
            {
                return 0 < left.CompareTo(right);
            }
            /// <summary>
            /// Orders by Opened first (closed before opened), then Time, then TickID; BarNumber and
            /// TotalRes take no part. Example: a closed bound at 10:00 tick 5 is less than an
            /// opened bound at 09:00 tick 0.
            /// </summary>
            public int CompareTo(Bound other)
            {
                int result = Opened.CompareTo(other.Opened);
                if (result != 0) return result;
                result = Time.CompareTo(other.Time);
                if (result != 0) return result;
                return TickID.CompareTo(other.TickID);
            }
        }

        /// <summary>
        /// The chained this() zero-initialises the struct so its auto-properties can be assigned;
        /// the assert reads the bar numbers from the pair just stored, so assignment must come
        /// first.
        /// </summary>
        public DataRequest(Bound from, Bound to, RequestClass _class) : this()
        {
            Interval = new Pair<Bound>(@from, to);
            Class = _class;
            Trace.Assert(FromBarNumber <= ToBarNumber);
        }

        public DataRequest(BarInfo _from, BarInfo _to, RequestClass _class): this(new Bound(_from), new Bound(_to), _class) { }
        public DataRequest(BarPriceLevels _from, BarPriceLevels _to, RequestClass _class) : this(new Bound(_from), new Bound(_to), _class) { }

        /// <summary>
        /// Pair is a reference object, since its Second is assigned through this getter and it is
        /// compared with null, so copies of a DataRequest share one pair and SetEnd on one copy is
        /// seen by all.
        /// </summary>
        private Pair<Bound> Interval { get; set; } 

        public Bound From { get { return Interval.First; } }

        public Bound To { get { return Interval.Second; } }

        public BarPriceLevels FromBar { get { 
            return new BarPriceLevels{
                Time= From.Time, 
                TickID = From.TickID,
                TotalRes= From.TotalRes
            };
        } }

        public BarPriceLevels ToBar
        {
            get
            {
                return new BarPriceLevels
                {
                    Time = To.Time,
                    TickID = To.TickID,
                    TotalRes = To.TotalRes
                };
            }
        }

        public RequestClass Class { get; private set; }

        public int FromBarNumber { get { return Interval.First.BarNumber; } }

        public int ToBarNumber { get { return Interval.Second.BarNumber; } }

        /// <summary>
        /// Only SingleFromTo restricts incoming data to the interval.
        /// </summary>
        private bool AcceptDataInRangeOnly { get {
            switch (Class)
            {
                case RequestClass.SingleFromTo:
                    return true;
                default:
                    return false;
            }
        }}

        /// <summary>
        /// default(DataRequest) has a null Interval: Equals and GetHashCode tolerate it, From, To
        /// and the bar numbers dereference it.
        /// </summary>
        public static DataRequest Empty { get { return default(DataRequest); } }

        public void SetEnd(BarPriceLevels to)
        {
            // new Bound(to) always starts closed, so the old end's Opened flag is copied across
            // before the bar-number assert.
            Interval.Second = new Bound(to) { Opened = Interval.Second.Opened };
            Trace.Assert(FromBarNumber <= ToBarNumber);
        }

        public void SetBarNumber(int barNumber)
        {
            Interval.Second = new Bound(To.Time, barNumber, To.TickID, To.TotalRes, To.Opened);
            Trace.Assert(FromBarNumber <= ToBarNumber);
        }

        public bool InRange(Bound bound)
        {
            return !AcceptDataInRangeOnly || Interval.Contains(bound);
        }



        public bool Equals(DataRequest other)
        {
            // object.Equals handles a null Interval on either side, as in Empty, before using
            // Pair's own equality.
            return Equals(Interval, other.Interval) && Class.Equals(other.Class);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is DataRequest && Equals((DataRequest) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Interval != null ? Interval.GetHashCode() : 0)*397) ^ Class.GetHashCode();
            }
        }

        public static bool operator ==(DataRequest left, DataRequest right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DataRequest left, DataRequest right)
        {
            return !left.Equals(right);
        }
    }
}
