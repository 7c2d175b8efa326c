/*
 * A settings-dialog view model that edits one VolumeProfileSettings object. The constructor keeps
 * a backup copy, fills the option lists from enum values and loads each setting into an observable
 * property. Choices are held as indexes into those lists. Most edits stay in the view model until
 * Apply writes them back between SuspendEvents and ResumeEvents. Alignments, width, transparency,
 * VA size and two drawing flags are copied to the settings at once by a PropertyChanged handler.
 * Cancel restores the backup, and Dispose unhooks the handler.
 */
using ChartingPlugin.Settings;
using ChartingPlugin.ViewModel;
using PowerLanguage;
using SimplesNET;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;

namespace VolumeProfile.ViewModel
{
    public class VolumeProfileSettingsVM : BaseViewModel
    {
        /// <summary>
        /// The settings instance being edited. Apply, the live-preview handler and Cancel all write
        /// into it directly.
        /// </summary>
        private VolumeProfileSettings m_data;
        /// <summary>
        /// Snapshot taken before any edit. Cancel copies it back over m_data, which undoes both
        /// Apply and live-preview writes.
        /// </summary>
        private readonly VolumeProfileSettings m_backup;

        /// <summary>
        /// Starts true but is always overwritten in the constructor with the inverse of IAmDrawing.
        /// </summary>
        private bool _isSymbolVP = true;
        /// <summary>
        /// Filled in enum declaration order by the constructor. The Selected* index properties and
        /// the matching *Name lists index into these lists, so both must stay in the same order.
        /// </summary>
        public List<ProfileType> ProfileTypes = new List<ProfileType>();
        public List<BreakDownVolume> BreakDownVolumes = new List<BreakDownVolume>();
        private bool _isTimedEnd = true;
        private int _countBars = 1;

        public List<IntervalUnit> IntervalUnits = new List<IntervalUnit>();
        /// <summary>
        /// DateTime.Now is only a placeholder until the constructor loads the From/To values from
        /// the interval settings.
        /// </summary>
        private DateTime _dateToIntervalUnit_KindInterval = DateTime.Now;
        private DateTime _dateFromIntervalUnit_KindInterval = DateTime.Now;
        private TimeZoneInfo _currentTimeZoneInfo = TimeZoneInfo.Local;

        /// <summary>
        /// Cache of per-profile-type visual view models, created lazily by
        /// SelectedProfileVisualSettings. Apply only applies the entries that were created here, so
        /// types the user never selected are left untouched.
        /// </summary>
        public Dictionary<ProfileType, BaseVisualSettingsVM> ProfileVisualSettings = new Dictionary<ProfileType, BaseVisualSettingsVM>();

        public List<EAlignment> Aligments = new List<EAlignment>();
        public List<ProfileByBarAlign> ProfByBarAligments = new List<ProfileByBarAlign>();


        #region Property

        private bool _isDefault;
        public bool IsDefault
        {
            get { return _isDefault; }
            set
            {
                _isDefault = value;
                OnPropertyChanged(() => IsDefault);
            }
        }
        private bool _isShowVP;
        public bool IsShowVP
        {
            get { return _isShowVP; }
            set
            {
                _isShowVP = value;
                OnPropertyChanged(() => IsShowVP);
            }
        }

        /// <summary>
        /// When false, Apply does not write Visible, so the settings keep their current visibility.
        /// </summary>
        public bool IsSymbolVP
        {
            get { return _isSymbolVP; }
            set
            {
                _isSymbolVP = value;
                OnPropertyChanged(() => IsSymbolVP);
            }
        }

