/*
 * Builds the ordered list of element view models for one profile type's visual settings. The
 * volume bars come first, passed in by a subclass, followed by levels, outlines, text, open/close
 * lines, developing lines and extended lines. The static arrays set which styles each element
 * offers. Settings of type AvailableDeltaVolumeVisualSettings get the delta outline and text
 * choices and two extra developing delta lines. The subclasses differ only in their volume
 * elements: one, two (buy and sell) or three (total, up and down delta).
 */
using System.Collections.Generic;
using ChartingPlugin.Interfaces;
using ChartingPlugin.Settings;

namespace ChartingPlugin.ViewModel
{
    /// <summary> The drawn elements of one profile type, in the order the properties window lists them. </summary>
    public abstract class BaseVisualSettingsVM : BaseViewModel
    {
        /// <summary>
        /// An element's SelectedStyle indexes its array, so the array order is the order the window
        /// lists the choices in.
        /// </summary>
        static readonly Style[] s_volume = { Style.Invisible, Style.Visible, Style.Solid, Style.HollowGram };
        static readonly Style[] s_levels = { Style.Invisible, Style.Visible, Style.Solid, Style.HollowGram, Style.Extended };
        static readonly Style[] s_line = { Style.Invisible, Style.Visible };
        static readonly Style[] s_develop = { Style.Invisible, Style.Visible, Style.Point };
        static readonly Style[] s_extended = { Style.Invisible, Style.Visible, Style.VisibleWithLabel };
        static readonly OutlineStyle[] s_outline = { OutlineStyle.Invisible, OutlineStyle.AllBlocks, OutlineStyle.POC, OutlineStyle.MinVolume };
        static readonly OutlineStyle[] s_outline_delta = { OutlineStyle.Invisible, OutlineStyle.AllBlocks, OutlineStyle.POC, OutlineStyle.MinVolume, OutlineStyle.MinMaxDelta, OutlineStyle.MinDelta, OutlineStyle.MaxDelta };
        static readonly TextStyle[] s_text = { TextStyle.Invisible, TextStyle.TotalTicks, TextStyle.POC };
        static readonly TextStyle[] s_text_delta = { TextStyle.Invisible, TextStyle.TotalTicks, TextStyle.POC, TextStyle.BuyvsSellVolume, TextStyle.Delta };

        public List<IElementSettingsVM> Elements { get; private set; }

        /// <param name="volume"> The profile type's own volume elements, listed first. </param>
        protected BaseVisualSettingsVM(BaseVisualSettingsExt s, ProfileType type, params IElementSettingsVM[] volume) : base(null)
        {
            // False only for Time profiles; it is passed to each element as its isExtented flag.
            bool vol = ProfileType.Time != type;
            var delta = s as AvailableDeltaVolumeVisualSettings;
            // The delta list adds MinMaxDelta, MinDelta and MaxDelta, giving 7 outline choices
            // instead of 4.
            var outline = null == delta ? s_outline : s_outline_delta;
            Elements = new List<IElementSettingsVM>(volume);
            // Twelve fixed elements follow the volume ones.
            Elements.AddRange(new IElementSettingsVM[] {
                new RectSettingsVM(s.VA, Resource.Value_Area, type, s_levels, VisibleStyle.VolumeShading, vol),
                new RectSettingsVM(s.POC, Resource.POC, type, s_levels, VisibleStyle.Visible, vol),
                new RectSettingsVM(s.MinVolume, Resource.Min_Volume, type, s_levels, VisibleStyle.Visible, vol),
                new RectSettingsVM(s.PriceRange, Resource.Price_Range, type, s_levels, VisibleStyle.Visible, vol),
                new OutLineSettingsVM(s.OutLine, Resource.Outline, type, outline, vol),
                new OutLineSettingsVM(s.OutLine2, Resource.Outline2, type, outline, vol),
                new TextSettingsVM(s.DisplayText, Resource.Display_Text, type, null == delta ? s_text : s_text_delta, vol),
                new LineSettingsVM(s.UpOC, Resource.Up_OC, type, s_line, VisibleStyle.Line, vol),
                new LineSettingsVM(s.DownOC, Resource.Down_OC, type, s_line, VisibleStyle.Line, vol),
                new LineSettingsVM(s.DevelopPOC, Resource.Developing_POC, type, s_develop, VisibleStyle.Line, vol),
                new LineSettingsVM(s.DevelopVA, Resource.Developing_Value_Area, type, s_develop, VisibleStyle.Line, vol),
                new LineSettingsVM(s.DevelopMinVolume, Resource.Developing_MinVolume, type, s_develop, VisibleStyle.Line, vol) });
            // The delta lines go between the developing and the extended lines. With delta
            // settings, the three-volume type ends with 3 + 12 + 2 + 3 = 20 elements; the single
            // type without delta ends with 16.
            if (null != delta)
                Elements.AddRange(new IElementSettingsVM[] {
                    new LineSettingsVM(delta.DevelopMinDelta, Resource.Developing_MinDelta, type, s_develop, VisibleStyle.Line, vol),
                    new LineSettingsVM(delta.DevelopMaxDelta, Resource.Developing_MaxDelta, type, s_develop, VisibleStyle.Line, vol) });
            Elements.AddRange(new IElementSettingsVM[] {
                new LineSettingsVM(s.ExtendedPOC, Resource.Extended_POC, type, s_extended, VisibleStyle.Line, vol),
                new LineSettingsVM(s.ExtendedVA, Resource.Extended_Value_Area, type, s_extended, VisibleStyle.Line, vol),
                new LineSettingsVM(s.ExtendedMinVolume, Resource.Extended_MinVolume, type, s_extended, VisibleStyle.Line, vol) });
        }

        /// <summary>
        /// Volume bars offer the four volume styles, and their visible style reads as volume
        /// shading.
        /// </summary>
        protected static IElementSettingsVM Volume(RectSettings s, string name, ProfileType type)
        {
            return new RectSettingsVM(s, name, type, s_volume, VisibleStyle.VolumeShading, ProfileType.Time != type);
        }

        /// <summary>
        /// Writes every element back in list order.
        /// </summary>
        public void Apply()
        {
            foreach (var e in Elements)
                e.Apply();
        }
    }

    /// <summary>
    /// One volume element, for the volume bar colour.
    /// </summary>
    public class SingleVolumeVisualSettingsVM : BaseVisualSettingsVM
    {
        public SingleVolumeVisualSettingsVM(SingleVolumeVisualSettings s, ProfileType type)
            : base(s, type, Volume(s.Volume, Resource.Volume_Bar_Color, type)) { }
    }

    /// <summary>
    /// Two volume elements: buy volume, then sell volume.
    /// </summary>
    public class DoubleVolumeVisualSettingsVM : BaseVisualSettingsVM
    {
        public DoubleVolumeVisualSettingsVM(DoubleVolumeVisualSettings s, ProfileType type)
            : base(s, type, Volume(s.BuyVolume, Resource.Buy_Volume, type), Volume(s.SellVolume, Resource.Sell_Volume, type)) { }
    }

    /// <summary>
    /// Three volume elements: total volume, up delta, then down delta.
    /// </summary>
    public class TrippleVolumeVisualSettingsVM : BaseVisualSettingsVM
    {
        public TrippleVolumeVisualSettingsVM(TrippleVolumeVisualSettings s, ProfileType type)
            : base(s, type, Volume(s.Volume, Resource.Total_Volume, type), Volume(s.UpDelta, Resource.Up_Delta, type), Volume(s.DownDelta, Resource.Down_Delta, type)) { }
    }
}
