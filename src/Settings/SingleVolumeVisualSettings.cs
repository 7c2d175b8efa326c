/*
 * Adds one volume block, visible and DodgerBlue by default, to the shared visual settings. It uses
 * the same create, load, register and copy sequence as the sibling settings types, and stores the
 * block under a plain key.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ChartingPlugin.Settings
{
	[Serializable]
	public class SingleVolumeVisualSettings : BaseVisualSettingsExt
	{
		public RectSettings Volume { get; private set; }

		public SingleVolumeVisualSettings()
		{
			Init();
			register_fields(new ElementSettings[] { Volume });
		}

		protected SingleVolumeVisualSettings(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Version 0 data keys the block by its backing-field name; if the read fails, the Init
			// default stays.
			if (this.LoadVersion == 0)
			{
				try
				{
					this.Volume = (RectSettings)info.GetValue("<Volume>k__BackingField", typeof(RectSettings));
				}
				catch (Exception)
				{ }
			}
			else
			{
				this.Volume = (RectSettings)info.GetValue("Volume", typeof(RectSettings));
			}
			register_fields(new ElementSettings[] { Volume });
		}

		void Init()
		{
			this.Volume = new RectSettings { Style = Style.Visible, Color = Color.DodgerBlue };
		}

		[OnDeserializingAttribute]
		void OnDeserializingMethod(StreamingContext context)
		{
			Init();
		}

		protected override BaseVisualSettings CreateInstance() { return new SingleVolumeVisualSettings(); }

		public override void Assign(BaseVisualSettings other)
		{
			base.Assign(other);
			// Copies in place; the cast throws if other is a different settings type.
			Volume.Assign(((SingleVolumeVisualSettings)other).Volume);
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			info.AddValue("Volume", this.Volume);
		}
	}
}
