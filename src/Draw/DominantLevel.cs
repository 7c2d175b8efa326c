/*
 * Keeps a level's total value but fills it only when its side dominates. For example, buy 7 and
 * sell 3 give delta 4, which the instance with _negative false fills and the negative one leaves
 * null.
 */
using System.Drawing;
using ChartingPlugin.Profile;
using ChartingPlugin.Settings;

namespace ChartingPlugin.Draw
{
	internal class DominantLevel : LevelEx
	{
		private readonly bool m_negative;

		public DominantLevel( bool _negative, ILevel _src ) : base( _src )
		{
			m_negative = _negative;
		}

		private decimal Delta { get { return m_impl.BuyValue - m_impl.SellValue; } }

		public override decimal Value { get { return m_impl.Value; } }

		public override Brush GetBrushForFill( RectSettings sett, decimal max, VolumeProfileSettings mMainSett )
		{
			if( m_negative )
			{
				if( 0 > Delta )
					return base.GetBrushForFill( sett, max, mMainSett );
			}
			else
			{
				if( 0 < Delta )
					return base.GetBrushForFill( sett, max, mMainSett );
			}
			// Equal buy and sell values reach here on both sides, leaving the level unfilled.
			return null;
		}
	}
}