        /// <summary>
        /// Display names in the same order as ProfileTypes, so a combo box index can be stored
        /// directly in SelectedProfileType.
        /// </summary>
        public IEnumerable<string> ProfileTypesName { get { return ProfileTypes.Select(s => ChartingPlugin.Settings.window.PropertiesWnd.ProfileType2String(s)); } }
        private int _selectedProfileType;
        /// <summary>
        /// Values outside the list are ignored and the previous index is kept. For example, -1
        /// keeps 0 on first load. The change is still raised so a bound view snaps back, and
        /// SelectedProfileVisualSettings is raised so the visual panel switches to the new type.
        /// </summary>
        public int SelectedProfileType
        {
            get { return _selectedProfileType; }
            set
            {
                if ((value >= 0 && value < ProfileTypes.Count))
                {
                    _selectedProfileType = value;
                }
                OnPropertyChanged(() => SelectedProfileType);
                OnPropertyChanged(() => SelectedProfileVisualSettings);
            }
        }
        public IEnumerable<string> BreakDownVolumesName { get { return BreakDownVolumes.Select(s => ChartingPlugin.Settings.window.PropertiesWnd.BreakDownVolume2String(s)); } }
        private int _selectedBreakDownVolume;
        /// <summary>
        /// Same range rule as SelectedProfileType. It also refreshes IsEnabledBuildFrom, which
        /// depends on the chosen breakdown.
        /// </summary>
        public int SelectedBreakDownVolume
        {
            get { return _selectedBreakDownVolume; }
            set
            {
                if ((value >= 0 && value < BreakDownVolumes.Count))
                {
                    _selectedBreakDownVolume = value;
                }
                OnPropertyChanged(() => SelectedBreakDownVolume);
                OnPropertyChanged(() => IsEnabledBuildFrom);
            }
        }

        private int _pointsPerRow;
        public int PointsPerRow
        {
            get { return _pointsPerRow; }
            set
            {
                _pointsPerRow = value;
                OnPropertyChanged(() => PointsPerRow);
            }
        }

        private IntervalSettings.EKind _kind;
        /// <summary>
        /// Kind drives the three radio-style flags and PBBAlignVisible, so all of them are
        /// re-raised whenever it changes.
        /// </summary>
        public IntervalSettings.EKind Kind
        {
            get { return _kind; }
            set
            {
                _kind = value;
                OnPropertyChanged(() => Kind);
                OnPropertyChanged(() => IsKindLast);
                OnPropertyChanged(() => IsKindEvery);
                OnPropertyChanged(() => IsKindInterval);
                OnPropertyChanged(() => PBBAlignVisible);
            }
        }

        /// <summary>
        /// The setter acts only on true. When a radio group unchecks one option it sends false, and
        /// that must not clear Kind; the option being checked sets it.
        /// </summary>
        public bool IsKindLast
        {
            get { return Kind == IntervalSettings.EKind.Last; }
            set { if (value) Kind = IntervalSettings.EKind.Last; }
        }

        public bool IsKindEvery
        {
            get { return Kind == IntervalSettings.EKind.Every; }
            set { if (value) Kind = IntervalSettings.EKind.Every; }
        }

        public bool IsKindInterval
        {
            get { return Kind == IntervalSettings.EKind.Interval; }
            set { if (value) Kind = IntervalSettings.EKind.Interval; }
        }

        public bool IsTimedEnd
        {
            get { return _isTimedEnd; }
            set
            {
                _isTimedEnd = value;
                OnPropertyChanged(() => IsTimedEnd);
            }
        }

        public int CountBars
        {
            get { return _countBars; }
            set
            {
                _countBars = value;
                OnPropertyChanged(() => CountBars);
            }
        }

        /// <summary>
        /// The same units rendered in two forms: argument 1 for a count of one and argument 2 for
        /// larger counts, so the view can pick labels by count.
        /// </summary>
        public IEnumerable<string> IntervalUnitsNameOne { get { return IntervalUnits.Select(s => ChartingPlugin.Settings.window.PropertiesWnd.IntervalUnit2String(s, 1)); } }
        public IEnumerable<string> IntervalUnitsNameMany { get { return IntervalUnits.Select(s => ChartingPlugin.Settings.window.PropertiesWnd.IntervalUnit2String(s, 2)); } }
        private int _countIntervalUnit_KindLast;

        public int CountIntervalUnit_KindLast
        {
            get { return _countIntervalUnit_KindLast; }
            set
            {
                _countIntervalUnit_KindLast = value;
                OnPropertyChanged(() => CountIntervalUnit_KindLast);
            }
        }

