/*
 * Draws a profile as one volume layer plus value area, POC and minimum-volume marks, each paired
 * with its style. Invisible parts are skipped and the rest run in the order the style comparer
 * gives.
 */
using System;
using ChartingPlugin.Profile;
using ChartingPlugin.Settings;
using System.Linq;

namespace ChartingPlugin.Draw
{
	class SingleVolumeProfileDrawer : VolumeProfileDrawerBase
	{
		protected readonly SingleVolumeVisualSettings m_settings;

		public SingleVolumeProfileDrawer( VolumeProfileSettings mSettings, ProfileType _t )
		{
			m_main_sett = mSettings;
			// The settings stored for _t must be SingleVolumeVisualSettings, or the cast throws.
			m_settings = (SingleVolumeVisualSettings) m_main_sett.VisualSettings[_t];
		}

		public override void Draw( DrawContextEx ctx, IProfile _prof )
		{
			if( !prepare_draw( ctx, _prof ) )
				return;
			var actions = new[]
			{
					Tuple.Create( m_settings.Volume.Style, new System.Action( () => draw_TPO( ctx, _prof, m_settings.Volume, m_settings ) ) ), 
					Tuple.Create( m_settings.VA.Style, new System.Action( () => draw_VA( ctx, _prof, m_settings ) ) ), 
					Tuple.Create( m_settings.POC.Style, new System.Action( () => draw_POC( ctx, _prof, m_settings, true ) ) ), 
					Tuple.Create( m_settings.MinVolume.Style, new System.Action( () => draw_POC( ctx, _prof, m_settings, false ) ) ), 
			};
			// OrderBy is stable, so parts with equal styles keep their array order.
			foreach( var action in actions.Where( a => ( a.Item1 != Style.Invisible ) ).OrderBy( a => a.Item1, _styleComparer ) )
				action.Item2();
			// Runs after all parts, even when every part is invisible.
			draw_final( ctx, _prof, m_settings.Volume, m_settings );
		}
	}
}
