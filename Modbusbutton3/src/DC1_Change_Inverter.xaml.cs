/*
 * Attaches a XAML-defined page to the partial class DC1_Change_Inverter by loading its markup and
 * then storing each named control in a field of the same name. The page's controls fall into a
 * header area, a list of 32 current-inverter rows, a list of 32 new-inverter rows, and a closing
 * button with a loading indicator and its label. Each current row ends in a Picker, while each new
 * row ends in an Entry. All 342 lookups rely on LoadFromXaml having run first, because the names
 * exist only once the markup has been parsed.
 */
namespace Modbusbutton3
{
    using System.Net.Http;

    using Newtonsoft.Json;
    using Rg.Plugins.Popup.Extensions;
    using Rg.Plugins.Popup.Pages;
    using Xamarin.Forms;
    using XLabs.Ioc;


    public partial class DC1_Change_Inverter : ContentPage
    {
        /// <summary>
        /// Only stores references: it loads the markup, then assigns each control field in turn and
        /// returns nothing. It sets no property on any control. Any text, items, visibility or
        /// event wiring comes from the XAML itself or from code that runs after this method. Until
        /// this method has run, the control fields it fills are not assigned by any code shown
        /// here.
        /// </summary>
        private void __InitComponentRuntime()
        {
            // Parses the page's XAML against this instance, which builds the visual tree and
            // registers every x:Name in the page's name scope. Event handlers named in the markup
            // are attached during this call, not by the lookups below. Every FindByName call that
            // follows reads that name scope, so it must come after this line. A duplicate x:Name
            // in the markup makes this call throw before any field is assigned.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::Modbusbutton3.DC1_Change_Inverter));
            // The string must match the x:Name in the XAML exactly, including case. Renaming a
            // control in the markup therefore means changing the string here too. A name the scope
            // does not hold yields null rather than throwing, so the fault surfaces later, at the
            // field's first use.
            Stack_All_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_All_Section");
            // The lookups are independent of one another. Their order among themselves does not
            // matter; it only matters that all of them come after the load. Moving a line within
            // this list has no effect on behaviour.
            Stack_CheckBox_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_CheckBox_Section");
            // The rs485 and WiFi checkboxes are bound as two separate CheckBox controls, each with
            // its own Label. Nothing in this binding ties the two boxes together, so any relation
            // between their checked states is not set up here.
            CheckBox_rs485 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_rs485");
            Label_RS485 = this.FindByName<global::Xamarin.Forms.Label>("Label_RS485");
            CheckBox_WiFi = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_WiFi");
            Label_WiFi = this.FindByName<global::Xamarin.Forms.Label>("Label_WiFi");
            // The generic argument must match the element's declared type in the XAML. If
            // Btn_Search were declared there as another control type, this typed lookup would fail
            // during initialisation instead of returning a usable Button.
            Btn_Search = this.FindByName<global::Xamarin.Forms.Button>("Btn_Search");
            // Label_Cur_Inv_Title and the three column labels after Stack_Label_Section only get
            // references here. Their text and their order on screen come from the XAML, not from
            // the order of these assignments.
            Label_Cur_Inv_Title = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Title");
            Stack_Label_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Label_Section");
            // Label_ID, Label_SN and Label_SetID are all Labels. If two of their names were
            // swapped in the markup, no type check would catch it; each field would simply point
            // at the other heading.
            Label_ID = this.FindByName<global::Xamarin.Forms.Label>("Label_ID");
            Label_SN = this.FindByName<global::Xamarin.Forms.Label>("Label_SN");
            Label_SetID = this.FindByName<global::Xamarin.Forms.Label>("Label_SetID");
            // Stack_All_Cur_Inv_Section is bound on its own, in addition to the 32 row stacks that
            // follow. The page's name scope is flat, so a row nested inside this container is
            // still found by name alone, without going through the container.
            Stack_All_Cur_Inv_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_All_Cur_Inv_Section");
            // Current-inverter row k, for k from 1 to 32, binds five controls:
            // Stack_Cur_Inv_k_Section, CheckBox_Cur_Inv_k, Label_Cur_Inv_Index_k,
            // Label_Cur_Inv_SN_k and Picker_Cur_Inv_ID_k. This block of five is k = 1. Suffixes
            // start at 1, so a zero-based position i corresponds to suffix i + 1.
            Stack_Cur_Inv_1_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_1_Section");
            CheckBox_Cur_Inv_1 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_1");
            // The index label and the SN label of a row are both Labels. A swap of their names in
            // the XAML would pass the typed lookup and quietly show each value in the other's
            // place.
            Label_Cur_Inv_Index_1 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_1");
            Label_Cur_Inv_SN_1 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_1");
            // The fifth control of a current row is a Picker, whereas the matching control of a
            // new row is an Entry. Picker_Cur_Inv_ID_k must be declared as a Picker in the markup,
            // or this typed lookup fails. Its items are not filled here.
            Picker_Cur_Inv_ID_1 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_1");
            // The rows are separate fields rather than an array. Code that treats every row alike
            // must name each of the 32 sets of fields, or build its own collection from them.
            Stack_Cur_Inv_2_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_2_Section");
            CheckBox_Cur_Inv_2 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_2");
            Label_Cur_Inv_Index_2 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_2");
            Label_Cur_Inv_SN_2 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_2");
            Picker_Cur_Inv_ID_2 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_2");
            Stack_Cur_Inv_3_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_3_Section");
            CheckBox_Cur_Inv_3 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_3");
            Label_Cur_Inv_Index_3 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_3");
            Label_Cur_Inv_SN_3 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_3");
            Picker_Cur_Inv_ID_3 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_3");
            // Row 4 begins 15 lookups after row 1, since each row takes five consecutive
            // assignments. In general, row k starts 5 × (k − 1) lookups after row 1's stack.
            Stack_Cur_Inv_4_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_4_Section");
            CheckBox_Cur_Inv_4 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_4");
            Label_Cur_Inv_Index_4 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_4");
            Label_Cur_Inv_SN_4 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_4");
            Picker_Cur_Inv_ID_4 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_4");
            // Binding the row's StackLayout gives one handle for the whole row alongside its four
            // inner controls. The inner controls are still found directly by name, not through
            // this stack.
            Stack_Cur_Inv_5_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_5_Section");
            CheckBox_Cur_Inv_5 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_5");
            Label_Cur_Inv_Index_5 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_5");
            Label_Cur_Inv_SN_5 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_5");
            Picker_Cur_Inv_ID_5 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_5");
            Stack_Cur_Inv_6_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_6_Section");
            CheckBox_Cur_Inv_6 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_6");
            Label_Cur_Inv_Index_6 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_6");
            Label_Cur_Inv_SN_6 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_6");
            Picker_Cur_Inv_ID_6 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_6");
            Stack_Cur_Inv_7_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_7_Section");
            CheckBox_Cur_Inv_7 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_7");
            Label_Cur_Inv_Index_7 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_7");
            Label_Cur_Inv_SN_7 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_7");
            Picker_Cur_Inv_ID_7 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_7");
            // Row 8: the same five-control pattern with suffix 8. A typo in any one of these five
            // strings only breaks that single field; the other rows are unaffected.
            Stack_Cur_Inv_8_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_8_Section");
            CheckBox_Cur_Inv_8 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_8");
            Label_Cur_Inv_Index_8 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_8");
            Label_Cur_Inv_SN_8 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_8");
            Picker_Cur_Inv_ID_8 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_8");
            // Row 9 starts 5 × 8 = 40 lookups after row 1's stack, which matches the arithmetic
            // for row k.
            Stack_Cur_Inv_9_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_9_Section");
            CheckBox_Cur_Inv_9 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_9");
            Label_Cur_Inv_Index_9 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_9");
            Label_Cur_Inv_SN_9 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_9");
            Picker_Cur_Inv_ID_9 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_9");
            Stack_Cur_Inv_10_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_10_Section");
            CheckBox_Cur_Inv_10 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_10");
            Label_Cur_Inv_Index_10 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_10");
            Label_Cur_Inv_SN_10 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_10");
            Picker_Cur_Inv_ID_10 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_10");
            Stack_Cur_Inv_11_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_11_Section");
            CheckBox_Cur_Inv_11 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_11");
            Label_Cur_Inv_Index_11 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_11");
            Label_Cur_Inv_SN_11 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_11");
            Picker_Cur_Inv_ID_11 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_11");
            Stack_Cur_Inv_12_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_12_Section");
            CheckBox_Cur_Inv_12 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_12");
            Label_Cur_Inv_Index_12 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_12");
            Label_Cur_Inv_SN_12 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_12");
            Picker_Cur_Inv_ID_12 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_12");
            Stack_Cur_Inv_13_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_13_Section");
            CheckBox_Cur_Inv_13 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_13");
            Label_Cur_Inv_Index_13 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_13");
            Label_Cur_Inv_SN_13 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_13");
            Picker_Cur_Inv_ID_13 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_13");
            Stack_Cur_Inv_14_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_14_Section");
            CheckBox_Cur_Inv_14 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_14");
            Label_Cur_Inv_Index_14 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_14");
            Label_Cur_Inv_SN_14 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_14");
            Picker_Cur_Inv_ID_14 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_14");
            Stack_Cur_Inv_15_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_15_Section");
            CheckBox_Cur_Inv_15 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_15");
            Label_Cur_Inv_Index_15 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_15");
            Label_Cur_Inv_SN_15 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_15");
            Picker_Cur_Inv_ID_15 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_15");
            // Row 16 is the midpoint of the current list. Rows 1 to 16 account for 16 × 5 = 80 of
            // the list's 160 lookups.
            Stack_Cur_Inv_16_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_16_Section");
            CheckBox_Cur_Inv_16 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_16");
            Label_Cur_Inv_Index_16 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_16");
            Label_Cur_Inv_SN_16 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_16");
            Picker_Cur_Inv_ID_16 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_16");
            // Row 17 opens the second half of the current list. It follows the same naming and
            // type rules as rows 1 to 16, including the Picker in fifth place.
            Stack_Cur_Inv_17_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_17_Section");
            CheckBox_Cur_Inv_17 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_17");
            Label_Cur_Inv_Index_17 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_17");
            Label_Cur_Inv_SN_17 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_17");
            Picker_Cur_Inv_ID_17 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_17");
            Stack_Cur_Inv_18_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_18_Section");
            CheckBox_Cur_Inv_18 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_18");
            Label_Cur_Inv_Index_18 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_18");
            Label_Cur_Inv_SN_18 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_18");
            Picker_Cur_Inv_ID_18 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_18");
            Stack_Cur_Inv_19_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_19_Section");
            CheckBox_Cur_Inv_19 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_19");
            Label_Cur_Inv_Index_19 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_19");
            Label_Cur_Inv_SN_19 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_19");
            Picker_Cur_Inv_ID_19 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_19");
            Stack_Cur_Inv_20_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_20_Section");
            CheckBox_Cur_Inv_20 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_20");
            Label_Cur_Inv_Index_20 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_20");
            Label_Cur_Inv_SN_20 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_20");
            Picker_Cur_Inv_ID_20 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_20");
            Stack_Cur_Inv_21_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_21_Section");
            CheckBox_Cur_Inv_21 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_21");
            Label_Cur_Inv_Index_21 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_21");
            Label_Cur_Inv_SN_21 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_21");
            Picker_Cur_Inv_ID_21 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_21");
            Stack_Cur_Inv_22_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_22_Section");
            CheckBox_Cur_Inv_22 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_22");
            Label_Cur_Inv_Index_22 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_22");
            Label_Cur_Inv_SN_22 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_22");
            Picker_Cur_Inv_ID_22 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_22");
            Stack_Cur_Inv_23_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_23_Section");
            CheckBox_Cur_Inv_23 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_23");
            Label_Cur_Inv_Index_23 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_23");
            Label_Cur_Inv_SN_23 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_23");
            Picker_Cur_Inv_ID_23 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_23");
            // Row 24: its checkbox, like every row checkbox here, is a standalone CheckBox. No
            // group or shared state among the rows is created by this binding.
            Stack_Cur_Inv_24_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_24_Section");
            CheckBox_Cur_Inv_24 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_24");
            Label_Cur_Inv_Index_24 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_24");
            Label_Cur_Inv_SN_24 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_24");
            Picker_Cur_Inv_ID_24 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_24");
            Stack_Cur_Inv_25_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_25_Section");
            CheckBox_Cur_Inv_25 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_25");
            Label_Cur_Inv_Index_25 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_25");
            Label_Cur_Inv_SN_25 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_25");
            Picker_Cur_Inv_ID_25 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_25");
            Stack_Cur_Inv_26_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_26_Section");
            CheckBox_Cur_Inv_26 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_26");
            Label_Cur_Inv_Index_26 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_26");
            Label_Cur_Inv_SN_26 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_26");
            Picker_Cur_Inv_ID_26 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_26");
            Stack_Cur_Inv_27_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_27_Section");
            CheckBox_Cur_Inv_27 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_27");
            Label_Cur_Inv_Index_27 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_27");
            Label_Cur_Inv_SN_27 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_27");
            Picker_Cur_Inv_ID_27 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_27");
            Stack_Cur_Inv_28_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_28_Section");
            CheckBox_Cur_Inv_28 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_28");
            Label_Cur_Inv_Index_28 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_28");
            Label_Cur_Inv_SN_28 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_28");
            Picker_Cur_Inv_ID_28 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_28");
            Stack_Cur_Inv_29_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_29_Section");
            CheckBox_Cur_Inv_29 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_29");
            Label_Cur_Inv_Index_29 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_29");
            Label_Cur_Inv_SN_29 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_29");
            Picker_Cur_Inv_ID_29 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_29");
            Stack_Cur_Inv_30_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_30_Section");
            CheckBox_Cur_Inv_30 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_30");
            Label_Cur_Inv_Index_30 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_30");
            Label_Cur_Inv_SN_30 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_30");
            Picker_Cur_Inv_ID_30 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_30");
            // Row 31: with row 32, these are the last ten lookups of the current list, which
            // totals 32 × 5 = 160 lookups.
            Stack_Cur_Inv_31_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_31_Section");
            CheckBox_Cur_Inv_31 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_31");
            Label_Cur_Inv_Index_31 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_31");
            Label_Cur_Inv_SN_31 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_31");
            Picker_Cur_Inv_ID_31 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_31");
            // Row 32 is the last current row bound. A 33rd row added to the XAML would still be
            // created by LoadFromXaml, but no field here would refer to it.
            Stack_Cur_Inv_32_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Cur_Inv_32_Section");
            CheckBox_Cur_Inv_32 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_Cur_Inv_32");
            Label_Cur_Inv_Index_32 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_Index_32");
            Label_Cur_Inv_SN_32 = this.FindByName<global::Xamarin.Forms.Label>("Label_Cur_Inv_SN_32");
            // The current list ends here. Everything from Label_New_Inv_Title onward belongs to
            // the new-inverter area and the controls after it.
            Picker_Cur_Inv_ID_32 = this.FindByName<global::Xamarin.Forms.Picker>("Picker_Cur_Inv_ID_32");
            // Label_New_Inv_Title and the headings Label_New_Inv_ID, Label_New_Inv_SN and
            // Label_New_Inv_Password get references only. Their content comes from the XAML or
            // from later code.
            Label_New_Inv_Title = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Title");
            Stack_Label_New_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_Label_New_Section");
            Label_New_Inv_ID = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_ID");
            Label_New_Inv_SN = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN");
            Label_New_Inv_Password = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Password");
            // Stack_All_New_Inv_Section plays the same role for the new list that
            // Stack_All_Cur_Inv_Section plays for the current list. Rows inside it are still
            // looked up directly by name.
            Stack_All_New_Inv_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_All_New_Inv_Section");
            // New-inverter row k, for k from 1 to 32, binds Stack_New_Inv_k_Section,
            // CheckBox_New_Inv_k, Label_New_Inv_Index_k, Label_New_Inv_SN_k and
            // Entry_New_Inv_PW_k. This is k = 1. Row k here and row k of the current list share
            // only their suffix; nothing in this binding relates them.
            Stack_New_Inv_1_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_1_Section");
            CheckBox_New_Inv_1 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_1");
            Label_New_Inv_Index_1 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_1");
            Label_New_Inv_SN_1 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_1");
            // The Entry is the only editable text control bound in a new row. Any input settings
            // on it, such as masking, come from the XAML, since nothing is set here. It must be
            // declared as an Entry for this typed lookup to succeed.
            Entry_New_Inv_PW_1 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_1");
            // Row 2 repeats the pattern one step later: five consecutive lookups, each with suffix
            // 2.
            Stack_New_Inv_2_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_2_Section");
            CheckBox_New_Inv_2 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_2");
            Label_New_Inv_Index_2 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_2");
            Label_New_Inv_SN_2 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_2");
            Entry_New_Inv_PW_2 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_2");
            Stack_New_Inv_3_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_3_Section");
            CheckBox_New_Inv_3 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_3");
            Label_New_Inv_Index_3 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_3");
            Label_New_Inv_SN_3 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_3");
            Entry_New_Inv_PW_3 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_3");
            Stack_New_Inv_4_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_4_Section");
            CheckBox_New_Inv_4 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_4");
            Label_New_Inv_Index_4 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_4");
            Label_New_Inv_SN_4 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_4");
            Entry_New_Inv_PW_4 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_4");
            // Row 5 starts 5 × 4 = 20 lookups after new row 1's stack, the same spacing as in the
            // current list.
            Stack_New_Inv_5_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_5_Section");
            CheckBox_New_Inv_5 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_5");
            Label_New_Inv_Index_5 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_5");
            Label_New_Inv_SN_5 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_5");
            Entry_New_Inv_PW_5 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_5");
            Stack_New_Inv_6_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_6_Section");
            CheckBox_New_Inv_6 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_6");
            Label_New_Inv_Index_6 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_6");
            Label_New_Inv_SN_6 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_6");
            Entry_New_Inv_PW_6 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_6");
            Stack_New_Inv_7_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_7_Section");
            CheckBox_New_Inv_7 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_7");
            Label_New_Inv_Index_7 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_7");
            Label_New_Inv_SN_7 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_7");
            Entry_New_Inv_PW_7 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_7");
            Stack_New_Inv_8_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_8_Section");
            CheckBox_New_Inv_8 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_8");
            Label_New_Inv_Index_8 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_8");
            Label_New_Inv_SN_8 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_8");
            Entry_New_Inv_PW_8 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_8");
            // Row 9: a mistyped name here leaves just that field null, while the row's other four
            // controls still bind.
            Stack_New_Inv_9_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_9_Section");
            CheckBox_New_Inv_9 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_9");
            Label_New_Inv_Index_9 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_9");
            Label_New_Inv_SN_9 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_9");
            Entry_New_Inv_PW_9 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_9");
            Stack_New_Inv_10_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_10_Section");
            CheckBox_New_Inv_10 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_10");
            Label_New_Inv_Index_10 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_10");
            Label_New_Inv_SN_10 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_10");
            Entry_New_Inv_PW_10 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_10");
            Stack_New_Inv_11_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_11_Section");
            CheckBox_New_Inv_11 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_11");
            Label_New_Inv_Index_11 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_11");
            Label_New_Inv_SN_11 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_11");
            Entry_New_Inv_PW_11 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_11");
            Stack_New_Inv_12_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_12_Section");
            CheckBox_New_Inv_12 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_12");
            Label_New_Inv_Index_12 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_12");
            Label_New_Inv_SN_12 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_12");
            Entry_New_Inv_PW_12 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_12");
            Stack_New_Inv_13_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_13_Section");
            CheckBox_New_Inv_13 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_13");
            Label_New_Inv_Index_13 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_13");
            Label_New_Inv_SN_13 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_13");
            Entry_New_Inv_PW_13 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_13");
            Stack_New_Inv_14_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_14_Section");
            CheckBox_New_Inv_14 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_14");
            Label_New_Inv_Index_14 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_14");
            Label_New_Inv_SN_14 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_14");
            Entry_New_Inv_PW_14 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_14");
            Stack_New_Inv_15_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_15_Section");
            CheckBox_New_Inv_15 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_15");
            Label_New_Inv_Index_15 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_15");
            Label_New_Inv_SN_15 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_15");
            Entry_New_Inv_PW_15 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_15");
            // Row 16 is the midpoint of the new list. Together, rows 1 to 16 make 80 lookups,
            // mirroring the current list.
            Stack_New_Inv_16_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_16_Section");
            CheckBox_New_Inv_16 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_16");
            Label_New_Inv_Index_16 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_16");
            Label_New_Inv_SN_16 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_16");
            Entry_New_Inv_PW_16 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_16");
            // Row 17 begins the second half. Its fifth control is an Entry, not a Picker, which is
            // the only type difference from current row 17.
            Stack_New_Inv_17_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_17_Section");
            CheckBox_New_Inv_17 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_17");
            Label_New_Inv_Index_17 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_17");
            Label_New_Inv_SN_17 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_17");
            Entry_New_Inv_PW_17 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_17");
            Stack_New_Inv_18_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_18_Section");
            CheckBox_New_Inv_18 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_18");
            Label_New_Inv_Index_18 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_18");
            Label_New_Inv_SN_18 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_18");
            Entry_New_Inv_PW_18 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_18");
            Stack_New_Inv_19_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_19_Section");
            CheckBox_New_Inv_19 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_19");
            Label_New_Inv_Index_19 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_19");
            Label_New_Inv_SN_19 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_19");
            Entry_New_Inv_PW_19 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_19");
            Stack_New_Inv_20_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_20_Section");
            CheckBox_New_Inv_20 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_20");
            Label_New_Inv_Index_20 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_20");
            Label_New_Inv_SN_20 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_20");
            Entry_New_Inv_PW_20 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_20");
            Stack_New_Inv_21_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_21_Section");
            CheckBox_New_Inv_21 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_21");
            Label_New_Inv_Index_21 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_21");
            Label_New_Inv_SN_21 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_21");
            Entry_New_Inv_PW_21 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_21");
            Stack_New_Inv_22_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_22_Section");
            CheckBox_New_Inv_22 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_22");
            Label_New_Inv_Index_22 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_22");
            Label_New_Inv_SN_22 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_22");
            Entry_New_Inv_PW_22 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_22");
            Stack_New_Inv_23_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_23_Section");
            CheckBox_New_Inv_23 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_23");
            Label_New_Inv_Index_23 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_23");
            Label_New_Inv_SN_23 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_23");
            Entry_New_Inv_PW_23 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_23");
            // Row 24: as in every row, its index and SN labels share the Label type, so a name
            // swap between them in the markup would not be caught here.
            Stack_New_Inv_24_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_24_Section");
            CheckBox_New_Inv_24 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_24");
            Label_New_Inv_Index_24 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_24");
            Label_New_Inv_SN_24 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_24");
            Entry_New_Inv_PW_24 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_24");
            Stack_New_Inv_25_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_25_Section");
            CheckBox_New_Inv_25 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_25");
            Label_New_Inv_Index_25 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_25");
            Label_New_Inv_SN_25 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_25");
            Entry_New_Inv_PW_25 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_25");
            Stack_New_Inv_26_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_26_Section");
            CheckBox_New_Inv_26 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_26");
            Label_New_Inv_Index_26 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_26");
            Label_New_Inv_SN_26 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_26");
            Entry_New_Inv_PW_26 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_26");
            Stack_New_Inv_27_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_27_Section");
            CheckBox_New_Inv_27 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_27");
            Label_New_Inv_Index_27 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_27");
            Label_New_Inv_SN_27 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_27");
            Entry_New_Inv_PW_27 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_27");
            Stack_New_Inv_28_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_28_Section");
            CheckBox_New_Inv_28 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_28");
            Label_New_Inv_Index_28 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_28");
            Label_New_Inv_SN_28 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_28");
            Entry_New_Inv_PW_28 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_28");
            Stack_New_Inv_29_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_29_Section");
            CheckBox_New_Inv_29 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_29");
            Label_New_Inv_Index_29 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_29");
            Label_New_Inv_SN_29 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_29");
            Entry_New_Inv_PW_29 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_29");
            Stack_New_Inv_30_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_30_Section");
            CheckBox_New_Inv_30 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_30");
            Label_New_Inv_Index_30 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_30");
            Label_New_Inv_SN_30 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_30");
            Entry_New_Inv_PW_30 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_30");
            // Row 31: this row and row 32 close the new list. Its total of 160 lookups equals the
            // current list's, for 320 row lookups across both lists.
            Stack_New_Inv_31_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_31_Section");
            CheckBox_New_Inv_31 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_31");
            Label_New_Inv_Index_31 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_31");
            Label_New_Inv_SN_31 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_31");
            Entry_New_Inv_PW_31 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_31");
            // Row 32 is the last new row bound. A row with a higher suffix in the XAML would have
            // no field in this class.
            Stack_New_Inv_32_Section = this.FindByName<global::Xamarin.Forms.StackLayout>("Stack_New_Inv_32_Section");
            CheckBox_New_Inv_32 = this.FindByName<global::Xamarin.Forms.CheckBox>("CheckBox_New_Inv_32");
            Label_New_Inv_Index_32 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_Index_32");
            Label_New_Inv_SN_32 = this.FindByName<global::Xamarin.Forms.Label>("Label_New_Inv_SN_32");
            Entry_New_Inv_PW_32 = this.FindByName<global::Xamarin.Forms.Entry>("Entry_New_Inv_PW_32");
            // Btn_Change is bound as a Button. Any Clicked handler it has is attached by
            // LoadFromXaml from the markup, not by this assignment.
            Btn_Change = this.FindByName<global::Xamarin.Forms.Button>("Btn_Change");
            // loading is typed as an ActivityIndicator. Whether it spins or is shown depends on
            // properties set in the XAML or by later code, since this method only takes the
            // reference.
            loading = this.FindByName<global::Xamarin.Forms.ActivityIndicator>("loading");
            // This is the final lookup, the 342nd: 22 header and footer controls plus 2 × 160 row
            // controls. Once it completes, every field this method fills has been assigned.
            loading_text = this.FindByName<global::Xamarin.Forms.Label>("loading_text");
        }
    }
}