        private int _selectedIntervalUnit_KindLast;
        /// <summary>
        /// Same range check as the other index setters, so an invalid index keeps the previous
        /// unit.
        /// </summary>
        public int SelectedIntervalUnit_KindLast
        {
            get { return _selectedIntervalUnit_KindLast; }
            set
            {
                if ((value >= 0 && value < IntervalUnits.Count))
                {
                    _selectedIntervalUnit_KindLast = value;
                }
                OnPropertyChanged(() => SelectedIntervalUnit_KindLast);
            }
        }

        private int _countIntervalUnit_KindEvery;
        /// <summary>
        /// Re-raises PBBAlignVisible because that visibility depends on this count.
        /// </summary>
        public int CountIntervalUnit_KindEvery
        {
            get { return _countIntervalUnit_KindEvery; }
            set
            {
                _countIntervalUnit_KindEvery = value;
                OnPropertyChanged(() => CountIntervalUnit_KindEvery);
                OnPropertyChanged(() => PBBAlignVisible);
            }
        }
        private int _selectedIntervalUnit_KindEvery;
        /// <summary>
        /// Out-of-range values are ignored. PBBAlignVisible is re-raised because it checks for unit
        /// index 0.
        /// </summary>
        public int SelectedIntervalUnit_KindEvery
        {
            get { return _selectedIntervalUnit_KindEvery; }
            set
            {
                if ((value >= 0 && value < IntervalUnits.Count))
                {
                    _selectedIntervalUnit_KindEvery = value;

                }
                OnPropertyChanged(() => SelectedIntervalUnit_KindEvery);
                OnPropertyChanged(() => PBBAlignVisible);
            }
        }
        private bool _isOpenedIntervalUnit_KindInterval;
        public bool IsOpenedIntervalUnit_KindInterval
        {
            get { return _isOpenedIntervalUnit_KindInterval; }
            set
            {
                _isOpenedIntervalUnit_KindInterval = value;
                OnPropertyChanged(() => IsOpenedIntervalUnit_KindInterval);
            }
        }
        public DateTime DateToIntervalUnit_KindInterval
        {
            get { return _dateToIntervalUnit_KindInterval; }
            set
            {
                _dateToIntervalUnit_KindInterval = value;
                OnPropertyChanged(() => DateToIntervalUnit_KindInterval);
            }
        }
        public DateTime DateFromIntervalUnit_KindInterval
        {
            get { return _dateFromIntervalUnit_KindInterval; }
            set
            {
                _dateFromIntervalUnit_KindInterval = value;
                OnPropertyChanged(() => DateFromIntervalUnit_KindInterval);
            }
        }

        /// <summary>
        /// Raises the change only when the new zone differs from the current one by Equals, so
        /// setting the same zone twice does not notify the view.
        /// </summary>
        public TimeZoneInfo CurrentTimeZoneInfo
        {
            get { return _currentTimeZoneInfo; }
            set
            {
                if (!_currentTimeZoneInfo.Equals(value))
                {
                    _currentTimeZoneInfo = value;
                    OnPropertyChanged(() => CurrentTimeZoneInfo);

                }
            }
        }
        /// <summary>
        /// Gets or lazily builds the visual view model for the selected type. Because of the
        /// caching, edits made to one type survive switching to another type and back. A type not
        /// handled by GetSettingsProfile caches null.
        /// </summary>
        public BaseVisualSettingsVM SelectedProfileVisualSettings
        {
            get
            {
                ProfileType ptype = ProfileTypes[SelectedProfileType];
                if (!ProfileVisualSettings.ContainsKey(ptype))
                    ProfileVisualSettings.Add(ptype, GetSettingsProfile(ptype));
                return ProfileVisualSettings[ptype];
            }
        }

        /// <summary>
        /// Display names in the same order as Aligments. SelectedAligment indexes both lists.
        /// </summary>
        public IEnumerable<string> AligmentsName { get { return Aligments.Select(s => ChartingPlugin.Settings.window.PropertiesWnd.EAlignment2String(s)); } }
        private int _selectedAligment;
        /// <summary>
        /// Invalid indexes are ignored. Valid changes are copied to m_data immediately by the
        /// PropertyChanged handler.
        /// </summary>
        public int SelectedAligment
        {
            get
            {
                return _selectedAligment;
            }
            set
            {

                if ((value >= 0 && value < Aligments.Count))
                {
                    _selectedAligment = value;
                }
                OnPropertyChanged(() => SelectedAligment);
            }
        }

