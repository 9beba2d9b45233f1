/*
 * Declares the private nested enums of this popup page class, each a set of named integer codes
 * with no behavior of its own. A member without an explicit value is one more than the member
 * before it.
 */
using System;

using Xamarin.Forms;

using Rg.Plugins.Popup.Services;

using Plugin.Connectivity;
using Newtonsoft.Json;

namespace Modbusbutton3
{
    public partial class WiFi_Control_Center : Rg.Plugins.Popup.Pages.PopupPage
    {

         /// <summary>
         /// DC1 is 0, Inv_1 through Inv_9 take 1 through 9, and Router becomes 10. Inserting a
         /// member shifts every value after it.
         /// </summary>
         enum Index
        {
            DC1 = 0,
            Inv_1,
            Inv_2,
            Inv_3,
            Inv_4,
            Inv_5,
            Inv_6,
            Inv_7,
            Inv_8,
            Inv_9,
            Router,
        };

         /// <summary>
         /// Select is 0, so any unset field of this enum type reads as Select.
         /// </summary>
         enum Plant_Type
         {
            Select = 0,
            No_meter,
            With_meter,
            Battery
         }

         /// <summary>
         /// Values run in declaration order from Check_ok = 0 to Please_Select_one_internet = 15.
         /// </summary>
         enum Popup
        {
            Check_ok = 0,
            Select_DC1,
            Select_Inv,
            Select_Router,
            Select_Plant,
            Select_One,
            iOS_System_Error_8,
            Please_Select_WiFi_Inv,
            Please_donot_Select_WiFi_Inv,
            Please_Select_Connection_Type,
            Android_Security,
            Select_Duplicated,
            Inv_Num_Max_9,
            Please_Select_Only_Sub1G,
            Sub1G_No_Meter,
            Please_Select_one_internet
        }
        
        enum Status
        {
            Scanning = 0,
            Checking_DC1,
            Checking_Inv,
            Checking_Router,
            Checking_XXX,
            Check_WiFi_On
        }

        /// <summary>
        /// Inside this class the name Type means this enum, so System.Type must be written in full.
        /// Its Router is 2, while Index.Router is 10, so a cast between the two enums does not map
        /// Router to Router.
        /// </summary>
        enum Type
        {
            DC1 = 0,
            Inv = 1,
            Router = 2,
        }

        /// <summary>
        /// Members run from Title_DC1 = 0 to Internet_Access_Notification_APP = 28.
        /// </summary>
        enum UI
        {
            Title_DC1 = 0,
            Title_Inv,
            Title_Router,
            Title_PlantType,
            DC1_Notification_P2P,
            Inv_Notification_P2P,
            Router_Notification_P2P,
            DC1_Notification_Commission,
            Inv_Notification_Commission,
            Router_Notification_Commission,
            Btn_Next,
            Btn_Cancel,
            Please_Select_Device,
            Permission,
            Turn_On_GPS,
            Connection_Type_WiFi,
            Connection_Type_WiFi_Info,
            Connection_Type_RS485,
            Connection_Type_RS485_Info,
            Connection_4G,
            Notice_4G,
            Notice_For_Router_Using,
            Notice_For_Mobile_Data_Using,
            Motice_For_Other_SSID_Using,
            Motice_For_75dBm,
            Title_Ethernet,
            Title_WiFiRouter,
            Internet_Access_Notification_DC1,
            Internet_Access_Notification_APP
        }
    }
}
