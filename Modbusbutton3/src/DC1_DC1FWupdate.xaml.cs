/*
 * Runs a page that updates the firmware of a data collector reached over Wi-Fi. It has two paths:
 * download an archive from a vendor server and upload it to the device, or tell the device to
 * install from its USB stick. The picker chooses the path (index 0 server, 1 USB). The download
 * button fetches the archive into ByteArray_DC1_File or asks for the USB file's version. The send
 * button uploads the archive or starts the USB upgrade, then polls the device over Modbus for up
 * to about 210 seconds. HTTP helpers return the response body or the sentinels "-1"/"-2", and
 * callers retry on those sentinels.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http.Headers;
using System.Text;
using System.Net.Http;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_DC1FWupdate : ContentPage
    {
        /// <summary>
        /// Label and status texts, copied in the constructor from the array that matches
        /// Global.LanguageSet. Indexes 0 to 16 are read, so every Lang_* label array needs at least
        /// 17 entries in the same order.
        /// </summary>
        string[] Lang_Output;
        /// <summary>
        /// Alert and progress messages for the chosen language, indexes 0 to 7, filled the same way
        /// as Lang_Output.
        /// </summary>
        string[] Lang_Display;

        /// <summary>
        /// Response stream of the server archive download; it is copied into Save_DC1_File and not
        /// read again.
        /// </summary>
        Stream httpResponseFile;
        /// <summary>
        /// Archive bytes from the last successful server download. The server path of the send
        /// button uploads exactly this array, so a download must finish before sending.
        /// </summary>
        byte[] ByteArray_DC1_File;
        /// <summary>
        /// Counts OnAppearing runs that get past the busy check.
        /// </summary>
        int OnAppearing_count = 0;

        /// <summary>
        /// JSON body for upgrade-run requests. Newtonsoft serializes the public fields, giving
        /// {"url":"inv_upgrade_set","request":...}, and PostRequest_UpdateRun overwrites request
        /// before sending.
        /// </summary>
        public class inv_upgrade_set_run
        {
            public string url = "inv_upgrade_set";
            public string request = "inv_runupgrade";
        }

        /// <summary>
        /// JSON body for USB upgrade commands; PostRequest_USB_Upgrade sets request to
        /// "get_version" or "start_upgrade".
        /// </summary>
        public class dc1_usb_upgrade
        {
            public string url = "app_usb_upgrade_dc1";
            public string request = "";
        }

        /// <summary>
        /// Reply to "get_version". Error 3 means a file was found and version holds its version, 1
        /// means no USB device, and 2 means no upgrade file.
        /// </summary>
        public class USB_Download_Resp_Info
        {
            public string version { get; set; }
            public int error { get; set; }
        }

        /// <summary>
        /// Reply to "start_upgrade"; only Action 1 lets the send handler go on to the wait loop.
        /// </summary>
        public class USB_Upgrade_Resp_Info
        {
            public int Action { get; set; }
        }

        /// <summary>
        /// The numeric order matches Global.LanguageSet values 0 to 4; any other value falls to the
        /// English default in each switch.
        /// </summary>
        enum Language_Type { Language_EN_Type, Language_CH_Type, Language_DE_Type, Language_FR_Type, Language_JP_Type }

        /// <summary>
        /// Index order shared by all five label arrays: 0 downloading, 1 sending, 2 and 3 status
        /// captions, 4 and 5 button texts, 6 section title, 7 version caption, 8 finished, 9
        /// failed, 10 send failure, 11 picker caption, 12 and 13 picker items, 14 and 15 USB
        /// errors, 16 Android page title.
        /// </summary>
        public string[] Lang_EN = new string[] {
            "Downloading ...", "Sending file to DC1", "Download Status : ", "Update Status : ",
            "Start DC1 FW Update", "Download DC1 FW File", "DC1 Firmware Update", "DC1 FW : ",
            "Finished", "Failed", "Send FW file to DC1 fail", "Download Access:", "Vendor Server", "USB", "USB device not found",
            "The upgrade file not found","DC1 Firmware Update"
        };
        public string[] Lang_CH = new string[] {
            "Downloading ...", "Sending file to DC1", "Download Status : ", "Update Status : ",
            "Start DC1 FW Update", "Download DC1 FW File", "DC1 Firmware Update", "DC1 FW : ",
            "Finished", "Failed", "Send FW file to DC1 fail", "Download Access:", "Vendor Server", "USB", "USB device not found",
            "The upgrade file is not found","DC1 Firmware Update"
        };
        public string[] Lang_DE = new string[] {
            "Download läuft ...", "Firmware wird an Datenkollektor gesendet …", "Status des Downloads:", "Status der Aktualisierung:",
            "Firmware-Aktualisierung starten", "Neueste Firmware herunterladen", "Firmware-Aktualisierung", "Aktuell installierte Firmware-Version:",
            "Abgeschlossen", "Fehlgeschlagen", "Speichern der Firmware auf dem Datenkollektor fehlgeschlagen.", "Download-Zugang:", "Vendor Server", "USB",
            "USB-Gerät nicht gefunden", "Keine Upgrade-Datei gefunden", "DC1 Firmware-Aktualisierung"
        };
        public string[] Lang_FR = new string[] {
            "Téléchargement en cours ...", "Le micrologiciel est en cours de transfer vers le collecteur de données …", "État du téléchargement :",
            "État de la mise à jour :", "Démarrage de la mise à jour du micrologiciel du DC1", "Télécharger la dernière mise à jours du micrologiel pour DC1",
            "Mise à jour du micrologiciel du DC1", "Version du micrologiel installé :", "Terminé", "Échec", "Échec du transfert du micrologiciel vers le collecteur de données", "Accès au téléchargement:", "Vendor Serveur", "USB",
            "Périphérique USB introuvable", "Pas de fichier de mise à jour", "Mise à jour du micrologiciel DC1"
        };
        public string[] Lang_JP = new string[] {
            "ダウンロード中 ...", "D1Jにファイルを転送します", "ダウンロード状況 : ", "更新状況 : ", "D1J　FW　更新開始", "D1J　FW　ファイルをダウンロード",
            "D1J　FWを更新", "D1J FW : ", "完了", "失敗", "FWファイルをD1Jに送信できない", "Download Access:", "Vendor Server", "USB", "USB device not found",
            "The upgrade file not found","DC1 Firmware Update"
        };
        /// <summary>
        /// Index order shared by the alert arrays: 0 send failure, 1 update failure, 2 go to router
        /// connection, 3 update running, 4 go to collector connection, 5 choose an access mode, 6
        /// LED check hint, 7 upgrade done.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = new string[] {
            "Sending the firmware to the data collector failed.", "Firmware update failed.", "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
            "The data collector firmware update is running. The data collector will then restart and the LED light will turn red. This will take about 2 to 4 minutes.",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please choose first how you want to upload the data.",
            "Please check the LED light color on the Data collector. If the light turns green, it means that the upgrade process is complete.",
            "Data Collector upgrade is done."
        };
        public string[] Lang_CH_DisplayAlert = new string[] {
            "Sending the firmware to the data collector failed.", "Firmware update failed.", "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
            "The data collector firmware update is running. The data collector will then restart and the LED light will turn red. This will take about 2 to 4 minutes.",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please choose first how you want to upload the data.",
            "Please check the LED light color on the Data collector. If the light turns green, it means that the upgrade process is complete.",
            "Data Collector upgrade is done."
        };
        public string[] Lang_DE_DisplayAlert = new string[] {
            "Senden der Firmware an den Datenkollektor fehlgeschlagen.", "Aktualisierung der Firmware fehlgeschlagen.", "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Router weiter.",
            "Die Firmware-Aktualisierung des Datenkollektors läuft. Danach wird der Datenkollektor neu starten. Das dauert etwas 2 ~ 4 Minuten.",
            "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.", "Bitte wählen Sie zuerst aus, wie Sie die Daten hochladen wollen.",
            "Please check the LED light color on the Data collector. If the light turns green, it means that the upgrade process is complete.",
            "Data Collector upgrade is done."
        };
        public string[] Lang_FR_DisplayAlert = new string[] {
            "L'envoi du micrologiciel au collecteur de données a échoué.", "La mise à jour du micrologiciel du DC1 a échoué.", "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion au routeur.",
            "La mise à jour du micrologiciel du collecteur de données est en cours. Le DC1 redémarrera à l'issue. Cela prendra environ 2 ~ 4 minutes.",
            "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.", "Veuillez d'abord choisir le mode de chargement dú fichier",
            "Please check the LED light color on the Data collector. If the light turns green, it means that the upgrade process is complete.",
            "Data Collector upgrade is done."
        };
        public string[] Lang_JP_DisplayAlert = new string[] {
            "D1Jファイル転送失敗", "D1J　FW更新失敗", "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
            "The data collector firmware update is running. The data collector will then restart and the LED light will turn red. This will take about 2 to 4 minutes.",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please choose first how you want to upload the data.",
            "Please check the LED light color on the Data collector. If the light turns green, it means that the upgrade process is complete.",
            "Data Collector upgrade is done."
        };

        /// <summary>
        /// Replaced by each successful "get_version" reply. The initial instance has error 0, which
        /// matches none of the handled codes.
        /// </summary>
        USB_Download_Resp_Info download_resp = new USB_Download_Resp_Info();
        /// <summary>
        /// Replaced by each parsed "start_upgrade" reply.
        /// </summary>
        USB_Upgrade_Resp_Info upgrade_resp = new USB_Upgrade_Resp_Info();

        /// <summary>
        /// Holds the downloaded archive in memory; each server download replaces it with a new
        /// MemoryStream.
        /// </summary>
        private Stream Save_DC1_File = new MemoryStream();

        /// <summary>
        /// Picks the language arrays, fills the picker and applies the texts. InitializeComponent
        /// must run first because both switches write to controls declared in XAML.
        /// </summary>
        public DC1_DC1FWupdate()
        {
            InitializeComponent();
            switch (Global.LanguageSet)
            {
                case (int)Language_Type.Language_EN_Type:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;
                case (int)Language_Type.Language_CH_Type:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    break;
                case (int)Language_Type.Language_DE_Type:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    break;
                case (int)Language_Type.Language_FR_Type:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    break;
                case (int)Language_Type.Language_JP_Type:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    // Japanese also sets the title and two headings directly. Change_Language,
                    // called afterwards, writes Update_Part again from Lang_JP[6], and on Android
                    // writes Title again from Lang_JP[16].
                    Title = "D1J　FW更新";
                    DC1.Text = "D1J 情報";
                    Update_Part.Text = "D1J FW更新";
                    break;
                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;
            }

            // Adds the two access options in a fixed order, so SelectedIndex 0 means vendor server
            // and 1 means USB in both button handlers.
            switch (Global.LanguageSet)
            {
                case (int)Language_Type.Language_EN_Type:
                    Picker_File_Download_Access.Items.Add(Lang_EN[12]);
                    Picker_File_Download_Access.Items.Add(Lang_EN[13]);
                    break;
                case (int)Language_Type.Language_CH_Type:
                    Picker_File_Download_Access.Items.Add(Lang_CH[12]);
                    Picker_File_Download_Access.Items.Add(Lang_CH[13]);
                    break;
                case (int)Language_Type.Language_DE_Type:
                    Picker_File_Download_Access.Items.Add(Lang_DE[12]);
                    Picker_File_Download_Access.Items.Add(Lang_DE[13]);
                    break;
                case (int)Language_Type.Language_FR_Type:
                    Picker_File_Download_Access.Items.Add(Lang_FR[12]);
                    Picker_File_Download_Access.Items.Add(Lang_FR[13]);
                    break;
                case (int)Language_Type.Language_JP_Type:
                    Picker_File_Download_Access.Items.Add(Lang_JP[12]);
                    Picker_File_Download_Access.Items.Add(Lang_JP[13]);
                    break;
                default:
                    Picker_File_Download_Access.Items.Add(Lang_EN[12]);
                    Picker_File_Download_Access.Items.Add(Lang_EN[13]);
                    break;
            }
            // Must come after Lang_Output is filled, since Change_Language indexes into it.
            Change_Language();
        }

        /// <summary>
        /// Probes the device with a one-register Modbus read (function 0x03, unit 1, address 101).
        /// It returns 0 if the read completes without throwing and 1 otherwise; callers use it as a
        /// reachability check, and the value read is discarded.
        /// </summary>
        public async Task<int> test_inverter()
        {
            int ReadAddress = 101;
            int modbus_id = 1;

            try
            {
                Modbus modbus = new Modbus();
                modbus.RecieveAndCheckd((ushort)modbus_id, 0x03, (ushort)ReadAddress, 1);
                int value = modbus.bytetovalue(modbus.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }
        }

        /// <summary>
        /// Returns 0 when WiFi_Control_Center.Check_Internet returns 0, and 1 for any other result
        /// or an exception.
        /// </summary>
        public async Task<int> test_internet()
        {
            try
            {
                return await WiFi_Control_Center.Check_Internet() == 0 ? 0 : 1;
            }
            catch
            {
                return 1;
            }
        }

        /// <summary>
        /// Reads Length bytes from the current position, so the caller sets Position to 0 first.
        /// The stream is rewound afterwards so it can be read again.
        /// </summary>
        public byte[] StreamToBytes(Stream stream)
        {
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            stream.Seek(0, SeekOrigin.Begin);
            return bytes;
        }

        /// <summary>
        /// Posts the bytes as one multipart part to Global.DC1_IP with a 30-second timeout. It
        /// returns the response body, "-2" for a non-success status, or "-1" after showing the
        /// send-failure alert when the request throws.
        /// </summary>
        public async Task<string> Upload_File_Async(byte[] photoBytes, string filename)
        {
            string resp_str;

            try
            {
                HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                client.Timeout = TimeSpan.FromSeconds(30);

                var multiContent = new MultipartFormDataContent();

                var imageContent = new ByteArrayContent(photoBytes);

                imageContent.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data");
                // The part's Name carries the byte count as text; for example, a 1048576-byte
                // archive is sent with Name "1048576".
                imageContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                {
                    FileName = filename,
                    Name = photoBytes.Length.ToString(),
                };

                multiContent.Add(imageContent);

                var response = await client.PostAsync(Global.DC1_IP, multiContent);

                if (response.IsSuccessStatusCode)
                {
                    // The body is returned unchanged; the send handler only compares it with the
                    // sentinels.
                    resp_str = (await response.Content.ReadAsStringAsync()).ToString();
                }
                else
                {
                    resp_str = "-2";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("", Lang_Display[0], "OK");
                resp_str = "-1";
            }

            return resp_str;
        }


        /// <summary>
        /// Sends {"url":"inv_upgrade_set","request":req} with a 10-second timeout and returns the
        /// body, "-2" or "-1" like Upload_File_Async. The send handler passes "dc_runupgrade" and
        /// retries on either sentinel.
        /// </summary>
        async Task<string> PostRequest_UpdateRun(string req)
        {
            string respuesta;

            try
            {
                inv_upgrade_set_run inv_upgrade_set_data = new inv_upgrade_set_run();
                inv_upgrade_set_data.request = req;

                StringContent contentt = new StringContent(await Task.Run(() => JsonConvert.SerializeObject(inv_upgrade_set_data)), Encoding.UTF8, "application/json");

                var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                var response = await client.PostAsync(Global.DC1_IP, contentt);

                if (response.IsSuccessStatusCode)
                {
                    respuesta = await response.Content.ReadAsStringAsync();
                }
                else
                {
                    respuesta = "-2";
                }
            }

            catch (Exception ex)
            {
                // Each failed attempt shows this alert, so the three-attempt loop in the send
                // handler can show it up to three times.
                await DisplayAlert("", Lang_Display[1], "ok");
                respuesta = "-1";
            }
            return respuesta;
        }

        /// <summary>
        /// Compares the lengths of the EN, DE, FR and JP arrays pairwise, and shows an alert when
        /// any pair differs or the comparison throws.
        /// </summary>
        void Check_Language_Array()
        {
            try
            {
                if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length ||
                     Lang_FR.Length != Lang_JP.Length || Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length ||
                     Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length ||
                     Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
                {
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }

        /// <summary>
        /// Writes the chosen-language texts to labels and buttons. iOS gets an icon (the JP image
        /// for Japanese, the EN image for everything else), and Android gets the page title from
        /// index 16.
        /// </summary>
        public void Change_Language()
        {
            download_status_label.Text = Lang_Output[2];
            send_status_label.Text = Lang_Output[3];
            DC1_file_send.Text = Lang_Output[4];
            DC1_file_download.Text = Lang_Output[5];
            Update_Part.Text = Lang_Output[6];
            DC1_FW_label.Text = Lang_Output[7];
            Label_File_Download_Access.Text = Lang_Output[11];

            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                switch (Global.LanguageSet)
                {
                    case (int)Language_Type.Language_EN_Type:
                        Icon = "DC1_FW_Update_EN.png";
                        break;
                    case (int)Language_Type.Language_JP_Type:
                        Icon = "DC1_FW_Update_JP.png";
                        break;
                    default:
                        Icon = "DC1_FW_Update_EN.png";
                        break;
                }
            }
            else if (Xamarin.Forms.Device.RuntimePlatform == "Android")
            {
                Title = Lang_Output[16];
            }
        }

        /// <summary>
        /// Returns the first line of the version text file on the firmware server, or "" when the
        /// file is empty or any request fails.
        /// </summary>
        async Task<string> Get_DataCollector_FW_Version()
        {
            string FWVersion_txt_Path = "";
            string ret_str;

            FWVersion_txt_Path = "https://firmware.example/upgrade/DC1/version.txt";

            try
            {
                var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()) { Timeout = TimeSpan.FromSeconds(15) };

                HttpResponseMessage response = null;
                // EnsureSuccessStatusCode throws on a non-success status. So the loop always ends
                // in its first pass, either by break or into the catch, which yields "".
                for (int i = 0; i < 15; i++)
                {
                    response = await client.GetAsync(FWVersion_txt_Path);
                    response.EnsureSuccessStatusCode();
                    if (response.IsSuccessStatusCode == true)
                        break;
                    else
                    {
                        throw new Exception(response.IsSuccessStatusCode.ToString());
                    }
                }
                // A second request fetches the body as a stream, and only its first line is
                // returned.
                var responseStream = await client.GetStreamAsync(FWVersion_txt_Path);
                using (StreamReader reader = new StreamReader(responseStream))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        ret_str = line;
                        return ret_str;
                    }
                }

                return "";
            }
            catch (Exception fwex)
            {
                return "";
            }

        }


        /// <summary>
        /// Shows the device's firmware version and serial number read over Modbus; any failure
        /// leaves the labels as they were.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                // The send handler sets this flag while it waits for the device to reconnect, and
                // this early return keeps the page from issuing Modbus reads during that time.
                if (Global.RequestNetwork_Is_Working == true)
                {
                    return;
                }

                OnAppearing_count++;

                Modbus modbus = new Modbus();
                int ReadAddress = 130;

                modbus.RecieveAndCheckd(1, 0x03, (ushort)ReadAddress, 1);
                // Bytes 9 and 10 of the reply are printed as two-digit numbers; for example, bytes
                // 1 and 5 become "01.05".
                string Ver = modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
                DC1_FW_Version.Text = Ver;

                ReadAddress = 120;
                // Ten registers give 20 bytes, which the loop below reads starting at offset 9.
                modbus.RecieveAndCheckd(1, 0x03, (ushort)ReadAddress, 10);

                string str_SN = "";

                // Builds the serial text one character per byte, stopping at the first zero byte
                // or after 20 characters.
                for (int i = 0; i < 20; i++)
                {
                    if (modbus.recievedata[i + 9] == 0)
                        break;
                    str_SN += ASCII.Chr(modbus.recievedata[i + 9]).ToString();
                }

                DC1_Serial_Number_Val.Text = str_SN;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Server path: downloads the archive into ByteArray_DC1_File and appends the server's
        /// version text. USB path: asks the device for the version of the file on its USB stick.
        /// The inner catch marks the download as failed and re-enables the button.
        /// </summary>
        private async void Btn_DC1_file_download_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Nothing is fetched until an access mode is chosen.
                if (Picker_File_Download_Access.SelectedIndex < 0)
                {
                    await DisplayAlert("", Lang_Display[5], "OK");
                    return;
                }

                loading_download.IsRunning = true;

                try
                {
                    string strURL;

                    DC1_file_download.IsEnabled = false;
                    download_status.TextColor = Color.Chocolate;
                    // Status shows "downloading" in chocolate; the send status is reset to "---"
                    // because an earlier result no longer applies.
                    download_status.Text = Lang_Output[0];

                    send_status.Text = "---";
                    send_status.TextColor = Color.Blue;

                    if (Picker_File_Download_Access.SelectedIndex == 0)
                    {
                        // Without internet, the user is sent to the Wi-Fi popup with Scan_Target
                        // 4, and the code polls each second until the popup clears
                        // Is_Selecting_Device. The download is then attempted either way.
                        if (await test_internet() != 0)
                        {
                            await DisplayAlert("", Lang_Display[2], "ok");
                            WiFi_Control_Center.Scan_Target = 4;
                            await Navigation.PushPopupAsync(new WiFi_Control_Center());

                            while (WiFi_Control_Center.Is_Selecting_Device)
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1));
                            }
                        }

                        strURL = "https://firmware.example/upgrade/other/dc.tar.gz";

                        HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                        client.Timeout = TimeSpan.FromSeconds(15);

                        HttpResponseMessage response = null;
                        // EnsureSuccessStatusCode throws on failure, so the first unsuccessful
                        // response goes straight to the catch below instead of trying again.
                        for (int i = 0; i < 3; i++)
                        {
                            response = await client.GetAsync(strURL);
                            response.EnsureSuccessStatusCode();
                            if (response.IsSuccessStatusCode == true)
                                break;
                            else if (i == 2)
                            {
                                throw new Exception(response.IsSuccessStatusCode.ToString());
                            }
                        }

                        // The archive is requested again as a stream, copied into memory, rewound
                        // and turned into the byte array that the send handler uploads.
                        httpResponseFile = await client.GetStreamAsync(strURL);

                        Save_DC1_File = new MemoryStream();
                        httpResponseFile.CopyTo(Save_DC1_File);
                        Save_DC1_File.Position = 0;
                        ByteArray_DC1_File = StreamToBytes(Save_DC1_File);

                        loading_download.IsRunning = false;
                        download_status.Text = Lang_Output[8];
                        download_status.TextColor = Color.Green;

                        // The version text is fetched after the archive. If that fetch fails, the
                        // status reads "Finished: " with nothing after it.
                        var fw_ver = await Get_DataCollector_FW_Version();
                        download_status.Text += ": " + fw_ver;
                        DC1_file_download.IsEnabled = true;

                        // The send button is shown and enabled here, after ByteArray_DC1_File has
                        // been filled.
                        DC1_file_send.IsVisible = true;
                        DC1_file_send.IsEnabled = true;

                        strURL = null;
                        client = null;
                    }
                    else
                    {
                        string usb_ret_str = "";
                        // "-1" and "-2" are the sentinels from PostRequest_USB_Upgrade for an
                        // exception and for a non-success status.
                        usb_ret_str = await PostRequest_USB_Upgrade("get_version");

                        if (usb_ret_str == "-1" || usb_ret_str == "-2")
                        {
                            download_status.TextColor = Color.Red;
                            download_status.Text = Lang_Output[9];
                            loading_send.IsRunning = false;

                            // If the device no longer answers Modbus, the user is sent to
                            // reconnect to it (Scan_Target 2), and the code polls once a second
                            // until the popup finishes.
                            if (await test_inverter() != 0)
                            {
                                await DisplayAlert("", Lang_Display[4], "ok");
                                WiFi_Control_Center.Scan_Target = 2;
                                await Navigation.PushPopupAsync(new WiFi_Control_Center());

                                while (WiFi_Control_Center.Is_Selecting_Device)
                                {
                                    await Task.Delay(TimeSpan.FromSeconds(1));
                                }
                            }
                        }
                        else
                        {
                            // An error value other than 1, 2 or 3 leaves the status text and the
                            // send button as they were.
                            download_resp = JsonConvert.DeserializeObject<USB_Download_Resp_Info>(usb_ret_str);

                            if (download_resp.error == 3)
                            {
                                download_status.Text = Lang_Output[8];
                                download_status.TextColor = Color.Green;
                                download_status.Text += ": " + download_resp.version;
                                DC1_file_send.IsEnabled = true;
                            }
                            else if (download_resp.error == 1)
                            {
                                download_status.TextColor = Color.Red;
                                download_status.Text = Lang_Output[14];
                                DC1_file_send.IsEnabled = false;
                            }
                            else if (download_resp.error == 2)
                            {
                                download_status.TextColor = Color.Red;
                                download_status.Text = Lang_Output[15];
                                DC1_file_send.IsEnabled = false;
                            }
                        }
                        loading_download.IsRunning = false;
                        DC1_file_download.IsEnabled = true;
                    }
                }
                catch
                {
                    // Any exception in the download steps, including a failed status check, ends
                    // here with the status turned red.
                    loading_download.IsRunning = false;
                    download_status.TextColor = Color.Red;
                    download_status.Text = Lang_Output[9];
                    DC1_file_download.IsEnabled = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends {"url":"app_usb_upgrade_dc1","request":req} with a 10-second timeout. It returns
        /// the body, "-2" for a non-success status, or "-1" after an alert when the call throws.
        /// </summary>
        async Task<string> PostRequest_USB_Upgrade(string req)
        {
            string respuesta;

            try
            {
                dc1_usb_upgrade dc1_usb_upgrade = new dc1_usb_upgrade();
                dc1_usb_upgrade.request = req;

                StringContent contentt = new StringContent(await Task.Run(() => JsonConvert.SerializeObject(dc1_usb_upgrade)), Encoding.UTF8, "application/json");

                var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                var response = await client.PostAsync(Global.DC1_IP, contentt);

                if (response.IsSuccessStatusCode)
                {
                    respuesta = await response.Content.ReadAsStringAsync();
                }
                else
                {
                    respuesta = "-2";
                }
            }

            catch (Exception ex)
            {
                await DisplayAlert("", Lang_Display[1], "ok");
                respuesta = "-1";
            }
            return respuesta;
        }

        /// <summary>
        /// Installs the firmware in one of two ways. Server path: uploads the downloaded archive
        /// and asks the device to run the upgrade. USB path: starts the upgrade from the stick.
        /// Either way it then waits for the device to restart and reconnects if needed.
        /// </summary>
        private async void Btn_DC1_file_send_Clicked(object sender, EventArgs e)
        {
            DC1_file_send.IsEnabled = false;

            if (Picker_File_Download_Access.SelectedIndex < 0)
            {
                DC1_file_send.IsEnabled = true;
                await DisplayAlert("", Lang_Display[5], "OK");
                return;
            }

            loading_send.IsRunning = true;
            try
            {
                // If the device does not answer, the user reconnects through the popup
                // (Scan_Target 1) before anything is sent.
                if (await test_inverter() != 0)
                {
                    await DisplayAlert("", Lang_Display[4], "ok");
                    loading_send.IsRunning = false;
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());

                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }

                // Read after the reachability check, so it is the SSID in use once any
                // reconnection above has finished.
                WiFi_Control_Center.Target_DC1_SSID = WiFi_Control_Center.Get_Current_Connected_SSID(1);

                try
                {
                    // Records which reconnection window (1 for 150–160 s, 2 for 180–190 s) has
                    // already run a reconnection wait, so each window triggers it at most once.
                    int First_Time = 0;

                    int Upgrade_time_seconds = 0;

                    send_status.TextColor = Color.Chocolate;
                    send_status.Text = Lang_Output[1];

                    if (Picker_File_Download_Access.SelectedIndex == 0)
                    {
                        int retry_count = 0;
                        // Three attempts: retry_count goes 0, 1, 2, and a failure at 2 throws. The
                        // inner catch turns that into a red send status.
                        while (retry_count < 3) //3 retries image transfer
                        {
                            var ret_str = await Upload_File_Async(ByteArray_DC1_File, "dc.tar.gz");

                            if (ret_str == "-1" || ret_str == "-2")
                            {
                                if (retry_count == 2)
                                {
                                    throw new Exception(Lang_Output[10]);
                                }
                                retry_count++;

                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }

                        retry_count = 0;
                        // Same three-attempt pattern for the "dc_runupgrade" request. Any reply
                        // other than a sentinel counts as accepted; it is not parsed.
                        while (retry_count < 3) //3 retries image integrite check
                        {
                            string Check_Image_ret = await PostRequest_UpdateRun("dc_runupgrade");

                            if (Check_Image_ret == "-1" || Check_Image_ret == "-2")
                            {
                                if (retry_count == 2)
                                {
                                    throw new Exception(Lang_Display[1]);
                                }
                                retry_count++;
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }

                    }
                    else
                    {
                        string upgrade_ret_str = "";
                        // On a sentinel, the failure is shown on the download status and the user
                        // may be sent to reconnect. The handler then returns without starting the
                        // wait loop.
                        upgrade_ret_str = await PostRequest_USB_Upgrade("start_upgrade");

                        if (upgrade_ret_str == "-1" || upgrade_ret_str == "-2")
                        {
                            download_status.TextColor = Color.Red;
                            download_status.Text = Lang_Output[9];
                            loading_send.IsRunning = false;

                            if (await test_inverter() != 0)
                            {
                                await DisplayAlert("", Lang_Display[4], "ok");
                                WiFi_Control_Center.Scan_Target = 1;
                                await Navigation.PushPopupAsync(new WiFi_Control_Center());

                                while (WiFi_Control_Center.Is_Selecting_Device)
                                {
                                    await Task.Delay(TimeSpan.FromSeconds(1));
                                }
                            }

                            return;
                        }

                        upgrade_resp = JsonConvert.DeserializeObject<USB_Upgrade_Resp_Info>(upgrade_ret_str);
                        // Any Action other than 1 stops here, with the button re-enabled and the
                        // spinner stopped.
                        if (upgrade_resp.Action != 1)
                        {
                            DC1_file_send.IsEnabled = true;
                            loading_send.IsRunning = false;
                            return;
                        }
                    }

                    send_status.TextColor = Color.Blue;
                    send_status.Text = Lang_Display[3];

                    // From here the device is restarting, and the loop checks the elapsed time
                    // once per second.
                    DateTime Start_time = DateTime.Now;

                    while (true)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                        DateTime End_time = DateTime.Now;
                        // Elapsed seconds are built from Minutes and Seconds; for example, 2 min
                        // 35 s gives 155, inside the first window. The loop ends by 210 s, so the
                        // hours part never matters.
                        Upgrade_time_seconds = (End_time - Start_time).Minutes * 60 + (End_time - Start_time).Seconds;

                        // If the device is silent in this window, the flag blocks OnAppearing
                        // while Wait_For_DC1_Connection runs. The flag is then cleared and
                        // First_Time set so the same window does not repeat.
                        if (Upgrade_time_seconds >= 150 && Upgrade_time_seconds <= 160)
                        {
                            if (First_Time != 1)
                            {
                                if (await test_inverter() != 0)
                                {
                                    Global.RequestNetwork_Is_Working = true;
                                    WiFi_Control_Center Wifi = new WiFi_Control_Center();
                                    await Wifi.Wait_For_DC1_Connection();
                                    Global.RequestNetwork_Is_Working = false;
                                    First_Time = 1;
                                }
                            }
                        }
                        else if (Upgrade_time_seconds >= 180 && Upgrade_time_seconds <= 190)
                        {
                            if (First_Time != 2)
                            {
                                if (await test_inverter() != 0)
                                {
                                    Global.RequestNetwork_Is_Working = true;
                                    WiFi_Control_Center Wifi = new WiFi_Control_Center();
                                    await Wifi.Wait_For_DC1_Connection();
                                    Global.RequestNetwork_Is_Working = false;
                                    First_Time = 2;
                                }
                            }
                        }

                        // From 120 s onward, each pass ends the wait as soon as the device answers
                        // Modbus; at 210 s the wait ends regardless.
                        if (Upgrade_time_seconds >= 120)
                        {
                            if (await test_inverter() == 0)
                            {
                                break;
                            }
                        }
                        if (Upgrade_time_seconds >= 210)
                        {
                            break;
                        }
                    }

                    // Reported as done whether the device answered or the 210-second limit was
                    // reached.
                    send_status.TextColor = Color.Green;
                    send_status.Text = Lang_Display[7];

                    // A device still silent at this point triggers Connect_To_DC1, with
                    // OnAppearing blocked meanwhile.
                    if (await test_inverter() != 0)
                    {
                        Global.RequestNetwork_Is_Working = true;
                        WiFi_Control_Center wifi = new WiFi_Control_Center();
                        await wifi.Connect_To_DC1();
                        Global.RequestNetwork_Is_Working = false;
                    }

                    DC1_file_send.IsEnabled = true;
                    loading_send.IsRunning = false;
                    // Calling OnAppearing directly rereads the version and serial number, so the
                    // new firmware version is displayed.
                    OnAppearing();
                }
                catch (Exception Send_ex)
                {
                    // The send status keeps its current text and only turns red; the exception
                    // message is not shown.
                    loading_send.IsRunning = false;
                    send_status.TextColor = Color.Red;
                    DC1_file_send.IsEnabled = true;
                }
            }
            catch
            {
                DC1_file_send.IsEnabled = true;
                loading_send.IsRunning = false;
            }

            DC1_file_send.IsEnabled = true;
        }

        /// <summary>
        /// Changing the access mode clears both status texts, since a result from the other mode no
        /// longer applies.
        /// </summary>
        private void Picker_File_Download_Access_SelectedIndexChanged(object sender, EventArgs e)
        {
            download_status.Text = "---";
            download_status.TextColor = Color.Blue;
            send_status.Text = "---";
            send_status.TextColor = Color.Blue;
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so it does not leave the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
