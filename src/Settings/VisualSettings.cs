/*
 * Keeps one BaseVisualSettings for every ProfileType value, either built with defaults or restored
 * from serialization. Each item's EChanged is forwarded as this object's EChanged. Current picks
 * the item by the owner's ProfType, so the owner must be set before Current is read; after
 * deserialization that happens through Owner. Each item is serialized under the name of its type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

namespace ChartingPlugin.Settings
{
	/// <summary> The visual settings of each profile type; <see cref="Current"/> those of the owner's type. </summary>
	[Serializable]
	public class VisualSettings : ISerializable
	{
		VolumeProfileSettings m_owner;
		readonly Dictionary<ProfileType, BaseVisualSettings> m_items = new Dictionary<ProfileType, BaseVisualSettings>();

		public event EventHandler EChanged;

		public VisualSettings(VolumeProfileSettings owner)
		{
			m_owner = owner;
			foreach (ProfileType t in Enum.GetValues(typeof(ProfileType)))
				m_items[t] = Create(t);
			subscribe();
		}

		protected VisualSettings(SerializationInfo info, StreamingContext context)
		{
			foreach (ProfileType t in Enum.GetValues(typeof(ProfileType)))
			{
				// If a type has no stored entry, GetValue throws SerializationException and that
				// type gets default settings instead.
				try { m_items[t] = (BaseVisualSettings)info.GetValue(t.ToString(), typeof(BaseVisualSettings)); }
				catch (SerializationException) { m_items[t] = Create(t); }
			}
			subscribe();
		}

		/// <summary> Defaults: the volume bars, the value area and the POC visible. </summary>
		static BaseVisualSettings Create(ProfileType t)
		{
			// BuySellVolume and Dominant share the buy/sell pair. Delta gets volume plus up and
			// down delta. Every other type gets a single volume.
			switch (t)
			{
				case ProfileType.BuySellVolume:
				case ProfileType.Dominant:
					var d = new DoubleVolumeVisualSettings();
					d.BuyVolume.Style = d.SellVolume.Style = Style.Visible;
					d.BuyVolume.Color = Color.LimeGreen;
					d.SellVolume.Color = Color.Crimson;
					return d;
				case ProfileType.Delta:
					var tr = new TrippleVolumeVisualSettings();
					tr.Volume.Style = tr.UpDelta.Style = tr.DownDelta.Style = Style.Visible;
					tr.Volume.Color = Color.DodgerBlue;
					tr.UpDelta.Color = Color.LimeGreen;
					tr.DownDelta.Color = Color.Crimson;
					return tr;
				default:
					return new SingleVolumeVisualSettings();
			}
		}

		void subscribe()
		{
			foreach (var item in m_items.Values)
				item.EChanged += (sender, args) => { if (null != EChanged) EChanged(this, EventArgs.Empty); };
		}

		public BaseVisualSettings this[ProfileType t]
		{
			get { return m_items[t]; }
		}

		public BaseVisualSettings Current
		{
			get { return m_items[m_owner.ProfType]; }
		}

		/// <summary> Set by the owner restored with these settings. </summary>
		internal VolumeProfileSettings Owner
		{
			set { m_owner = value; }
		}

		public void Assign(VisualSettings other)
		{
			// Values are copied into the existing items, which keeps their subscriptions. The
			// other object must hold every type, or its indexer throws KeyNotFoundException.
			foreach (var pair in m_items)
				pair.Value.Assign(other[pair.Key]);
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			foreach (var pair in m_items)
				info.AddValue(pair.Key.ToString(), pair.Value);
		}
	}
}
