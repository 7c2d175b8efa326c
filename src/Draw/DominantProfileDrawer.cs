/*
 * Draws a dominant profile in layers: buy and sell volume histograms, the value area, the POC and
 * the minimum-volume level. Invisible layers are dropped, the rest are drawn in the order
 * _styleComparer gives their styles, and draw_final closes with the buy-volume settings. Nothing
 * is drawn when prepare_draw returns false.
 */
using System;
using System.Linq;
using ChartingPlugin.Profile;
using ChartingPlugin.Settings;

namespace ChartingPlugin.Draw
{
	class DominantProfileDrawer : DoubleVolumeProfileDrawer
	{
		/// <summary>
		/// The type goes to the base constructor; m_settings used below is the base class's field.
		/// </summary>
		public DominantProfileDrawer( VolumeProfileSettings mSettings, ProfileType _t )
			: base( mSettings, _t )
		{
		}

		public override void Draw( DrawContextEx ctx, IProfile _prof )
		{
			if( !prepare_draw( ctx, _prof ) ) return;
			var actions = new[]
			{
					Tuple.Create( m_settings.BuyVolume.Style, new System.Action( () =>
						draw_TPO( ctx, new ProfileDecorator<DominantLevel>( _prof, level => new DominantLevel( false, level ) ), m_settings.BuyVolume, m_settings ) ) ), 
					Tuple.Create( m_settings.SellVolume.Style, new System.Action( () =>
						draw_TPO( ctx, new ProfileDecorator<DominantLevel>( _prof, level => new DominantLevel( true, level ) ), m_settings.SellVolume, m_settings ) ) ), 
					Tuple.Create( m_settings.VA.Style, new System.Action( () => draw_VA( ctx, _prof, m_settings ) ) ), 
					Tuple.Create( m_settings.POC.Style, new System.Action( () => draw_POC( ctx, _prof, m_settings, true ) ) ), 
					Tuple.Create( m_settings.MinVolume.Style, new System.Action( () => draw_POC( ctx, _prof, m_settings, false ) ) ), 
			};
			foreach( var action in actions.Where( a => ( a.Item1 != Style.Invisible ) ).OrderBy( a => a.Item1, _styleComparer ) )
				action.Item2();
			draw_final( ctx, _prof, m_settings.BuyVolume, m_settings );
		}
	}
}
