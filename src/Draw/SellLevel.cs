/*
 * Defines a base for level views that read a BuySellCountLevel and choose which of its numbers
 * counts as the value, plus a view that takes the sell value. Equality and hashing follow the
 * underlying level and the runtime type, so hash codes stay consistent with Equals.
 */
using System.Drawing;
using ChartingPlugin.Profile;
using ChartingPlugin.Settings;

namespace ChartingPlugin.Draw
{

	internal abstract class LevelEx : ILevel
	{
		protected BuySellCountLevel m_impl;

		protected bool Equals( LevelEx other )
		{
			return object.Equals( m_impl, other.m_impl );
		}

		public override bool Equals( object obj )
		{
			if( ReferenceEquals( null, obj ) ) return false;
			if( ReferenceEquals( this, obj ) ) return true;
			// A BuyLevel and a SellLevel over the same level are unequal because their types
			// differ.
			if( obj.GetType() != GetType() ) return false;
			return Equals( (LevelEx) obj );
		}

		public override int GetHashCode()
		{
			return m_impl != null ? m_impl.GetHashCode() : 0;
		}

		public static bool operator ==( LevelEx left, LevelEx right )
		{
			// object.Equals handles null on either side before calling the virtual Equals.
			return object.Equals( left, right );
		}

		public static bool operator !=( LevelEx left, LevelEx right )
		{
			return !object.Equals( left, right );
		}

		public PowerLanguage.Price Price { get { return m_impl.Price; } }

		public abstract decimal Value { get; }

		public decimal ValueDelta { get { return m_impl.ValueDelta; } }

		public decimal AskTradedValue { get { return m_impl.AskTradedValue; } }
		public decimal BidTradedValue { get { return m_impl.BidTradedValue; } }

		public void Aggregate( ILevel other )
		{
			System.Diagnostics.Trace.Assert( false, "What are fuck?" );
		}

		/// <summary>
		/// Text comes from the underlying level, not from the overridden Value.
		/// </summary>
		public virtual string ValueAsString( TextStyle style, VolumeProfileSettings mMainSett )
		{
			return m_impl.ValueAsString( style, mMainSett );
		}

		public virtual Brush GetBrushForFill( RectSettings sett, decimal max, VolumeProfileSettings mMainSett )
		{
			return m_impl.GetBrushForFill( sett, max, mMainSett );
		}

		/// <summary>
		/// Throws InvalidCastException unless the level is a BuySellCountLevel.
		/// </summary>
		protected LevelEx( ILevel _impl )
		{
			m_impl = (BuySellCountLevel) _impl;
		}

		public bool Equals( ILevel other )
		{
			return Equals( this, other );
		}
	}

	internal class SellLevel : LevelEx
	{
		public SellLevel( ILevel _impl ) : base( _impl )
		{
		}

		public override decimal Value { get { return m_impl.SellValue; } }
	}
}
