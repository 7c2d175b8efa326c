/*
 * Adds a second outline, a minimum-volume block, and developing and extended minimum-volume lines
 * to the base visual settings, all invisible by default. NeedCalcDevelop and NeedCalcExtended
 * become true when any of their POC, value-area or minimum-volume lines is visible. Stored data is
 * versioned: OutLine2 is read from LoadVersion 1, the three minimum-volume elements from version
 * 2, and older data keeps the Init defaults.
 */
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows;

namespace ChartingPlugin.Settings
{
	[Serializable]
	public class BaseVisualSettingsExt : BaseVisualSettings
	{
		#region office
		/// <summary>
		/// Builds a new two-element array on each read, with OutLine first and OutLine2 second.
		/// </summary>
		public IEnumerable<OutLineSettings> OutLines { get { return new[] { OutLine, OutLine2 }; } }

		public OutLineSettings OutLine2 { get; set; }

		public RectSettings MinVolume { get; set; }

		public LineSettings DevelopMinVolume { get; set; }

		public LineSettings ExtendedMinVolume { get; set; }

		/// <summary>
		/// Рамка для второго контура
		/// </summary>
		public bool NeedOutLine2Volume { get { return OutlineStyle.AllBlocks == OutLine2.Style; } }

		/// <summary>
		/// Does not consult the base getter; the result depends on exactly these three visibility
		/// flags.
		/// </summary>
		public override bool NeedCalcDevelop { get { return (DevelopPOC.Visible || DevelopVA.Visible || DevelopMinVolume.Visible); } }
		public override bool NeedCalcExtended { get { return (ExtendedPOC.Visible || ExtendedVA.Visible || ExtendedMinVolume.Visible); } }
		 #endregion

		public BaseVisualSettingsExt()
		{
			Init();
			register_fields(new ElementSettings[] { OutLine2, MinVolume, DevelopMinVolume, ExtendedMinVolume });
		}

		protected BaseVisualSettingsExt(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Versions below 1 skip this read and keep the OutLine2 created by Init during
			// deserialization.
			if (this.LoadVersion >= 1)
			{
				this.OutLine2 = (OutLineSettings)info.GetValue("OutLine2", typeof(OutLineSettings));
			}
			if (this.LoadVersion >= 2)
			{
				this.MinVolume = (RectSettings)info.GetValue("MinVolume", typeof(RectSettings));
				this.DevelopMinVolume = (LineSettings)info.GetValue("DevelopMinVolume", typeof(LineSettings));
				this.ExtendedMinVolume = (LineSettings)info.GetValue("ExtendedMinVolume", typeof(LineSettings));
			}
			// Registered after loading so that the deserialized instances, not the defaults, are
			// the ones registered.
			register_fields(new ElementSettings[] { OutLine2, MinVolume, DevelopMinVolume, ExtendedMinVolume });
		}

		void Init()
		{
			this.OutLine2 = new OutLineSettings { Style = OutlineStyle.Invisible, Color = Color.Red, Thickness = 2 };
			this.MinVolume = new RectSettings { Style = Style.Invisible, Color = Color.Red };
			this.DevelopMinVolume = new LineSettings(Color.Red, Style.Invisible, 5);
			this.ExtendedMinVolume = new LineSettings(Color.Red, Style.Invisible, 5);
		}

		[OnDeserializingAttribute]
		void OnDeserializingMethod(StreamingContext context)
		{
			Init();
		}

		public override void Assign(BaseVisualSettings other)
		{
			base.Assign(other);
			// Each element is copied in place; the cast throws if other is not a
			// BaseVisualSettingsExt.
			OutLine2.Assign(((BaseVisualSettingsExt)other).OutLine2);
			MinVolume.Assign(((BaseVisualSettingsExt)other).MinVolume);
			DevelopMinVolume.Assign(((BaseVisualSettingsExt)other).DevelopMinVolume);
			ExtendedMinVolume.Assign(((BaseVisualSettingsExt)other).ExtendedMinVolume);
		}

		protected override BaseVisualSettings CreateInstance() { return new BaseVisualSettingsExt(); }

		/// <summary>
		/// The keys written here must stay identical to the ones the deserializing constructor
		/// reads for versions 1 and 2.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("OutLine2", this.OutLine2);
			info.AddValue("MinVolume", this.MinVolume);
			info.AddValue("DevelopMinVolume", this.DevelopMinVolume);
			info.AddValue("ExtendedMinVolume", this.ExtendedMinVolume);
		}
	}
}
