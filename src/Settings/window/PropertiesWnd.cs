/*
 * Maps setting enums to the display strings from Resource that the properties window and the view
 * models show. Each switch ends in a fallback string, so any value not listed reads as that
 * fallback.
 */
using PowerLanguage;

namespace ChartingPlugin.Settings.window
{
    /// <summary> The names the properties window shows for the settings' values. </summary>
    public static class PropertiesWnd
    {
        /// <summary>
        /// vStyle matters only for Style.Visible, where the same value reads as volume shading,
        /// line or visible; any style not listed, Point among them, reads as point.
        /// </summary>
        public static string StyleToString(Style style, VisibleStyle vStyle)
        {
            switch (style)
            {
                case Style.Invisible: return Resource.Invisible;
                case Style.Visible:
                    switch (vStyle)
                    {
                        case VisibleStyle.VolumeShading: return Resource.Volume_Shading;
                        case VisibleStyle.Line: return Resource.Line;
                        default: return Resource.Visible;
                    }
                case Style.Solid: return Resource.Solid_Blocks;
                case Style.HollowGram: return Resource.HollowGram;
                case Style.Extended: return Resource.Extended;
                case Style.VisibleWithLabel: return Resource.Visible_with_Labels;
                default: return Resource.Point;
            }
        }

        /// <summary>
        /// Invisible and any style not listed read as invisible.
        /// </summary>
        public static string StyleToString(OutlineStyle style)
        {
            switch (style)
            {
                case OutlineStyle.AllBlocks: return Resource.All_Blocks;
                case OutlineStyle.POC: return Resource.POC;
                case OutlineStyle.MinMaxDelta: return Resource.Min_Max_Delta;
                case OutlineStyle.MinDelta: return Resource.Min_Delta;
                case OutlineStyle.MaxDelta: return Resource.Max_Delta;
                case OutlineStyle.MinVolume: return Resource.Min_Volume;
                default: return Resource.Invisible;
            }
        }

        /// <summary> volume: the levels hold volume (else tick counts of a Time profile). </summary>
        public static string StyleToString(TextStyle style, bool volume)
        {
            switch (style)
            {
                // The total choice reads as total volume when the levels hold volume, otherwise as
                // total ticks.
                case TextStyle.TotalTicks: return volume ? Resource.Total_Volume : Resource.Total_Ticks;
                case TextStyle.POC: return Resource.POC;
                case TextStyle.BuyvsSellVolume: return Resource.Buy_x_Sell_Volume;
                case TextStyle.Delta: return Resource.Delta;
                default: return Resource.Invisible;
            }
        }

        /// <summary>
        /// Any type not listed reads as dominant.
        /// </summary>
        public static string ProfileType2String(ProfileType type)
        {
            switch (type)
            {
                case ProfileType.Time: return Resource.Time;
                case ProfileType.Volume: return Resource.Total_Volume;
                case ProfileType.BuySellVolume: return Resource.Buy_x_Sell_Volume;
                case ProfileType.Delta: return Resource.Delta;
                default: return Resource.Dominant;
            }
        }

        public static string BreakDownVolume2String(BreakDownVolume value)
        {
            // Every value except AskBidTraded reads as up versus down tick.
            return BreakDownVolume.AskBidTraded == value ? Resource.Ask_vs_Bid_Traded : Resource.Up_vs_Down_Tick;
        }

        public static string IntervalUnit2String(IntervalUnit unit, int count)
        {
            // The singular is used only for a count of exactly 1, so 0 takes the plural; units
            // other than bars and sessions read as weeks.
            switch (unit)
            {
                case IntervalUnit.Bars: return 1 == count ? Resource.Bar : Resource.Bars;
                case IntervalUnit.Sessions: return 1 == count ? Resource.Session : Resource.Sessions;
                default: return 1 == count ? Resource.Week : Resource.Weeks;
            }
        }

        public static string EAlignment2String(EAlignment value)
        {
            // Every value except Left reads as right.
            return EAlignment.Left == value ? Resource.Left : Resource.Right;
        }

        public static string ProfByBarAlign2String(ProfileByBarAlign value)
        {
            // Any value not listed reads as left bound.
            switch (value)
            {
                case ProfileByBarAlign.Center: return Resource.Center;
                case ProfileByBarAlign.Right: return Resource.Right;
                case ProfileByBarAlign.Left: return Resource.Left;
                case ProfileByBarAlign.RightBound: return Resource.RightBound;
                default: return Resource.LeftBound;
            }
        }

        public static string EResolutionString(EResolution res)
        {
            // Only ticks, minutes and days have resource texts; any other resolution shows its
            // enum identifier through ToString.
            switch (res)
            {
                case EResolution.TickData: return Resource.ResolutionTicks;
                case EResolution.MinuteData: return Resource.ResolutionMinutes;
                case EResolution.DailyData: return Resource.ResolutionDays;
                default: return res.ToString();
            }
        }

        public static string EResolutionLoadString(EResolution res)
        {
            // The same mapping as EResolutionString, using the load texts.
            switch (res)
            {
                case EResolution.TickData: return Resource.ResolutionLoadTicks;
                case EResolution.MinuteData: return Resource.ResolutionLoadMinutes;
                case EResolution.DailyData: return Resource.ResolutionLoadDays;
                default: return res.ToString();
            }
        }
    }
}
