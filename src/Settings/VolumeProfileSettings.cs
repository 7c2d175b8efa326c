namespace ChartingPlugin.Settings
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Security;
    using System.Security.Permissions;
    using ChartingPlugin;
    using ChartingPlugin.Draw;
    using ChartingPlugin.ViewModel;
    using PowerLanguage;
    using SimplesNET;

    [Serializable]
    public class VolumeProfileSettings : ISerializable
    {
        private readonly IntervalSettings m_interval;
        private readonly VisualSettings m_visual_settings;
        private static readonly string s_key_name = "VolumeProfile";
        private int m_pts_per_row = 1;
        private int m_Width = 100;
        private int m_VASizePcnt = 70;
        private bool m_DrawAfterBars;
        private bool m_AlwaysShowEntireNumber;
        private bool m_visible;
        private ProfileType m_profile_type;
        private BreakDownVolume m_break_down_v;
        private EAlignment m_aligment;
        private bool _isExpandVPStyle = false;
        private bool _isExpandVPApperance = true;
        private ProfileByBarAlign m_profileByBarAlign;
        private int _buildResolution = 4;

        #region Information
        public int SymbolResolution { get; set; }
        #endregion

        public VolumeProfileSettings()
        {
            m_interval = new IntervalSettings();
            m_visual_settings = new VisualSettings(this);
            subscribe();
            Visible = false;
            Aligment = EAlignment.Left;
            ProfType = ProfileType.Time;
            Transparency = 0;
            Width = 200;
            VASizePcnt = 70;
            ProfileByBarAlignment = ProfileByBarAlign.Center;

            IAmDrawing = false;
        }

        #region Events subscribe

        private void subscribe()
        {
            m_interval.EIntervalsChanged +=
                (sender, args) => fire_data_changed();
            m_interval.EIntervalsBeforeChanged +=
                (sender, args) => fire_before_data_changed();
            m_visual_settings.EChanged += (sender, args) => fire_visual_changed();
        }
        #endregion

        #region Public fields
        public bool IAmDrawing { get; set; }
        /// <summary>
        /// For drawing the profile by two coordinates.
        /// </summary>
        public int DrawingIndexStart { get; set; }
        /// <summary>
        /// For drawing the profile by two coordinates.
        /// </summary>
        public int DrawingIndexEnd { get; set; }

        public void ActualizeDrawingSettings()
        {
            if (IAmDrawing)
            {
                IntervalSettings.Kind = ChartingPlugin.Settings.IntervalSettings.EKind.Interval;
            }
        }
        public VisualSettings VisualSettings
        {
            get { return m_visual_settings; }
        }
        public IntervalSettings IntervalSettings
        {
            get { return m_interval; }
        }

        internal IProfileDrawer Drawer
        {
            get
            {
                switch (ProfType)
                {
                    case ProfileType.Delta:
                        return new DeltaProfileDrawer(this, ProfType);

                    case ProfileType.Dominant:
                        return new DominantProfileDrawer(this, ProfType);

                    case ProfileType.BuySellVolume:
                        return new DoubleVolumeProfileDrawer(this, ProfType);

                    case ProfileType.Time:
                    case ProfileType.Volume: //Show_volume
                        return new SingleVolumeProfileDrawer(this, ProfType);

                    default:
                        throw new NotImplementedException(string.Format("unsupported protype {0}", ProfType));
                }
            }
        }
        #endregion

        #region Events suspending
        private bool m_events_suspended;

        public void SuspendEvents()
        {
            m_events_suspended = true;
        }

        public void ResumeEvents()
        {
            ActualizeDrawingSettings();
            m_events_suspended = false;

            if (m_fire_data_changed)// need callback newly build data
            {
                fire_data_changed();
            }
            else if (m_fire_visual_changed)//just update visual
            {
                fire_visual_changed();
            }
        }
        #endregion

        #region Data model event
        private bool m_fire_data_changed;

        internal EventHandler EBeforeDataChanged;
        private void fire_before_data_changed()
        {
            if (EBeforeDataChanged != null)
                EBeforeDataChanged(this, EventArgs.Empty);
        }
        internal EventHandler EDataChanged;
        private void fire_data_changed()
        {
            if (!m_events_suspended)
                fire_data_changed_impl();
            else
                m_fire_data_changed = true;
        }

        private void fire_data_changed_impl()
        {
            m_fire_data_changed = false;
            if (EDataChanged != null)
                EDataChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Visual model event
        internal EventHandler EVisualChanged;
        private bool m_fire_visual_changed;

        private void fire_visual_changed()
        {
            if (!m_events_suspended)
                fire_visual_changed_impl();
            else
                m_fire_visual_changed = true;
        }

        private void fire_visual_changed_impl()
        {
            m_fire_visual_changed = false;
            if (EVisualChanged != null)
                EVisualChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Data model properties
        public bool Visible
        {
            get { return m_visible; }
            set
            {
                if (m_visible != value)
                {
                    m_visible = value;
                    fire_data_changed();
                }
            }
        }

        public ProfileType ProfType
        {
            get { return m_profile_type; }
            set
            {
                if (m_profile_type != value)
                {
                    ProfileType prev_value = m_profile_type;
                    m_profile_type = value;
                    if (prev_value == ProfileType.Time || m_profile_type == ProfileType.Time)
                        fire_data_changed();
                    else
                        fire_rebuild_profiles();
                }
            }
        }

        public BreakDownVolume BreakDownV
        {
            get { return m_break_down_v; }
            set
            {
                if (m_break_down_v != value)
                {
                    m_break_down_v = value;
                    fire_data_changed();
                }
            }
        }

        public int PointsPerRow
        {
            get { return m_pts_per_row; }
            set
            {
                int pts_per_row = Math.Max(1, value);
                if (m_pts_per_row != pts_per_row)
                {
                    m_pts_per_row = pts_per_row;
                    fire_data_changed();
                }
            }
        }

        #endregion
        #region Visual model properites

        public byte Alpha
        {
            get { return ((byte)((100 - Transparency) * 255 / 100.0)); }
        }

        private int m_transparency;

        public int Transparency
        {
            get { return m_transparency; }
            set
            {
                int new_value = Math.Min(100, Math.Max(0, value));
                if (new_value != m_transparency)
                {
                    m_transparency = new_value;
                    fire_visual_changed();
                }
            }
        }

        public int Width
        {
            get { return m_Width; }
            set
            {
                var new_value = Math.Min(100, Math.Max(1, value));
                if (new_value != m_Width)
                {
                    m_Width = new_value;
                    fire_visual_changed();
                }
            }
        }

        internal float CalcWidth(float from, float to)
        {
            return ((to - from) * WidthPcntD);
        }

        private float WidthPcntD
        {
            get { return (Width / 100.0f); }
        }




        public bool DrawAfterBars
        {
            get { return m_DrawAfterBars; }
            set
            {
                if (value != m_DrawAfterBars)
                {
                    m_DrawAfterBars = value;
                    fire_visual_changed();
                }
            }
        }

        public bool AlwaysShowEntireNumber
        {
            get { return m_AlwaysShowEntireNumber; }
            set
            {
                if (value != m_AlwaysShowEntireNumber)
                {
                    m_AlwaysShowEntireNumber = value;
                    fire_visual_changed();
                }
            }
        }


        public int VASizePcnt
        {
            get { return m_VASizePcnt; }
            set
            {
                int new_value = Math.Min(100, Math.Max(0, value));
                if (new_value != m_VASizePcnt)
                {
                    m_VASizePcnt = new_value;
                    fire_rebuild_profiles();
                }
            }
        }

        private void fire_rebuild_profiles()
        {
            if (EReBuildProfiles != null)
                EReBuildProfiles(this, EventArgs.Empty);
            fire_visual_changed();
        }

        internal EventHandler EReBuildProfiles;

        internal float VASizePcntD
        {
            get { return VASizePcnt / 100.0f; }
        }




        public EAlignment Aligment
        {
            get { return m_aligment; }
            set
            {
                if (value != m_aligment)
                {
                    m_aligment = value;
                    fire_visual_changed();
                }
            }
        }

        internal StringFormat StringAlgnFormat
        {
            get
            {
                return new StringFormat
                {
                    Alignment = Aligment == EAlignment.Left
                        ? StringAlignment.Near
                        : StringAlignment.Far,
                    LineAlignment = StringAlignment.Center,
                    FormatFlags = StringFormatFlags.NoWrap,
                    Trimming = StringTrimming.None
                };
            }
        }
        public int BuildResolution
        {
            get { return _buildResolution; }
            set
            {
                if(value == 0 || value == 1 || value == 2 || value == 4)
                    if(_buildResolution != value)
                    {
                        fire_before_data_changed();
                        _buildResolution = value;
                        fire_data_changed();
                    }
                    
            }
        }

        public bool IsExpandVPStyle
        {
            get { return _isExpandVPStyle; }
            set
            {
                _isExpandVPStyle = value;
            }
        }

        public bool IsExpandVPApperance
        {
            get { return _isExpandVPApperance; }
            set
            {
                _isExpandVPApperance = value;
            }
        }

        #endregion

        #region Window
        internal IPropertiesWnd Window
        {
            get { return new ViewPropertiesWnd(this); }
        }
        #endregion

        #region Serialization
        public static string Serialize(VolumeProfileSettings _settings)
        {
            try
            {
                return SerializeUtils.Save(_settings);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error {0}\n during loading volume settings", ex);
            }
            return string.Empty;
        }
        public static void SaveAsDefaults(VolumeProfileSettings _settings)
        {
            var error = "";
            if (!RegHelpers.SaveRegistryString(s_key_name,
                _settings.IAmDrawing?"DrawingDefaults":"Defaults",  Serialize(_settings), out error))
                Trace.TraceError("Error {0}\n during loading defult volume settings", error);
        }
        /// <summary>
        /// Load prevoius settings. Out the similar object.
        /// </summary>
        /// <returns>Если возникнет ошибка, вернет дефолтовый объект.</returns>
        public static VolumeProfileSettings Defaults
        {
            get
            {
                try
                {
                    var content = "";
                    if (RegHelpers.ReadRegistryString(s_key_name,
                        "Defaults",
                     ref content, null) && (!string.IsNullOrWhiteSpace(content)))
                    {
                        return DeserializeImpl(content);
                    }

                }
                catch (Exception ex)
                {
                    Trace.TraceError("Error {0}\n during loading defult volume settings", ex);
                }

                Trace.TraceInformation("VolumeProfile: Create empty settings.");
                return new VolumeProfileSettings();
            }
        }

        public static VolumeProfileSettings DrawDefaults
        {
            get
            {
                try
                {
                    var content = "";
                    if (RegHelpers.ReadRegistryString(s_key_name,
                        "DrawingDefaults",
                     ref content, null) && (!string.IsNullOrWhiteSpace(content)))
                    {
                        return DeserializeImpl(content);
                    }

                }
                catch (Exception ex)
                {
                    Trace.TraceError("Error {0}\n during loading defult volume settings", ex);
                }

                Trace.TraceInformation("VolumeProfile Drawing: Create empty settings.");
                return new VolumeProfileSettings();
            }
        }
        #endregion

        public bool FullScreenProfile
        {
            get { return m_interval.Kind == ChartingPlugin.Settings.IntervalSettings.EKind.Last; }
        }

        public bool NeedCalcDevelop { get { return m_visual_settings.Current.NeedCalcDevelop; } }

        public bool NeedCalcExtended { get { return m_visual_settings.Current.NeedCalcExtended; } }

        public static VolumeProfileSettings Deserialize(string _content)
        {
            try
            {
                return DeserializeImpl(_content);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error {0}\n during loading volume settings", ex);
            }
            return Defaults;
        }
        private static VolumeProfileSettings DeserializeImpl(string _content)
        {
            var profile_settings = new VolumeProfileSettings();
            profile_settings.Assign((VolumeProfileSettings)SerializeUtils.Load(_content));
            return profile_settings;
        }

        public void Assign(VolumeProfileSettings other)
        {
            SuspendEvents();
            try
            {
                VisualSettings.Assign(other.VisualSettings);
                IntervalSettings.Assign(other.IntervalSettings);
                this.Transparency = other.Transparency;
                this.VASizePcnt = other.VASizePcnt;
                this.Aligment = other.Aligment;
                this.BreakDownV = other.BreakDownV;
                this.PointsPerRow = other.PointsPerRow;
                this.ProfType = other.ProfType;
                this.Width = other.Width;
                this.Visible = other.Visible;
                this.DrawAfterBars = other.DrawAfterBars;
                this.AlwaysShowEntireNumber = other.AlwaysShowEntireNumber;
                this.ProfileByBarAlignment = other.ProfileByBarAlignment;
                this.BuildResolution = other.BuildResolution;
                this.IsExpandVPStyle = other.IsExpandVPStyle;
                this.IsExpandVPApperance = other.IsExpandVPApperance;
                this.SymbolResolution = other.SymbolResolution;
            }
            finally
            {
                ResumeEvents();
            }
        }

        #region ISerializable
        // Implementation of the GetObjectData method of ISerializable.
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("VisualSettings", this.VisualSettings);
            info.AddValue("IntervalSettings", this.IntervalSettings);


            info.AddValue("Transparency", Transparency);
            info.AddValue("VASizePcnt", VASizePcnt);
            info.AddValue("Aligment", Aligment);
            info.AddValue("BreakDownV", BreakDownV);
            info.AddValue("PointsPerRow", PointsPerRow);
            info.AddValue("ProfType", ProfType);
            info.AddValue("Width", Width);
            info.AddValue("Visible", Visible);

            info.AddValue("DrawAfterBars", DrawAfterBars);
            info.AddValue("AlwaysShowEntireNumber", AlwaysShowEntireNumber);
            info.AddValue("ProfileByBarAlignment", ProfileByBarAlignment);
            info.AddValue("BuildResolution", BuildResolution);
            info.AddValue("IsExpandVPStyle", IsExpandVPStyle);
            info.AddValue("IsExpandVPApperance", IsExpandVPApperance);
        }

        protected VolumeProfileSettings(SerializationInfo info, StreamingContext context)
        {
            try
            {
                this.m_visual_settings = (VisualSettings)info.GetValue("VisualSettings", typeof(VisualSettings));
                this.m_visual_settings.Owner = this;
                this.m_interval = (IntervalSettings)info.GetValue("IntervalSettings", typeof(IntervalSettings));

                this.Transparency = info.GetInt32(("Transparency"));
                this.VASizePcnt = info.GetInt32(("VASizePcnt"));
                this.Aligment = (EAlignment)info.GetValue("Aligment", typeof(EAlignment));
                this.BreakDownV = (BreakDownVolume)info.GetValue("BreakDownV", typeof(BreakDownVolume));
                this.PointsPerRow = info.GetInt32(("PointsPerRow"));
                this.ProfType = (ProfileType)info.GetValue("ProfType", typeof(ProfileType));
                this.Width = info.GetInt32(("Width"));
                this.Visible = info.GetBoolean(("Visible"));

                try
                {
                    this.DrawAfterBars = info.GetBoolean(("DrawAfterBars"));
                    this.AlwaysShowEntireNumber = info.GetBoolean(("AlwaysShowEntireNumber"));
                }
                catch (Exception)
                {
                }
                try
                {
                    this.ProfileByBarAlignment = (ProfileByBarAlign)info.GetValue("ProfileByBarAlignment", typeof(ProfileByBarAlign));
                }
                catch (Exception)
                { }
                try{
                    this.BuildResolution = info.GetInt32("BuildResolution");
                }
                catch (Exception){
                    this.BuildResolution = 0;
                }
                try
                {
                    this.IsExpandVPStyle = info.GetBoolean("IsExpandVPStyle");
                    this.IsExpandVPApperance = info.GetBoolean("IsExpandVPApperance");
                }
                catch (Exception)
                { }
                subscribe();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
        }
        #endregion
        
        public ProfileByBarAlign ProfileByBarAlignment {
            get
            {
                return m_profileByBarAlign;
            }
            set
            {
                if(value != m_profileByBarAlign)
                {
                    m_profileByBarAlign = value;
                    fire_visual_changed();
                }
            }
        }
        public static EResolution GetMaxBuildResolution(EResolution baseResolution, uint size)
        {
            EResolution resolution = EResolution.TickData;
            switch (baseResolution)
            {
                case EResolution.TickData:
                case EResolution.VoiceData:
                case EResolution.NewsData:
                case EResolution.TimeContactData:
                case EResolution.Record:
                case EResolution.MarketProfile:
                case EResolution.TickDataExtended:
                case EResolution.VoiceDataExtended:
                case EResolution.NewsDataExtended:
                case EResolution.TimeContactDataExtended:
                case EResolution.RecordExtended:
                case EResolution.MarketProfileExtended:
                    resolution = EResolution.TickData;
                    break;

                case EResolution.MinuteData:
                case EResolution.MinuteDataExtended:
                    resolution = size > 1 ? EResolution.MinuteData : EResolution.TickData;
                    break;

                case EResolution.HourData:
                case EResolution.HourDataExtended:
                    resolution = EResolution.MinuteData;
                    break;

                case EResolution.DailyData:
                case EResolution.DailyDataExtended:
                    resolution = size > 1 ? EResolution.DailyData : EResolution.MinuteData;
                    break;

                default:
                    resolution = EResolution.DailyData;
                    //other non supported resolutions
                    break;
            }
            return resolution;
        }
        public static EResolution GetBuildResolution(BreakDownVolume breakDownV, EResolution maxBuildResolution, EResolution selectedBuildResolution)
        {
            if(breakDownV == BreakDownVolume.AskBidTraded)
            return EResolution.TickData;

            bool isDisabledVolumeProfile = false;
            switch (maxBuildResolution)
            {
                case EResolution.MinuteData:
                    isDisabledVolumeProfile = selectedBuildResolution == EResolution.DailyData;
                    break;
                case EResolution.DailyData:
                    break;
                default:
                    isDisabledVolumeProfile = true;
                    break;
            }
            return isDisabledVolumeProfile ? maxBuildResolution : selectedBuildResolution;
        }
    }
}