        /// <summary>
        /// Display names in the same order as ProfByBarAligments.
        /// </summary>
        public IEnumerable<string> PBBAligmentsName { get { return ProfByBarAligments.Select(s => ChartingPlugin.Settings.window.PropertiesWnd.ProfByBarAlign2String(s)); } }
        private int _selectedPBBAligment;
        public int SelectedPBBAligment
        {
            get
            {
                return _selectedPBBAligment;
            }
            set
            {

                if ((value >= 0 && value < ProfByBarAligments.Count))
                {
                    _selectedPBBAligment = value;
                }
                OnPropertyChanged(() => SelectedPBBAligment);
            }
        }
        /// <summary>
        /// True only for the Every kind with a count of 1 and the first interval unit. For example,
        /// Every + count 1 + unit index 0 is visible, while count 2 or unit index 1 is hidden.
        /// </summary>
        public bool PBBAlignVisible { get { return IsKindEvery && CountIntervalUnit_KindEvery == 1 && SelectedIntervalUnit_KindEvery == 0; } }

        private int _width;
        public int Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged(() => Width);
            }
        }

        private int _transparency;

        public int Transparency
        {
            get { return _transparency; }
            set
            {
                _transparency = value;
                OnPropertyChanged(() => Transparency);
            }
        }

        private int _vASizePcnt;

        public int VASizePcnt
        {
            get { return _vASizePcnt; }
            set
            {
                _vASizePcnt = value;
                OnPropertyChanged(() => VASizePcnt);
            }
        }

        private bool _drawAfterBars;

        public bool DrawAfterBars
        {
            get { return _drawAfterBars; }
            set
            {
                _drawAfterBars = value;
                OnPropertyChanged(() => DrawAfterBars);
            }
        }

        private bool _alwaysShowEntireNumber;
        public bool AlwaysShowEntireNumber
        {
            get { return _alwaysShowEntireNumber; }
            set
            {
                _alwaysShowEntireNumber = value;
                OnPropertyChanged(() => AlwaysShowEntireNumber);
            }
        }

        /// <summary>
        /// Format for the start date picker. Without settings or with a SymbolResolution below 1 it
        /// uses the full short-date-plus-long-time format. Otherwise it asks
        /// GetDateTimeFormatResolution for a date plus time rounded down to the bar start.
        /// </summary>
        public string CustomFromDateTimeFormat
        {
            get
            {
                if (m_data == null || m_data.SymbolResolution < 1)
                    return CustomFullDateTimeFormat;
                return GetDateTimeFormatResolution((EResolution)m_data.SymbolResolution, true, false);
            }
        }

        /// <summary>
        /// The culture's short date and long time patterns joined by a space. For en-US this gives
        /// "M/d/yyyy h:mm:ss tt".
        /// </summary>
        public string CustomFullDateTimeFormat
        {
            get
            {
                return string.Format("{0} {1}", CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern);
            }
        }

        /// <summary>
        /// Like CustomFromDateTimeFormat, but passes isTo = true so fixed seconds or minutes render
        /// as 59 (end of bar) instead of 00.
        /// </summary>
        public string CustomPinnedDateTimeFormat
        {
            get
            {
                if (m_data == null || m_data.SymbolResolution < 1)
                    return CustomFullDateTimeFormat;
                return GetDateTimeFormatResolution((EResolution)m_data.SymbolResolution, true, true);
            }
        }

        /// <summary>
        /// Time-only start format. It falls back to the long time pattern, not the full date
        /// format, when the resolution is unknown.
        /// </summary>
        public string CustomFromTimeFormat
        {
            get
            {
                if (m_data == null || m_data.SymbolResolution < 1)
                    return CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                return GetDateTimeFormatResolution((EResolution)m_data.SymbolResolution, false, false);
            }
        }

        /// <summary>
        /// Time-only end format, using the 59 rounding of isTo = true.
        /// </summary>
        public string CustomToTimeFormat
        {
            get
            {
                if (m_data == null || m_data.SymbolResolution < 1)
                    return CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                return GetDateTimeFormatResolution((EResolution)m_data.SymbolResolution, false, true);
            }
        }

        /// <summary>
        /// False when the time-only format is empty. That happens for the Days group and any
        /// unlisted resolution, because GetDateTimeFormatResolution then appends nothing and no
        /// date is allowed.
        /// </summary>
        public bool IsEnableTime
        {
            get
            {
                return !string.IsNullOrWhiteSpace(CustomFromTimeFormat);
            }
        }


        /// <summary>
        /// The three resolutions offered as build sources. SelectedBuildFrom is an index into this
        /// array.
        /// </summary>
        private EResolution[] _buildFrom = new[] { EResolution.Ticks, EResolution.Seconds, EResolution.Days };
        public IEnumerable<string> BuildFrom { get { return _buildFrom.Select(er => ChartingPlugin.Settings.window.PropertiesWnd.EResolutionString(er)); } }
        private int _selectedBuildFrom;
        /// <summary>
        /// Unlike the other index setters, this one has no range check. Callers must keep it within
        /// 0..2 because Apply indexes _buildFrom with it.
        /// </summary>
        public int SelectedBuildFrom
        {
            get { return _selectedBuildFrom; }
            set
            {
                _selectedBuildFrom = value;
                OnPropertyChanged(() => SelectedBuildFrom);
            }
        }

        /// <summary>
        /// The build source can be chosen for every breakdown except AskBidTraded. This reads
        /// BreakDownVolumes at SelectedBreakDownVolume, so that list must be filled before the
        /// getter is used.
        /// </summary>
        public bool IsEnabledBuildFrom
        {
            get { return BreakDownVolumes[SelectedBreakDownVolume] != BreakDownVolume.AskBidTraded; }
        }

        private bool _isExpandVPStyle;
        public bool IsExpandVPStyle
        {
            get { return _isExpandVPStyle; }
            set
            {
                _isExpandVPStyle = value;
                OnPropertyChanged(() => IsExpandVPStyle);
            }
        }
        private bool _isExpandVPApperance;
        public bool IsExpandVPApperance
        {
            get { return _isExpandVPApperance; }
            set
            {
                _isExpandVPApperance = value;
                OnPropertyChanged(() => IsExpandVPApperance);
            }
        }
        #endregion


        /// <summary>
        /// Keeps a reference to the caller's settings rather than a copy, so Apply and the live
        /// preview change the caller's object. The backup is copied from it before any property
        /// below is set.
        /// </summary>
        public VolumeProfileSettingsVM(ref VolumeProfileSettings data) : base(null)
        {
            m_data = data;
            m_backup = new VolumeProfileSettings();
            m_backup.Assign(m_data);

            // Each option list gets every value of its enum. This lets the IndexOf calls below
            // find any value the settings can hold.
            foreach (ProfileType profType in Enum.GetValues(typeof(ProfileType)))
            {
                ProfileTypes.Add(profType);
            }
            foreach (BreakDownVolume breakDown in Enum.GetValues(typeof(BreakDownVolume)))
            {
                BreakDownVolumes.Add(breakDown);
            }
            foreach (IntervalUnit intUnit in Enum.GetValues(typeof(IntervalUnit)))
            {
                IntervalUnits.Add(intUnit);
            }
            foreach (EAlignment align in Enum.GetValues(typeof(EAlignment)))
            {
                Aligments.Add(align);
            }
            foreach (ProfileByBarAlign align in Enum.GetValues(typeof(ProfileByBarAlign)))
            {
                ProfByBarAligments.Add(align);
            }

            IsExpandVPStyle = m_data.IsExpandVPStyle;
            IsExpandVPApperance = m_data.IsExpandVPApperance;
            // Maps BuildResolution to a position in _buildFrom. For example, a value equal to
            // (int)EResolution.Seconds gives index 1, and a value not among the three gives 0.
            SelectedBuildFrom = _buildFrom.Any(v => (int)v == m_data.BuildResolution) ? Array.IndexOf(_buildFrom, (EResolution)m_data.BuildResolution) : 0;
            // A drawn profile (IAmDrawing) is shown as visible even if its Visible flag is false.
            IsShowVP = m_data.Visible || m_data.IAmDrawing;
            SelectedProfileType = ProfileTypes.IndexOf(m_data.ProfType);
            SelectedBreakDownVolume = BreakDownVolumes.IndexOf(m_data.BreakDownV);
            PointsPerRow = m_data.PointsPerRow;
            Kind = m_data.IntervalSettings.Kind;

            // The Last and Every interval entries are read as IntervalEvery and the Interval entry
            // as IntervalFromTo. Apply writes them back with the same casts.
            CountIntervalUnit_KindLast = ((IntervalEvery)m_data.IntervalSettings[IntervalSettings.EKind.Last]).Count;
            SelectedIntervalUnit_KindLast = IntervalUnits.IndexOf(m_data.IntervalSettings[IntervalSettings.EKind.Last].Units);
            CountIntervalUnit_KindEvery = ((IntervalEvery)m_data.IntervalSettings[IntervalSettings.EKind.Every]).Count;
            SelectedIntervalUnit_KindEvery = IntervalUnits.IndexOf(m_data.IntervalSettings[IntervalSettings.EKind.Every].Units);

            IsOpenedIntervalUnit_KindInterval = ((IntervalFromTo)m_data.IntervalSettings[IntervalSettings.EKind.Interval]).ToIsOpened;
            DateToIntervalUnit_KindInterval = ((IntervalFromTo)m_data.IntervalSettings[IntervalSettings.EKind.Interval]).To;
            DateFromIntervalUnit_KindInterval = ((IntervalFromTo)m_data.IntervalSettings[IntervalSettings.EKind.Interval]).From;

            SelectedAligment = Aligments.IndexOf(m_data.Aligment);
            SelectedPBBAligment = ProfByBarAligments.IndexOf(m_data.ProfileByBarAlignment);
            Width = m_data.Width;
            Transparency = m_data.Transparency;
            VASizePcnt = m_data.VASizePcnt;
            DrawAfterBars = m_data.DrawAfterBars;
            AlwaysShowEntireNumber = m_data.AlwaysShowEntireNumber;

            // Attached only after the initial values are loaded, so loading does not write back to
            // m_data. From here on, edits to the seven live-preview properties reach m_data
            // immediately.
            PropertyChanged += VolumeProfileSettingsVM_PropertyChanged;

            // Profiles being drawn are not symbol profiles. For those, the open-ended "to" flag of
            // the Interval kind is forced off.
            IsSymbolVP = !m_data.IAmDrawing;
            if (!IsSymbolVP && IsOpenedIntervalUnit_KindInterval)
                IsOpenedIntervalUnit_KindInterval = false;

            // Loaded after the handler is attached. The handler ignores these properties, so this
            // does not touch m_data.
            IsTimedEnd = ((IntervalFromTo)m_data.IntervalSettings[IntervalSettings.EKind.Interval]).IsTimedEnd;
            CountBars = ((IntervalFromTo)m_data.IntervalSettings[IntervalSettings.EKind.Interval]).Bars;
            CurrentTimeZoneInfo = ((IntervalFromTo)m_data.IntervalSettings[IntervalSettings.EKind.Interval]).TimeZoneSettings;

        }

        /// <summary>
        /// Picks the visual view model by profile type: Time and Volume share the single-volume
        /// kind, BuySellVolume and Dominant the double, Delta the triple. The stored VisualSettings
        /// entry is cast to the matching class, and other types give null.
        /// </summary>
        private BaseVisualSettingsVM GetSettingsProfile(ProfileType type)
        {
            BaseVisualSettingsVM r = null;
            switch (type)
            {
                case ProfileType.Time:
                case ProfileType.Volume:
                    r = new SingleVolumeVisualSettingsVM((SingleVolumeVisualSettings)m_data.VisualSettings[type], type);
                    break;

                case ProfileType.BuySellVolume:
                case ProfileType.Dominant:
                    r = new DoubleVolumeVisualSettingsVM((DoubleVolumeVisualSettings)m_data.VisualSettings[type], type);
                    break;
                case ProfileType.Delta:
                    r = new TrippleVolumeVisualSettingsVM((TrippleVolumeVisualSettings)m_data.VisualSettings[type], type);
                    break;
            }
            return r;
        }

        /// <summary>
        /// Writes every edited value back to m_data with its events suspended, resumes events, then
        /// applies each cached visual view model. An exception is traced and swallowed rather than
        /// rethrown.
        /// </summary>
        public void Apply()
        {

            try
            {
                m_data.SuspendEvents();
                m_data.IsExpandVPStyle = IsExpandVPStyle;
                m_data.IsExpandVPApperance = IsExpandVPApperance;
                // Converts the selected index back to an EResolution value and stores it as an
                // int.
                m_data.BuildResolution = (int)_buildFrom[SelectedBuildFrom];
                // Visible is written only for symbol profiles, so a profile being drawn keeps its
                // own visibility.
                if (IsSymbolVP)
                {

                    m_data.Visible = IsShowVP;
                }
                m_data.ProfType = ProfileTypes[SelectedProfileType];
                m_data.BreakDownV = BreakDownVolumes[SelectedBreakDownVolume];
                m_data.PointsPerRow = PointsPerRow;
                m_data.IntervalSettings.Kind = Kind;

                ((IntervalEvery)m_data.IntervalSettings[IntervalSettings.EKind.Last]).Count = CountIntervalUnit_KindLast;
                m_data.IntervalSettings[IntervalSettings.EKind.Last].Units = IntervalUnits[SelectedIntervalUnit_KindLast];
                ((IntervalEvery)m_data.IntervalSettings[IntervalSettings.EKind.Every]).Count = CountIntervalUnit_KindEvery;
                m_data.IntervalSettings[IntervalSettings.EKind.Every].Units = IntervalUnits[SelectedIntervalUnit_KindEvery];

                ((IntervalFromTo)m_data.IntervalSettings[IntervalSettings.EKind.Interval]).ToIsOpened = IsOpenedIntervalUnit_KindInterval;
                ((IntervalFromTo)m_data.IntervalSettings[IntervalSettings.EKind.Interval]).IsTimedEnd = IsTimedEnd;
                // With a timed end, From and To are stored. Otherwise From and a bar count are
                // stored, and the previous To is left as it was.
                if (IsTimedEnd)
                {
                    ((IntervalFromTo)m_data.IntervalSettings[IntervalSettings.EKind.Interval]).From = DateFromIntervalUnit_KindInterval;
                    ((IntervalFromTo)m_data.IntervalSettings[IntervalSettings.EKind.Interval]).To = DateToIntervalUnit_KindInterval;
                }
                else
                {
                    ((IntervalFromTo)m_data.IntervalSettings[IntervalSettings.EKind.Interval]).From = DateFromIntervalUnit_KindInterval;
                    ((IntervalFromTo)m_data.IntervalSettings[IntervalSettings.EKind.Interval]).Bars = CountBars;
                }
                m_data.Aligment = Aligments[SelectedAligment];
                m_data.ProfileByBarAlignment = ProfByBarAligments[SelectedPBBAligment];
                m_data.Width = Width;
                m_data.Transparency = Transparency;
                m_data.VASizePcnt = VASizePcnt;
                m_data.DrawAfterBars = DrawAfterBars;
                m_data.AlwaysShowEntireNumber = AlwaysShowEntireNumber;

                m_data.ResumeEvents();
                // Runs after events resume, so each visual view model's changes are raised
                // normally. Only types the user opened are in this cache.
                foreach (BaseVisualSettingsVM settings in ProfileVisualSettings.Values)
                {
                    settings.Apply();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
            finally
            {
                // Resumes events even when a write above throws, so m_data is not left suspended.
                m_data.ResumeEvents();
            }
            // Runs outside the try block, so defaults are saved even after a traced exception.
            if (IsDefault)
                VolumeProfileSettings.SaveAsDefaults(m_data);
        }

        /// <summary>
        /// Restores every field of m_data from the backup, including values pushed live by the
        /// PropertyChanged handler. The view model's own properties are not reset.
        /// </summary>
        public void Cancel()
        {
            m_data.Assign(m_backup);
        }

        /// <summary>
        /// Builds a date/time format string: an optional short date, then a time part chosen by
        /// resolution. For Seconds the seconds become a literal 00 or 59; for Minutes both minutes
        /// and seconds do. Days and larger resolutions add no time. Example: with the en-US pattern
        /// "h:mm:ss tt", Minutes, allowDate false and isTo true give "h:59:59 tt".
        /// </summary>
        public static string GetDateTimeFormatResolution(EResolution baseResolution, bool allowDate, bool isTo)
        {
            var cal = CultureInfo.CurrentCulture.DateTimeFormat;
            var sb = new StringBuilder();
            if (allowDate)
                sb.Append(cal.ShortDatePattern);

            switch (baseResolution)
            {
                case EResolution.Volume:
                case EResolution.TradesCount:
                case EResolution.Ticks:
                case EResolution.Flips:
                case EResolution.VolumeUSD:
                case EResolution.TradesCountUSD:
                case EResolution.TicksUSD:
                case EResolution.FlipsUSD:
                case EResolution.FlipsRecalc:
                case EResolution.FlipsRecalcUSD:
                    // The separating space is added only when a date precedes the time part.
                    if (allowDate)
                        sb.Append(" ");
                    sb.Append(string.Format("{0}", cal.LongTimePattern));
                    break;

                case EResolution.Seconds:
                case EResolution.SecondsUSD:
                    if (allowDate)
                        sb.Append(" ");
                    // Digits are not format specifiers, so "00" or "59" appear as fixed text in
                    // the rendered time.
                    sb.Append(string.Format("{0}", cal.LongTimePattern.Replace("ss", isTo ? "59" : "00")));
                    break;

                case EResolution.Minutes:
                case EResolution.MinutesUSD:
                    if (allowDate)
                        sb.Append(" ");
                    sb.Append(string.Format("{0}", cal.LongTimePattern.Replace("ss", isTo ? "59" : "00").Replace("mm", isTo ? "59" : "00")));
                    break;

                case EResolution.Days:
                case EResolution.Weeks:
                case EResolution.Months:
                case EResolution.Quarters:
                case EResolution.VolumeMinusUpVolume:
                case EResolution.VolumeMinusUpVolumeUSD:
                case EResolution.Years:
                default:
                    break;
            }
            // Trim drops edge spaces. For Days with allowDate true, the result is just the short
            // date pattern.
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Live preview: each matching property writes its one field to m_data and returns. Any
        /// other property waits for Apply. Cancel undoes these writes through the backup.
        /// </summary>
        void VolumeProfileSettingsVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Notify.GetPropertyName(() => SelectedAligment))
            {
                m_data.Aligment = Aligments[SelectedAligment];
                return;
            }
            if (e.PropertyName == Notify.GetPropertyName(() => SelectedPBBAligment))
            {
                m_data.ProfileByBarAlignment = ProfByBarAligments[SelectedPBBAligment];
                return;
            }
            if (e.PropertyName == Notify.GetPropertyName(() => Width))
            {
                m_data.Width = Width;
                return;
            }
            if (e.PropertyName == Notify.GetPropertyName(() => Transparency))
            {
                m_data.Transparency = Transparency;
                return;
            }
            if (e.PropertyName == Notify.GetPropertyName(() => VASizePcnt))
            {
                m_data.VASizePcnt = VASizePcnt;
                return;
            }
            if (e.PropertyName == Notify.GetPropertyName(() => DrawAfterBars))
            {
                m_data.DrawAfterBars = DrawAfterBars;
                return;
            }
            if (e.PropertyName == Notify.GetPropertyName(() => AlwaysShowEntireNumber))
            {
                m_data.AlwaysShowEntireNumber = AlwaysShowEntireNumber;
                return;
            }
        }

        /// <summary>
        /// Detaches the live-preview handler, so later property sets no longer change m_data.
        /// </summary>
        public override void Dispose()
        {
            PropertyChanged -= VolumeProfileSettingsVM_PropertyChanged;
        }
    }
}
