/*
 * Splits a chart's bars into DataRequest ranges measured in bars, sessions or weeks. IntervalEvery
 * covers all the data in consecutive groups of Count units, and IntervalLast produces a single
 * request for only the last Count units. AcceptBars disposes the old generators, creates one
 * generator per unit and asks the one matching Units to Generate. That generator passes its full
 * list to fire_reset, and later OnNewBar calls reach the same generator, which reports growth
 * through fire_add (IntervalEvery) or fire_update (IntervalLast). Session generators cut bars into
 * SessionInterval records at session ends, and week generators group those sessions at the ones
 * flagged as first in a week.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PowerLanguage;

namespace ChartingPlugin.Settings
{
    [Serializable]
    public class IntervalEvery : IntervalBase
    {
        /// <summary>
        /// Selects which generator in m_generators is active. Changing it does not rerun generation
        /// by itself.
        /// </summary>
        private IntervalUnit m_units;
        /// <summary>
        /// Number of units per request. The generators use it as a group size and as the window
        /// size.
        /// </summary>
        private int m_count;

        public IntervalEvery() { }

        public override RequestClass Class
        {
            // Every DataRequest built by the generators takes its class from m_owner.Class, so
            // overriding this changes the class of all of them.
            get { return RequestClass.MultipleFromTo; }
        }

        /// <summary>
        /// Filled by AcceptBars with one generator per unit and emptied by free_generators. It is
        /// empty before the first AcceptBars.
        /// </summary>
        protected readonly Dictionary<IntervalUnit, IGenerator> m_generators = new Dictionary<IntervalUnit, IGenerator>();
        protected IGenerator Generator
        {
            get
            {
                // The dictionary lookup throws KeyNotFoundException when no generator exists for
                // Units, for example before AcceptBars. OnNewBar guards against this by checking
                // Count first.
                return this.m_generators[this.Units];
            }
        }

        public override void free_generators()
        {
            foreach (IGenerator g in this.m_generators.Values)
            {
                // Dispose unhooks each generator from EDataChanged, so generators dropped from the
                // dictionary stop reacting to data changes.
                g.Dispose();
            }
            this.m_generators.Clear();
        }

        public override void AcceptBars(IBarDataAccessor _bars, Symbol symbol)
        {
            // The old generators must be freed first, or they would stay subscribed to the
            // previous bar collection's EDataChanged.
            this.free_generators();

            // All three generators are built and subscribed, but only the one for the current
            // Units generates now.
            this.m_generators[IntervalUnit.Bars] = new BarsGenerator(_bars, symbol, this);
            this.m_generators[IntervalUnit.Sessions] = new SessionsGenerator(_bars, symbol, this);
            this.m_generators[IntervalUnit.Weeks] = new WeeksGenerator(_bars, symbol, this);

            this.Generator.Generate();
        }

        public override void OnNewBar(BarPriceLevels _new)
        {
            // Bars that arrive before AcceptBars, or after free_generators, are ignored.
            if (0 < this.m_generators.Count)
            {
                this.Generator.OnNewBar(_new);
            }
        }

        public override IntervalUnit Units
        {
            get { return this.m_units; }
            set
            {
                if (this.m_units != value)
                {
                    // The before and after notifications bracket the change. Assigning the same
                    // value raises neither.
                    this.fire_settings_before_changed();
                    this.m_units = value;
                    this.fire_settings_changed();
                }
            }
        }

        public int Count
        {
            get { return this.m_count; }
            set
            {
                if (this.m_count != value)
                {
                    this.fire_settings_before_changed();
                    this.m_count = value;
                    this.fire_settings_changed();
                }
            }
        }

        public override void Assign(Interval interval)
        {
            // Expects an IntervalEvery or a subclass such as IntervalLast. Each copied property
            // raises its own before and after events if it differs.
            var other = interval as IntervalEvery;
            this.Units = other.Units;
            this.Count = other.Count;
        }

        public override bool IsOneBarBased
        {
            get
            {
                // True only for a group size of exactly one bar. For example, 1 Sessions or 2 Bars
                // give false.
                return 1 == this.Count && IntervalUnit.Bars == this.Units;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Units is stored as the enum object and read back with GetValue and
            // typeof(IntervalUnit). Count is stored as an int.
            info.AddValue("Units",this.Units);
            info.AddValue("Count", this.Count);
        }
        protected IntervalEvery(SerializationInfo info, StreamingContext context)
        {
            // Both reads share one try, so if Units fails, Count is not read either. The error is
            // only traced, and the fields keep their defaults.
            try
            {
                this.Units = (IntervalUnit)info.GetValue("Units", typeof(IntervalUnit));
                this.Count = info.GetInt32("Count");

            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
            }
        }

        public override string Duration
        {
            get
            {
                // Builds text from the enum name. Count 3 with Weeks gives "3 Weeks", and Count 1
                // drops the last letter to give "1 Week".
                string units = this.Units.ToString();
                if (1 == this.Count)
                {
                    return string.Format("{0} {1}", this.Count,
                        units.Remove(units.Length - 1, 1));
                }
                else
                {
                    return string.Format("{0} {1}", this.Count, units);
                }
            }
        }

        /// <summary>
        /// Base of all generators: it holds the bars, the symbol and the owning interval, and
        /// subscribes to the bars' EDataChanged on construction.
        /// </summary>
        protected abstract class IGenerator : IDisposable
        {
            protected readonly IBarDataAccessor m_bars;
            protected readonly Symbol m_symbol;
            protected readonly IntervalEvery m_owner;

            protected IGenerator(IBarDataAccessor mBars, Symbol mSymbol, IntervalEvery mOwner)
            {
                this.m_bars = mBars;
                this.m_symbol = mSymbol;
                this.m_owner = mOwner;
                this.m_bars.EDataChanged += _bars_EDataChanged;
            }

            /// <summary>
            /// volatile flag that makes Dispose run once. A second call returns without
            /// unsubscribing again.
            /// </summary>
            volatile bool disposed = false;
            public void Dispose()
            {
                if (this.disposed) return;
                this.disposed = true;

                this.m_bars.EDataChanged -= this._bars_EDataChanged;
            }

            abstract protected void _bars_EDataChanged(object sender, EventArgs e);
            public abstract void Generate();
            public abstract void OnNewBar(BarPriceLevels _new);

        }
        /// <summary>
        /// Cuts the bars into consecutive chunks of Count bars, one request per chunk.
        /// </summary>
        private class BarsGenerator : IGenerator
        {
            /// <summary>
            /// Index of the first bar of the last chunk found by generate. OnNewBar measures from
            /// here.
            /// </summary>
            int m_last_bar_index;

            public BarsGenerator(IBarDataAccessor mBars, Symbol mSymbol, IntervalEvery mOwner) : base(mBars, mSymbol, mOwner) { }

            protected override void _bars_EDataChanged(object sender, EventArgs e)
            {
                // Recomputes the chunks and m_last_bar_index after a data change, but drops the
                // list without firing any event.
                this.generate();
            }
            public override void Generate()
            {
                this.m_owner.fire_reset(this.generate().ToArray());
            }
            /// <summary>
            /// With 10 bars and Count 3, to_idx = min(10, from + 3) gives chunks 0-2, 3-5, 6-8 and
            /// 9. The last chunk reaches bars_count, which sets m_last_bar_index to 9 and ends the
            /// loop. With no bars the loop is skipped, so the list is empty and m_last_bar_index
            /// keeps its old value.
            /// </summary>
            private List<DataRequest> generate()
            {
                List<DataRequest> requests = new List<DataRequest>();

                int bars_count = (int)this.m_bars.Count;
                int from_idx = 0;
                while (0 < bars_count)
                {
                    int to_idx = Math.Min(bars_count, from_idx + this.m_owner.Count);
                    if (from_idx <= to_idx)
                    {
                        BarInfo from = this.m_bars.GetForBeginOfInterval(from_idx);
                        // to_idx is exclusive, so the request ends at bar to_idx - 1, the chunk's
                        // last bar.
                        BarInfo to = this.m_bars[(uint)(to_idx - 1)];
                        requests.Add(new DataRequest(from, to, this.m_owner.Class));
                    }
                    if (to_idx >= bars_count)
                    {
                        this.m_last_bar_index = from_idx;
                        break;
                    }
                    from_idx = to_idx;
                }
                return requests;
            }
            public override void OnNewBar(BarPriceLevels barPriceLevels)
            {
                // Continuing the example above (last chunk starting at 9, Count 3): bars 10 and 11
                // add nothing. Bar 12 starts a new chunk, moves the index to 12 and adds a request
                // that so far spans just that bar.
                if (this.m_last_bar_index + this.m_owner.Count <= barPriceLevels.Index)
                {
                    this.m_last_bar_index = barPriceLevels.Index;
                    DataRequest dr = new DataRequest(barPriceLevels, barPriceLevels, this.m_owner.Class);
                    this.m_owner.fire_add(dr);
                }
            }
        }


        /// <summary>
        /// Groups sessions into requests of Count sessions each. It keeps the session list between
        /// new bars so that only the newer bars need scanning.
        /// </summary>
        protected class SessionsGenerator : IGenerator
        {
            public SessionsGenerator(IBarDataAccessor mBars, Symbol mSymbol, IntervalEvery mOwner) : base(mBars, mSymbol, mOwner) { }
            /// <summary>
            /// Bar index where the next ScanSessions starts. generate resets it to 0.
            /// </summary>
            protected uint m_last_bar_idx;

            /// <summary>
            /// Sessions in bar order. ScanSessions extends the last one in place while it is still
            /// open.
            /// </summary>
            protected readonly List<SessionInterval> m_sessions = new List<SessionInterval>();
            public class SessionInterval
            {
                /// <summary>
                /// A session runs from its opening bound to the bound of its closing bar.
                /// FirstSessionInWeek is what WeeksGenerator splits weeks on.
                /// </summary>
                public SessionInterval(DataRequest.Bound from, DataRequest.Bound to, bool _first_session_in_week)
                {
                    this.Interval = new Pair<DataRequest.Bound>(from, to);
                    // Checks that the session's start bar number is not after its end bar number.
                    System.Diagnostics.Trace.Assert((this.Interval.First.BarNumber <= this.Interval.Second.BarNumber));
                    this.FirstSessionInWeek = _first_session_in_week;
                }
                public Pair<DataRequest.Bound> Interval { get; private set; }
                public bool FirstSessionInWeek { get; private set; }
            }

            protected readonly List<DataRequest> m_intervals = new List<DataRequest>();

            protected override void _bars_EDataChanged(object sender, EventArgs e)
            {
                // Rebuilds sessions and intervals after a data change without firing anything.
                generate();
            }

            public override void Generate()
            {
                this.generate();
                this.m_owner.fire_reset(this.m_intervals.ToArray());
            }
            private void generate()
            {
                // Both lists and the scan position are cleared, so this path always rescans from
                // bar 0.
                this.m_sessions.Clear();
                this.m_intervals.Clear();

                this.m_last_bar_idx = 0;
                this.ScanSessions();

                this.ScanIntervals();
            }
            protected virtual void ScanIntervals()
            {
                this.m_intervals.Clear();
                // With 5 sessions and Count 2, j = min(i + 2, 5) gives groups 0-1, 2-3 and 4. Each
                // group runs from the first session's start to the last session's end.
                for (int i = 0, j; i < this.m_sessions.Count; i = j)
                {
                    DataRequest.Bound from = this.m_sessions[i].Interval.First;
                    j = Math.Min(i + this.m_owner.Count, this.m_sessions.Count);
                    DataRequest.Bound to = this.m_sessions[j - 1].Interval.Second;

                    this.m_intervals.Add(
                        new DataRequest(from, to, this.m_owner.Class)
                        );
                }
            }

            protected void ScanSessions()
            {
                var barsCount = this.m_bars.Count;

                // Resumes with the start of the last stored session, so a rescan that begins
                // inside that session keeps its original opening bound.
                DataRequest.Bound barInfo = 0 < this.m_sessions.Count ? this.m_sessions.Last().Interval.First : DataRequest.Bound.Empty;

                for (uint iBar = this.m_last_bar_idx; iBar < barsCount; ++iBar)
                {
                    BarInfo bar = this.m_bars[iBar];

                    // The first bar after a session close, or the first bar scanned, opens a new
                    // session.
                    if (DataRequest.Bound.Empty == barInfo) barInfo = new DataRequest.Bound(this.m_bars.GetForBeginOfInterval((int)iBar));
                    // A session also closes at the last available bar. This way the still-forming
                    // session is recorded as well.
                    if (bar.EndOfSession || iBar + 1 == barsCount)
                    {
                        int exSessionNum = this.m_symbol.Sessions.IndexOfSessionForDate(
                            bar.Time);
                        // Session index 0 for the bar's time counts as the first session of a
                        // week.
                        bool firstSessionInWeek = 0 == exSessionNum;
                        if (!firstSessionInWeek && 0 < this.m_sessions.Count)
                        {
                            System.DateTime prevEndSessionDate = this.m_sessions.Last().Interval.Second.Time;
                            // Otherwise the start time is the bar time minus session 0's
                            // BeginOffsetToPast. The session is flagged first in week when that
                            // start lies strictly after the previous session's end and before this
                            // bar.
                            var start = bar.Time - this.m_symbol.Sessions[0].BeginOffsetToPast(bar.Time);
                            firstSessionInWeek = prevEndSessionDate < start && start < bar.Time;
                        }
                        SessionInterval si = new SessionInterval(barInfo, new DataRequest.Bound(bar), firstSessionInWeek);
                        if (0 < this.m_sessions.Count)
                        {

                            // A session with the same start bound as the stored last one is the
                            // same session scanned again, now reaching a later bar. It replaces
                            // the stored one instead of being added twice.
                            if (this.m_sessions.Last().Interval.First != si.Interval.First)
                            {
                                this.m_sessions.Add(si);
                            }
                            else
                            {
                                this.m_sessions[this.m_sessions.Count - 1] = si;
                            }
                        }
                        else
                        {
                            this.m_sessions.Add(si);
                        }
                        // Cleared so the next bar opens a fresh session.
                        barInfo = DataRequest.Bound.Empty;
                    }
                }
                // Resumes at the last bar rather than past it, so that bar is scanned again next
                // time. If it was a provisional session end, the same session is then extended.
                this.m_last_bar_idx = 0 < this.m_bars.Count ? this.m_bars.Count - 1 : 0;
            }

            public override void OnNewBar(BarPriceLevels barPriceLevels)
            {
                // Sessions are scanned only from the saved position, but intervals are rebuilt in
                // full each time.
                int cnt_intervals_old = this.m_intervals.Count;

                this.ScanSessions();
                this.ScanIntervals();

                int cnt_intervals_new = this.m_intervals.Count;

                // Fires only when a new group appears, passing the newest interval. Bars that
                // merely lengthen the current last group fire nothing.
                if (cnt_intervals_old < cnt_intervals_new)
                {
                    this.m_owner.fire_add(this.m_intervals.Last());

                }
            }
        }

        /// <summary>
        /// Reuses the session scan and groups whole weeks, Count weeks per request.
        /// </summary>
        protected class WeeksGenerator : SessionsGenerator
        {
            public WeeksGenerator(IBarDataAccessor mBars, Symbol mSymbol, IntervalEvery mOwner) : base(mBars, mSymbol, mOwner) { }

            protected readonly List<Pair<DataRequest.Bound>> m_weeks = new List<Pair<DataRequest.Bound>>();

            protected override void ScanIntervals()
            {
                // The weeks are rebuilt from all sessions on every call and then grouped the same
                // way sessions are.
                this.m_intervals.Clear();
                this.m_weeks.Clear();
                this.ScanWeeks();
                for (int i = 0, j; i < this.m_weeks.Count; i = j)
                {
                    DataRequest.Bound from = this.m_weeks[i].First;
                    j = Math.Min(i + this.m_owner.Count, this.m_weeks.Count);
                    DataRequest.Bound to = this.m_weeks[j - 1].Second;

                    this.m_intervals.Add(
                        new DataRequest(from, to, this.m_owner.Class)
                        );
                }
            }
            /// <summary>
            /// Appends to m_weeks, so callers clear it first. For sessions s0..s4 with only s2
            /// flagged, the weeks are s0-s1 and s2-s4. The first session always starts a week,
            /// whatever its flag says.
            /// </summary>
            protected void ScanWeeks()
            {
                // With no sessions no week is produced. Without this return, First() and Last()
                // would throw on the empty list.
                if (0 == this.m_sessions.Count) return;
                SessionInterval current = this.m_sessions.First();
                for (int iSession = 1; iSession < this.m_sessions.Count; ++iSession)
                {
                    var session = this.m_sessions[iSession];
                    if (session.FirstSessionInWeek)
                    {
                        SessionInterval prev = this.m_sessions[iSession - 1];
                        this.m_weeks.Add(new Pair<DataRequest.Bound>(current.Interval.First, prev.Interval.Second));
                        current = session;
                    }
                }

                SessionInterval last = this.m_sessions.Last();
                this.m_weeks.Add(new Pair<DataRequest.Bound>(current.Interval.First, last.Interval.Second));
            }
        }

    }

    /// <summary>
    /// Uses the same settings and serialization, but produces one request over only the last Count
    /// units.
    /// </summary>
    [Serializable]
    public class IntervalLast : IntervalEvery
    {
        protected IntervalLast(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        public IntervalLast()
        {

        }
        public override RequestClass Class
        {
            // All requests from these generators carry the Last class, because the generators read
            // it from their owner.
            get { return RequestClass.Last; }
        }


        /// <summary>
        /// Same sequence as the base AcceptBars, but with the generator types that produce only the
        /// last window.
        /// </summary>
        public override void AcceptBars(IBarDataAccessor _bars, Symbol symbol)
        {
            this.free_generators();

            this.m_generators[IntervalUnit.Bars] = new BarsGenerator(_bars, symbol, this);
            this.m_generators[IntervalUnit.Sessions] = new SessionsGeneratorLast(_bars, symbol, this);
            this.m_generators[IntervalUnit.Weeks] = new WeeksGeneratorLast(_bars, symbol, this);

            this.Generator.Generate();
        }

        public DateTime RequestStartOfSessionsInterval()
        {
            // Relies on AcceptBars having filled the Sessions entry. Without it the dictionary
            // lookup throws.
            return (this.m_generators[IntervalUnit.Sessions] as SessionsGeneratorLast).RequestStartOfInterval();
        }

        /// <summary>
        /// A separate private class that shadows IntervalEvery's BarsGenerator inside IntervalLast.
        /// </summary>
        private class BarsGenerator : IGenerator
        {
            /// <summary>
            /// Number of bars in the latest window. It is less than Count only while fewer bars
            /// exist.
            /// </summary>
            int m_generated_cnt;

            public BarsGenerator(IBarDataAccessor mBars, Symbol mSymbol, IntervalEvery mOwner) : base(mBars, mSymbol, mOwner) { }

            protected override void _bars_EDataChanged(object sender, EventArgs e)
            {
                // Recomputes the window and m_generated_cnt after a data change, then discards the
                // result.
                DataRequest[] requests = this.GenerateRequests;
            }

            public override void Generate()
            {
                this.m_owner.fire_reset(this.GenerateRequests);
            }
            /// <summary>
            /// With 10 bars and Count 3, from_idx = 10 - 3 = 7, so the request spans bars 7-9 and
            /// the count is 3. With 2 bars and Count 3, from_idx is 0 and the count is 2. With no
            /// bars the array is empty.
            /// </summary>
            private DataRequest[] GenerateRequests
            {
                get
                {
                    List<DataRequest> requests = new List<DataRequest>();

                    int bars_count = (int)this.m_bars.Count;
                    if (0 < bars_count)
                    {
                        int from_idx = bars_count - Math.Min(bars_count, this.m_owner.Count);

                        BarInfo from = this.m_bars.GetForBeginOfInterval(from_idx);
                        BarInfo to = this.m_bars[(uint)(bars_count - 1)];

                        this.m_generated_cnt = bars_count - from_idx;
                        requests.Add(new DataRequest(from, to, this.m_owner.Class));
                    }
                    return requests.ToArray();
                }
            }
            public override void OnNewBar(BarPriceLevels barPriceLevels)
            {
                DataRequest[] requests = this.GenerateRequests;
                if (0 < requests.Length)
                {
                    DataRequest r = requests[0];

                    // An update is sent only once the window holds Count bars. Before that, new
                    // bars send nothing.
                    if (m_generated_cnt >= this.m_owner.Count)
                    {
                        this.m_owner.fire_update(r);
                    }
                }
            }
        }
        /// <summary>
        /// Keeps only the last Count sessions as a single request, rescanning incrementally on each
        /// call.
        /// </summary>
        class SessionsGeneratorLast : SessionsGenerator
        {
            public SessionsGeneratorLast(IBarDataAccessor mBars, Symbol mSymbol, IntervalEvery mOwner) : base(mBars, mSymbol, mOwner) { }

            int m_generated_cnt;

            protected override void _bars_EDataChanged(object sender, EventArgs e)
            {
                // A data change only clears the state. The next GenerateRequests scans again from
                // bar 0.
                this.clear();
            }
            override public void Generate()
            {
                this.clear();
                this.m_owner.fire_reset(this.GenerateRequests);
            }

            private void clear()
            {
                this.m_intervals.Clear();
                this.m_sessions.Clear();
                // Resetting the scan position together with the lists keeps ScanSessions from
                // resuming into a list that is now empty.
                this.m_last_bar_idx = 0;

                this.m_generated_cnt = 0;
            }
            /// <summary>
            /// Does not scan. It reports the start of the window from the sessions found by the
            /// last scan. With 5 sessions and Count 2, that is session 3's start. With no sessions
            /// it returns DateTime.MinValue.
            /// </summary>
            public DateTime RequestStartOfInterval()
            {
                int cnt = this.m_sessions.Count;
                if (cnt <= 0)
                {
                    return DateTime.MinValue;
                }
                else
                {
                    int from_idx = cnt - Math.Min(cnt, this.m_owner.Count);
                    SessionInterval sfrom = this.m_sessions[from_idx];
                    return sfrom.Interval.First.Time;
                }
            }
            /// <summary>
            /// Reading this property scans new bars and updates m_generated_cnt. With 5 sessions
            /// and Count 2, the request spans sessions 3-4 and the count becomes 2.
            /// </summary>
            private DataRequest[] GenerateRequests
            {
                get
                {
                    this.ScanSessions();
                    List<DataRequest> requests = new List<DataRequest>();

                    int cnt = this.m_sessions.Count;
                    if (0 < cnt)
                    {
                        int from_idx = cnt - Math.Min(cnt, this.m_owner.Count);
                        SessionInterval sfrom = this.m_sessions[from_idx];
                        SessionInterval sto = this.m_sessions[cnt - 1];

                        this.m_generated_cnt = cnt - from_idx;
                        requests.Add(new DataRequest(sfrom.Interval.First, sto.Interval.Second, this.m_owner.Class));
                    }
                    return requests.ToArray();
                }
            }
            public override void OnNewBar(BarPriceLevels barPriceLevels)
            {
                DataRequest[] requests = this.GenerateRequests;
                if (0 < requests.Length)
                {
                    DataRequest r = requests[0];

                    // As with bars, an update fires only once Count sessions exist.
                    if (m_generated_cnt >= this.m_owner.Count)
                    {
                        this.m_owner.fire_update(r);
                    }
                }
            }
        }
        /// <summary>
        /// Keeps only the last Count weeks as a single request. It builds weeks directly from the
        /// sessions and does not fill m_intervals.
        /// </summary>
        private class WeeksGeneratorLast : WeeksGenerator
        {
            public WeeksGeneratorLast(IBarDataAccessor mBars, Symbol mSymbol, IntervalEvery mOwner) : base(mBars, mSymbol, mOwner) { }

            int m_generated_cnt;

            protected override void _bars_EDataChanged(object sender, EventArgs e)
            {
                this.clear();
            }

            override public void Generate()
            {
                this.clear();
                this.m_owner.fire_reset(this.GenerateRequests);
            }

            private void clear()
            {
                this.m_intervals.Clear();
                this.m_sessions.Clear();
                this.m_weeks.Clear();
                // The scan position is reset with the lists, so the next scan starts at bar 0.
                this.m_last_bar_idx = 0;

                this.m_generated_cnt = 0;
            }



            private DataRequest[] GenerateRequests
            {
                get
                {
                    this.ScanSessions();
                    // ScanWeeks appends, so the old weeks are cleared before each rebuild.
                    this.m_weeks.Clear();
                    this.ScanWeeks();
                    List<DataRequest> requests = new List<DataRequest>();

                    int cnt = this.m_weeks.Count;
                    if (0 < cnt)
                    {
                        // With 4 weeks and Count 2, the request runs from week 2's start to week
                        // 3's end, and m_generated_cnt becomes 2.
                        int from_idx = cnt - Math.Min(cnt, this.m_owner.Count);
                        Pair<DataRequest.Bound> i_week_from = this.m_weeks[from_idx];
                        Pair<DataRequest.Bound> i_week_to = this.m_weeks[cnt - 1];

                        this.m_generated_cnt = cnt - from_idx;
                        requests.Add(new DataRequest(i_week_from.First, i_week_to.Second, this.m_owner.Class));
                    }
                    return requests.ToArray();
                }
            }
            public override void OnNewBar(BarPriceLevels barPriceLevels)
            {
                DataRequest[] requests = this.GenerateRequests;
                if (0 < requests.Length)
                {
                    DataRequest r = requests[0];

                    // Updates wait until Count weeks are available.
                    if (m_generated_cnt >= this.m_owner.Count)
                    {
                        this.m_owner.fire_update(r);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Orders Style values by a fixed rank rather than by their enum values.
    /// </summary>
    public sealed class StyleComparer : IComparer<Style>
    {
        public int Compare(Style x, Style y)
        {
            // For example, Solid (rank 2) compared with Point (rank 4) gives a negative result. A
            // Style missing from the table throws KeyNotFoundException.
            return _comparerHelper[x].CompareTo(_comparerHelper[y]);
        }

        /// <summary>
        /// Ranks run from Invisible at 0 up to HollowGram at 6.
        /// </summary>
        private static Dictionary<Style, int> _comparerHelper = new Dictionary<Style, int>() 
            {
                { Style.Invisible, 0 }, { Style.Visible, 1 }, { Style.Solid, 2 }, 
                { Style.Extended, 3 }, { Style.Point, 4 }, { Style.VisibleWithLabel, 5 }, {Style.HollowGram,6} 
            };
    }
}
namespace ChartingPlugin.Settings
{
	using System;
  using PowerLanguage;
	using System.Runtime.Serialization;


	/// <summary>
	/// Delegate <see cref="Interval.EResetIntervals"/>
	/// </summary>
	public delegate void TIntervalsChanged(params DataRequest[] values);

	/// <summary>
	/// Delegate <see cref="Interval.EAddIntervals"/>
	/// </summary>
	public delegate void TRTInterval(DataRequest value);

	/// <summary>
	/// Delegate <see cref="Interval.EUpdateIntervals"/>
	/// </summary>
	public delegate void TRTIntervalUpd(DataRequest value);

  /// <summary>
  /// Structure for marking the collection of bars.
  /// </summary>
  public interface IBarDataAccessor : System.Collections.Generic.IEnumerable<BarInfo>
  {
    /// <summary>
    /// Return number of bars in collection.
    /// </summary>
     uint Count { get; }

    /// <summary>
    /// Return <see cref="BarInfo"/> instance by index.
    /// </summary>
    /// <param name="_index">Index of the bar.</param>
    /// <returns></returns>
     BarInfo this[uint _index]
     {
       // The generators read bars from 0 to Count - 1 through this getter, casting their int
       // indexes to uint.
       get;
     }

    /// <summary>
    /// Return bar index by specified <see cref="DateTime"/>
    /// </summary>
    /// <param name="dateTime">The <see cref="DateTime"/>.</param>
    /// <returns></returns>
     uint GetIndexByTime(DateTime dateTime);

     /// <summary>
     /// Fire when collection was changed.
     /// </summary>
     event EventHandler EDataChanged;
  }
  /// <summary>
	/// Structure for marking the data interval.
	/// </summary>
	public interface Interval : System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// Fires when the intervals was changed.
		/// </summary>
		event TIntervalsChanged EResetIntervals;

		/// <summary>
		/// Fires when the intervals was appended.
		/// </summary>
		event TRTInterval EAddIntervals;

		/// <summary>
		/// Fires when the changed data at changed interval.
		/// </summary>
		event TRTIntervalUpd EUpdateIntervals;

		/// <summary>
		/// Fires when the duration was changed.
		/// </summary>
		event EventHandler EChanged;

    /// <summary>
    /// Fire before change property.
    /// </summary>
    event EventHandler EBeforeChange;

		/// <summary>
		/// Reset all intervals.
		/// </summary>
		void Reset();

		/// <summary>
		/// Check if settings is by bar interval.
		/// </summary>
		bool IsOneBarBased { get; }


		/// <summary>
		/// Current duration.
		/// </summary>
		string Duration { get; }


		/// <summary>
		/// Get or set duration units.
		/// </summary>
		IntervalUnit Units { get; set; }

    /// <summary>
    /// Accept bars collection.
    /// </summary>
		void AcceptBars(IBarDataAccessor _bars, Symbol symbol);

    /// <summary>
    /// New bar upline.
    /// </summary>
    void OnNewBar(BarPriceLevels _new);

		/// <summary>
		/// Copies all settings from specified <see cref="Interval"/>
		/// </summary>
		/// <param name="interval">The <see cref="Interval"/>.</param>
		void Assign(Interval interval);
	}
}
