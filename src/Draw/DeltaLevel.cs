/*
 * Shows a level's buy/sell delta as an unsigned value and fills it only on its chosen side. For
 * example, delta -5 gives Value 5 and is filled by the negative instance, while the other returns
 * null.
 */
using System;
using System.Drawing;
using ChartingPlugin.Profile;
using ChartingPlugin.Settings;

namespace ChartingPlugin.Draw
{
	internal class DeltaLevel : LevelEx
	{
		private readonly bool m_negative;

		public DeltaLevel( bool _negative, ILevel _src ) : base( _src )
		{
			m_negative = _negative;
		}

		private decimal Delta { get { return m_impl.ValueDelta; } }

		public override decimal Value
		{
			get { return Math.Abs( Delta ); }
		}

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
			// A zero delta falls through here on both sides, so the level gets no fill.
			return null;
		}
	}
}
