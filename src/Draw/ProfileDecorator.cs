/*
 * Presents another profile whose value-area and TPO levels are rewrapped by a creator delegate, so
 * drawing code sees, for example, only buy or sell values. POC, minimum volume, deltas, totals and
 * developing points pass through unwrapped. Tick, bar, update and rebuild calls throw, while draw
 * context, geometry and IsLast write through to the wrapped profile.
 */
using System.Collections.Generic;
using ChartingPlugin.Profile;
using ChartingPlugin.Settings;
using PowerLanguage;

using System.Linq;
using static ChartingPlugin.Draw.ProfileS_Geometry;

namespace ChartingPlugin.Draw
{
	class ProfileDecorator<T> : IProfile 
		where T : ILevel
	{
		public delegate ILevel TCreator( ILevel _src );

		private readonly IProfile m_impl;
		private readonly TCreator m_creator;

		public ProfileDecorator( IProfile mImpl, TCreator _creator )
		{
			m_impl = mImpl;
			m_creator = _creator;
		}

		private ILevel Create( ILevel level )
		{
			return m_creator( level );
		}

		/// <summary>
		/// This is a lazy projection: each enumeration walks the wrapped value area again and
		/// creates fresh wrappers.
		/// </summary>
		IEnumerable<ILevel> IProfile.ValueArea { get { return m_impl.ValueArea.Select( level => Create( level ) ); } }

		/// <summary>
		/// POC is returned as stored and is not passed through the creator.
		/// </summary>
		ILevel IProfile.POC
		{
			get { return m_impl.POC; }
		}

		public ILevel MinVolume { get { return m_impl.MinVolume; } }

		public ILevel MinDelta { get { return m_impl.MinDelta; } }

		public ILevel MaxDelta { get { return m_impl.MaxDelta; } }

		private IEnumerable<ILevel> tpo_impl { get { return m_impl.TPO.Select( level => Create( level ) ); } }
		/// <summary>
		/// Copies into a new array on every access, so each read builds new wrappers. When the
		/// creator makes LevelEx objects, these still compare equal to earlier ones because
		/// equality checks the underlying level.
		/// </summary>
		ICollection<ILevel> IProfile.TPO { get { return tpo_impl.ToArray(); } }

		Price IProfile.Open
		{
			get { return m_impl.Open; }
		}

		Price IProfile.Close
		{
			get { return m_impl.Close; }
		}

		bool IProfile.Need2Draw( uint begin, uint end )
		{
			return m_impl.Need2Draw(begin,end);
		}

		DataRequest IProfile.Request
		{
			get { return m_impl.Request; }
		}

		bool IProfile.HaveData
		{
			get { return m_impl.HaveData; }
		}

		/// <summary>
		/// Data updates are refused here and must be made on the wrapped profile.
		/// </summary>
		void IProfile.NewTick( BarPriceLevels _bar, BarPriceLevels fullBar )
		{
			throw new System.NotSupportedException();
		}

		public void NewBar( BarPriceLevels _new_bar, BarPriceLevels _prev_bar )
		{
			throw new System.NotSupportedException();
		}

		public void Update( DataRequest request )
		{
			throw new System.NotSupportedException();
		}

		public void ReBuild()
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// The setter writes through, so state stored for drawing lands on the wrapped profile.
		/// </summary>
		public object DrawContext
		{
			get { return m_impl.DrawContext; }
			set { m_impl.DrawContext = value; }
		}

		public ProfGeometry LastDrawGeom { get { return m_impl.LastDrawGeom; } set { m_impl.LastDrawGeom = value; } }

		/// <summary>
		/// Totals come from the wrapped profile, not from the rewrapped levels' values.
		/// </summary>
		public decimal TotalValue
		{
			get
			{
				return m_impl.TotalValue;
			}
		}

		public decimal VAVolume
		{
			get { return m_impl.VAVolume; }
		}

		public decimal AboveVAVolume
		{
			get { return m_impl.AboveVAVolume; }
		}

		public decimal BelowVAVolume
		{
			get { return m_impl.BelowVAVolume; }
		}

		public List<DevelopPoint> DevelopUPVA
		{
			get { return m_impl.DevelopUPVA; }
		}

		public List<DevelopPoint> DevelopDownVA
		{
			get { return m_impl.DevelopDownVA; }
		}

		public List<DevelopPoint> DevelopPOC
		{
			get { return m_impl.DevelopPOC; }
		}

		public List<DevelopPoint> DevelopMinVolume
		{
			get { return m_impl.DevelopMinVolume; }
		}

		public List<DevelopPoint> DevelopMinDelta
		{
			get { return m_impl.DevelopMinDelta; }
		}

		public List<DevelopPoint> DevelopMaxDelta
		{
			get { return m_impl.DevelopMaxDelta; }
		}

		public DevelopPoint NakedUpVA
		{
			get { return m_impl.NakedUpVA; }
		}

		public DevelopPoint NakedDownVA
		{
			get { return m_impl.NakedDownVA; }
		}

		public DevelopPoint NakedPOC
		{
			get { return m_impl.NakedPOC; }
		}

		public DevelopPoint NakedMinVolume
		{
			get { return m_impl.NakedMinVolume; }
		}

		public bool IsLast { get { return m_impl.IsLast; } set { m_impl.IsLast = value; } }

		public Price CreatePrice( double value )
		{
			return m_impl.CreatePrice( value );
		}
	}
}
