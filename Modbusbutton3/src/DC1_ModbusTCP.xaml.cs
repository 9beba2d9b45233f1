using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#if __IOS__
using UIKit;
#elif WINDOWS_UWP
using Xamarin.Forms.Platform.UWP;
#endif

using System.Net.Sockets;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_ModbusTCP : ContentPage
    {
        //============要新增文字訊息的話，請參考這裡==============
        public string[] Lang_EN = { "Read", "Write", "Length", "Data", "Address", "TIMEOUT", "SUCCESS", "FAIL", " set to " };
        public string[] Lang_CH = { "Read", "Write", "Length", "Data", "Address", "TIMEOUT", "SUCCESS", "FAIL", " set to " };
        public string[] Lang_DE = { "Lesen", "Schreiben", "Länge", "Daten", "Adresse", "Zeitüberschreitung (Timeout)", "Erfolgreich", "Fehlgeschlagen", " Einstellen auf " };
        public string[] Lang_FR = { "Lecture", "Ecriture", "Longueur", "Données ", "Adresse", "Délai d'attente (Timeout)", "Opération réussie", "Échec", " Réglé à " };
        public string[] Lang_JP = { "読み取り", "書き込み", "長さ", "データ", "通信アドレス", "時間オバー", "成功", "失敗", " は "};
        //-------------↓↓以下のDisplayAlert用 string[]は添字を参照して使われています。---------------
        //Lang_Display[0] 「スキャン装置を連結してください」
        //Lang_Display[1] 「連結画面であれば再度実行してください」
        //Lang_Display[2] 「コマンド実行に失敗しました」
        //Lang_Display[3] 「Coil書き込みは０（off)か１(ON)だけ許可する」
        //Lang_Display[4] 「長さかデータがルール違反」
        //Lang_Display[5] 「アドレス入力制限：0~65535」
        //Lang_Display[6] 「アドレス内容か長さ欄の内容がルール違反」
        //Lang_Display[7] 「パソコンID選択しられてない」
        //Lang_Display[8] 「パソコンとパワコンとの連係を再確認してください。」
        //Lang_Display[9] 「命令間違い」
        //Lang_Display[10] 「アドレス間違い」
        //Lang_Display[11] 「データ値間違い」
        //Lang_Display[12] 「付属装置との連係失敗」
        //Lang_Display[13] 「時間切れ」
        //Lang_Display[14] 「パワコンとの連係はありません。連係画面に行ってパワコンとの連係をしてください。」
        public string[] Lang_EN_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please try again", "Command execution Failed", "Data of Coil-Write can only be 0(OFF) or 1(ON)", "Length/Data is out of range", "Valid address range: 0 to 65535", "The content of Address or Length/Data is illegal", "Please select an inverter ID", "Check the connection between the data collector and the inverter(s). Then try again.", "Function is illegal", "Invalid address", "Invalid data value", "Slave device is down", "Timeout", "This data collector isn't connected to any inverter!\nGo to connection page to setup inverters."};
        public string[] Lang_CH_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please try again", "Command execution Failed", "Data of Coil-Write can only be 0(OFF) or 1(ON)", "Length/Data is out of range", "Valid address range: 0 to 65535", "The content of Address or Length/Data is illegal", "Please select an inverter ID", "Check the connection between the data collector and the inverter(s). Then try again.", "Function is illegal", "Invalid address", "Invalid data value", "Slave device is down", "Timeout", "This data collector isn't connected to any inverter!\nGo to connection page to setup inverters."};
        public string[] Lang_DE_DisplayAlert = { "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.", "Bitte versuchen Sie es erneut.", "Ausführung des Befehls fehlgeschlagen", "Der Wert für Coil-Write kann nur 0 (= OFF) oder 1 (= EIN) sein.", "Länge/Daten überschreitet den zulässigen Bereich.", "Gültiger Adressbereich: 0 bis 65535", "Die Adresse oder Länge/Daten sind ungültig.", "Wählen Sie eine Wechselrichter-ID!", "Überprüfen Sie die Verbindung zwischen Datenkollektor und Wechselrichter(n). Versuchen Sie es anschließend erneut.", "Diese Funktion ist nicht erlaubt.", "Ungültige Adresse", "Ungültiger Datenwert", "Slave-Gerät ist ausgefallen.", "Zeitüberschreitung (Timeout)", "Der Datenkollektor ist mit keinem Wechselrichter verbunden!\nGehen Sie zu den Verbindungseinstellungen des Datenkollektors und verbinden Sie ihn mit den Wechselrichtern."};
        public string[] Lang_FR_DisplayAlert = { "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.", "Veuillez relancer l'opération.", "Echec lors de l'exécution de la commande", "La donnée pour la variable Coil-Write ne peut être que 0 (= OFF) ou 1 (= ON).","Format (longueur/type de donnée) n'est pas conforme.", "Plage d'adresses possible : 0 à 65535","Les données pour l'adresse (Format/Longueur/Données) sont invalides.","Aucun ID d'onduleur n'a été défini","Relancez l'opération après avoir controlé la connexion entre le collecteur de données et le(s) onduleur(s).","Fonction illégale.", "Adresse invalide.", "Donnée invalide.", "L'équipement esclave n'est pas joignable.", "Délai d'attente (Timeout)", "Le collecteur de données n'est raccordé à aucun onduleur! \n Rendez vous à la section permettant la connexion et la configuration des onduleurs."};
        public string[] Lang_JP_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please try again", "命令失敗", "Coilに入力可能は０（off)それとも１(ON)しかありません。", "長さが設定範囲よりこえます。", "アドレスが設定範囲がを超える(0~65535)", "アドレス設定内容それとも長さがルール違反です", "パソコンID未選択", "D1Jとパワコンのデータを再確認したあとに再実行してください。", "命令間違い", "アドレス間違い", "データ値間違い", "付属装置との連係失敗", "時間切れ", "このD1Jがまたパワコンを連係しておりません。連係画面に行ってパワコンとの連係をしてください。" };

        
        //-------------↑↑---------------
        //========================================================


        RS485_Info rs485_data;
        WiFi_Info wifi_data;
        RS485_Info RS485_Info_no_result = new RS485_Info();
        WiFi_Info WiFi_Info_no_result = new WiFi_Info();

        bool addr_is_numeric, length_is_numeric, canConvert;
        bool coilWrite_is_legal = true;
        int convert_num = -1, function_code = -1;

        int[] resp_data;

        int modbus_status = 1;
        int timeout = 30;
        DateTime startTime, endTime;
        bool is_timeout = false;

        bool is_sending_request = false;

        public DC1_ModbusTCP()
        {
            InitializeComponent();

            switch (Global.LanguageSet)
            {
                case 0:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output); FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display); break;
                case 1:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output); FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display); break;
                case 2:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output); FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);  break;
                case 3:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output); FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display); break;
                case 4:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output); FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display); SendRequest_btn.Text = "開始";  Modbus_addr.Placeholder = "アドレス"; break;
                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output); FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display); break;
            }
            ReadWrite_radioGroup.ItemsSource = new string[] { Lang_Output[0], Lang_Output[1] };
            Modbus_function_radioGroup.ItemsSource = new string[] { "Coil", "IR", "HR" };
            if (Device.RuntimePlatform == Device.iOS)
            {
                //ReadWrite_radioGroup
                ReadWrite_radioGroup.Scale = 0.8;
                ReadWrite_radioGroup.Items[0].WidthRequest = 140;
                ReadWrite_radioGroup.Items[1].WidthRequest = 140;
                //Modbus_function_radioGroup
                Modbus_function_radioGroup.Scale = 0.8;
                Modbus_function_radioGroup.Items[0].WidthRequest = 80;
                Modbus_function_radioGroup.Items[1].WidthRequest = 70;
                Modbus_function_radioGroup.Items[2].WidthRequest = 70;
            }

            ReadWrite_radioGroup.SelectedIndex = -1;
            ReadWrite_radioGroup.SelectedIndex = 0;
            Modbus_function_radioGroup.SelectedIndex = -1;
            Modbus_function_radioGroup.SelectedIndex = 0;
        }
        void ReadWrite_radioGroup_CheckedChanged(object sender, int e)
        {
            if (ReadWrite_radioGroup.SelectedIndex == 1) // Write
            {
                Modbus_function_radioGroup.Items[1].IsEnabled = false;
                Modbus_length.Placeholder = Lang_Output[3];
                Modbus_length.PlaceholderColor = Color.Gray;
                if (Modbus_function_radioGroup.SelectedIndex == 1) //IR
                {
                    Modbus_function_radioGroup.SelectedIndex = 2;//HR
                }
            }
            else  // Read
            {
                Modbus_function_radioGroup.Items[1].IsEnabled = true;
                Modbus_length.Placeholder = Lang_Output[2];
                Modbus_length.PlaceholderColor = Color.Gray;
            }
        }
        void Modbus_function_radioGroup_CheckedChanged(object sender, int e)
        {
            if (Modbus_function_radioGroup.SelectedIndex == 1 && ReadWrite_radioGroup.SelectedIndex == 1)
            {
                ReadWrite_radioGroup.SelectedIndex = 0;
            }
        }
        async void Btn_SendRequest_Clicked(object sender, EventArgs e)
        {
            is_sending_request = true;

            id_picker.IsEnabled = false;
            ReadWrite_radioGroup.IsEnabled = false;
            Modbus_function_radioGroup.IsEnabled = false;
            Modbus_addr.IsEnabled = false;
            Modbus_length.IsEnabled = false;

            Resp_status.IsVisible = true;
            Resp_status.Text = "---";
            Resp_status.TextColor = Color.Blue;
            
            Resp_content.Text = "";
            Resp_content.IsVisible = false;
            


            modbus_status = 1;

            int[] Send_Data = new int[4];

            Check_function_code();
            if (id_picker.SelectedIndex != -1)
            {
                Send_Data[0] = Convert.ToInt32(id_picker.Items[id_picker.SelectedIndex]);
            }
            Send_Data[2] = function_code;

            addr_is_numeric = false;
            length_is_numeric = false;
            canConvert = int.TryParse(Modbus_addr.Text, out convert_num);
            if (canConvert == true)
            {
                Send_Data[1] = convert_num;
                addr_is_numeric = true;
            }

            if (ReadWrite_radioGroup.SelectedIndex == 1 && Modbus_function_radioGroup.SelectedIndex == 0)
            {
                canConvert = int.TryParse(Modbus_length.Text, out convert_num);
                length_is_numeric = canConvert;
                if (convert_num == 0 || convert_num == 1)
                {
                    if (convert_num == 0)
                    {
                        Send_Data[3] = 0;
                    }
                    else
                    {
                        Send_Data[3] = 0xff00;
                    }
                    
                    coilWrite_is_legal = true;
                }
                else
                    coilWrite_is_legal = false;
            }
            else
            {
                coilWrite_is_legal = true;
                canConvert = int.TryParse(Modbus_length.Text, out convert_num);
                if (canConvert == true)
                {
                    Send_Data[3] = convert_num;
                    length_is_numeric = true;
                }
            }

            if (id_picker.SelectedIndex != -1)
            {
                if (addr_is_numeric && length_is_numeric)
                {
                    if (Send_Data[1] >= 0 && Send_Data[1] <= 65535)
                    {
                        if ((ReadWrite_radioGroup.SelectedIndex == 0 && Send_Data[3] >= 1 && Send_Data[3] <= 125) || (ReadWrite_radioGroup.SelectedIndex == 1 && Send_Data[3] >= 0 && Send_Data[3] <= 65535))
                        {
                            if (coilWrite_is_legal == true)
                            {
                                int retry_count = 0;
                                while (retry_count <= 3)
                                {
                                    if (retry_count == 3)
                                    {
                                        while (Check_DC1_Connection() == 65535)
                                        {
                                            await DisplayAlert("", Lang_Display[0], "OK");
                                            WiFi_Control_Center.Scan_Target = 1;
                                            await Navigation.PushPopupAsync(new WiFi_Control_Center());
                                            while (WiFi_Control_Center.Is_Selecting_Device == true)
                                            {
                                                await Task.Delay(TimeSpan.FromSeconds(1));
                                            }
                                        }
                                        await DisplayAlert("", Lang_Display[1], "OK");
                                        break;
                                    }

                                    bool request_failed = false;
                                    try
                                    {
                                        retry_count++;
                                        ReadWrite_response get_ReadWrite_req = await PostRequest_Modbus_ReadWrite(Global.DC1_IP, "APP_Modbus", "Read/Write", Send_Data);
                                        if (get_ReadWrite_req.res == 0)
                                        {
                                            await DisplayAlert("", Lang_Display[2], "OK");
                                            break;
                                        }
                                        else if (get_ReadWrite_req.res == 1)
                                        {
                                            Resp_content.IsVisible = true;
                                            await Check_modbus_status();
                                            break;
                                        }
                                    }
                                    catch
                                    {
                                        request_failed = true;
                                    }
                                    if (request_failed)
                                    {
                                        await Task.Delay(TimeSpan.FromSeconds(1));
                                    }
                                }
                                
                            }
                            else
                                await DisplayAlert("", Lang_Display[3], "OK");
                        }
                        else
                            await DisplayAlert("", Lang_Display[4], "OK");
                    }
                    else
                        await DisplayAlert("", Lang_Display[5], "OK");
                }
                else
                    await DisplayAlert("", Lang_Display[6], "OK");
            }
            else
                await DisplayAlert("", Lang_Display[7], "OK");

            id_picker.IsEnabled = true;
            ReadWrite_radioGroup.IsEnabled = true;
            Modbus_function_radioGroup.IsEnabled = true;
            Modbus_addr.IsEnabled = true;
            Modbus_length.IsEnabled = true;
            is_timeout = false;
            is_sending_request = false;
        }
        async Task Check_modbus_status()
        {
            startTime = DateTime.Now;
            while (modbus_status == 1)
            {
                Modbus_Status_response StatusAndReqData;
                try
                {
                    StatusAndReqData = await PostRequest_Modbus_Status(Global.DC1_IP, "APP_Modbus", "Modbus_Status");
                    modbus_status = StatusAndReqData.Status;
                    resp_data = StatusAndReqData.ReqData;
                    is_timeout = false;
                    Task.Delay(1000).Wait();
                }
                catch
                {
                    Task.Delay(1000).Wait();
                }

                endTime = DateTime.Now;
                TimeSpan difference = endTime - startTime;
                if (difference.TotalSeconds >= timeout)
                {
                    is_timeout = true;

                    if (Check_DC1_Connection() == 65535)
                    {
                        await DisplayAlert("", Lang_Display[0], "OK");
                        WiFi_Control_Center.Scan_Target = 1;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());
                        while (WiFi_Control_Center.Is_Selecting_Device == true)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1)); ;
                        }
                    }
                    else
                    {
                        Resp_status.Text = Lang_Output[5];
                        Resp_status.TextColor = Color.Red;
                        await DisplayAlert("", Lang_Display[8], "OK");
                    }
                    break;
                }
            }

            if (!is_timeout)
            {
                switch (modbus_status)
                {
                    case 2:
                        Resp_status.Text = Lang_Output[6];
                        Resp_status.TextColor = Color.Green;
                        if (ReadWrite_radioGroup.SelectedIndex == 0) //Read
                        {
                            if (Modbus_function_radioGroup.SelectedIndex == 0)
                            {
                                Resp_content.HeightRequest = 30 * resp_data.Length + 50;
                                string Output = "";
                                for (int i = 0; i < resp_data.Length; i++)
                                {
                                    if (resp_data[i] == 0)
                                    {
                                        Output = Output + Lang_Output[4] + (Convert.ToInt32(Modbus_addr.Text) + i).ToString() + " :  OFF\n";
                                    }
                                    else if (resp_data[i] == 1)
                                    {
                                        Output = Output + Lang_Output[4] + (Convert.ToInt32(Modbus_addr.Text) + i).ToString() + " :  ON\n";
                                    }
                                }
                                Resp_content.Text = Output;
                            }
                            else
                            {
                                Resp_content.HeightRequest = 30 * resp_data.Length + 50;
                                string Output = "";
                                for (int i = 0; i < resp_data.Length; i++)
                                {
                                    Output = Output + Lang_Output[4] + (Convert.ToInt32(Modbus_addr.Text) + i).ToString() + " : " + resp_data[i].ToString() + "\n";
                                }
                                Resp_content.Text = Output;
                            }

                        }
                        else
                        {
                            if (Modbus_function_radioGroup.SelectedIndex == 0)
                            {
                                Resp_content.HeightRequest = 100;
                                if (Convert.ToInt32(Modbus_length.Text) == 0)
                                {
                                    Resp_content.Text = Lang_Output[4] + Modbus_addr.Text + Lang_Output[8] + "OFF";
                                }
                                else 
                                {
                                    Resp_content.Text = Lang_Output[4] + Modbus_addr.Text + Lang_Output[8] + "ON";
                                }
                            }
                            else
                            {
                                Resp_content.HeightRequest = 100;
                                Resp_content.Text = Lang_Output[4] + Modbus_addr.Text + Lang_Output[8] + Modbus_length.Text;
                            }
                        }
                        break;
                    case 3:
                        Resp_status.Text = Lang_Output[7];
                        Resp_status.TextColor = Color.Red;
                        await DisplayAlert("", Lang_Display[9], "OK");
                        break;
                    case 4:
                        Resp_status.Text = Lang_Output[7];
                        Resp_status.TextColor = Color.Red;
                        await DisplayAlert("", Lang_Display[10], "OK");
                        break;
                    case 5:
                        Resp_status.Text = Lang_Output[7];
                        Resp_status.TextColor = Color.Red;
                        await DisplayAlert("", Lang_Display[11], "OK");
                        break;
                    case 6:
                        Resp_status.Text = Lang_Output[7];
                        Resp_status.TextColor = Color.Red;
                        await DisplayAlert("", Lang_Display[12], "OK");
                        break;
                    case 7:
                        Resp_status.Text = Lang_Output[7];
                        Resp_status.TextColor = Color.Red;
                        await DisplayAlert("", Lang_Display[13], "OK");
                        break;
                    default:
                        break;
                }
            }


        }

        void Id_PickerChanged(object sender, EventArgs e)
        {
            
        }
        private void Check_function_code()
        {
            if (ReadWrite_radioGroup.SelectedIndex == 0 && Modbus_function_radioGroup.SelectedIndex == 0) // Read + Coil
            {
                function_code = 1;
            }
            else if (ReadWrite_radioGroup.SelectedIndex == 0 && Modbus_function_radioGroup.SelectedIndex == 1) // Read + IR
            {
                function_code = 4;
            }
            else if (ReadWrite_radioGroup.SelectedIndex == 0 && Modbus_function_radioGroup.SelectedIndex == 2) // Read + HR
            {
                function_code = 3;
            }
            else if (ReadWrite_radioGroup.SelectedIndex == 1 && Modbus_function_radioGroup.SelectedIndex == 0) // Write + Coil
            {
                function_code = 5;
            }
            else // Write + HR
            {
                function_code = 6;
            }
        }

        private void Check_Language_Array()
        {
            try
            {
                if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length || Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length || Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
                {
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }

        ////////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////
        ////////////////以下搜尋可用ID////////////////
        ////////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////
        protected async override void OnAppearing()
        {
            if (!WiFi_Control_Center.Is_Selecting_Device)
            {
                if (!is_sending_request)
                {
                    while (Check_DC1_Connection() == 65535)
                    {
                        WiFi_Control_Center.Is_Selecting_Device = true;
                        await DisplayAlert("", Lang_Display[0], "OK");
                        WiFi_Control_Center.Scan_Target = 1;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());
                        while (WiFi_Control_Center.Is_Selecting_Device == true)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1)); ;
                        }
                    }

                    Search_all_INV();
                }
            }
        }

        async void Search_all_INV()//搜尋所有連接的Inv
        {
            try
            {
                id_picker.SelectedIndex = -1;
                id_picker.Items.Clear();
                List<int> id_list = new List<int>();

                rs485_data = await PostRequest_all_info_rs485(Global.DC1_IP, "app_con_req", "all_info_rs485");
                for (int i = 0; i < rs485_data.id.Count; i++)
                {
                    if (rs485_data.check_con[i] != 0)
                    {
                        id_list.Add(rs485_data.id[i]);
                    }
                }

                wifi_data = await PostRequest_all_info_wifi(Global.DC1_IP, "app_con_req", "all_info_wifi");
                for (int i = 0; i < wifi_data.id.Count; i++)
                {
                    if (wifi_data.check_con[i] != 0)
                    {
                        id_list.Add(wifi_data.id[i]);
                    }
                }

                int[] id_list_array = id_list.ToArray();
                int swap_time;
                int arr_size;
                for (arr_size = (id_list_array.Length - 1); arr_size > 0; arr_size--)
                {
                    for (swap_time = 0; swap_time < arr_size; swap_time++)
                    {
                        if (id_list_array[swap_time] > id_list_array[swap_time + 1])
                        {
                            Swap(id_list_array, swap_time, swap_time + 1);
                        }

                    }
                }

                for (int i = 0; i < id_list_array.Length; i++)
                {
                    id_picker.Items.Add(id_list_array[i].ToString());
                }

                if (id_picker.Items.Count > 0)
                {
                    id_picker.SelectedIndex = 0;
                    id_picker.IsEnabled = true;//自動選第一個
                    ReadWrite_radioGroup.IsEnabled = true;
                    Modbus_function_radioGroup.IsEnabled = true;
                    Modbus_addr.IsEnabled = true;
                    Modbus_length.IsEnabled = true;
                    SendRequest_btn.IsEnabled = true;
                }
                else
                {
                    await DisplayAlert("", Lang_Display[14], "OK");
                    SendRequest_btn.IsEnabled = false;
                    id_picker.IsEnabled = false;
                    ReadWrite_radioGroup.IsEnabled = false;
                    Modbus_function_radioGroup.IsEnabled = false;
                    Modbus_addr.IsEnabled = false;
                    Modbus_length.IsEnabled = false;
                    SendRequest_btn.IsEnabled = false;

                }

                id_list = null;

            }
            catch 
            {
            }
        }

        private static void Swap(int[] array, int indexA, int indexB)
        {
            int tmp = array[indexA];
            array[indexA] = array[indexB];
            array[indexB] = tmp;
        }
        public class app_connection_request
        {
            public string url { get; set; }
            public string request { get; set; }
            public int[] Send_Data { get; set; }
        }

        public class RS485_Info
        {
            public List<string> sn { get; set; }
            public List<int> con_status { get; set; }//回傳是否有連接DC1
            public List<int> check_con { get; set; }
            public List<int> id { get; set; }

        }

        public class WiFi_Info
        {
            public List<string> sn { get; set; }
            public List<int> con_status { get; set; }
            public List<int> check_con { get; set; }
            public List<int> id { get; set; }
            public List<string> pw { get; set; }

            public override string ToString()
            {
                string info_sn = "";
                string info_con_status = "";
                string info_check_con = "";
                string info_id = "";
                string info_pw = "";
                foreach (string msg in sn)
                {
                    info_sn = info_sn + msg + ",";
                }
                info_con_status = string.Join<int>(",", con_status);
                info_check_con = string.Join<int>(",", check_con);
                info_id = string.Join<int>(",", id);
                info_pw = string.Join<string>(",", pw);
                return " sn: " + info_sn + "\n con_status: " + info_con_status + "\n check_con: " + info_check_con + "\n id: " + info_id + "\n pw: " + info_pw;
            }

        }

        //////////////以下Modbus回應////////////
        public class ReadWrite_response
        {
            public int res { get; set; }

            public override string ToString()
            {
                return "get_ReadWrite_req: " + res.ToString();
            }
        }
        public class Modbus_Status_response
        {
            public int Status { get; set; }
            public int[] ReqData { get; set; }
            public override string ToString()
            {
                string req_data_str = "";
                req_data_str = Status.ToString() + "/" + string.Join<int>(",", ReqData); 
                return "StatusAndReqData: " + req_data_str;
            }
        }

        async Task<WiFi_Info> PostRequest_all_info_wifi(string URL, string function, string mode)
        {
            try
            {
                var app_connection_request = new app_connection_request
                {
                    url = function,
                    request = mode
                };

                var json = await Task.Run(() => JsonConvert.SerializeObject(app_connection_request));//序列化為Json字串

                var content = new StringContent(json, UTF8Encoding.UTF8, "application/json");//修正Content型態

                HttpClient webClient = new HttpClient();
                webClient.Timeout = TimeSpan.FromSeconds(15);
                HttpResponseMessage response = await webClient.PostAsync(URL, content);
                if (response.IsSuccessStatusCode)
                {
                    var n = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<WiFi_Info>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return WiFi_Info_no_result;// error_reponse;
                }
            }
            catch (Exception ex)
            {
                return WiFi_Info_no_result;
            }
        }
        async Task<RS485_Info> PostRequest_all_info_rs485(string URL, string function, string mode)
        {
            try
            {
                var app_connection_request = new app_connection_request
                {
                    url = function,
                    request = mode
                };
                var json = await Task.Run(() => JsonConvert.SerializeObject(app_connection_request));//序列化為Json字串
                var content = new StringContent(json, UTF8Encoding.UTF8, "application/json");//修正Content型態

                HttpClient webClient = new HttpClient();
                webClient.Timeout = TimeSpan.FromSeconds(15);
                HttpResponseMessage response = await webClient.PostAsync(URL, content);
                if (response.IsSuccessStatusCode)
                {
                    var n = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<RS485_Info>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return RS485_Info_no_result;// error_reponse;
                }
            }
            catch (Exception ex)
            {
                return RS485_Info_no_result;
            }
        }
        async Task<ReadWrite_response> PostRequest_Modbus_ReadWrite(string URL, string function, string mode, int [] content)
        {
            try
            {
                var app_connection_request = new app_connection_request
                {
                    url = function,
                    request = mode,
                    Send_Data = content

                };

                var json = await Task.Run(() => JsonConvert.SerializeObject(app_connection_request));//序列化為Json字串

                var content_1 = new StringContent(json, UTF8Encoding.UTF8, "application/json");//修正Content型態

                HttpClient webClient = new HttpClient();
                webClient.Timeout = TimeSpan.FromSeconds(15);
                HttpResponseMessage response = await webClient.PostAsync(URL, content_1);
                if (response.IsSuccessStatusCode)
                {
                    var n = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<ReadWrite_response>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    no_readWrite_response.res = -1;
                    return no_readWrite_response;// error_reponse;
                }
            }
            catch (Exception ex)
            {
                no_readWrite_response.res = -1;
                return no_readWrite_response;
            }
        }
        ReadWrite_response no_readWrite_response = new Modbusbutton3.DC1_ModbusTCP.ReadWrite_response();
        async Task<Modbus_Status_response> PostRequest_Modbus_Status(string URL, string function, string mode)
        {
            try
            {
                var app_connection_request = new app_connection_request
                {
                    url = function,
                    request = mode,

                };

                var json = await Task.Run(() => JsonConvert.SerializeObject(app_connection_request));//序列化為Json字串

                var content = new StringContent(json, UTF8Encoding.UTF8, "application/json");//修正Content型態

                HttpClient webClient = new HttpClient();
                webClient.Timeout = TimeSpan.FromSeconds(15);
                HttpResponseMessage response = await webClient.PostAsync(URL, content);
                if (response.IsSuccessStatusCode)
                {
                    var n = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<Modbus_Status_response>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    no_status_response.Status = 1;
                    return no_status_response;
                }
            }
            catch (Exception ex)
            {
                no_status_response.Status = 1;
                return no_status_response;
            }
        }
        Modbus_Status_response no_status_response = new Modbusbutton3.DC1_ModbusTCP.Modbus_Status_response();


        int Check_DC1_Connection()
        {
            try
            {
                Modbus dc1_modbus = new Modbus();
                dc1_modbus.RecieveAndCheckd(1, 3, 101, 1);
                int is_dc1_online = dc1_modbus.recievedata[10];
                return is_dc1_online;
            }
            catch
            {
                return 65535;
            }
        }
        protected override bool OnBackButtonPressed()
        {
            return true;

        }

        string[] Lang_Output;
        string[] Lang_Display;
    }
}
