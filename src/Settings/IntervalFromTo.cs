/*
 * Describes a from/to span of chart bars and turns it into a DataRequest against the bars
 * currently loaded. AcceptBars rebuilds the request and fires a reset, and OnNewBar fires an
 * update. Each setter sends the before-change and after-change notifications only when the value
 * really changes. When the span starts after the last loaded bar, a five-second timer polls until
 * data arrives, then fires a reset. In non-timed-end mode the end is derived from the Bars count,
 * and the To fields are rewritten directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using PowerLanguage;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace ChartingPlugin.Settings
{
    [Serializable]
    public class IntervalFromTo : IntervalBase
    {
        private TimeZoneInfo _timeZoneSettings = TimeZoneInfo.Local; // Keep!
        public TimeZoneInfo TimeZoneSettings
        {
            get
            {
                // Falls back to the local zone whenever the field is null.
                if (_timeZoneSettings == null)
                {
                    _timeZoneSettings = TimeZoneInfo.Local;
                }
                return _timeZoneSettings;
            }
            private set
            {
                _timeZoneSettings = value;
            }
        }

        public override RequestClass Class
        {
            get
            {
                return RequestClass.SingleFromTo;
            }
        }

        /// <summary>
        /// Returns DataRequest.Empty when there are no bars. It also returns Empty in timed-end
        /// mode when the span is closed and not increasing (From &gt;= To), or when the first bar
        /// comes after a closed To.
        /// </summary>
        DataRequest GenerateRequest
        {
            get
            {
                if (m_bars.Any())
                {
                    if (!(ToIsOpened || From < To) || m_bars[0].Time > To && !ToIsOpened)
                    {
                        if (IsTimedEnd)
                        {
                            // Timed end mode: the range lies outside the chart data, don't request data.
                            return DataRequest.Empty;
                        }
                    }
                }
                else
                {
                    return DataRequest.Empty;
                }

                { // Check if chart doesn't have needed data
                    // If the chart has not reached From yet, a polling timer is created once and
                    // retries through OnCheckChartData.
                    BarInfo lastBar = m_bars.Last();
                    if (lastBar.Time < From)
                    {
                        if (_timer == null)
                        {
                            _timer = new Timer(OnCheckChartData, null, 5000, 5000);
                        }
                        return DataRequest.Empty;
                    }
                }

                // first is the first bar at or after From. i is the last bar at or before a closed
                // To, otherwise 0, and is raised to at least first. Example: bars at 9:00, 9:05
                // and 9:10 with From 9:03 and a closed To of 9:07 give first = 1 and i = 1.
                IEnumerable<BarInfo> bars = m_bars.Where(b => b.Time >= From);
                uint first = ((!bars.Any()) ? m_bars.Last().Index : bars.First().Index);
                bars = m_bars.Where(b => b.Time <= To);
                uint i = ((!ToIsOpened && bars.Any()) ? bars.Last().Index : 0u);
                if (i < first)
                {
                    i = first;
                }
                DateTime endTime = (!ToIsOpened) ? To : m_bars.Last().Time;

                // The end becomes first + Bars, capped at the last bar, and the fields are written
                // past the setters, so no change notifications fire. Example: with 3 bars and
                // first = 1, Bars 1 gives i = 2 with the end closed, while Bars 5 gives i = 2 with
                // the end open because 6 > 2.
                if (!IsTimedEnd)
                {
                    uint limit = m_bars.Count - 1u;
                    uint u = first + (uint)Bars;
                    i = Math.Min(limit, u);
                    m_to = (endTime = m_bars[i].Time);
                    m_to_is_opened = (u > limit);
                }

                return new DataRequest(
                    new DataRequest.Bound(From, (int)first, 0u, 0u),
                    new DataRequest.Bound(endTime, (int)i, uint.MaxValue, 0u, ToIsOpened),
                    Class);
            }
        }

        public DateTime From
        {
            get
            {
                return m_from;
            }
            // Same pattern as the other setters: before-change, assign, after-change, and only
            // when the new value differs.
            set
            {
                if (m_from != value)
                {
                    fire_settings_before_changed();
                    m_from = value;
                    fire_settings_changed();
                }
            }
        }
        public DateTime To
        {
            get
            {
                return m_to;
            }
            set
            {
                if (m_to != value)
                {
                    fire_settings_before_changed();
                    m_to = value;
                    fire_settings_changed();
                }
            }
        }
        public bool ToIsOpened
        {
            get
            {
                return m_to_is_opened;
            }
            set
            {
                if (m_to_is_opened != value)
                {
                    fire_settings_before_changed();
                    m_to_is_opened = value;
                    fire_settings_changed();
                }
            }
        }
        public int Bars
        {
            get
            {
                return m_barCount;
            }
            set
            {
                if (m_barCount != value)
                {
                    fire_settings_before_changed();
                    m_barCount = value;
                    fire_settings_changed();
                }
            }
        }
        public bool IsTimedEnd
        {
            get
            {
                return m_timed_end;
            }
            set
            {
                if (m_timed_end != value)
                {
                    fire_settings_before_changed();
                    m_timed_end = value;
                    fire_settings_changed();
                }
            }
        }
        public override bool IsOneBarBased
        {
            get
            {
                return false;
            }
        }
        public override string Duration
        {
            get
            {
                return string.Empty;
            }
        }
        public override IntervalUnit Units
        {
            get
            {
                return IntervalUnit.Bars;
            }
            // The unit is fixed at Bars, so assigned values are ignored.
            set
            {
            }
        }

        public IntervalFromTo()
        { }

        /// <summary>
        /// Each entry is read on its own, so one missing or bad value doesn't lose the rest. The
        /// fallbacks are ToIsOpened false, the local zone, Bars 1 and IsTimedEnd true, while a
        /// failed From/To read is only traced. Setting values through the setters fires change
        /// notifications.
        /// </summary>
        protected IntervalFromTo(SerializationInfo info, StreamingContext context)
        {
            try
            {
                From = info.GetDateTime("From");
                To = info.GetDateTime("To");
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
            try
            {
                ToIsOpened = info.GetBoolean("ToIsOpened");
            }
            catch (Exception)
            {
                ToIsOpened = false;
            }
            try
            {
                TimeZoneSettings = TimeZoneInfo.FromSerializedString(info.GetString("TimeZoneSettings"));
            }
            catch
            {
                TimeZoneSettings = TimeZoneInfo.Local;
            }
            try
            {
                Bars = info.GetInt32("Bars");
            }
            catch (Exception)
            {
                Bars = 1;
            }
            try
            {
                IsTimedEnd = info.GetBoolean("IsTimedEnd");
            }
            catch (Exception)
            {
                IsTimedEnd = true;
            }
        }

        /// <summary>
        /// Does nothing if the zone is unchanged. The zone swap itself fires no notification. With
        /// isChangeDateTime, From and To are read as wall-clock times in the old zone and
        /// converted: 10:00 in UTC+2 becomes 08:00 in UTC. Unspecified kind avoids the
        /// ArgumentException that ConvertTime throws when a Local or Utc kind conflicts with the
        /// source zone.
        /// </summary>
        public void SetTimeZone(TimeZoneInfo timeZoneSettings, bool isChangeDateTime)
        {
            if (TimeZoneSettings.Equals(timeZoneSettings)) return;

            TimeZoneInfo timeZoneSettings_old = TimeZoneSettings;
            TimeZoneSettings = timeZoneSettings;
            if (isChangeDateTime)
            {
                From = TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(From, DateTimeKind.Unspecified), timeZoneSettings_old, timeZoneSettings);
                To = TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(To, DateTimeKind.Unspecified), timeZoneSettings_old, timeZoneSettings);
            }
        }

        public override void OnNewBar(BarPriceLevels barPriceLevels)
        {
            DataRequest generateRequest = GenerateRequest;
            if (DataRequest.Empty != generateRequest)
            {
                fire_update(generateRequest);
            }
        }

        /// <summary>
        /// The bars must be stored before GenerateRequest runs, because it reads m_bars.
        /// </summary>
        public override void AcceptBars(IBarDataAccessor _bars, Symbol symbol)
        {
            m_bars = _bars;
            DataRequest generateRequest = GenerateRequest;
            if (DataRequest.Empty != generateRequest)
            {
                fire_reset(generateRequest);
            }
        }

        /// <summary>
        /// The cast throws if the other interval is of another type. Copying through the setters
        /// fires notifications for each changed field.
        /// </summary>
        public override void Assign(Interval interval)
        {
            IntervalFromTo other = (IntervalFromTo)interval;
            From = other.From;
            To = other.To;
            ToIsOpened = other.ToIsOpened;
            TimeZoneSettings = other.TimeZoneSettings;
            Bars = other.Bars;
            IsTimedEnd = other.IsTimedEnd;
        }

        /// <summary>
        /// The keys must match those read by the deserialization constructor; the time zone is
        /// stored as its serialized string.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("From", From);
            info.AddValue("To", To);
            info.AddValue("ToIsOpened", ToIsOpened);
            info.AddValue("TimeZoneSettings", TimeZoneSettings.ToSerializedString());
            info.AddValue("Bars", Bars);
            info.AddValue("IsTimedEnd", IsTimedEnd);
        }

        /// <summary>
        /// Stops the polling timer; a second call does nothing because the field is cleared.
        /// </summary>
        public override void free_generators()
        {
            if (_timer != null) _timer.Dispose();
            _timer = null;
        }
        #region Private Fileds
        private DateTime m_from;
        private DateTime m_to;
        private bool m_to_is_opened;
        private IBarDataAccessor m_bars;
        private int m_barCount = 1;
        private bool m_timed_end = true; // State=1 if timed end
        private Timer _timer;

        /// <summary>
        /// Runs on a thread-pool timer thread. Once a non-empty request can be built, the timer is
        /// stopped before the reset fires. ArgumentOutOfRange and NullReference exceptions stop the
        /// timer silently, while any other exception is traced and polling continues.
        /// </summary>
        private void OnCheckChartData(object state)
        {
            try
            {
                DataRequest generateRequest = GenerateRequest;
                if (DataRequest.Empty != generateRequest)
                {
                    _timer.Dispose();
                    _timer = null;
                    this.fire_reset(generateRequest);
                }
            }
            catch(Exception ex)
            {
                if(ex is ArgumentOutOfRangeException || ex is NullReferenceException)
                {// Yes! We have Exception on close application. GC?
                    if (_timer != null) _timer.Dispose();
                    _timer = null;
                }
                else
                    Trace.TraceError(@"IntervalFromTo.OnCheckChartData unpredicted behaviour. exception msg: {0}", ex.Message);
            }
        }
        #endregion

    }
}
