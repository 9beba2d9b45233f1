/*
 * Builds the settings page's visual tree from its XAML markup and then looks up named elements in
 * that markup and stores them in fields, so the rest of the class can reach them. The one method
 * works in two phases. First it loads the markup into the page, which creates the elements and
 * registers each x:Name in the page's name scope. Then it makes a fixed list of FindByName calls,
 * each giving a name string and the expected control type and storing the result in the field of
 * the same name. The fields hold the layouts, captions, Entry and Picker inputs, Images and
 * Buttons for the voltage, frequency, power, installation, grid, PV and ride-through groups.
 */
namespace Modbusbutton3 {
    using System.Timers;
    using Rg.Plugins.Popup.Extensions;
    using Newtonsoft.Json;
    using Plugin.Settings.Abstractions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using OxyPlot;
    using OxyPlot.Axes;
    using OxyPlot.Series;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("SettingPage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SettingPage : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Fills the page's control fields in one pass, with no parameters and no return value. Its
        /// effect is the tree it loads into the page and the references it leaves in the fields.
        /// Nothing in it branches, so every call does the same load and then the same fixed list of
        /// lookups in the same order. Code that reads these fields relies on this method having run
        /// first, because this is the only place shown that assigns them.
        /// </summary>
        private void __InitComponentRuntime() {
            // Parses the markup tied to SettingPage, applies it to this page instance and builds
            // the name scope that every lookup below searches. Passing typeof(SettingPage) rather
            // than the runtime type means the markup is found by this declared class. A subclass
            // would still load this page's layout. This call must stay first. A FindByName moved
            // above it would query a scope that the load has not yet filled.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(SettingPage));
            // Sets the shape that every line below follows. The string must equal an x:Name in the
            // markup, and the type argument must be that element's type there. Each literal in
            // this method is spelled exactly like the field it fills, including case. Renaming or
            // retyping an element in the markup therefore means changing the literal, the type
            // argument and the field together, or this lookup no longer finds the intended
            // control.
            this.deltalogo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "deltalogo");
            // This is a StackLayout reference rather than an input. It gives the class one handle
            // on a layout whose visibility and children can be changed in a single place, instead
            // of touching each control in it one by one.
            this.StackLayout_Flex_UAC = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StackLayout_Flex_UAC");
            // A Label is fetched here as well as the inputs. This gives code a handle through
            // which the caption's Text can be set at run time, rather than leaving it only as
            // written in the markup.
            this.UAC_SETTING = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "UAC_SETTING");
            // From here to the uacset image, the group repeats one three-lookup unit per setting.
            // Each unit is a StackLayout with the SL_ prefix, a Label with the bare name, and an
            // Entry whose name adds _Val. Keeping the three names aligned is how a reader finds
            // the layout, caption and input that belong to one setting.
            this.SL_U_High_Off = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_High_Off");
            this.U_High_Off = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_High_Off");
            // This is an Entry, so its Text property is a string. Any number held in it must be
            // parsed wherever it is read, and any value shown in it must be formatted to text
            // wherever it is written.
            this.U_High_Off_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_High_Off_Val");
            // The _T unit uses the same three types as the unit before it. Nothing in these
            // lookups tells a level apart from a time value. That difference exists only in the
            // names and in the code that reads or writes the Entry text.
            this.SL_U_High_Off_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_High_Off_T");
            this.U_High_Off_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_High_Off_T");
            this.U_High_Off_T_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_High_Off_T_Val");
            // The _On unit follows its _Off and _T units. This order, Off then its time then On,
            // repeats for each stage further down in both the High and Low halves of this group.
            this.SL_U_High_On = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_High_On");
            this.U_High_On = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_High_On");
            this.U_High_On_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_High_On_Val");
            // The _Slow units repeat the Off, Off-time and On pattern for a second stage. They use
            // the same StackLayout, Label and Entry types, so code that walks these fields can
            // treat each stage the same way.
            this.SL_U_High_Off_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_High_Off_Slow");
            this.U_High_Off_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_High_Off_Slow");
            this.U_High_Off_Slow_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_High_Off_Slow_Val");
            this.SL_U_High_Off_Slow_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_High_Off_Slow_T");
            this.U_High_Off_Slow_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_High_Off_Slow_T");
            this.U_High_Off_Slow_T_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_High_Off_Slow_T_Val");
            this.SL_U_High_On_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_High_On_Slow");
            this.U_High_On_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_High_On_Slow");
            this.U_High_On_Slow_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_High_On_Slow_Val");
            // The _2 suffix adds a third High stage. Unlike the others it puts the suffix after
            // _Off_Slow_T and _On_Slow. Each literal still matches its field exactly, so the
            // lookups stay one-to-one even though the naming style changes.
            this.SL_U_High_Off_Slow_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_High_Off_Slow_2");
            this.U_High_Off_Slow_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_High_Off_Slow_2");
            this.U_High_Off_Slow_2_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_High_Off_Slow_2_Val");
            this.SL_U_High_Off_Slow_T_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_High_Off_Slow_T_2");
            this.U_High_Off_Slow_T_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_High_Off_Slow_T_2");
            this.U_High_Off_Slow_T_2_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_High_Off_Slow_T_2_Val");
            this.SL_U_High_On_Slow_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_High_On_Slow_2");
            this.U_High_On_Slow_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_High_On_Slow_2");
            this.U_High_On_Slow_2_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_High_On_Slow_2_Val");
            // The Low half mirrors the High half: Off, Off time, On, then the _Slow stage. The
            // same name-to-field rule applies, with Low in place of High.
            this.SL_U_Low_Off = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_Low_Off");
            this.U_Low_Off = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_Low_Off");
            this.U_Low_Off_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_Low_Off_Val");
            this.SL_U_Low_Off_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_Low_Off_T");
            this.U_Low_Off_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_Low_Off_T");
            this.U_Low_Off_T_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_Low_Off_T_Val");
            this.SL_U_Low_On = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_Low_On");
            this.U_Low_On = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_Low_On");
            this.U_Low_On_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_Low_On_Val");
            this.SL_U_Low_Off_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_Low_Off_Slow");
            this.U_Low_Off_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_Low_Off_Slow");
            this.U_Low_Off_Slow_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_Low_Off_Slow_Val");
            this.SL_U_Low_Off_Slow_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_Low_Off_Slow_T");
            this.U_Low_Off_Slow_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_Low_Off_Slow_T");
            this.U_Low_Off_Slow_T_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_Low_Off_Slow_T_Val");
            this.SL_U_Low_On_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_U_Low_On_Slow");
            this.U_Low_On_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_Low_On_Slow");
            this.U_Low_On_Slow_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "U_Low_On_Slow_Val");
            // These three units use a different prefix and lower case, for example
            // Uac_Low_off_slow_2 rather than U_Low_Off_Slow_2. The literal has to keep that exact
            // spelling to match the markup. Making its style match the others would break the
            // lookup unless the markup and the field change too.
            this.SL_Uac_Low_off_slow_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Uac_Low_off_slow_2");
            this.Uac_Low_off_slow_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Uac_Low_off_slow_2");
            this.Uac_Low_off_slow_2_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Uac_Low_off_slow_2_Val");
            // Here the time unit spells out time_2 instead of using _T. The rule of a literal
            // matching its field is still kept, so search for this exact text when tracing the
            // setting.
            this.SL_Uac_Low_off_slow_time_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Uac_Low_off_slow_time_2");
            this.Uac_Low_off_slow_time_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Uac_Low_off_slow_time_2");
            this.Uac_Low_off_slow_time_2_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Uac_Low_off_slow_time_2_Val");
            this.SL_Uac_Low_on_slow_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Uac_Low_on_slow_2");
            this.Uac_Low_on_slow_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Uac_Low_on_slow_2");
            this.Uac_Low_on_slow_2_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Uac_Low_on_slow_2_Val");
            // This Image lookup comes straight after the last UAC unit. It marks the end of that
            // group's lookups, and the groups below close the same way with their own Image.
            this.uacset = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "uacset");
            // This layout begins a separate block for a single-phase layout tagged JP. Unlike the
            // flexible UAC block, its rows have no per-row StackLayout. Only this outer layout is
            // fetched, followed by caption Labels and inputs.
            this.StackLayout_UAC_Setting_Single_Japan = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StackLayout_UAC_Setting_Single_Japan");
            // This is the heading Label for the JP voltage block. It is fetched the same way as
            // UAC_SETTING above, which lets either heading have its Text changed from code.
            this.UAC_Setting_Single_JP = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "UAC_Setting_Single_JP");
            this.U_High_Off_Single_JP = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_High_Off_Single_JP");
            // The JP inputs are Pickers, not Entries. A value is chosen from the Picker's item
            // list and read through its selected index or item, not parsed from free text. Code
            // that handles these settings must therefore treat them differently from the _Val
            // Entries in the flexible block.
            this.U_High_Off_Single_JP_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "U_High_Off_Single_JP_Val");
            this.U_High_Off_T_Single_JP = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_High_Off_T_Single_JP");
            // This is the time companion to the JP high-voltage Picker. It is also a Picker, so
            // its possible values come from a fixed item list rather than free text.
            this.U_High_Off_T_Single_JP_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "U_High_Off_T_Single_JP_Val");
            this.U_Low_Off_Single_JP = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "U_Low_Off_Single_JP");
            // Only a Low Off Picker follows in this JP voltage block, with no Low time or On
            // inputs fetched. The JP block therefore has fewer inputs than the flexible UAC block.
            this.U_Low_Off_Single_JP_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "U_Low_Off_Single_JP_Val");
            // This closing Image is kept separate from uacset. The JP block and the flexible block
            // each have their own image field, so code can act on one without touching the other.
            this.uacset_Single_JP = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "uacset_Single_JP");
            // This starts the JP frequency block. It has the same structure as the JP voltage
            // block: one outer StackLayout, a heading Label, then caption Label and Picker pairs
            // with no per-row layouts.
            this.StackLayout_FAC_Setting_Single_Japan = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StackLayout_FAC_Setting_Single_Japan");
            this.FAC_Setting_Single_JP = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "FAC_Setting_Single_JP");
            this.F_High_Off_Single_JP = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_High_Off_Single_JP");
            this.F_High_Off_Single_JP_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "F_High_Off_Single_JP_Val");
            this.F_Low_Off_Single_JP = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_Low_Off_Single_JP");
            // F_Low_Off_Single_JP_Val and the time Picker after it give the JP frequency block a
            // Low Off value and a time. On the High side only an Off Picker is fetched, which is
            // the opposite of the JP voltage block, where the time belongs to High.
            this.F_Low_Off_Single_JP_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "F_Low_Off_Single_JP_Val");
            this.F_Low_Off_T_Single_JP = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_Low_Off_T_Single_JP");
            this.F_Low_Off_T_Single_JP_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "F_Low_Off_T_Single_JP_Val");
            // This Image ends the JP frequency lookups, just as uacset_Single_JP ended the JP
            // voltage ones.
            this.facset_Single_JP = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "facset_Single_JP");
            // This starts the flexible frequency block. It repeats the UAC unit structure with F_
            // in place of U_: StackLayout, Label, then Entry with _Val.
            this.StackLayout_Flex_FAC = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StackLayout_Flex_FAC");
            this.FAC_SETTING = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "FAC_SETTING");
            // The F_ units follow the same order as the UAC ones: High Off, High Off time, High
            // On, then the _Slow stage, and after that the same for Low. No _2 stage is fetched
            // here, so this block has two High stages where the UAC block has three.
            this.SL_F_High_Off = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_High_Off");
            this.F_High_Off = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_High_Off");
            this.F_High_Off_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_High_Off_Val");
            this.SL_F_High_Off_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_High_Off_T");
            this.F_High_Off_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_High_Off_T");
            this.F_High_Off_T_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_High_Off_T_Val");
            this.SL_F_High_On = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_High_On");
            this.F_High_On = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_High_On");
            this.F_High_On_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_High_On_Val");
            this.SL_F_High_Off_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_High_Off_Slow");
            this.F_High_Off_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_High_Off_Slow");
            this.F_High_Off_Slow_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_High_Off_Slow_Val");
            this.SL_F_High_Off_Slow_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_High_Off_Slow_T");
            this.F_High_Off_Slow_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_High_Off_Slow_T");
            this.F_High_Off_Slow_T_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_High_Off_Slow_T_Val");
            this.SL_F_High_On_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_High_On_Slow");
            this.F_High_On_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_High_On_Slow");
            this.F_High_On_Slow_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_High_On_Slow_Val");
            // The Low half of the frequency block begins here and mirrors the High half unit for
            // unit. That makes it the Low counterpart of SL_F_High_Off.
            this.SL_F_Low_Off = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_Low_Off");
            this.F_Low_Off = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_Low_Off");
            this.F_Low_Off_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_Low_Off_Val");
            this.SL_F_Low_Off_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_Low_Off_T");
            this.F_Low_Off_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_Low_Off_T");
            this.F_Low_Off_T_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_Low_Off_T_Val");
            this.SL_F_Low_On = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_Low_On");
            this.F_Low_On = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_Low_On");
            this.F_Low_On_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_Low_On_Val");
            this.SL_F_Low_Off_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_Low_Off_Slow");
            this.F_Low_Off_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_Low_Off_Slow");
            this.F_Low_Off_Slow_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_Low_Off_Slow_Val");
            this.SL_F_Low_Off_Slow_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_Low_Off_Slow_T");
            this.F_Low_Off_Slow_T = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_Low_Off_Slow_T");
            this.F_Low_Off_Slow_T_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_Low_Off_Slow_T_Val");
            this.SL_F_Low_On_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_Low_On_Slow");
            this.F_Low_On_Slow = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_Low_On_Slow");
            this.F_Low_On_Slow_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_Low_On_Slow_Val");
            // This Image closes the flexible frequency block. Like the others, it comes only after
            // the last input of its group.
            this.facset = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "facset");
            // This is the outer layout for the active power block. Along with this container, the
            // block fetches its own heading Label, several sub-headings, a set of Pickers and many
            // Entry units.
            this.StackLayout_Active_Power_Flex = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StackLayout_Active_Power_Flex");
            this.ACTIVE_POWER_CONTROL = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "ACTIVE_POWER_CONTROL");
            this.SL_PM_Mode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PM_Mode");
            this.PM_Mode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PM_Mode");
            // The mode is chosen from a Picker, while the settings under it are Entries. Code that
            // shows or hides units by mode would read this Picker's selection and use the SL_
            // layouts fetched below it.
            this.PM_Mode_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "PM_Mode_picker");
            this.SL_PM_percent = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PM_percent");
            this.PM_percent = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PM_percent");
            // This is a single percent Entry in the same unit shape. Its text is a string like
            // every other Entry here, so any range check has to happen after it is parsed.
            this.PM_percent_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "PM_percent_Val");
            this.SL_Ramp_Up_Power = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Ramp_Up_Power");
            this.Ramp_Up_Power = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Ramp_Up_Power");
            this.Ramp_Up_Power_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Ramp_Up_Power_Val");
            // This Label has no SL_ layout or input beside it, unlike the units around it. It acts
            // as a sub-heading inside the active power block and splits the entries before it from
            // the ones after.
            this.OFR_Title = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "OFR_Title");
            this.SL_PF_Mode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PF_Mode");
            this.PF_Mode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PF_Mode");
            // This is a second mode Picker inside the same block. It sits right after the
            // OFR_Title heading, so the block carries more than one independent mode selection.
            this.PF_Mode_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "PF_Mode_picker");
            // From here on, each frequency-response value (start, stop, recovery, gradient,
            // statism, recovery time, response delay) is one StackLayout, Label and Entry unit,
            // matching the UAC pattern.
            this.SL_F_Start = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_Start");
            this.F_Start = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_Start");
            this.F_Start_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_Start_Val");
            this.SL_F_Stop = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_Stop");
            this.F_Stop = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_Stop");
            this.F_Stop_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_Stop_Val");
            this.SL_F_Rec = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_Rec");
            this.F_Rec = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_Rec");
            this.F_Rec_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_Rec_Val");
            this.SL_Gradient = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Gradient");
            this.Gradient = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Gradient");
            this.Gradient_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Gradient_Val");
            this.SL_Statism = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Statism");
            this.Statism = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Statism");
            this.Statism_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Statism_Val");
            this.SL_Recovery_Time = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Recovery_Time");
            this.Recovery_Time = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Recovery_Time");
            this.Recovery_Time_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Recovery_Time_Val");
            this.SL_Active_Response_Delay = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Active_Response_Delay");
            this.Active_Response_Delay = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Active_Response_Delay");
            this.Active_Response_Delay_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Active_Response_Delay_Val");
            // This is another standalone sub-heading Label. It begins the next run of units:
            // F_Low_Gradient, F_Low_Start, F_Low_Recovery and PRUFR_Recovery_Time.
            this.UFR_Title = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "UFR_Title");
            this.SL_F_Low_Gradient = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_Low_Gradient");
            this.F_Low_Gradient = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_Low_Gradient");
            this.F_Low_Gradient_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_Low_Gradient_Val");
            this.SL_F_Low_Start = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_Low_Start");
            this.F_Low_Start = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_Low_Start");
            this.F_Low_Start_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_Low_Start_Val");
            this.SL_F_Low_Recovery = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_Low_Recovery");
            this.F_Low_Recovery = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_Low_Recovery");
            this.F_Low_Recovery_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_Low_Recovery_Val");
            this.SL_PRUFR_Recovery_Time = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PRUFR_Recovery_Time");
            this.PRUFR_Recovery_Time = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PRUFR_Recovery_Time");
            this.PRUFR_Recovery_Time_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "PRUFR_Recovery_Time_Val");
            this.SL_PRUFR_Mode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PRUFR_Mode");
            this.PRUFR_Mode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PRUFR_Mode");
            // This mode Picker sits inside its own SL_ layout like the Entry units do. That lets
            // its whole row be handled through SL_PRUFR_Mode.
            this.PRUFR_Mode_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "PRUFR_Mode_picker");
            this.SL_Pmin = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Pmin");
            this.Pmin = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Pmin");
            this.Pmin_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Pmin_Val");
            // This unit is separate from SL_F_High_Off in the flexible frequency block. Here the 2
            // comes after the Label and after _Val, as F_High_Off2 and F_High_Off_Val2, rather
            // than before _Val. The literal matches this exact form, so these fields do not
            // overwrite the earlier F_High_Off ones.
            this.SL_F_High_Off2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_F_High_Off2");
            this.F_High_Off2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "F_High_Off2");
            this.F_High_Off_Val2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "F_High_Off_Val2");
            // This Image ends the active power lookups, after the last unit F_High_Off_Val2.
            this.apset = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "apset");
            // This is the outer layout for the reactive power block. Its sub-layouts group several
            // controls each, instead of one unit per value.
            this.StackLayout_Reactive_power_flex = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StackLayout_Reactive_power_flex");
            this.REACTIVE_POWER_CONTROL = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "REACTIVE_POWER_CONTROL");
            this.SL_Mode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Mode");
            this.Mode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Mode");
            // This Picker selects the reactive power mode. The four sub-layouts fetched next
            // (SL_Constant_Cosphi, SL_Cosphi_P, SL_Constant_Q and SL_Q_U), plus Stack_CosPhi_U,
            // are the containers that code can show or hide as a whole.
            this.RP_MODE_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "RP_MODE_picker");
            this.SL_DelayTime = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_DelayTime");
            this.DelayTime = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "DelayTime");
            this.DelayTime_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "DelayTime_Val");
            // This sub-layout holds one Label, a Picker and an Entry for the same value. Both
            // inputs are fetched, so code that reads this setting can combine a choice from the
            // Picker with the number typed in the Entry.
            this.SL_Constant_Cosphi = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Constant_Cosphi");
            this.cos = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "cos");
            this.cos_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "cos_picker");
            this.cos_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "cos_Val");
            // One layout covers the whole cos-phi-P set: upper and lower Picker and Entry pairs,
            // upper and lower power Entries, and lock-in and lock-out voltage Entries. None of
            // them has its own SL_ row, so the controls are fetched one by one right after the
            // container.
            this.SL_Cosphi_P = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Cosphi_P");
            this.Upper = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Upper");
            this.cosP_Upper_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "cosP_Upper_picker");
            this.Upper_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Upper_Val");
            this.cosP_LowerPower = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "cosP_LowerPower");
            this.cosP_LowerPower_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "cosP_LowerPower_Val");
            this.Lower = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Lower");
            this.cosP_Lower_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "cosP_Lower_picker");
            this.Lower_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Lower_Val");
            this.cosP_UpperPower = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "cosP_UpperPower");
            this.cosP_UpperPower_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "cosP_UpperPower_Val");
            this.cosP_Lock_in_Voltage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "cosP_Lock_in_Voltage");
            this.cosP_Lock_in_Voltage_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "cosP_Lock_in_Voltage_Val");
            this.cosP_Lock_out_Voltage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "cosP_Lock_out_Voltage");
            this.cosP_Lock_out_Voltage_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "cosP_Lock_out_Voltage_Val");
            // This has the same Label, Picker and Entry shape as SL_Constant_Cosphi, here for a
            // fixed value. SL_Constant_Q lets code act on the three together.
            this.SL_Constant_Q = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Constant_Q");
            this.Fixed_Q = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Fixed_Q");
            this.Fixed_Q_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "Fixed_Q_picker");
            this.Fixed_Q_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Fixed_Q_Val");
            // Two layouts are fetched back to back. SL_Q_U is the container for the whole Q-U set,
            // and SL_Q_U_Power_Type is a smaller layout for the power type Label and Picker that
            // follow it.
            this.SL_Q_U = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Q_U");
            this.SL_Q_U_Power_Type = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Q_U_Power_Type");
            this.Q_U_Power_Type = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Q_U_Power_Type");
            this.Q_U_Power_Type_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "Q_U_Power_Type_picker");
            // The upper and lower settings in the Q-U set repeat the pattern of a Picker plus an
            // Entry. The Vmax, Vmin, V_Lower, V_Upper, lock-in, lock-out, hysteresis and delay
            // values that follow are Label and Entry pairs only.
            this.Upper_per = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Upper_per");
            this.QUpper_per_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "QUpper_per_picker");
            this.Upper_per_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Upper_per_Val");
            this.Lower_per = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Lower_per");
            this.QLower_per_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "QLower_per_picker");
            this.Lower_per_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Lower_per_Val");
            this.Vmax = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Vmax");
            this.Vmax_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Vmax_Val");
            this.Vmin = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Vmin");
            this.Vmin_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Vmin_Val");
            this.V_Lower = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "V_Lower");
            this.V_Lower_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "V_Lower_Val");
            this.V_Upper = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "V_Upper");
            this.V_Upper_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "V_Upper_Val");
            this.Lock_in_Power = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Lock_in_Power");
            this.Lock_in_Power_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Lock_in_Power_Val");
            this.Lock_out_Power = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Lock_out_Power");
            this.Lock_out_Power_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Lock_out_Power_Val");
            this.Q_U_Hysteresis = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Q_U_Hysteresis");
            this.Q_U_Hysteresis_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Q_U_Hysteresis_Val");
            this.Q_U_Delay_Time = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Q_U_Delay_Time");
            this.Q_U_Delay_Time_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Q_U_Delay_Time_Val");
            this.Q_U_K_Factor = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Q_U_K_Factor");
            // The K factor closes the Q-U set with another Picker and Entry pair. As with the
            // other pairs, both inputs must be read to get the full setting.
            this.Q_U_K_Factor_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "Q_U_K_Factor_picker");
            this.Q_U_K_Factor_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Q_U_K_Factor_Val");
            // This set uses a different naming style, where the type is spelled as a prefix:
            // Stack_, Label_, Picker_, Entry_. The literals follow that style exactly. Code that
            // pairs controls by suffix such as _Val will not find these fields.
            this.Stack_CosPhi_U = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "Stack_CosPhi_U");
            this.Label_CosPhi_U_Upper_Limit = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Label_CosPhi_U_Upper_Limit");
            this.Picker_CosPhi_U_Upper_Limit = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "Picker_CosPhi_U_Upper_Limit");
            this.Entry_CosPhi_U_Upper_Limit = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Entry_CosPhi_U_Upper_Limit");
            this.Label_CosPhi_U_Lower_Limit = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Label_CosPhi_U_Lower_Limit");
            this.Picker_CosPhi_U_Lower_Limit = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "Picker_CosPhi_U_Lower_Limit");
            this.Entry_CosPhi_U_Lower_Limit = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Entry_CosPhi_U_Lower_Limit");
            this.Label_CosPhi_U_Vmin = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Label_CosPhi_U_Vmin");
            this.Entry_CosPhi_U_Vmin = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Entry_CosPhi_U_Vmin");
            this.Label_CosPhi_U_Vmax = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Label_CosPhi_U_Vmax");
            this.Entry_CosPhi_U_Vmax = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Entry_CosPhi_U_Vmax");
            // V1 and V2 are Label and Entry pairs in the same prefixed style. They come after the
            // Vmin and Vmax pair and before the power lock-in and lock-out pairs.
            this.Label_CosPhi_U_V1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Label_CosPhi_U_V1");
            this.Entry_CosPhi_U_V1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Entry_CosPhi_U_V1");
            this.Label_CosPhi_U_V2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Label_CosPhi_U_V2");
            this.Entry_CosPhi_U_V2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Entry_CosPhi_U_V2");
            this.Label_CosPhi_U_P_Lock_In = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Label_CosPhi_U_P_Lock_In");
            this.Entry_CosPhi_U_P_Lock_In = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Entry_CosPhi_U_P_Lock_In");
            this.Label_CosPhi_U_P_Lock_Out = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Label_CosPhi_U_P_Lock_Out");
            this.Entry_CosPhi_U_P_Lock_Out = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Entry_CosPhi_U_P_Lock_Out");
            // This Image ends the reactive power lookups, after the last Entry of the
            // Stack_CosPhi_U set.
            this.rpset = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "rpset");
            // This is the installation block: a layout and title, a dry contact Picker unit, a
            // maximum power Entry unit, and an export unit whose input is a Button.
            this.SL_Install_Setting = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Install_Setting");
            this.Title_Install_Setting = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Title_Install_Setting");
            this.SL_DryContact1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_DryContact1");
            this.DryContact1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "DryContact1");
            // DryContact1 is chosen from a Picker inside its own SL_ layout. It is the only input
            // in this block chosen from a fixed list.
            this.DryContact1_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "DryContact1_picker");
            this.SL_MaximumPower = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_MaximumPower");
            this.MaximumPower = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "MaximumPower");
            this.MaximumPower_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "MaximumPower_Val");
            this.SL_ExportBatteryLog = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_ExportBatteryLog");
            this.ExportBatteryLog = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "ExportBatteryLog");
            // The export unit's third control is a Button, not an Entry. The field gives code a
            // handle for attaching a Clicked handler or changing whether it is enabled. Any such
            // wiring is not done in this method.
            this.ExportBatteryLog_btn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "ExportBatteryLog_btn");
            // This Image ends the installation lookups, after the export Button.
            this.installset = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "installset");
            // The fault-clearing block has a title Label, an inner layout, a caption and a Button.
            // No Image lookup follows it, unlike the blocks before and after it.
            this.SL_Clear_BT_Fault = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Clear_BT_Fault");
            this.Title_Clear_BT_Fault = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Title_Clear_BT_Fault");
            this.SL_Clear_BT_Fault_Btn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Clear_BT_Fault_Btn");
            this.Clear_BT_Fault = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Clear_BT_Fault");
            this.Clear_BT_Fault_btn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "Clear_BT_Fault_btn");
            // The grid connection block has three units: a mode Picker, an external control
            // Picker, and a reconnection time Entry.
            this.SL_Grid_Setting_Connection = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Grid_Setting_Connection");
            this.Title_Grid_Setting_Connection = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Title_Grid_Setting_Connection");
            this.SL_Grid_tie_Standalone_Mode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_Grid_tie_Standalone_Mode");
            this.Grid_tie_Standalone_Mode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Grid_tie_Standalone_Mode");
            // Two Pickers in a row each sit inside their own SL_ layout. Either row can be hidden
            // on its own through its layout field.
            this.Grid_tie_Standalone_Mode_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "Grid_tie_Standalone_Mode_picker");
            this.SL_external_control = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_external_control");
            this.external_control = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "external_control");
            this.external_control_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "external_control_picker");
            this.SL_ReconnectionTime = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_ReconnectionTime");
            this.ReconnectionTime = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "ReconnectionTime");
            this.ReconnectionTime_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "ReconnectionTime_Val");
            // This Image ends the grid connection lookups, after the reconnection time Entry.
            this.grid_setting_connection_set = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "grid_setting_connection_set");
            // The PV block uses units with a mode Picker first, then Entry units for recovery
            // time, lock-in and lock-out power and voltage, start and stop voltage, end value,
            // recovery voltage and the PRUVR set.
            this.SL_PV = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PV");
            this.Title_PV = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Title_PV");
            this.SL_PV_Mode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PV_Mode");
            this.PV_Mode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PV_Mode");
            this.PV_Mode_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "PV_Mode_picker");
            this.SL_PV_Recovery_Time = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PV_Recovery_Time");
            this.PV_Recovery_Time = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PV_Recovery_Time");
            this.PV_Recovery_Time_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "PV_Recovery_Time_Val");
            this.SL_PV_Lock_in_Power = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PV_Lock_in_Power");
            this.PV_Lock_in_Power = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PV_Lock_in_Power");
            this.PV_Lock_in_Power_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "PV_Lock_in_Power_Val");
            this.SL_PV_Lock_out_Power = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PV_Lock_out_Power");
            this.PV_Lock_out_Power = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PV_Lock_out_Power");
            this.PV_Lock_out_Power_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "PV_Lock_out_Power_Val");
            this.SL_PV_Lock_in_Voltage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PV_Lock_in_Voltage");
            this.PV_Lock_in_Voltage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PV_Lock_in_Voltage");
            this.PV_Lock_in_Voltage_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "PV_Lock_in_Voltage_Val");
            this.SL_PV_Lock_out_Voltage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PV_Lock_out_Voltage");
            this.PV_Lock_out_Voltage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PV_Lock_out_Voltage");
            this.PV_Lock_out_Voltage_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "PV_Lock_out_Voltage_Val");
            // The layout keeps the SL_PV_ prefix, but its Label and Entry drop PV_ and are named
            // Start_Voltage and Start_Voltage_Val. Stop_Voltage, Pend and V_recover below do the
            // same, so look for the fields by these shorter names.
            this.SL_PV_Start_Voltage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PV_Start_Voltage");
            this.Start_Voltage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Start_Voltage");
            this.Start_Voltage_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Start_Voltage_Val");
            this.SL_PV_Stop_Voltage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PV_Stop_Voltage");
            this.Stop_Voltage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Stop_Voltage");
            this.Stop_Voltage_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Stop_Voltage_Val");
            this.SL_PV_Pend = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PV_Pend");
            this.Pend = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Pend");
            this.Pend_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Pend_Val");
            this.SL_PV_V_Recover = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PV_V_Recover");
            this.V_recover = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "V_recover");
            this.V_recover_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "V_recover_Val");
            // The PRUVR units repeat start voltage, stop voltage and end value in the same
            // three-lookup shape. They are separate fields from Start_Voltage, Stop_Voltage and
            // Pend above, even though the meanings are parallel.
            this.SL_PRUVR_Start_Voltage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PRUVR_Start_Voltage");
            this.PRUVR_Start_Voltage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PRUVR_Start_Voltage");
            this.PRUVR_Start_Voltage_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "PRUVR_Start_Voltage_Val");
            this.SL_PRUVR_Stop_Voltage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PRUVR_Stop_Voltage");
            this.PRUVR_Stop_Voltage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PRUVR_Stop_Voltage");
            this.PRUVR_Stop_Voltage_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "PRUVR_Stop_Voltage_Val");
            this.SL_PRUVR_Pend = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_PRUVR_Pend");
            this.PRUVR_Pend = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PRUVR_Pend");
            this.PRUVR_Pend_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "PRUVR_Pend_Val");
            // This Image ends the PV lookups, after the last PRUVR Entry.
            this.pvset = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "pvset");
            // The ride-through block has an outer layout, a title Label and a sub-heading Label,
            // then Label and input pairs with no per-row layouts, like the JP blocks.
            this.SL_FRT = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "SL_FRT");
            this.Title_FRT = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Title_FRT");
            this.HVRT_Title = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "HVRT_Title");
            // The mode is chosen from a Picker. The four values after it (two levels and two
            // times) are plain Label and Entry pairs whose Text must be parsed when read.
            this.HV_Mode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "HV_Mode");
            this.HV_Mode_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "HV_Mode_picker");
            this.HV_V1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "HV_V1");
            this.HV_V1_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "HV_V1_Val");
            this.HV_V2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "HV_V2");
            this.HV_V2_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "HV_V2_Val");
            this.HV_T1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "HV_T1");
            this.HV_T1_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "HV_T1_Val");
            this.HV_T2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "HV_T2");
            this.HV_T2_Val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "HV_T2_Val");
            // This Image ends the ride-through lookups and is the last Image fetched in this
            // method.
            this.frtset = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "frtset");
            // This Button is fetched on its own with no layout or caption beside it, after all the
            // setting blocks. The field gives code direct access to it, for example to attach a
            // handler or toggle whether it is enabled.
            this.Btn_InverterReset = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "Btn_InverterReset");
            this.Btn_WiFiReset = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "Btn_WiFiReset");
        }
    }
}
