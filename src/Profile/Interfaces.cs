namespace ChartingPlugin.Profile
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;

  using ChartingPlugin.Draw;
  using ChartingPlugin.Settings;

  using PowerLanguage;

  /// <summary>
  /// on profile changed data
  /// </summary>
  /// <param name="_full">true if full profile changed</param>
  internal delegate void TProfileChanged(bool _full);

  /// <summary>
  /// The profile interface.
  /// </summary>
  internal interface IProfile
  {
    /// <summary>
    /// Get the levels collection of value area.
    /// </summary>
    IEnumerable<ILevel> ValueArea { get; }

    /// <summary>
    /// Get the  Point of contol.
    /// </summary>
    ILevel POC { get; }

    /// <summary>
    /// Min delta.
    /// </summary>
    ILevel MinDelta { get; }

    /// <summary>
    /// Max delta.
    /// </summary>
    ILevel MaxDelta { get; }

    /// <summary>
    /// Min volume.
    /// </summary>
    ILevel MinVolume { get; }

    /// <summary>
    /// Время нахождения цены выше/ниже текущего значения.
    /// Всегда считается весь объем.
    /// </summary>
    ICollection<ILevel> TPO { get; }

    /// <summary>
    /// Get the <see cref="Price"/> of the open.
    /// </summary>
    Price Open { get; }

    /// <summary>
    /// Get the <see cref="Price"/> of the close.
    /// </summary>
    Price Close { get; }

    /// <summary>
    /// Tells whether the profile needs drawing for the given begin..end range.
    /// </summary>
    bool Need2Draw(uint begin, uint end);

    /// <summary>
    /// Get the <see cref="DataRequest"/> for the profile.
    /// </summary>
    DataRequest Request { get; }

    /// <summary>
    /// Returns true when the profile have data. Null data state mean need update.
    /// </summary>
    bool HaveData { get; }

    /// <summary>
    /// Exclusive create <see cref="Price"/> object that relate to this profile.
    /// </summary>
    /// <param name="value">The value to create <see cref="Price"/> for.</param>
    /// <returns><see cref="Price"/></returns>
    Price CreatePrice(double value);

    /// <summary>
    /// Called when is be new tick to accumulate.
    /// </summary>
    /// <param name="_increment">New <see cref="BarPriceLevels"/> part to consider.</param>
    /// <param name="fullBar">Full bar <see cref="BarPriceLevels"/> to consider.</param>
    void NewTick(BarPriceLevels _increment, BarPriceLevels fullBar);

    /// <summary>
    /// Called on new TD Bar is baken.
    /// </summary>
    /// <param name="_new_bar">New bar <see cref="BarPriceLevels"/></param>
    /// <param name="_prev_bar">Prev bar <see cref="BarPriceLevels"/></param>
    void NewBar(BarPriceLevels _new_bar, BarPriceLevels _prev_bar);

    /// <summary>
    /// Update data of the profile for the new request.
    /// </summary>
    /// <param name="request">New data request.</param>
    void Update(DataRequest request);

    /// <summary>
    /// Ask profile to rebuild all levels from the start.
    /// </summary>
    void ReBuild();

    /// <summary>
    /// Typed as object, so the profile holds the drawer's state without depending on its shape.
    /// </summary>
    object DrawContext
    {
      get;
      set;
    }

    /// <summary>
    /// Contain last caklulated geometry.
    /// </summary>
    ProfileS_Geometry.ProfGeometry LastDrawGeom { get; set; }

    /// <summary>
    /// Totals are decimal, like the ILevel values they come from.
    /// </summary>
    decimal TotalValue { get; }

    /// <summary>
    /// Value-area volume, with AboveVAVolume and BelowVAVolume giving the volume on either side of
    /// it.
    /// </summary>
    decimal VAVolume { get; }

    decimal AboveVAVolume { get; }

    decimal BelowVAVolume { get; }

    /// <summary>
    /// Develop* properties return the live List, so anything a caller adds or removes changes the
    /// profile's own data.
    /// </summary>
    List<DevelopPoint> DevelopUPVA { get; }

    List<DevelopPoint> DevelopDownVA { get; }

    List<DevelopPoint> DevelopPOC { get; }

    List<DevelopPoint> DevelopMinVolume { get;  }

    List<DevelopPoint> DevelopMinDelta { get; }

    List<DevelopPoint> DevelopMaxDelta { get; }

    DevelopPoint NakedUpVA { get; }

    DevelopPoint NakedDownVA { get; }

    DevelopPoint NakedPOC { get; }

    DevelopPoint NakedMinVolume { get; }

    /// <summary>
    /// Settable from outside; the profile is told whether it is the last one.
    /// </summary>
    bool IsLast
    {
      get;
      set;
    }
  }

  /// <summary>
  /// Interface for profiles collection
  /// </summary>
  internal interface IProfileCtx
  {
    /// <summary>
    /// Get used <see cref="PriceCtx"/>
    /// </summary>
    PriceCtx PriceCtx { get; }

    /// <summary>
    /// Get <see cref="VolumeProfileSettings"/>
    /// </summary>
    VolumeProfileSettings Settings { get; }

    /// <summary>
    /// Bar data the profiles in this collection read from.
    /// </summary>
    IBarDataAccessor Bars { get; }

    /// <summary>
    /// Create and accept <see cref="ILevel">levels</see> for one <see cref="Price">price level</see> of <see cref="BarPriceLevels"/>
    /// </summary>
    /// <param name="_bar">Bar data</param>
    /// <param name="_acceptor">object will accept levels</param>
    void CreateLevels(BarPriceLevels _bar, ILevelsAcceptor _acceptor);

    /// <summary>
    /// Takes one DevelopPoint at a time.
    /// </summary>
    void RegisterExtendedPt(DevelopPoint pt);
  }

  /// <summary>
  /// One price level; IEquatable lets levels be compared and looked up in collections such as TPO.
  /// </summary>
  internal interface ILevel : IEquatable<ILevel>
  {
    #region Properties

    /// <summary>
    /// Get the <see cref="Price"/> of this level.
    /// </summary>
    Price Price { get; }

    /// <summary>
    /// Value, delta and the ask/bid traded amounts are decimal, so aggregating many levels adds
    /// them without binary rounding.
    /// </summary>
    decimal Value { get; }

    decimal ValueDelta { get; }

    decimal AskTradedValue { get; }

    decimal BidTradedValue { get; }

    #endregion

    #region Methods

    /// <summary>
    /// Aggregate the specified _other level as one.
    /// </summary>
    /// <param name="other">The level to aggregate at this Level</param>
    void Aggregate(ILevel other);

    /// <summary>
    /// The main settings are passed on each call rather than stored in the level.
    /// </summary>
    string ValueAsString(TextStyle style, VolumeProfileSettings mMainSett);

    /// <summary>
    /// The max value and both settings come from the caller on every call.
    /// </summary>
    Brush GetBrushForFill(RectSettings sett, decimal max, VolumeProfileSettings mMainSett);
    #endregion
  }

  /// <summary>
  /// The class accepting <see cref="ILevel"/>.
  /// </summary>
  internal interface ILevelsAcceptor
  {
    /// <summary>
    /// Receives each level that IProfileCtx.CreateLevels produces for a bar.
    /// </summary>
    void Accept(ILevel _lev);
  }
}
