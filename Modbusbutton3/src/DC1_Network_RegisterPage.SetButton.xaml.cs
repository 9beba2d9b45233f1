/*
 * Validates a registration form, makes sure the device answers over Modbus, then registers the
 * plant with a web request and moves the app to the next network page. button_set_Click checks the
 * fields in a fixed order and stops at the first failure. It then syncs the cloud password and
 * tests the device link, reconnecting or asking the user to pick a device. Next it reads the
 * serial number into sn, posts the registration and writes the plant type to the device.
 * Get_Reg_Info fills the same fields from a stored registration record. Both methods share Global
 * flags and WiFi_Control_Center static state.
 */
namespace Modbusbutton3
{
  using System;
  using System.Text;
  using System.Threading.Tasks;
  using Xamarin.Forms;
  using Xamarin.Forms.Xaml;
  using Rg.Plugins.Popup.Services;
  using Rg.Plugins.Popup.Pages;
  using Rg.Plugins.Popup.Extensions;
  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;
  using Newtonsoft.Json.Converters;
  using System.Net.Http;
  using Plugin.Connectivity;

  public partial class DC1_Network_RegisterPage : ContentPage
  {
    async void button_set_Click(object sender, EventArgs e)
    {
      // The button stays disabled while the awaits run, so a second tap cannot start a parallel
      // registration. Every path re-enables it, including the early return below and the catch.
      Btn_set.IsEnabled = false;
      try
      {        
        // Spaces are stripped in the entry itself before validation, so the user sees the cleaned
        // address. A null Text throws and ends in the generic failure alert.
        email_Entry.Text = email_Entry.Text.Replace(" ", "");
        if (!ASCII.IsValidMail(email_Entry.Text))
        {
          await DisplayAlert("", Lang_Display[38], "ok");
        }
        else if (PlantTypePicker.SelectedIndex == 0)
        {
          await DisplayAlert("", Lang_Display[24], "ok");
        }
        else if (TimeZone_picker.SelectedIndex < 0)
        {
          await DisplayAlert("", Lang_Display[1], "ok");
        }
        else if (!Check_Plant_Name_Special_Character(PlantName_Entry.Text))
          await DisplayAlert("", Lang_Output[12], "ok");
        else if (PlantName_Entry.Text == "")
        {
          await DisplayAlert("", Lang_Display[4], "ok");
        }
        else if (PlantName_Entry.Text.Length > 16)
        {
          // The length limit counts characters: a 17-character name is rejected and a 16-character
          // one passes.
          await DisplayAlert("", Lang_Display[26], "ok");
        }        
        else if (Switch_Show_Password.IsToggled == false &&
                  string.Compare(pw_Entry.Text, confirmpw_Entry.Text) != 0)
        {
          // The confirmation field is compared only while the show-password switch is off.
          await DisplayAlert("", Lang_Display[25], "OK");
        }
        else if (pw_Entry.Text.Length >= 8 && pw_Entry.Text.Length <= 16)
        {
          // Passwords of 8 to 16 characters inclusive reach this branch. If the cloud password
          // change fails, the handler re-enables the button and stops.
          if (await change_cloud_password() == false)
          {
            Btn_set.IsEnabled = true;
            return;
          }
          if (await test_inverter() != 0)
          {
            if ((Global.Enter_From_Registeration))
            {
              // The flag is raised only around the one reconnect attempt, which runs only when the
              // page was entered from registration.
              Global.RequestNetwork_Is_Working = true;
              WiFi_Control_Center wifi_control_page = new WiFi_Control_Center();

              await wifi_control_page.Connect_To_DC1();
              Global.RequestNetwork_Is_Working = false;
            }
          }
          // This loop exits only when test_inverter returns 0. Each pass opens a device picker and
          // polls once a second until the picker clears Is_Selecting_Device.
          while (await test_inverter() != 0)
          {
            WiFi_Control_Center.Is_Selecting_Device = true;
            await DisplayAlert("", Lang_Display[0], "ok");
            WiFi_Control_Center.Scan_Target = 1;
            await this.Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
            while (WiFi_Control_Center.Is_Selecting_Device == true)
              await Task.Delay(TimeSpan.FromSeconds(1));
          }
          {
            {
              Modbus dcoutadapter = new Modbus();
              // Modbus function 3 reads 10 holding registers from address 120 of unit 1. The
              // serial is decoded from up to 22 bytes starting at recievedata[9] and stops at the
              // first zero byte; for example, bytes 'A','B',0 give "AB".
              dcoutadapter.RecieveAndCheckd(1, 3, 120, 10);
              sn = "";
              for (int i = 0; i < 22; i++)
              {
                if ((dcoutadapter.recievedata[i + 9]) == 0)
                  break;
                sn = sn + ASCII.Chr(dcoutadapter.recievedata[i + 9]);
              }
            }
            // Only the string part of the result is used as the password sent to the server.
            Tuple<bool, string> pw_check = await Check_Pwd_Validity(pw_Entry.Text);
            // User Regist 

            {
              var res = await PostRequest_Register(email_Entry.Text, pw_check.Item2, PlantName_Entry.Text, Country_picker.Items[Country_picker.SelectedIndex],
                TimeZone_picker.Items[TimeZone_picker.SelectedIndex]);
              // ACTION 1 is the only success value.
              if (res.ACTION == 1)  // success !
              {
                {
                  Modbus Desponsetimeadapter = new Modbus();
                  Global.Plant_Type = 0;
                  // Function 6 writes the picker's index into register 133.
                  Desponsetimeadapter.RecieveAndCheckd(1, 6, 133, (UInt16)PlantTypePicker.SelectedIndex);
                }
                Running_UI.Is_Running_Text = Lang_Display[2];
                await Navigation.PushPopupAsync(new Running_UI(), true);
                // The progress popup stays up for five seconds. It is then removed only if a popup
                // is still on the stack.
                for (int i = 0; i < 5; i++)
                  await Task.Delay(TimeSpan.FromSeconds(1));
                if (PopupNavigation.PopupStack.Count > 0)
                  await PopupNavigation.PopAsync(false);

                if (Global.Enter_From_Registeration)
                {
                  if (Global.DC1_Registration_Path == 1)
                  {
                    Application.Current.MainPage = new NavigationPage(new DC1_Network_SettingPage());
                  }
                  else
                  {
                    Application.Current.MainPage = new NavigationPage(new DC1_Network_ScanPage());
                  }
                }
                else
                {
                  // DisplayAlert returns true for the Lang_Display[23] button. That choice sets
                  // the device to Wi-Fi with DHCP and moves to tab 3; the other button moves to
                  // tab 2.
                  if (await DisplayAlert("", Lang_Display[21], Lang_Display[23], Lang_Display[22]))
                  {
                    string ss = await Set_Net_Info("dc1_net_setting_wifi_set", "Wi-Fi", "dhcp", "", "", "", "", "", Global.DC1_IP);
                    if (Global.Enter_From_Registeration)
                    {
                      Application.Current.MainPage = new NavigationPage(new DC1_Network_ScanPage());
                    }
                    else
                    {
                      // This assumes the page is a child of a TabbedPage that has at least four
                      // tabs.
                      var tabs = (Parent as TabbedPage);
                      tabs.CurrentPage = tabs.Children[3];
                    }
                  }
                  else
                  {
                    if (Global.Enter_From_Registeration)
                    {
                      Application.Current.MainPage = new NavigationPage(new DC1_Network_SettingPage());
                    }
                    else
                    {
                      var tabs = (Parent as TabbedPage);
                      tabs.CurrentPage = tabs.Children[2];
                    }
                  }
                }
              }
              else    // fail
              {
                await DisplayAlert("", Lang_Display[5], "ok");
              }
            }
          }
        }
        else
        { 
          if (pw_Entry.Text.Length < 8 || pw_Entry.Text.Length > 16)
          {
            await DisplayAlert("", Lang_Display[6], "ok");
          }
        }
      }
      catch (Exception)
      {
        await DisplayAlert("", Lang_Display[5], "ok");
      }
      Btn_set.IsEnabled = true;
    }

