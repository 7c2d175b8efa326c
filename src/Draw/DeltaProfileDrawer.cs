/*
 * Draws a delta profile in layers: the volume histogram, up-delta and down-delta histograms, the
 * value area, the POC and the minimum-volume level. Each layer is paired with its style, invisible
 * layers are dropped, and the rest run in the order _styleComparer gives their styles. Nothing is
 * drawn when prepare_draw returns false, and draw_final always closes with the volume settings.
 */
using System;
using System.Linq;
using ChartingPlugin.Profile;
using ChartingPlugin.Settings;

namespace ChartingPlugin.Draw
{
	class DeltaProfileDrawer : DoubleVolumeProfileDrawer
	{
		/// <summary>
		/// Hides the base settings with the three-volume ones, taken for the given profile type.
		/// </summary>
		protected new readonly TrippleVolumeVisualSettings m_settings;

		public DeltaProfileDrawer( VolumeProfileSettings mSettings, ProfileType _t )
			: base( mSettings )
		{
			// The cast throws when the visual settings of _t are of another type.
			m_settings = (TrippleVolumeVisualSettings) m_main_sett.VisualSettings[_t];
		}

		public override void Draw( DrawContextEx ctx, IProfile _prof )
		{
			if( !prepare_draw( ctx, _prof ) ) return;
			var actions = new[]
			{
					Tuple.Create( m_settings.Volume.Style, new System.Action( () => draw_TPO( ctx, _prof, m_settings.Volume, m_settings ) ) ), 
					Tuple.Create( m_settings.UpDelta.Style, new System.Action( () =>
						draw_TPO( ctx, new ProfileDecorator<DeltaLevel>( _prof, level => new DeltaLevel( false, level ) ), m_settings.UpDelta, m_settings ) ) ), 
					Tuple.Create( m_settings.DownDelta.Style, new System.Action( () =>
						draw_TPO( ctx, new ProfileDecorator<DeltaLevel>( _prof, level => new DeltaLevel( true, level ) ), m_settings.DownDelta, m_settings ) ) ), 
					Tuple.Create( m_settings.VA.Style, new System.Action( () => draw_VA( ctx, _prof, m_settings ) ) ), 
					Tuple.Create( m_settings.POC.Style, new System.Action( () => draw_POC( ctx, _prof, m_settings, true ) ) ), 
					Tuple.Create( m_settings.MinVolume.Style, new System.Action( () => draw_POC( ctx, _prof, m_settings, false ) ) ), 
			};
			foreach( var action in actions.Where( a => ( a.Item1 != Style.Invisible ) ).OrderBy( a => a.Item1, _styleComparer ) )
				action.Item2();
			draw_final( ctx, _prof, m_settings.Volume, m_settings );
		}
	}
}
