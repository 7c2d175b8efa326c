/*
 * Adds separate buy and sell volume block settings on top of the delta line settings. It follows
 * the same sequence as its base: Init creates default blocks, the deserializing constructor
 * replaces them from stored data, and register_fields receives the resulting pair. Assign copies
 * into the existing blocks, and GetObjectData stores them under plain names.
 */
using System;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using PowerLanguage;

namespace ChartingPlugin.Settings
{
	[Serializable]
	public class DoubleVolumeVisualSettings : AvailableDeltaVolumeVisualSettings
	{
		#region office
		public RectSettings SellVolume { get; private set; }

		public RectSettings BuyVolume { get; private set; }
		#endregion

		#region .ctor
		public DoubleVolumeVisualSettings()
		{
			Init();
			register_fields(new ElementSettings[] { BuyVolume, SellVolume });
		}

		protected DoubleVolumeVisualSettings(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Version 0 data is keyed by the auto-property backing-field names; each read is tried
			// separately so that a missing key keeps its default without blocking the other.
			if (this.LoadVersion == 0)
			{
				try
				{
					this.SellVolume = (RectSettings)info.GetValue("<SellVolume>k__BackingField", typeof(RectSettings));
				}
				catch (Exception)
				{ }
				try
				{
					this.BuyVolume = (RectSettings)info.GetValue("<BuyVolume>k__BackingField", typeof(RectSettings));
				}
				catch (Exception)
				{ }
			}
			else
			{
				// Later versions use the plain names that GetObjectData writes.
				this.SellVolume = (RectSettings)info.GetValue("SellVolume", typeof(RectSettings));
				this.BuyVolume = (RectSettings)info.GetValue("BuyVolume", typeof(RectSettings));
			}
			register_fields(new ElementSettings[] { BuyVolume, SellVolume });
		}

		void Init()
		{
			this.BuyVolume = new RectSettings();
			this.SellVolume = new RectSettings();
		}

		[OnDeserializingAttribute]
		void OnDeserializingMethod(StreamingContext context)
		{
			Init();
		}
		#endregion

		protected override BaseVisualSettings CreateInstance() { return new DoubleVolumeVisualSettings(); }

		/// <summary>
		/// The cast throws if other is not a DoubleVolumeVisualSettings; the blocks are copied in
		/// place.
		/// </summary>
		public override void Assign(BaseVisualSettings other)
		{
			base.Assign(other);
			var o = (DoubleVolumeVisualSettings)other;
			this.BuyVolume.Assign(o.BuyVolume);
			this.SellVolume.Assign(o.SellVolume);
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("SellVolume", this.SellVolume);
			info.AddValue("BuyVolume", this.BuyVolume);
		}
	}
}
