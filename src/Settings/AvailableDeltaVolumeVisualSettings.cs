/*
 * Extends the shared visual settings with lines for developing minimum and maximum delta, both
 * invisible by default, and reports that developing values must be calculated when either line is
 * visible. Init creates the two elements, the deserializing constructor replaces them with stored
 * ones, and register_fields then receives the final objects. Assign copies into the existing
 * elements, and GetObjectData writes them under the same keys that the constructor reads.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using PowerLanguage;

namespace ChartingPlugin.Settings
{
	[Serializable]
	public class AvailableDeltaVolumeVisualSettings : BaseVisualSettingsExt
	{
		[OptionalField]
		public LineSettings DevelopMinDelta;
		[OptionalField]
		public LineSettings DevelopMaxDelta;

		public override bool NeedCalcDevelop { get { return base.NeedCalcDevelop || DevelopMinDelta.Visible || DevelopMaxDelta.Visible; } }

		#region .ctor
		public AvailableDeltaVolumeVisualSettings()
		{
			Init();
			register_fields(new ElementSettings[] { DevelopMinDelta, DevelopMaxDelta });
		}

		protected AvailableDeltaVolumeVisualSettings(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// For LoadVersion 0 each key is read on its own and a failure is swallowed, so a
			// missing key leaves the Init default; later versions require both keys.
			if (this.LoadVersion == 0)
			{
				try
				{
					this.DevelopMinDelta = (LineSettings)info.GetValue("DevelopMinDelta", typeof(LineSettings));
				}
				catch (Exception)
				{ }
				try
				{
					this.DevelopMaxDelta = (LineSettings)info.GetValue("DevelopMaxDelta", typeof(LineSettings));
				}
				catch (Exception)
				{ }
			}
			else
			{
				this.DevelopMinDelta = (LineSettings)info.GetValue("DevelopMinDelta", typeof(LineSettings));
				this.DevelopMaxDelta = (LineSettings)info.GetValue("DevelopMaxDelta", typeof(LineSettings));
			}
			// Registration comes after loading so that it receives the objects that were actually
			// deserialized.
			register_fields(new ElementSettings[] { DevelopMinDelta, DevelopMaxDelta });
		}

		void Init()
		{
			this.DevelopMinDelta = new LineSettings(Color.Red, Style.Invisible, 5);
			this.DevelopMaxDelta = new LineSettings(Color.Green, Style.Invisible, 5);
		}

		/// <summary>
		/// Supplies defaults for fields that the deserializing constructor leaves unread.
		/// </summary>
		[OnDeserializingAttribute]
		void OnDeserializingMethod(StreamingContext context)
		{
			Init();
		}
		#endregion

		protected override BaseVisualSettings CreateInstance() { return new AvailableDeltaVolumeVisualSettings(); }

		public override void Assign(BaseVisualSettings other)
		{
			base.Assign(other);
			// Copies values into the existing line objects rather than replacing them; the cast
			// throws if other is a different settings type.
			this.DevelopMinDelta.Assign(((AvailableDeltaVolumeVisualSettings)other).DevelopMinDelta);
			this.DevelopMaxDelta.Assign(((AvailableDeltaVolumeVisualSettings)other).DevelopMaxDelta);
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("DevelopMinDelta", this.DevelopMinDelta);
			info.AddValue("DevelopMaxDelta", this.DevelopMaxDelta);
		}
	}
}
