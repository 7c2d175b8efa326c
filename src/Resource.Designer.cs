namespace ChartingPlugin {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ChartingPlugin.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string _Alignment_ {
            get {
                return ResourceManager.GetString("_Alignment_", resourceCulture);
            }
        }
        
        public static string _Display_Above_Price_Bars {
            get {
                return ResourceManager.GetString("_Display_Above_Price_Bars", resourceCulture);
            }
        }
        
        public static string _End_ {
            get {
                return ResourceManager.GetString("_End_", resourceCulture);
            }
        }
        
        public static string _Every {
            get {
                return ResourceManager.GetString("_Every", resourceCulture);
            }
        }
        
        public static string _Last {
            get {
                return ResourceManager.GetString("_Last", resourceCulture);
            }
        }
        
        public static string _Start_ {
            get {
                return ResourceManager.GetString("_Start_", resourceCulture);
            }
        }
        
        public static string _Transparency_ {
            get {
                return ResourceManager.GetString("_Transparency_", resourceCulture);
            }
        }
        
        public static string _Value_Area_ {
            get {
                return ResourceManager.GetString("_Value_Area_", resourceCulture);
            }
        }
        
        public static string _Width_ {
            get {
                return ResourceManager.GetString("_Width_", resourceCulture);
            }
        }
        
        public static string All_Blocks {
            get {
                return ResourceManager.GetString("All_Blocks", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap AnchorChecked {
            get {
                object obj = ResourceManager.GetObject("AnchorChecked", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap AnchorUnchecked {
            get {
                object obj = ResourceManager.GetObject("AnchorUnchecked", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Ask_vs_Bid_Traded {
            get {
                return ResourceManager.GetString("Ask_vs_Bid_Traded", resourceCulture);
            }
        }
        
        public static string Bar {
            get {
                return ResourceManager.GetString("Bar", resourceCulture);
            }
        }
        
        public static string Bars {
            get {
                return ResourceManager.GetString("Bars", resourceCulture);
            }
        }
        
        public static string Breakdown_by {
            get {
                return ResourceManager.GetString("Breakdown_by", resourceCulture);
            }
        }
        
        public static string Buy_Volume {
            get {
                return ResourceManager.GetString("Buy_Volume", resourceCulture);
            }
        }
        
        public static string Buy_x_Sell_Volume {
            get {
                return ResourceManager.GetString("Buy_x_Sell_Volume", resourceCulture);
            }
        }
        
        public static string Center {
            get {
                return ResourceManager.GetString("Center", resourceCulture);
            }
        }
        
        public static string CheckResolution {
            get {
                return ResourceManager.GetString("CheckResolution", resourceCulture);
            }
        }
        
        public static string Color {
            get {
                return ResourceManager.GetString("Color", resourceCulture);
            }
        }
        
        public static string Component {
            get {
                return ResourceManager.GetString("Component", resourceCulture);
            }
        }
        
        public static string Delta {
            get {
                return ResourceManager.GetString("Delta", resourceCulture);
            }
        }
        
        public static string Developing_MaxDelta {
            get {
                return ResourceManager.GetString("Developing_MaxDelta", resourceCulture);
            }
        }
        
        public static string Developing_MinDelta {
            get {
                return ResourceManager.GetString("Developing_MinDelta", resourceCulture);
            }
        }
        
        public static string Developing_MinVolume {
            get {
                return ResourceManager.GetString("Developing_MinVolume", resourceCulture);
            }
        }
        
        public static string Developing_POC {
            get {
                return ResourceManager.GetString("Developing_POC", resourceCulture);
            }
        }
        
        public static string Developing_Value_Area {
            get {
                return ResourceManager.GetString("Developing_Value_Area", resourceCulture);
            }
        }
        
        public static string Display_Text {
            get {
                return ResourceManager.GetString("Display_Text", resourceCulture);
            }
        }
        
        public static string Dominant {
            get {
                return ResourceManager.GetString("Dominant", resourceCulture);
            }
        }
        
        public static string Down_Delta {
            get {
                return ResourceManager.GetString("Down_Delta", resourceCulture);
            }
        }
        
        public static string Down_OC {
            get {
                return ResourceManager.GetString("Down_OC", resourceCulture);
            }
        }
        
        public static string Extended {
            get {
                return ResourceManager.GetString("Extended", resourceCulture);
            }
        }
        
        public static string Extended_MinVolume {
            get {
                return ResourceManager.GetString("Extended_MinVolume", resourceCulture);
            }
        }
        
        public static string Extended_POC {
            get {
                return ResourceManager.GetString("Extended_POC", resourceCulture);
            }
        }
        
        public static string Extended_Value_Area {
            get {
                return ResourceManager.GetString("Extended_Value_Area", resourceCulture);
            }
        }
        
        public static string From_Date_cannot_be_later_than_the_To_Date {
            get {
                return ResourceManager.GetString("From_Date_cannot_be_later_than_the_To_Date", resourceCulture);
            }
        }
        
        public static string HollowGram {
            get {
                return ResourceManager.GetString("HollowGram", resourceCulture);
            }
        }
        
        public static string Invisible {
            get {
                return ResourceManager.GetString("Invisible", resourceCulture);
            }
        }
        
        public static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }
        
        public static string LeftBound {
            get {
                return ResourceManager.GetString("LeftBound", resourceCulture);
            }
        }
        
        public static string Line {
            get {
                return ResourceManager.GetString("Line", resourceCulture);
            }
        }
        
        public static string Load_data {
            get {
                return ResourceManager.GetString("Load_data", resourceCulture);
            }
        }
        
        public static string Max_Delta {
            get {
                return ResourceManager.GetString("Max_Delta", resourceCulture);
            }
        }
        
        public static string Min_Delta {
            get {
                return ResourceManager.GetString("Min_Delta", resourceCulture);
            }
        }
        
        public static string Min_Max_Delta {
            get {
                return ResourceManager.GetString("Min_Max_Delta", resourceCulture);
            }
        }
        
        public static string Min_Volume {
            get {
                return ResourceManager.GetString("Min_Volume", resourceCulture);
            }
        }
        
        public static string Not_supported_break_down_type {
            get {
                return ResourceManager.GetString("Not_supported_break_down_type", resourceCulture);
            }
        }
        
        public static string Not_supported_chart {
            get {
                return ResourceManager.GetString("Not_supported_chart", resourceCulture);
            }
        }
        
        public static string Outline {
            get {
                return ResourceManager.GetString("Outline", resourceCulture);
            }
        }
        
        public static string Outline2 {
            get {
                return ResourceManager.GetString("Outline2", resourceCulture);
            }
        }
        
        public static string Pcnt_Sign {
            get {
                return ResourceManager.GetString("Pcnt_Sign", resourceCulture);
            }
        }
        
        public static string Play_back_not_supported {
            get {
                return ResourceManager.GetString("Play_back_not_supported", resourceCulture);
            }
        }
        
        public static string POC {
            get {
                return ResourceManager.GetString("POC", resourceCulture);
            }
        }
        
        public static string Point {
            get {
                return ResourceManager.GetString("Point", resourceCulture);
            }
        }
        
        public static string Price_Range {
            get {
                return ResourceManager.GetString("Price_Range", resourceCulture);
            }
        }
        
        public static string PropertiesWnd_Title_Volume_Profile {
            get {
                return ResourceManager.GetString("PropertiesWnd_Title_Volume_Profile", resourceCulture);
            }
        }
        
        public static string ResolutionDays {
            get {
                return ResourceManager.GetString("ResolutionDays", resourceCulture);
            }
        }
        
        public static string ResolutionLoadDays {
            get {
                return ResourceManager.GetString("ResolutionLoadDays", resourceCulture);
            }
        }
        
        public static string ResolutionLoadMinutes {
            get {
                return ResourceManager.GetString("ResolutionLoadMinutes", resourceCulture);
            }
        }
        
        public static string ResolutionLoadTicks {
            get {
                return ResourceManager.GetString("ResolutionLoadTicks", resourceCulture);
            }
        }
        
        public static string ResolutionMinutes {
            get {
                return ResourceManager.GetString("ResolutionMinutes", resourceCulture);
            }
        }
        
        public static string ResolutionTicks {
            get {
                return ResourceManager.GetString("ResolutionTicks", resourceCulture);
            }
        }
        
        public static string Right {
            get {
                return ResourceManager.GetString("Right", resourceCulture);
            }
        }
        
        public static string RightBound {
            get {
                return ResourceManager.GetString("RightBound", resourceCulture);
            }
        }
        
        public static string Sell_Volume {
            get {
                return ResourceManager.GetString("Sell_Volume", resourceCulture);
            }
        }
        
        public static string Session {
            get {
                return ResourceManager.GetString("Session", resourceCulture);
            }
        }
        
        public static string Sessions {
            get {
                return ResourceManager.GetString("Sessions", resourceCulture);
            }
        }
        
        public static string Show_Volume_Profile {
            get {
                return ResourceManager.GetString("Show_Volume_Profile", resourceCulture);
            }
        }
        
        public static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        
        public static string Solid_Blocks {
            get {
                return ResourceManager.GetString("Solid_Blocks", resourceCulture);
            }
        }
        
        public static string StaticFontSize {
            get {
                return ResourceManager.GetString("StaticFontSize", resourceCulture);
            }
        }
        
        public static string Style {
            get {
                return ResourceManager.GetString("Style", resourceCulture);
            }
        }
        
        public static string Tick_Count {
            get {
                return ResourceManager.GetString("Tick_Count", resourceCulture);
            }
        }
        
        public static string Ticks_per_Row {
            get {
                return ResourceManager.GetString("Ticks_per_Row", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string Total_Ticks {
            get {
                return ResourceManager.GetString("Total_Ticks", resourceCulture);
            }
        }
        
        public static string Total_Volume {
            get {
                return ResourceManager.GetString("Total_Volume", resourceCulture);
            }
        }
        
        public static string Up_Delta {
            get {
                return ResourceManager.GetString("Up_Delta", resourceCulture);
            }
        }
        
        public static string Up_OC {
            get {
                return ResourceManager.GetString("Up_OC", resourceCulture);
            }
        }
        
        public static string Up_vs_Down_Tick {
            get {
                return ResourceManager.GetString("Up_vs_Down_Tick", resourceCulture);
            }
        }
        
        public static string Use_As_Default {
            get {
                return ResourceManager.GetString("Use_As_Default", resourceCulture);
            }
        }
        
        public static string Value_Area {
            get {
                return ResourceManager.GetString("Value_Area", resourceCulture);
            }
        }
        
        public static string Visible {
            get {
                return ResourceManager.GetString("Visible", resourceCulture);
            }
        }
        
        public static string Visible_with_Labels {
            get {
                return ResourceManager.GetString("Visible_with_Labels", resourceCulture);
            }
        }
        
        public static string Volume_Bar_Color {
            get {
                return ResourceManager.GetString("Volume_Bar_Color", resourceCulture);
            }
        }
        
        public static string Volume_Shading {
            get {
                return ResourceManager.GetString("Volume_Shading", resourceCulture);
            }
        }
        
        public static string Week {
            get {
                return ResourceManager.GetString("Week", resourceCulture);
            }
        }
        
        public static string Weeks {
            get {
                return ResourceManager.GetString("Weeks", resourceCulture);
            }
        }
    }
}
