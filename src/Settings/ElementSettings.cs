/*
 * Stores the colour of one drawn element and derives its drawing tools from it, applying the Alpha
 * of the profile settings as transparency. The pen is cached and rebuilt when the colour changes
 * or the alpha no longer matches. Brushes are created new on every call, so the caller owns them.
 * Changing the colour raises EChanged. Serialization writes a version and the colour.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace ChartingPlugin.Settings
{
    /// <summary> Colour of one drawn element, its pen and brushes with the profile's transparency. </summary>
    [Serializable]
    public class ElementSettings : ISerializable
    {
        private const int CurrentVersion = 1;
        private Color m_color = Color.Gray;
        private Pen m_pen;

        public ElementSettings() { }

        public ElementSettings(Color color)
        {
            m_color = color;
        }

        /// <summary>
        /// Entries are read by name, so an entry that is absent leaves its default. An entry named
        /// "Color" or ending in "m_color" sets the colour.
        /// </summary>
        protected ElementSettings(SerializationInfo info, StreamingContext context)
        {
            foreach (SerializationEntry e in info)
            {
                if ("Version" == e.Name)
                    LoadVersion = (int)e.Value;
                else if ("Color" == e.Name || e.Name.EndsWith("m_color"))
                    m_color = (Color)e.Value;
            }
        }

        protected int LoadVersion { get; private set; }

        public Color Color
        {
            get { return m_color; }
            set
            {
                // When the colour is equal, the pen is kept and no event is raised.
                if (m_color != value)
                {
                    m_color = value;
                    reset_pen();
                    fire_change();
                }
            }
        }

        public virtual bool Visible
        {
            get { return true; }
        }

        public event EventHandler EChanged;

        protected void fire_change()
        {
            if (null != EChanged)
                EChanged(this, EventArgs.Empty);
        }

        protected void reset_pen()
        {
            if (null != m_pen)
                m_pen.Dispose();
            m_pen = null;
        }

        protected virtual Pen CreatePen(Color _clr)
        {
            return new Pen(_clr);
        }

        public Pen Pen(VolumeProfileSettings settings)
        {
            var pen = m_pen;
            // The cached pen is reused only while its alpha equals settings.Alpha. Otherwise it is
            // disposed and rebuilt through CreatePen, which a subclass can override.
            if (null == pen || pen.Color.A != settings.Alpha)
            {
                reset_pen();
                m_pen = pen = CreatePen(Color.FromArgb(settings.Alpha, m_color));
            }
            return pen;
        }

        public Brush Brush(VolumeProfileSettings settings)
        {
            // Each call returns a new brush, so the caller must dispose it.
            return new SolidBrush(Color.FromArgb(settings.Alpha, m_color));
        }

        /// <summary> Shading by volume: from half the alpha for no volume to the full alpha at the maximum. </summary>
        public Brush GradientBrush(decimal value, decimal max, VolumeProfileSettings settings)
        {
            // Example: Alpha 200, value 50, max 100 gives part 0.5 and alpha (int)(200*1.5/2) =
            // 150. A negative ratio counts by its absolute value, a ratio above 1 is capped at 1,
            // and a max of 0 gives half the alpha.
            double part = 0 == max ? 0 : Math.Min(1.0, Math.Abs((double)(value / max)));
            return new SolidBrush(Color.FromArgb((int)(settings.Alpha * (1 + part) / 2), m_color));
        }

        public virtual void Assign(ElementSettings other)
        {
            // This goes through the Color setter, so a real change resets the pen and raises
            // EChanged.
            Color = other.Color;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Version", CurrentVersion);
            info.AddValue("Color", m_color);
        }
    }
}
