namespace ChartingPlugin.Settings
{
	/// <summary>
	/// Enum with all possible <see cref="RectSettings.Style"/>
	/// </summary>
	public enum Style
	{
		/// <summary>
		/// Invisible
		/// </summary>
		Invisible,

		/// <summary>
		/// Visible
		/// </summary>
		Visible,

		/// <summary>
		/// Solid
		/// </summary>
		Solid,

		/// <summary>
		/// HollowGram
		/// </summary>
		HollowGram,

		/// <summary>
		/// Extended to both sides
		/// </summary>
		Extended,

		/// <summary>
		/// Visible with label
		/// </summary>
		VisibleWithLabel,

		/// <summary>
		/// Each level as Rectangle.
		/// </summary>
		Point
			
	}

	/// <summary>
	/// Enum with all possible <see cref="RectSettings.Style"/>
	/// </summary>
	public enum VisibleStyle
	{
		/// <summary>
		/// Visible
		/// </summary>
		Visible,

		/// <summary>
		/// VolumeShading
		/// </summary>
		VolumeShading,

		/// <summary>
		/// Line
		/// </summary>
		Line
	}

	/// <summary>
	/// Enum with all possible <see cref="TextSettings.Style"/>
	/// </summary>
	public enum TextStyle
	{
		/// <summary>
		/// Invisible
		/// </summary>
		Invisible,

		/// <summary>
		/// TotalTicks
		/// </summary>
		TotalTicks,

		/// <summary>
		/// POC
		/// </summary>
		POC,

		/// <summary>
		/// BuyvsSellVolume
		/// </summary>
		BuyvsSellVolume,

		/// <summary>
		/// Delta
		/// </summary>
		Delta
	}

	/// <summary>
	/// Enum with all possible <see cref="ProfileS_Settings.ProfileType"/>
	/// </summary>
	public enum ProfileType
	{
		/// <summary>
		/// Market Profile
		/// </summary>
		Time,

		/// <summary>
		/// Volume Profile
		/// </summary>
		Volume,

		/// <summary>
		/// Buy / Sell Ctrl Volume Profile 
		/// </summary>
		BuySellVolume,

		/// <summary>
		/// Delta Volume Profile 
		/// </summary>
		Delta,

		/// <summary>
		/// Dominant Bid/Ask Ctrl Delta Volume
		/// </summary>
		Dominant

	}

	/// <summary>
	/// Enum with possible <see cref="ProfileS_Settings.Alignment"/>
	/// </summary>
	public enum EAlignment
	{
		/// <summary>
		/// Left is zero, so it is the value of an unset EAlignment field.
		/// </summary>
		Left,
		Right
	}

	/// <summary>
	/// Enum with possible <see cref="Interval.Units"/>
	/// </summary>
	public enum IntervalUnit
	{
		/// <summary>
		/// Bars
		/// </summary>
		Bars,

		/// <summary>
		/// Sessions
		/// </summary>
		Sessions,

		/// <summary>
		/// Weeks
		/// </summary>
		Weeks
	}

	/// <summary>
	/// Enum with possible <see cref="VolumeProfileSettings.OutlineType"/>
	/// </summary>
	public enum OutlineStyle
	{
		/// <summary>
		/// Show only outline equal Value Area.
		/// </summary>
		Invisible,

		/// <summary>
		/// Show all becks until border and mark "Value Area". Each block with calculated <see cref="RectSettings.Style">style</see>.
		/// </summary>
		AllBlocks,

		/// <summary>
		/// Mark block outline with Point ofcontrol.
		/// </summary>
		POC,

		/// <summary>
		/// From <see cref="MinDelta"/> to <see cref="MaxDelta"/>
		/// </summary>
		MinMaxDelta,

		/// <summary>
		/// From <see cref="MinDelta"/> to up until <see cref="OutlineMarkStyle">border</see>.
		/// </summary>
		MinDelta,

		/// <summary>
		/// From <see cref="MaxDelta"/> to down until <see cref="OutlineMarkStyle">border</see>.
		/// </summary>
		MaxDelta,

		/// <summary>
		/// From <see cref="MinVolume"/> to up and down until <see cref="OutlineMarkStyle">border</see>.
		/// </summary>
		MinVolume,
	}   

	/// <summary>
	/// Enum with possible <see cref="ProfileS_Settings.Alignment"/> with value not supported by TD.
	/// </summary>
	public enum ProfileByBarAlign
	{
		/// <summary>
		/// center
		/// </summary>
		Center,

		/// <summary>
		/// right
		/// </summary>
		Right,

		/// <summary>
		/// left
		/// </summary>
		Left,

		/// <summary>
		/// right border
		/// </summary>
		RightBound,

		/// <summary>
		/// left border
		/// </summary>
		LeftBound
	}

  /// <summary>
  /// How to calculate volume on each level
  /// </summary>
  public enum BreakDownVolume
  {
    /// <summary>
    /// First member, so it is the default of an unset BreakDownVolume field.
    /// </summary>
    UpDownTicks,
    /// <summary>
    /// Splits volume by trades at the ask and at the bid.
    /// </summary>
    AskBidTraded,
  }

}
