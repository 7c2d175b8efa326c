/*
 * Keeps one interval of each kind (last N, every N, from-to) and an EKind that selects the current
 * one; bars and new-bar calls go only to that one. subscribe connects every interval's events to
 * this object's, but each handler relays only while its interval is current and m_quiet is off, so
 * edits to the other two stay silent. Switching Kind raises the before and after change events.
 * Serialization stores the kind and all three intervals by name.
 */
using System;
using System.Runtime.Serialization;
using PowerLanguage;

namespace ChartingPlugin.Settings
{
    /// <summary> The profile range: last N, every N or from-to; the current interval's events are handed on. </summary>
    [Serializable]
    public class IntervalSettings : ISerializable
    {
        /// <summary>
        /// The values serve as indexes into m_intervals (0, 1, 2), so their order must match the
        /// array order in both constructors.
        /// </summary>
        public enum EKind { Last, Every, Interval }

        private readonly Interval[] m_intervals;
        private EKind m_kind = EKind.Every;
        /// <summary>
        /// On only during AdjustFromToIntervalByRes, to keep its edit from being relayed.
        /// </summary>
        private bool m_quiet;

        public event EventHandler EIntervalsChanged;
        public event EventHandler EIntervalsBeforeChanged;
        public event TIntervalsChanged EResetIntervals;
        public event TRTInterval EAddIntervals;
        public event TRTIntervalUpd EUpdateIntervals;

        public IntervalSettings()
        {
            m_intervals = new Interval[]
            {
                new IntervalLast { Units = IntervalUnit.Sessions, Count = 1 },
                new IntervalEvery { Units = IntervalUnit.Sessions, Count = 1 },
                new IntervalFromTo()
            };
            subscribe();
        }

        protected IntervalSettings(SerializationInfo info, StreamingContext context)
        {
            m_kind = (EKind)info.GetValue("Kind", typeof(EKind));
            m_intervals = new Interval[]
            {
                (Interval)info.GetValue("Last", typeof(IntervalLast)),
                (Interval)info.GetValue("Every", typeof(IntervalEvery)),
                (Interval)info.GetValue("Interval", typeof(IntervalFromTo))
            };
            subscribe();
        }

        private void subscribe()
        {
            foreach (var i in m_intervals)
            {
                // Each pass's handlers capture this copy, which ties every handler to its own
                // interval.
                var interval = i;
                interval.EBeforeChange += (sender, args) => { if (IsCurrent(interval)) fire(EIntervalsBeforeChanged); };
                interval.EChanged += (sender, args) => { if (IsCurrent(interval)) fire(EIntervalsChanged); };
                interval.EResetIntervals += values => { if (IsCurrent(interval) && null != EResetIntervals) EResetIntervals(values); };
                interval.EAddIntervals += value => { if (IsCurrent(interval) && null != EAddIntervals) EAddIntervals(value); };
                interval.EUpdateIntervals += value => { if (IsCurrent(interval) && null != EUpdateIntervals) EUpdateIntervals(value); };
            }
        }

        private bool IsCurrent(Interval interval)
        {
            // Current means the same instance that Kind selects, compared by reference.
            return !m_quiet && ReferenceEquals(interval, Interval);
        }

        private void fire(EventHandler handler)
        {
            if (null != handler)
                handler(this, EventArgs.Empty);
        }

        public EKind Kind
        {
            get { return m_kind; }
            set
            {
                // Setting the same kind again raises no events.
                if (m_kind != value)
                {
                    fire(EIntervalsBeforeChanged);
                    m_kind = value;
                    fire(EIntervalsChanged);
                }
            }
        }

        public Interval this[EKind kind]
        {
            get { return m_intervals[(int)kind]; }
        }

        public Interval Interval
        {
            get { return this[m_kind]; }
        }

        public string Duration
        {
            get { return Interval.Duration; }
        }

        public void AcceptBars(IBarDataAccessor _bars, Symbol symbol)
        {
            Interval.AcceptBars(_bars, symbol);
        }

        public void OnNewBar(BarPriceLevels _new)
        {
            Interval.OnNewBar(_new);
        }

        public void Reset()
        {
            // Resets all three intervals, not only the current one.
            foreach (var i in m_intervals)
                i.Reset();
        }

        public void Assign(IntervalSettings other)
        {
            // Each interval is copied into this object's instance of the same kind. Copies into
            // intervals other than the current one are not relayed, because IsCurrent still checks
            // the old kind. Kind is set last and raises its before and after events only if it
            // differs.
            foreach (EKind kind in Enum.GetValues(typeof(EKind)))
                this[kind].Assign(other[kind]);
            Kind = other.Kind;
        }

        /// <summary> The end of the bar of the resolution that holds the time; back: its begin. </summary>
        public static DateTime AdjustEndIntervalByRes(EResolution res, DateTime time, bool back)
        {
            TimeSpan bar;
            // Daily and every longer resolution step by one day; resolutions not listed, such as
            // ticks, return the time unchanged.
            switch (res)
            {
                case EResolution.MinuteData: bar = TimeSpan.FromMinutes(1); break;
                case EResolution.HourData: bar = TimeSpan.FromHours(1); break;
                case EResolution.DailyData:
                case EResolution.Week:
                case EResolution.Month:
                case EResolution.Quarter:
                case EResolution.Year: bar = TimeSpan.FromDays(1); break;
                default: return time;
            }
            // Rounds the ticks down to a multiple of the step. For minutes, 10:37:25 gives a begin
            // of 10:37:00 and an end of 10:37:59; for days the begin is midnight and the end
            // 23:59:59.
            var begin = new DateTime(time.Ticks - time.Ticks % bar.Ticks, time.Kind);
            return back ? begin : begin + (bar - TimeSpan.FromSeconds(1));
        }

        /// <summary> Moves the from-to interval's end to the end of its bar, without a change event. </summary>
        public void AdjustFromToIntervalByRes(EResolution res)
        {
            var fromTo = (IntervalFromTo)this[EKind.Interval];
            // The finally clears m_quiet even if the setter throws. While it is set, the relay
            // handlers see the interval as not current, so no change or request event leaves this
            // object.
            m_quiet = true;
            try
            {
                fromTo.To = AdjustEndIntervalByRes(res, fromTo.To, false);
            }
            finally
            {
                m_quiet = false;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Uses the same names the load constructor reads.
            info.AddValue("Kind", m_kind);
            info.AddValue("Last", this[EKind.Last]);
            info.AddValue("Every", this[EKind.Every]);
            info.AddValue("Interval", this[EKind.Interval]);
        }
    }
}
