/*
 * Exposes a wrapped level's buy value as its Value for drawing.
 */
using ChartingPlugin.Profile;

namespace ChartingPlugin.Draw
{
	internal class BuyLevel : LevelEx
	{
		public BuyLevel( ILevel _impl ) : base( _impl )
		{
		}

		public override decimal Value { get { return m_impl.BuyValue; } }
	}
}
