/*
 * Holds the serializable display settings for three chart element kinds (rectangle, line and
 * outline), each built on ElementSettings with a style and one clamped integer. Every setter calls
 * fire_change only when the stored value really changes, and the thickness setters call reset_pen
 * first. Each serialization constructor reads one of two layouts, chosen by base LoadVersion:
 * field-named entries read leniently when it is 0, or the property-named entries with int-encoded
 * enums that GetObjectData writes. Assign copies the base part first and then the type's own
 * values, but only from an object of the same class.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Data;
using System.Drawing;
using PowerLanguage;
using System.Runtime.Serialization;

namespace ChartingPlugin
{
    namespace Settings
    {
        /// <summary>
        /// Rectangle settings: a Style plus a height given as a whole percentage, where 100 is full
        /// height.
        /// </summary>
        [Serializable]
        public class RectSettings : ElementSettings
        {
            private Style m_style;
            /// <summary>
            /// Starts at 100, so a new rectangle is full height until told otherwise.
            /// </summary>
            private int m_HeightPcnt = 100;
            public Style Style
            {
                get { return m_style; }
                set
                {
                    if (m_style != value)
                    {
                        this.m_style = value;
                        this.fire_change();
                    }
                }
            }

            public int HeightPcnt
            {
                get { return m_HeightPcnt; }
                set 
                {
                    // Clamps to 1..100 before comparing: 0 becomes 1 and 150 becomes 100. Setting
                    // 150 when the value is already 100 therefore raises no change.
                    int _new = Math.Min(100, Math.Max(value, 1));
                    if (_new != this.m_HeightPcnt)
                    {
                        this.m_HeightPcnt = _new;
                        this.fire_change();
                    }
                }
            }
            public bool HeightIs100Pcnt
            {
                get
                {
                    // Goes through the property, so it reads the clamped value.
                    return 100 == this.HeightPcnt;
                }
            }
            public float HeightPcntD
            {
                get
                {
                    // Casting to float before dividing avoids integer division, which would turn
                    // 50/100 into 0. Here 50 gives 0.5f.
                    return ((float)this.HeightPcnt) / 100;
                }
            }

            public RectSettings() { } 
            
            protected RectSettings(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
                // LoadVersion 0 means the older layout, keyed by field names. Each read is wrapped
                // on its own, so a missing or bad entry leaves that value at its default (100, or
                // the default Style) and loading goes on.
                if (0 == base.LoadVersion)
                {
                    try { this.HeightPcnt = info.GetInt32("m_HeightPcnt"); }
                    catch (Exception) { }
                    try { this.Style = (Style)info.GetValue("m_style", typeof(Style)); }
                    catch (Exception) { }
                }
                else
                {
                    // This layout matches GetObjectData. These reads are not guarded, so a missing
                    // key throws out of the constructor.
                    this.HeightPcnt = info.GetInt32("HeightPcnt");
                    // Style is stored as an int and cast back to the enum here.
                    this.Style = (Style)info.GetInt32("Style");
                }
            }
            public override void Assign(ElementSettings other)
            {
                // The base is copied even when other is not a RectSettings. In that case only the
                // base part changes.
                base.Assign(other);
                var o = other as RectSettings;
                if (null != o)
                {
                    // Both go through the setters, so each differing value raises its own
                    // fire_change.
                    this.Style = o.Style;
                    this.HeightPcnt = o.HeightPcnt;
                }
            }
            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
                // Writes exactly the keys that the non-zero LoadVersion branch reads back.
                info.AddValue("HeightPcnt", this.HeightPcnt);
                info.AddValue("Style", (int)this.Style);
            }

            public override bool Visible
            {
                // Only the Invisible style hides the element. Every other Style counts as visible.
                get { return (Style.Invisible != this.Style); }    
            }
        }
        /// <summary>
        /// Line settings: a Style plus a pen thickness clamped to 1..100.
        /// </summary>
        [Serializable]
        public class LineSettings : ElementSettings
        {
            private Style m_style;
            /// <summary>
            /// Defaults to 5 when the parameterless constructor is used.
            /// </summary>
            private int m_thickness = 5;
            public Style Style
            {
                get { return m_style; }
                set
                {
                    if (m_style != value)
                    {
                        this.m_style = value;
                        this.fire_change();
                    }
                }
            }
            public int Thickness
            {
                get { return m_thickness; }
                set 
                {
                    // Same 1..100 clamp as the rectangle height: 0 becomes 1 and 250 becomes 100.
                    int _new = Math.Min(100,Math.Max(value,1));
                    if (m_thickness != _new)
                    {
                        this.m_thickness = _new;
                        // reset_pen runs before fire_change, so listeners reacting to the change
                        // see it after the pen reset.
                        this.reset_pen();
                        this.fire_change();
                    }
                }
            }

            public LineSettings() { }

            /// <summary>
            /// The values pass through the setters, so a thickness of 0 is stored as 1.
            /// </summary>
            public LineSettings(Color color, Style style, int thickness)
                : base(color)
            {
                this.Style = style;
                this.Thickness = thickness;
            }
            protected LineSettings(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
                // Older layout with field-name keys. Each failed read is ignored and leaves the
                // default value.
                if (0 == LoadVersion)
                {
                    try { this.Thickness = info.GetInt32("m_thickness"); }
                    catch (Exception) { }
                    try { this.Style = (Style)info.GetValue("m_style", typeof(Style)); }
                    catch (Exception) { }
                }
                else
                {
                    // Newer layout written by GetObjectData. A missing key throws here.
                    this.Thickness = info.GetInt32("Thickness");
                    this.Style = (Style)info.GetInt32("Style");
                }
            }
            public override void Assign(ElementSettings other)
            {
                base.Assign(other);
                // If other is another settings type, only the base state copied above is applied.
                var o = other as LineSettings;
                if (null != o)
                {
                    this.Style = o.Style;
                    this.Thickness = o.Thickness;
                }
            }
            protected override System.Drawing.Pen CreatePen(Color _clr)
            {
                // Uses the clamped Thickness as the pen width in pixels, with the color supplied
                // by the caller.
                return new Pen(_clr, this.Thickness);
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
                info.AddValue("Thickness", this.Thickness);
                // Style is written as an int, matching the GetInt32 read in the constructor.
                info.AddValue("Style", (int)this.Style);
            }

            public override bool Visible
            {
                get { return (Style.Invisible != this.Style); }
            }
        }
        /// <summary>
        /// Outline settings use OutlineStyle instead of Style, with a default thickness of 1.
        /// </summary>
        [Serializable]
        public class OutLineSettings : ElementSettings
        {
            private OutlineStyle m_style;
            private int m_thickness = 1;
            public OutlineStyle Style
            {
                get { return m_style; }
                set
                {
                    if (m_style != value)
                    {
                        this.m_style = value;
                        this.fire_change();
                    }
                }
            }
            public int Thickness
            {
                get { return m_thickness; }
                set { 
                    // Clamped to 1..100. The pen reset and change event happen only if the clamped
                    // value differs.
                    int _new = Math.Min(100, Math.Max(value, 1));
                    if (_new != this.m_thickness)
                    {
                        this.m_thickness = _new;
                        this.reset_pen();
                        this.fire_change();
                    }
                }
            }
            public OutLineSettings() { }

            protected OutLineSettings(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
                // Reads the same two layouts as the line settings, only with OutlineStyle.
                if (0 == base.LoadVersion)
                {
                    try { this.Thickness = info.GetInt32("m_thickness"); }
                    catch (Exception) { }
                    try { this.Style = (OutlineStyle)info.GetValue("m_style", typeof(OutlineStyle)); }
                    catch (Exception) { }
                }
                else
                {
                    this.Thickness = info.GetInt32("Thickness");
                    this.Style = (OutlineStyle)info.GetInt32("Style");
                }
            }
            protected override Pen CreatePen(Color _clr)
            {
                // The pen width follows the outline thickness.
                return new Pen(_clr, this.Thickness);
            }

            public override void Assign(ElementSettings other)
            {
                base.Assign(other);
                // Copies style and thickness only from another OutLineSettings.
                var o = other as OutLineSettings;
                if (null != o)
                {
                    this.Style = o.Style;
                    this.Thickness = o.Thickness;
                }
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
                // Keys match the non-zero LoadVersion branch of the constructor.
                info.AddValue("Thickness", this.Thickness);
                info.AddValue("Style", (int)this.Style);
            }

            public override bool Visible
            {
                // Hidden only when OutlineStyle is Invisible.
                get { return (OutlineStyle.Invisible != this.Style); }
            }
        }
    }
}