    /// <summary>
    /// Any failure is swallowed, which can leave the form partly filled. A picker stays at index 0
    /// when no item matches, and the last matching item wins.
    /// </summary>
    async void Get_Reg_Info()
    {
      try
      {
        register_req register_req = await PostRequest_GetRegInfo();
        email_Entry.Text = register_req.email;
        pw_Entry.Text = register_req.pw;
        confirmpw_Entry.Text = register_req.pw;
        PlantName_Entry.Text = register_req.plant_name;
        Country_picker.SelectedIndex = 0;
        for (int i = 0; i < Country_picker.Items.Count; i++)                                  // Set Country
        {
          if (string.Compare(Country_picker.Items[i], register_req.country) == 0)
            Country_picker.SelectedIndex = i;
        }
        TimeZone_picker.SelectedIndex = 0;
        for (int i = 0; i < TimeZone_picker.Items.Count; i++)                                  // Set TZ
        {
          if (string.Compare(TimeZone_picker.Items[i], register_req.time_zone) == 0)
            TimeZone_picker.SelectedIndex = i;
        }

      }
      catch (Exception) { }
    }

    public HttpClient httpClient;
    /// <summary>
    /// Shape of the server reply; the handler treats an ACTION of 1 as success.
    /// </summary>
    public class RES_Info
    {
      public int ACTION;
      public string MESSAGE;
    }

  }
}
