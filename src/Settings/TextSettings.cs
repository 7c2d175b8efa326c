/*
 * Holds the text style and height of an element, and fires a change notification only when a
 * setter stores a different value. Height is a percent from 1 to 100, or -1 for a fixed font size.
 * Both values are copied by Assign and serialized in a versioned format.
 */
namespace ChartingPlugin.Settings
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Globalization;
	using System.Runtime.Serialization;



	[Serializable]
	public class TextSettings : ElementSettings
	{
    /// <summary>
    /// Sentinel for a fixed height; the HeightPcnt setter lets it through without clamping.
    /// </summary>
    const int DefaultHeight = -1;

    private TextStyle m_style;

    public TextStyle Style
    {
      get { return m_style; }
      set
      {
        // Assigning the same style fires no notification.
        if (m_style != value)
        {
          m_style = value;
          fire_change();
        }
      }
    }

		public override bool Visible
		{
			get { return TextStyle.Invisible != Style; }
		}

    /// <summary>
    /// Percent (from 1 to 100). -1 means text height does not depend on bar size
    /// </summary>
    public int HeightPcnt
    {
      get { return m_HeightPcnt; }
      set
      {
        // Any value other than -1 is clamped: 0 becomes 1, 250 becomes 100, and 55 stays 55.
        int newVal = -1 == value ? -1 : Math.Min(100, Math.Max(value, 1));
        if (newVal != m_HeightPcnt)
        {
          m_HeightPcnt = newVal;
          fire_change();
        }
      }
    }

    private int m_HeightPcnt = 100;

    static readonly Dictionary<int, string> s_Heights;

    public static IEnumerable<KeyValuePair<int, string>> HeightS
    {
      get { return s_Heights; }
    }

    public KeyValuePair<int, string> HeightPcntStr
    {
      get
      {
        if (HeightPcnt == DefaultHeight) return new KeyValuePair<int, string>(DefaultHeight, Resource.StaticFontSize);
        // Rounding goes through the setter, so reading this property can change the stored value
        // and fire changes. For example, 55 becomes 50, while 5 rounds to 0, is clamped to 1, then
        // raised to 10.
        HeightPcnt = (HeightPcnt / 10) * 10;
        if (HeightPcnt < 10) HeightPcnt = 10;
        if (HeightPcnt > 100) HeightPcnt = 100;
        return new KeyValuePair<int, string>(HeightPcnt, HeightPcnt.ToString(CultureInfo.InvariantCulture));
      }
    }

    internal bool IsDefaultHeight
    {
      get
      {
        return DefaultHeight == HeightPcnt;
      }
    }

    internal float HeightPcntD
    {
      get
      {
        // A value of 50 gives 0.5; the fixed-height value -1 gives -0.01.
        return ((float)HeightPcnt) / 100f;
      }
    }

		public TextSettings()
		{
			Color = Color.White;		
		}

    static TextSettings()
    {
      s_Heights = new Dictionary<int, string>();
      s_Heights.Add(DefaultHeight, Resource.StaticFontSize);
      // Keys are -1 plus 100, 90, down to 10, the same set that HeightPcntStr snaps to.
      for (int i = 100; i > 0; i -= 10)
        s_Heights.Add(i, i.ToString(CultureInfo.InvariantCulture));
    }

		#region serialization support

		protected TextSettings(SerializationInfo info, StreamingContext context):
			base(info, context)
		{
			// Version 0 data used field names, and each read is tried on its own. A missing entry
			// leaves the default in place: height 100 and, unless the base sets it, the first
			// style, Invisible.
			if (LoadVersion == 0)
			{
				try
				{
					HeightPcnt = info.GetInt32("m_HeightPcnt");
				}catch(Exception)
				{
				}

				try
				{
					Style = (TextStyle)info.GetValue("m_style", typeof(TextStyle));
				}catch(Exception)
				{
				}
			}else
			{
        // Later versions store the style as an Int32, and both values pass through the setters, so
        // the height is clamped on load.
        HeightPcnt = info.GetInt32("HeightPcnt");
				Style = (TextStyle)info.GetInt32("Style");
			}
		}

		public override void Assign(ElementSettings other)
		{
			base.Assign(other);

			// A source that is not a TextSettings contributes only its base part.
			TextSettings ss = other as TextSettings;

			if (ss != null)
			{
				Style = ss.Style;
        HeightPcnt = ss.HeightPcnt;
			}

		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

      // These names are the ones the non-zero-version constructor path reads back.
      info.AddValue("HeightPcnt", HeightPcnt);
			info.AddValue("Style", (Int32)Style);
		}	

		#endregion
	}
}
