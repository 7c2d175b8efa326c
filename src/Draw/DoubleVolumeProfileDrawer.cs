/*
 * Draws a profile as separate buy and sell layers plus value area, POC and minimum-volume marks.
 * Each part is paired with its style, invisible parts are dropped, and the rest run in the order
 * the style comparer gives. The final pass then uses the buy-volume settings.
 */
using System;
using System.Linq;
using ChartingPlugin.Profile;
using ChartingPlugin.Settings;

namespace ChartingPlugin.Draw
{
	class DoubleVolumeProfileDrawer : VolumeProfileDrawerBase
	{
		protected readonly DoubleVolumeVisualSettings m_settings;

		/// <summary>
		/// Runs the protected constructor first so m_main_sett is set before the visual settings
		/// for _t are read; settings of another type fail the cast.
		/// </summary>
		public DoubleVolumeProfileDrawer( VolumeProfileSettings mSettings, ProfileType _t )
			: this( mSettings )
		{
			m_settings = (DoubleVolumeVisualSettings) m_main_sett.VisualSettings[_t];
		}

		protected DoubleVolumeProfileDrawer( VolumeProfileSettings mSettings )
		{
			m_main_sett = mSettings;
		}
		public override void Draw( DrawContextEx ctx, IProfile _prof )
		{
			// When preparation fails nothing is drawn, not even the final pass.
			if( !prepare_draw( ctx, _prof ) ) return;
			var _buy_v = m_settings.BuyVolume;
			var _sell_v = m_settings.SellVolume;
			var actions = new[]
			{
					Tuple.Create( _buy_v.Style, new System.Action( () =>
					{
						// With both sides shown, the buy layer draws the unwrapped levels;
						// otherwise each level is wrapped so only its buy value is drawn.
						if( _buy_v.Visible && _sell_v.Visible )
							draw_TPO( ctx, _prof, _buy_v, m_settings );
						else
							draw_TPO( ctx, new ProfileDecorator<BuyLevel>( _prof, level => new BuyLevel( level ) ), _buy_v, m_settings );
					} ) ), 
					Tuple.Create( _sell_v.Style, new System.Action( () =>
					{
						draw_TPO( ctx, new ProfileDecorator<SellLevel>( _prof, level => new SellLevel( level ) ), _sell_v, m_settings );
					} ) ), 
					Tuple.Create( m_settings.VA.Style, new System.Action( () => draw_VA( ctx, _prof, m_settings ) ) ), 
					Tuple.Create( m_settings.POC.Style, new System.Action( () => draw_POC( ctx, _prof, m_settings, true ) ) ), 
					Tuple.Create( m_settings.MinVolume.Style, new System.Action( () => draw_POC( ctx, _prof, m_settings, false ) ) ), 
			};
			// OrderBy is stable, so parts with equal styles keep their array order.
			foreach( var action in actions.Where( a => ( a.Item1 != Style.Invisible ) ).OrderBy( a => a.Item1, _styleComparer ) )
				action.Item2();
			draw_final( ctx, _prof, m_settings.BuyVolume, m_settings );
		}
	}
}
