/*
 * Base for one price level of a volume profile: it holds a Price and a decimal Value and compares
 * levels by both, and it picks the brush used to fill the level. Subclasses supply the ask/bid
 * traded split, the merging of another level through Aggregate, and the text shown for the level.
 * Equality also requires the same runtime type, so levels of different subclasses at the same
 * price and value are unequal.
 */
using System;
using System.Drawing;
using ChartingPlugin.Draw;
using ChartingPlugin.Profile;
using ChartingPlugin.Settings;
using PowerLanguage;

namespace ChartingPlugin
{
	internal abstract class BaseLevel : ILevel, IEquatable<ILevel>
	{
		public Price Price { get; protected set; }

		public virtual decimal Value { get; protected set; }

		/// <summary>
		/// Defaults to the plain Value; subclasses that split volume into sides override it with
		/// their difference.
		/// </summary>
		public virtual decimal ValueDelta { get { return Value; } }

		protected bool Equals(BaseLevel other)
		{
			return Price == other.Price && Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Comparing GetType instead of using a type test keeps equality symmetric between a
			// base level and a subclass level.
			if (obj.GetType() != this.GetType()) return false;
			return Equals((BaseLevel)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Uses the same two fields as Equals; a null Price hashes as 0, and unchecked lets
				// the multiplication wrap instead of throwing on overflow.
				return ((Price != null ? Price.GetHashCode() : 0) * 397) ^ Value.GetHashCode();
			}
		}

		public static bool operator ==(BaseLevel left, BaseLevel right)
		{
			// The static object.Equals handles a null on either side before it calls the override,
			// so two null levels compare equal.
			return Equals(left, right);
		}

		public static bool operator !=(BaseLevel left, BaseLevel right)
		{
			return !Equals(left, right);
		}

		public abstract decimal AskTradedValue { get; }

		public abstract decimal BidTradedValue { get; }

		public Brush GetBrushForFill(RectSettings sett, decimal max, VolumeProfileSettings mMainSett)
		{
			// Every style other than Solid gets a gradient scaled by this level's Value against
			// max.
			if (sett.Style != Settings.Style.Solid)
			{
				return sett.GradientBrush(this.Value, max, mMainSett);
			}
			return sett.Brush(mMainSett);
		}

		public abstract void Aggregate(ILevel other);

		public abstract string ValueAsString(TextStyle style, VolumeProfileSettings mMainSett);

		public bool Equals(ILevel other)
		{
			// Goes through the object override so the same runtime-type check applies.
			return this.Equals((object)other);
		}
	}
}
