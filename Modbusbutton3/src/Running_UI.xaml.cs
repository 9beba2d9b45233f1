/*
 * Shows a popup with a localized notice and a status label that repeats the static Is_Running_Text
 * every 500 ms while the popup is visible. The constructor picks the language strings first, and
 * then sizes the layout from the main page. On iOS, when either global guide flag equals
 * Please_Follow_Guide, it shows a guide picture instead of the spinner. OnDisappearing stops the
 * polling loop by changing a loop token, and OnAppearing starts a new one. Hardware back and
 * background taps are ignored, so TapExit or other code must close the popup.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class Running_UI : PopupPage
    {

        /// <summary>
        /// Each language array is indexed by the UI enum, with Please_Wait at 0 and
        /// Please_Follow_Guide at 1, so every array needs both entries in that order.
        /// </summary>
        public string[] Lang_EN = { "Please wait...", "Please scan the QR Code in the image below." };
        public string[] Lang_CH = { "請稍等...", "請掃描機身上的QR Code如下方圖示所指示" };
        public string[] Lang_DE = { "Bitte warten ...", "Bitte scannen Sie den QR-Code im Bild unten ein." };
        public string[] Lang_FR = { "Merci de patienter...", "Veuillez scanner le QR code dans l'image ci-dessous." };
        public string[] Lang_JP = { "Please wait...", "Please scan the QR Code in the image below." };

        /// <summary>
        /// Filled by Change_Language, which must run before the constructor indexes into it.
        /// </summary>
        private string[] Lang_Output;


        /// <summary>
        /// Static, so every instance shows the same text, and a change made elsewhere appears on
        /// the next poll.
        /// </summary>
        public static string Is_Running_Text = "";

        /// <summary>
        /// Token for the polling loop: a loop keeps running only while this still equals the value
        /// it captured at start.
        /// </summary>
        private int Running_Text_Loop_Id = 0;
        private bool Running_Text_Stopped = false;

        public Running_UI()
        {
            InitializeComponent();

            Change_Language();

            double origin_height = 0;
            double iPhone_width = 0;

            iPhone_width = App.ScreenWidth;

            // Overwrites the App.ScreenWidth value read above, so the main page's current size is
            // what drives the layout.
            iPhone_width = Application.Current.MainPage.Width;
            origin_height = Application.Current.MainPage.Height;

            if (Global.Need_Exit_Button == true)
            {
                img_exit.IsVisible = true;

                // The flag is consumed here, so only this popup shows the exit button until
                // something sets it again.
                Global.Need_Exit_Button = false;

            }

            Global.Need_Exit_Button = false;

            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Global.iOS_Show_WiFi_Solution_Guide_Picture_DC1 == (int)UI.Please_Follow_Guide || Global.iOS_Show_WiFi_Solution_Guide_Picture_Inv == (int)UI.Please_Follow_Guide)
                {
                    
                    Stack_Status.Margin = new Thickness(iPhone_width * 0.1, iPhone_width * 0.2, iPhone_width * 0.1, iPhone_width * 0.2);

                    Label_Waiting_Notice.Text = Lang_Output[(int)UI.Please_Follow_Guide];

                    iOS_WiFi_Solution_Guide_Picture.IsVisible = true;

                    // DC1 is checked first, so if both flags are set, the DC1 picture wins.
                    if (Global.iOS_Show_WiFi_Solution_Guide_Picture_DC1 == (int)UI.Please_Follow_Guide)
                    {
                        iOS_WiFi_Solution_Guide_Picture.Source = "iOS_WiFi_Solution_Guide_Picture_DC1.png";

                        // Sizes the picture for an image area 80% of the page width; for example,
                        // with a width of 400 the argument is 320, giving WidthRequest 288 and
                        // HeightRequest 630*320/497 ≈ 405.6.
                        OnSizeAllocated(497, 630, iPhone_width - iPhone_width*0.2);
                    }
                    else if (Global.iOS_Show_WiFi_Solution_Guide_Picture_Inv == (int)UI.Please_Follow_Guide)
                    {
                        iOS_WiFi_Solution_Guide_Picture.Source = "iOS_WiFi_Solution_Guide_Picture_Inv.png";

                        OnSizeAllocated(1135, 1746, iPhone_width - iPhone_width * 0.2);

                    }

                }
                else
                {
                    Stack_Status.Margin = new Thickness(iPhone_width * 0.1, origin_height / 4, iPhone_width * 0.1, origin_height / 4);

                    iOS_WiFi_Solution_Guide_Picture.IsVisible = false;

                    Label_Waiting_Notice.Text = Lang_Output[(int)UI.Please_Wait];

                    Label_Status.Text = Is_Running_Text;

                    Label_Status.IsVisible = true;
                    Activity_Status.IsRunning = true;
                }




            }
            else
            {
                Stack_Status.Margin = new Thickness(iPhone_width * 0.1, origin_height / 4, iPhone_width * 0.1, origin_height / 4);

                iOS_WiFi_Solution_Guide_Picture.IsVisible = false;

                Label_Waiting_Notice.Text = Lang_Output[(int)UI.Please_Wait];
                

                Label_Status.Text = Is_Running_Text;

                Label_Status.IsVisible = true;
                Activity_Status.IsRunning = true;
            }


            // Together with OnBackButtonPressed, this stops the popup closing unless code pops it.
            CloseWhenBackgroundIsClicked = false;

            Check_Running_Text();
            

        }

        private enum UI
        { 
            Please_Wait,
            Please_Follow_Guide
        }

        /// <summary>
        /// Loops while the popup is shown, copying Is_Running_Text into the label every 500 ms, so status
        /// changes show up within half a second.
        /// </summary>
        public async void Check_Running_Text()
        {
            // Once OnDisappearing increments the token, this loop exits after at most one more 500
            // ms delay.
            int loop_id = Running_Text_Loop_Id;

            // For iOS to show auto-wait status ( passively wait for a while)
            while (loop_id == Running_Text_Loop_Id)
            {
                Label_Status.Text = Is_Running_Text; 

                await Task.Delay(TimeSpan.FromMilliseconds(500));
            }
            
        }

        /// <summary>
        /// This is a new three-argument method, not the framework override; the height keeps the
        /// source's height-to-width ratio against the full iPhone_width argument.
        /// </summary>
        protected void OnSizeAllocated(double origin_width, double origin_height, double iPhone_width)
        {    
            iOS_WiFi_Solution_Guide_Picture.WidthRequest = iPhone_width * 0.90;
            iOS_WiFi_Solution_Guide_Picture.HeightRequest = origin_height * (iPhone_width) / origin_width;
        }


        protected override bool OnBackButtonPressed()
        {
            // Returning true marks back as handled, so the popup stays open.
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The flag is only set by OnDisappearing, so the first appearance does not start a
            // second loop next to the constructor's.
            if (Running_Text_Stopped)
            {
                Running_Text_Stopped = false;
                Check_Running_Text();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Running_Text_Loop_Id++;
            Running_Text_Stopped = true;
        }

        async void TapExit(object sender, EventArgs args)
        {
            // Checking the stack count first avoids popping when no popup is on the stack.
            if (PopupNavigation.PopupStack.Count > 0)
            {
                await PopupNavigation.PopAsync(false);
            }
        }

        public void Change_Language()
        {
            // Values 0 to 4 select EN, CH, DE, FR or JP, and any other value falls back to
            // English.
            switch (Global.LanguageSet)
            {
                case 0:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    break;

                case 1:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    break;

                case 2:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    break;

                case 3:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    break;

                case 4:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    break;

                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    break;

            }


            // Resets the notice to the wait text; on the guide path the constructor then replaces
            // it.
            Label_Waiting_Notice.Text = Lang_Output[(int)UI.Please_Wait];


        }

    }


}
