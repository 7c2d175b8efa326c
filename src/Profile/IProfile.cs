/*
 * Defines a point pairing a price with a bar bound and compared by value on both. It also adds an
 * extension that measures how much more of a profile's volume lies above its value area than below
 * it.
 */
using System;
using PowerLanguage;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Runtime;
using DataLoader = PLDataLoader.DataLoader_;
using System.Globalization;

namespace ChartingPlugin.Profile
{
  internal class DevelopPoint : IEquatable<DevelopPoint>
  {
    public readonly Price Price;
    public DataRequest.Bound BarInfo;

    public bool Equals(DevelopPoint other)
    {
      if (ReferenceEquals (null, other))
        return false;
      if (ReferenceEquals (this, other))
        return true;
      return Equals (Price, other.Price) && BarInfo.Equals (other.BarInfo);
    }

    public override bool Equals (object obj)
    {
      if (ReferenceEquals (null, obj))
        return false;
      if (ReferenceEquals (this, obj))
        return true;
      if (obj.GetType () != GetType ())
        return false;
      return Equals ((DevelopPoint)obj);
    }

    public override int GetHashCode ()
    {
      unchecked
      {
        // Null Price hashes as 0. The unchecked block lets the multiplication by 397 wrap instead
        // of throwing, and both fields used by Equals feed the hash.
        return ((Price != null ? Price.GetHashCode () : 0)*397) ^ BarInfo.GetHashCode ();
      }
    }

    public static bool operator == (DevelopPoint left, DevelopPoint right)
    {
      // The static object Equals handles a null on either side before calling the override, so two
      // nulls compare equal.
      return Equals (left, right);
    }

    public static bool operator != (DevelopPoint left, DevelopPoint right)
    {
      return !Equals (left, right);
    }

    public DevelopPoint (Price price, DataRequest.Bound barInfo)
    {
      Price = price;
      BarInfo = barInfo;
    }

    public DevelopPoint (Price price, ChartingPlugin.Settings.BarInfo bar) : this (price, new DataRequest.Bound (bar))
    {}

    /// <summary>
    /// Converts BarPriceLevels to BarInfo and then to Bound, so every constructor ends in the
    /// primary one.
    /// </summary>
    public DevelopPoint (Price price, BarPriceLevels bar) : this (price, new ChartingPlugin.Settings.BarInfo (bar))
    {}

    public bool IsOpened
    {
      get { return BarInfo.Opened; }
    }

    public ChartPoint AsChartPoint
    {
      get { return new ChartPoint (BarInfo.Time, Price.Dbl); }
    }

    static public DevelopPoint Empty
    {
      // Empty is null, so emptiness is tested with ==, which stays null-aware through Equals.
      get { return null;}
    }
  }
  
  internal static class IProfileExt
  {
    public static decimal ImF (this IProfile _this)
    {
      // For example, above 30, below 20 and total 100 give 0.3 - 0.2 = 0.1, which is formatted as
      // "10.00 %" under the invariant culture.
      var above = _this.AboveVAVolume / _this.TotalValue;
      var below = _this.BelowVAVolume / _this.TotalValue;
      return above - below;
    }

    public static string ImFAsString (this IProfile _this)
    {
      return ImF (_this).ToString ("P", CultureInfo.InvariantCulture);
    }
  }

}
