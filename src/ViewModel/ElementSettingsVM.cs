/*
 * View models for single drawn elements. Each copies the name, colour, style and size from its
 * ElementSettings when created, holds the edits in its own fields, and writes them back in Apply.
 * RectSettingsVM subscribes to its own PropertyChanged only after loading its values, so the loads
 * write nothing back. After that, every property set calls Apply, and the chart shows the edit at
 * once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using ChartingPlugin.Interfaces;
using ChartingPlugin.Settings;
using DColor = System.Drawing.Color;

namespace ChartingPlugin.ViewModel
{
    /// <summary> One drawn element in the properties window: name, colour, style and size of its settings. </summary>
    public abstract class ElementSettingsVM : BaseViewModel, IElementSettingsVM
    {
        protected readonly ElementSettings _baseElementSettings;
        protected readonly ProfileType _profileType;
        protected readonly bool _isExtented;
        private string _name;
        /// <summary>
        /// Kept as a System.Drawing colour for the settings; ColorElement converts to and from the
        /// WPF colour by its ARGB parts.
        /// </summary>
        private DColor _color;

        protected ElementSettingsVM(ElementSettings baseElementSettings, string name, ProfileType profileType, bool isExtented) : base(null)
        {
            _baseElementSettings = baseElementSettings;
            _profileType = profileType;
            _isExtented = isExtented;
            _name = name;
            _color = baseElementSettings.Color;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }

        public Color ColorElement
        {
            get { return Color.FromArgb(_color.A, _color.R, _color.G, _color.B); }
            set
            {
                _color = DColor.FromArgb(value.A, value.R, value.G, value.B);
                OnPropertyChanged(() => ColorElement);
            }
        }

        public abstract IEnumerable<string> StylesName { get; }

        public abstract int SelectedStyle { get; set; }

        public string SelectedStyleName
        {
            // SelectedStyle is an index into StylesName, so this is the name of the current style.
            get { return StylesName.ElementAt(SelectedStyle); }
        }

        public abstract int SizeVal { get; set; }

        /// <summary> The sizes offered in a list, where the element has one. </summary>
        protected int[] Sizes;

        /// <summary> Shows each change on the chart at once, as the window does for its own values; Cancel restores the settings. </summary>
        protected void ElementSettingsVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Applies on any property name; one edit may apply several times.
            Apply();
        }

        public virtual void Apply()
        {
            // The base writes only the colour; overrides add the element's own values.
            _baseElementSettings.Color = _color;
        }
    }

    public class RectSettingsVM : ElementSettingsVM
    {
        private Style _styleElement;
        /// <summary>
        /// Views the settings object passed to the constructor as a RectSettings.
        /// </summary>
        protected RectSettings _baseExtSettings { get { return _baseElementSettings as RectSettings; } }
        public Style StyleElement
        {
            get { return _styleElement; }
            set
            {
                _styleElement = value;
                OnPropertyChanged(() => StyleElement);
            }
        }

        private int _sizeVal;
        public override int SizeVal
        {
            get { return _sizeVal; }
            set
            {
                _sizeVal = value;
                OnPropertyChanged(() => SizeVal);
            }
        }
        public override IEnumerable<string> StylesName
        {
            get { return Styles.Select((i) => ChartingPlugin.Settings.window.PropertiesWnd.StyleToString(i, VStyle)); }
        }

        public override int SelectedStyle
        {
            // Gives -1 when the current style is not one of Styles.
            get { return Styles.IndexOf(StyleElement); }
            set
            {
                // The index picks from Styles. Setting StyleElement, then notifying SelectedStyle
                // and SelectedStyleName, raises PropertyChanged three times, so one choice in the
                // list calls Apply three times.
                StyleElement = Styles[value];
                OnPropertyChanged(() => SelectedStyle);
                OnPropertyChanged(() => SelectedStyleName);
            }
        }
        public List<Style> Styles;
        public VisibleStyle VStyle;

        public RectSettingsVM(RectSettings baseExtSettings, string name, ProfileType profileType, Style[] styles, VisibleStyle vStyle, bool isExtented) : base(baseExtSettings, name, profileType, isExtented)
        {
            Styles = styles.ToList();
            VStyle = vStyle;
            // Read before the subscription below, so these loads do not trigger Apply.
            StyleElement = _baseExtSettings.Style;
            SizeVal = _baseExtSettings.HeightPcnt;
            this.PropertyChanged += ElementSettingsVM_PropertyChanged;
        }

        /// <summary>
        /// Writes the colour, then the style and the height percentage.
        /// </summary>
        public override void Apply()
        {
            base.Apply();
            _baseExtSettings.Style = StyleElement;
            _baseExtSettings.HeightPcnt = SizeVal;
        }
    }
}
