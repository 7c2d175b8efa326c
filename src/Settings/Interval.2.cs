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
