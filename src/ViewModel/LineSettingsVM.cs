/*
 * View models that let a properties window edit the style and size of a line, outline or text
 * element. Each constructor copies style and size out of its settings object into local
 * properties, and Apply writes them back after the base Apply, so edits stay local until then.
 * Styles are offered as display names in the same order as Styles, with SelectedStyle translating
 * between a list index and the chosen style; setters raise property-change notifications for
 * binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PowerLanguage;

namespace ChartingPlugin.ViewModel
{
    using  ChartingPlugin.Settings;
    using window = ChartingPlugin.Settings.window;
    public class LineSettingsVM : ElementSettingsVM
    {
        private  Style _styleElement;
        /// <summary>
        /// Typed view of the base settings object; `as` gives null if it is not a LineSettings.
        /// </summary>
        protected LineSettings _baseExtSettings { get { return _baseElementSettings as LineSettings; } }
        public Style StyleElement
        {
            get { return _styleElement; }
            set
            {
                _styleElement = value;
                OnPropertyChanged((()=> StyleElement));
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
        /// <summary>
        /// Each Styles entry is formatted with VStyle in the same order, so a position in this list
        /// is the SelectedStyle index.
        /// </summary>
        public override IEnumerable<string> StylesName
        {
            get { return Styles.Select((i) => window.PropertiesWnd.StyleToString(i,VStyle)); }
        }

        /// <summary>
        /// The getter returns −1 when the current style is not in Styles; the setter indexes Styles
        /// directly, so an out-of-range index throws ArgumentOutOfRangeException. SelectedStyleName
        /// is notified too because it follows the selection.
        /// </summary>
        public override int SelectedStyle
        {
            get { return Styles.IndexOf(StyleElement); }
            set { 
                StyleElement= Styles[value];
                OnPropertyChanged(()=> SelectedStyle);
                OnPropertyChanged(()=> SelectedStyleName);
            }
        }
        public List<Style> Styles = new List<Style>();
        public VisibleStyle VStyle;

        /// <summary>
        /// The PropertyChanged handler is attached only after the initial style and thickness are
        /// set, so those notifications do not reach it.
        /// </summary>
        public LineSettingsVM(LineSettings baseExtSettings, string name, ProfileType profileType, Style[] styles, VisibleStyle vStyle,bool isExtented) : base(baseExtSettings, name, profileType, isExtented)
        {
            Styles = styles.ToList();
            VStyle = vStyle;
            StyleElement =  _baseExtSettings.Style;
            SizeVal = _baseExtSettings.Thickness;
            this.PropertyChanged += ElementSettingsVM_PropertyChanged;
        }

        /// <summary>
        /// Base values are applied first, then the edited style and thickness are copied into the
        /// settings object.
        /// </summary>
        public override void Apply()
        {
            base.Apply();
     
            _baseExtSettings.Style = StyleElement;
            _baseExtSettings.Thickness = SizeVal;
        }
    }

    

    public class OutLineSettingsVM : ElementSettingsVM
    {
        private OutlineStyle _styleElement;
        protected OutLineSettings _baseExtSettings { get { return _baseElementSettings as OutLineSettings; } }
        public OutlineStyle StyleElement
        {
            get { return _styleElement; }
            set
            {
                _styleElement = value;
                OnPropertyChanged((()=> StyleElement));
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
            // Outline styles are formatted without a visibility style.
            get { return Styles.Select((i) => window.PropertiesWnd.StyleToString(i)); }
        }

        public override int SelectedStyle
        {
            get { return Styles.IndexOf(StyleElement); }
            set { 
                StyleElement= Styles[value];
                OnPropertyChanged(()=> SelectedStyle);
                OnPropertyChanged(()=> SelectedStyleName);
            }
        }
        public List<OutlineStyle> Styles = new List<OutlineStyle>();

        public OutLineSettingsVM(OutLineSettings baseExtSettings, string name, ProfileType profileType, OutlineStyle[] styles, bool isExtented) : base(baseExtSettings, name, profileType, isExtented)
        {
            Styles = styles.ToList();
            StyleElement =  _baseExtSettings.Style;
            SizeVal = _baseExtSettings.Thickness;
            this.PropertyChanged += ElementSettingsVM_PropertyChanged;
        }

        public override void Apply()
        {
            base.Apply();
     
            _baseExtSettings.Style = StyleElement;
            _baseExtSettings.Thickness = SizeVal;
        }
    }

  
    public class TextSettingsVM : ElementSettingsVM
    {
        private TextStyle _styleElement;
        protected TextSettings _baseExtSettings { get { return _baseElementSettings as TextSettings; } }
        public TextStyle StyleElement
        {
            get { return _styleElement; }
            set
            {
                _styleElement = value;
                OnPropertyChanged((()=> StyleElement));
            }
        }

        public int _sizeVal =  0;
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
            // Text styles are formatted according to the base _isExtented flag.
            get { return Styles.Select((i) => window.PropertiesWnd.StyleToString(i,_isExtented)); }
        }

        public override int SelectedStyle
        {
            get { return Styles.IndexOf(StyleElement); }
            set { 
                StyleElement= Styles[value];
                OnPropertyChanged(()=> SelectedStyle);
                OnPropertyChanged(()=> SelectedStyleName);
            }
        }
        public List<TextStyle> Styles;

        /// <summary>
        /// Labels follow Sizes in order: −1 shows the StaticFontSize resource text, every other
        /// entry its invariant-culture number, e.g. 70 → "70".
        /// </summary>
        public IEnumerable<string> SizesView
        {
            get
            {
                return Sizes.Select(i =>
                {
                    switch (i)
                    {
                        case -1:
                            {
                              return  Resource.StaticFontSize;
                            }
                        default:
                            {
                                return i.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            }
                    }
                  
                });
            }
        }

        /// <summary>
        /// Maps SizeVal to its position in Sizes; a HeightPcnt not among them, such as 75, yields
        /// −1. The setter goes through SizeVal, so both SizeVal and SizeViewSelected are notified.
        /// </summary>
        public int SizeViewSelected
        {
            get
            {
                return Sizes.ToList().IndexOf(SizeVal);
            }
            set
            {
               SizeVal= Sizes[value];
                OnPropertyChanged(() => SizeViewSelected);
            }
        }

        public TextSettingsVM(TextSettings baseExtSettings, string name, ProfileType profileType, TextStyle[] styles, bool isExtented) : base(baseExtSettings, name, profileType, isExtented)
        {
            Styles =new List<TextStyle>();
            Styles= styles.ToList();
            StyleElement =  _baseExtSettings.Style;
            SizeVal = _baseExtSettings.HeightPcnt;
            // Sizes is filled after SizeVal: −1 first, then percentages from 100 down to 10 in
            // steps of 10. SizesView is notified because its source has just changed.
            Sizes = new int[] {-1, 100, 90, 80, 70, 60, 50, 40, 30, 20, 10};
            OnPropertyChanged(() => SizesView);
            this.PropertyChanged += ElementSettingsVM_PropertyChanged;
        }

        public override void Apply()
        {
            base.Apply();
     
            // HeightPcnt receives SizeVal as is, including −1 when the first size entry was
            // picked.
            _baseExtSettings.Style = StyleElement;
            _baseExtSettings.HeightPcnt = SizeVal;
        }
    }
}
