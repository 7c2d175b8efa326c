/*
 * Base of the interval kinds. It declares what each kind supplies: bar intake, new-bar handling,
 * copying, serialization and freeing of its generators. It also declares the events a kind uses to
 * announce data requests to reset, add or update, and changes of its own settings. Every fire_
 * helper raises its event only when someone has subscribed.
 */
using System;
using System.Runtime.Serialization;
using PowerLanguage;

namespace ChartingPlugin.Settings
{
    /// <summary> Events of an interval: the requests it generates and the changes of its settings. </summary>
    [Serializable]
    public abstract class IntervalBase : Interval
    {
        public event TIntervalsChanged EResetIntervals;
        public event TRTInterval EAddIntervals;
        public event TRTIntervalUpd EUpdateIntervals;
        public event EventHandler EChanged;
        public event EventHandler EBeforeChange;

        public abstract RequestClass Class { get; }
        public abstract bool IsOneBarBased { get; }
        public abstract string Duration { get; }
        public abstract IntervalUnit Units { get; set; }

        public abstract void AcceptBars(IBarDataAccessor _bars, Symbol symbol);
        public abstract void OnNewBar(BarPriceLevels _new);
        public abstract void Assign(Interval interval);
        public abstract void GetObjectData(SerializationInfo info, StreamingContext context);
        public abstract void free_generators();

        /// <summary>
        /// Reset does nothing but call the kind's free_generators.
        /// </summary>
        public void Reset()
        {
            free_generators();
        }

        /// <summary>
        /// params lets a caller pass any number of requests, none included, which are handed on as
        /// one array.
        /// </summary>
        internal void fire_reset(params DataRequest[] values)
        {
            if (null != EResetIntervals)
                EResetIntervals(values);
        }

        internal void fire_add(DataRequest value)
        {
            if (null != EAddIntervals)
                EAddIntervals(value);
        }

        internal void fire_update(DataRequest value)
        {
            if (null != EUpdateIntervals)
                EUpdateIntervals(value);
        }

        protected void fire_settings_changed()
        {
            if (null != EChanged)
                EChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised before a settings change; fire_settings_changed is the matching call after it.
        /// </summary>
        protected void fire_settings_before_changed()
        {
            if (null != EBeforeChange)
                EBeforeChange(this, EventArgs.Empty);
        }
    }
}
