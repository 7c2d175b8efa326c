/*
 * Holds the settings of eleven drawn profile elements and merges each element's change event into
 * one EChanged. Both constructors first fill defaults through Init. The load constructor then
 * replaces only the elements it finds in the stream, so older saves keep defaults for the rest.
 * register_fields runs last because it subscribes to the element instances present at that moment.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace ChartingPlugin.Settings
{
	/// <summary> The elements drawn for every profile type; a change of any raises <see cref="EChanged"/>. </summary>
	[Serializable]
	public class BaseVisualSettings : ISerializable
	{
		/// <summary>
		/// Saved as "Version"; a load puts the stored number in LoadVersion.
		/// </summary>
		const int CurrentVersion = 2;

		public RectSettings VA { get; private set; }
		public RectSettings POC { get; private set; }
		public RectSettings PriceRange { get; private set; }
		public OutLineSettings OutLine { get; private set; }
		public TextSettings DisplayText { get; private set; }
		public LineSettings UpOC { get; private set; }
		public LineSettings DownOC { get; private set; }
		public LineSettings DevelopPOC { get; private set; }
		public LineSettings DevelopVA { get; private set; }
		public LineSettings ExtendedPOC { get; private set; }
		public LineSettings ExtendedVA { get; private set; }

		/// <summary>
		/// True only when the outline style is AllBlocks; NeedOutLineVA tests the same condition.
		/// </summary>
		public bool NeedOutLineVolume { get { return OutlineStyle.AllBlocks == OutLine.Style; } }
		public bool NeedOutLineVA { get { return OutlineStyle.AllBlocks == OutLine.Style; } }
		/// <summary>
		/// False for the base type; true only for a BaseVisualSettingsExt whose NeedOutLine2Volume
		/// is set.
		/// </summary>
		public bool NeedOutLine2VA { get { var ext = this as BaseVisualSettingsExt; return null != ext && ext.NeedOutLine2Volume; } }

		public virtual bool NeedCalcDevelop { get { return DevelopPOC.Visible || DevelopVA.Visible; } }
		public virtual bool NeedCalcExtended { get { return ExtendedPOC.Visible || ExtendedVA.Visible; } }

		public event EventHandler EChanged;

		/// <summary>
		/// Stays 0 when the stream has no "Version" entry.
		/// </summary>
		protected int LoadVersion { get; private set; }

		public BaseVisualSettings()
		{
			Init();
			register_fields(Fields);
		}

		protected BaseVisualSettings(SerializationInfo info, StreamingContext context)
		{
			Init();
			// Scanning the entries instead of asking for the value by name means a missing entry
			// leaves the version at 0 rather than failing the load.
			foreach (SerializationEntry e in info)
				if ("Version" == e.Name)
					LoadVersion = (int)e.Value;
			VA = get(info, "VA", VA);
			POC = get(info, "POC", POC);
			PriceRange = get(info, "PriceRange", PriceRange);
			OutLine = get(info, "OutLine", OutLine);
			DisplayText = get(info, "DisplayText", DisplayText);
			UpOC = get(info, "UpOC", UpOC);
			DownOC = get(info, "DownOC", DownOC);
			DevelopPOC = get(info, "DevelopPOC", DevelopPOC);
			DevelopVA = get(info, "DevelopVA", DevelopVA);
			ExtendedPOC = get(info, "ExtendedPOC", ExtendedPOC);
			ExtendedVA = get(info, "ExtendedVA", ExtendedVA);
			register_fields(Fields);
		}

		/// <summary> The element saved by its name, or in the old format by its field "&lt;name&gt;k__BackingField". </summary>
		static T get<T>(SerializationInfo info, string name, T def) where T : ElementSettings
		{
			// The first entry whose name equals the element name, or ends with the
			// "<name>k__BackingField" form, wins; without one the Init default passed as def
			// stays.
			foreach (SerializationEntry e in info)
				if (name == e.Name || e.Name.EndsWith("<" + name + ">k__BackingField"))
					return (T)e.Value;
			return def;
		}

		/// <summary>
		/// Defaults: value area and POC are visible, every other element starts invisible.
		/// </summary>
		void Init()
		{
			VA = new RectSettings { Style = Style.Visible, Color = Color.Orange };
			POC = new RectSettings { Style = Style.Visible, Color = Color.Red };
			PriceRange = new RectSettings { Style = Style.Invisible, Color = Color.Gray };
			OutLine = new OutLineSettings { Style = OutlineStyle.Invisible, Color = Color.Yellow };
			DisplayText = new TextSettings { Style = TextStyle.Invisible };
			UpOC = new LineSettings(Color.Lime, Style.Invisible, 5);
			DownOC = new LineSettings(Color.Red, Style.Invisible, 5);
			DevelopPOC = new LineSettings(Color.Red, Style.Invisible, 2);
			DevelopVA = new LineSettings(Color.Orange, Style.Invisible, 2);
			ExtendedPOC = new LineSettings(Color.Red, Style.Invisible, 2);
			ExtendedVA = new LineSettings(Color.Orange, Style.Invisible, 2);
		}

		ElementSettings[] Fields
		{
			// A new array in a fixed order on each call; Assign pairs element i of one object with
			// element i of the other.
			get { return new ElementSettings[] { VA, POC, PriceRange, OutLine, DisplayText, UpOC, DownOC, DevelopPOC, DevelopVA, ExtendedPOC, ExtendedVA }; }
		}

		protected void register_fields(ElementSettings[] fields)
		{
			// Subscribes the instances held right now; an element object put in later would not be
			// relayed.
			foreach (var f in fields)
				f.EChanged += (sender, args) => fire_changed();
		}

		void fire_changed()
		{
			if (null != EChanged)
				EChanged(this, EventArgs.Empty);
		}

		protected virtual BaseVisualSettings CreateInstance() { return new BaseVisualSettings(); }

		/// <summary>
		/// Copies values into this object's own element instances, so the subscriptions made at
		/// construction stay valid; each copied element may raise EChanged.
		/// </summary>
		public virtual void Assign(BaseVisualSettings other)
		{
			var mine = Fields;
			var theirs = other.Fields;
			for (int i = 0; i < mine.Length; ++i)
				mine[i].Assign(theirs[i]);
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The names written here are the ones the load constructor looks up.
			info.AddValue("Version", CurrentVersion);
			info.AddValue("VA", VA);
			info.AddValue("POC", POC);
			info.AddValue("PriceRange", PriceRange);
			info.AddValue("OutLine", OutLine);
			info.AddValue("DisplayText", DisplayText);
			info.AddValue("UpOC", UpOC);
			info.AddValue("DownOC", DownOC);
			info.AddValue("DevelopPOC", DevelopPOC);
			info.AddValue("DevelopVA", DevelopVA);
			info.AddValue("ExtendedPOC", ExtendedPOC);
			info.AddValue("ExtendedVA", ExtendedVA);
		}
	}
}
