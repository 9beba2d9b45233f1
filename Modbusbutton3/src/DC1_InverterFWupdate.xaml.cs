/*
 * A Xamarin.Forms page for inverter firmware updates, built around a table of inverter rows whose
 * controls are found by a name prefix plus a row number. The constructor picks one language set
 * into Lang_Output and Lang_Display, and Change_Language writes those strings onto named controls.
 * Ticking a row's checkbox reads five firmware-version registers over Modbus for that row's
 * inverter and shows or hides one version row per register. The hex helpers read text records in
 * the Intel HEX layout: JudgeCheckSum validates a line, GetHexData pulls its data bytes,
 * GetStopPatLine finds the record where a metadata block starts, and GetHexInfo reads that block's
 * fields. The fields are read backward from a fixed byte pattern.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Plugin.Settings;

namespace Modbusbutton3
{
    public partial class DC1_InverterFWupdate : ContentPage
    {
        /// <summary>
        /// Every language array is read by position, so all five must keep the same order.
        /// Change_Language reads indices 6, 7, 9 and 17 to 24.
        /// </summary>
        public string[] Lang_EN = new string[] { "Upgrading Inverter ID",
                                                 "Inverter firmware is Updating ..." ,
                                                 "Downloading ...",
                                                 "Inverter firmware update failed",
                                                 "Sending firmware to inverter failed",
                                                 "Reading inverter information failed",
                                                 "Download Status : " ,
                                                 "Update Status : " ,
                                                 "Do you want to download this file?" ,
                                                 "Firmware Type : ",
                                                 "STANDBY",
                                                 "Failed",
                                                 "Success",
                                                 "Finished",
                                                 "Burning ID : ",
                                                 "Yes",
                                                 "No",
                                                 "Inverter Info",
                                                 "Inverter FW Update",
                                                 "Get current Firmware versions",
                                                 "Update single inverter",
                                                 "Same Model Update",
                                                 "Update Status" ,
                                                 "Firmware Version : ",
                                                 "Inverter FW Upgrade"
                                                  };
        /// <summary>
        /// Chosen when Global.LanguageSet is 1; its entries are read by the same indices as
        /// Lang_EN.
        /// </summary>
        public string[] Lang_CH = new string[] { "Upgrading Inverter ID",
                                                 "Inverter is Updating",
                                                 "Downloading ...",
                                                 "Inverter update failed",
                                                 "Sending inverter update file failed",
                                                 "Reading inverter information failed",
                                                 "Download Status : " ,
                                                 "Update Status : " ,
                                                 "Do you want to download this file?" ,
                                                 "Firmware Type : ",
                                                 "STANDBY",
                                                 "Failed",
                                                 "Success",
                                                 "Finished" ,
                                                 "Burning ID : ",
                                                 "Yes",
                                                 "No",
                                                 "Inverter Info",
                                                 "Inverter FW Update",
                                                 "Get current Firmware versions",
                                                 "Update single inverter",
                                                 "Same Model Update",
                                                 "Update Status" ,
                                                 "Firmware Version : ",
                                                 "Inverter FW Upgrade"
                                                  };
        /// <summary>
        /// Chosen when Global.LanguageSet is 2; its entries are read by the same indices as
        /// Lang_EN.
        /// </summary>
        public string[] Lang_DE = new string[] { "Aktualisiere Wechselrichter-ID …",
                                                 "Wechselrichter-Firmware wird aktualisiert …" ,
                                                 "Download läuft ...",
                                                 "Aktualisierung der Wechselrichter-Firmware fehlgeschlagen",
                                                 "Senden der Firmware an den Wechselrichter fehlgeschlagen",
                                                 "Lesen der Wechselrichter-Informationen fehlgeschlagen",
                                                 "Status des Downloads : " ,
                                                 "Status der Aktualisierung : " ,
                                                 "Möchten Sie die Datei herunterladen?",
                                                 "Firmware-Version : ",
                                                 "STANDBY",
                                                 "Fehlgeschlagen",
                                                 "Erfolgreich",
                                                 "Abgeschlossen",
                                                 "Speichere ID : ",
                                                 "Ja",
                                                 "Nein",
                                                 "Informationen zum Wechselrichter",
                                                 "Aktualisierung der Wechselrichter-Firmware",
                                                 "Aktuelle Firmware-Versionen auslesen",
                                                 "Einzelnen Wechselrichter aktualisieren",
                                                 "Same Model Update",
                                                 "Status der Aktualisierung",
                                                 "Firmware Version : ",
                                                 "Aktualisierung der Wechselrichter-Firmware"
                                                  };
        /// <summary>
        /// Chosen when Global.LanguageSet is 3; its entries are read by the same indices as
        /// Lang_EN.
        /// </summary>
        public string[] Lang_FR = new string[] { "Mise à jour de l'ID de l'onduleur ....",
                                                 "L'onduleur est en cours de mise à jour",
                                                 "Télécharger en cours d'exécution ....",
                                                 "Échec de la mise à jour du micrologiciel de l'onduleur",
                                                 "Echec de l'envoi du fichier à déstination de l'onduleur",
                                                 "La lecture des informations de l'onduleur a échoué",
                                                 "État du téléchargement : " ,
                                                 "Statut de la mise à jour : " ,
                                                 "Souhaitez-vous télécharger le fichier ?" ,
                                                 "Type de composant logiciel : ",
                                                 "EN VEILLE",
                                                 "Échec",
                                                 "Réussi",
                                                 "Terminé",
                                                 "Enregistrer de l'ID : ",
                                                 "Oui",
                                                 "Non",
                                                 "Informations relatives aux onduleurs",
                                                 "Mise à jour du micrologiciel de(s) onduleur(s)",
                                                 "Obtenir la liste  des composants logiciels actuels",
                                                 "Mise à jour d'un seul onduleur",
                                                 "Same Model Update",
                                                 "État de la mise à jour" ,
                                                 "Firmware Version : ",
                                                 "Mise à jour du micrologiciel de(s) onduleur(s)"
                                                  };
        /// <summary>
        /// Chosen when Global.LanguageSet is 4; its entries are read by the same indices as
        /// Lang_EN.
        /// </summary>
        public string[] Lang_JP = new string[] { "更新パワコンID",
                                                 "パワコン更新中" ,
                                                 "ダウンロード中...",
                                                 "パワコン更新失敗。",
                                                 "パワコン更新資料伝送失敗。",
                                                 "パワコン読み取り失敗。",
                                                 "ダウンロード状況 : " ,
                                                 "更新状況 : " ,
                                                 "このファイルをダウンロードしますか?" ,
                                                 "ファームウエアー（FW)名",
                                                 "待機",
                                                 "失敗",
                                                 "成功",
                                                 "完成",
                                                 "燒錄 ID : ",
                                                 "はい",
                                                 "いいえ",
                                                 "パワコン情報",
                                                 "パワコン　FW更新",
                                                 "FWリストを取りました",
                                                 "一つのパワコンを更新",
                                                 "Same Model Update",
                                                 "状態更新" ,
                                                 "バージョン : ",
                                                 "パワコン FW更新"
                                                  };

        /////-----Display-----
        public string[] Lang_EN_DisplayAlert = new string[] { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
                                                              "Sending update information failed.",
                                                              "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
                                                              "Please connect the inverters to the data collector. If the commission is done, check the connectivity between the inverters and the data collector"
                                                             };
        /// <summary>
        /// The DisplayAlert sets also line up by index across languages; the constructor copies one
        /// of them into Lang_Display.
        /// </summary>
        public string[] Lang_CH_DisplayAlert = new string[] { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
                                                              "Sending update information failed.",
                                                              "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
                                                              "Please connect the inverters to the data collector. If the commission is done, check the connectivity between the inverters and the data collector"
                                                             };
        public string[] Lang_DE_DisplayAlert = new string[] { "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.",
                                                              "Senden der Aktualisierungsinformationen fehlgeschlagen.",
                                                              "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Router weiter.",
                                                              "Please connect the inverters to the data collector. If the commission is done, check the connectivity between the inverters and the data collector"
                                                             };
        public string[] Lang_FR_DisplayAlert = new string[] { "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.",
                                                              "L'envoi des informations de mise à jour a échoué.",
                                                              "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion au routeur.",
                                                              "Please connect the inverters to the data collector. If the commission is done, check the connectivity between the inverters and the data collector"
                                                             };
        public string[] Lang_JP_DisplayAlert = new string[] { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
                                                              "更新情報の送信に失敗しました。",
                                                              "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
                                                              "Please connect the inverters to the data collector. If the commission is done, check the connectivity between the inverters and the data collector"
                                                             };


        /// <summary>
        /// Instances of the model types created once with the page; the shown methods do not read
        /// them.
        /// </summary>
        private Status_Info no_status_data = new Status_Info();                         // initialize
        private Status_Info update_status_data = new Status_Info();
        private Inverter_Info no_inv_data = new Inverter_Info();
        private Model_Info no_model_data = new Model_Info();

        //-----For Page Display-----
        string stack = "stack";
        /// <summary>
        /// Name prefixes for per-row controls: a row number is appended before FindByName, so
        /// checkbox with row 3 finds "checkbox3" and invid with row 3 finds "ID_val3".
        /// </summary>
        string checkbox = "checkbox";
        string invid = "ID_val";
        string invsn = "SN_val";
        string stack_label = "Stack_Label";
        string label = "Label";
        string stack_ver = "stack_ver";

        //-----For Page Display-----
        string stack_update = "update_label";
        /// <summary>
        /// Name prefix for the update-status controls, used in the same way as the row prefixes
        /// above.
        /// </summary>
        string update_status = "update_status";

        //-----Asynchronous-----
        bool reapeatask = true;

        //-----
        List<int> id_list = new List<int>();
        /// <summary>
        /// Read by Selected_Model_Name as ascending upper bounds on checkbox numbers, one per entry
        /// of model_list at the same index.
        /// </summary>
        List<int> Model_CheckBox_Index_List = new List<int>();
        /// <summary>
        /// Parallel to Model_CheckBox_Index_List: model_list[i] is the name returned for a checkbox
        /// number at or below Model_CheckBox_Index_List[i].
        /// </summary>
        List<string> model_list = new List<string>();
        List<int> model_type_list = new List<int>();
        List<string> modelall_list = new List<string>();


        List<string> sn_list = new List<string>();
        List<string> Set_ID_List = new List<string>();
        /// <summary>
        /// In-memory streams created empty with the page.
        /// </summary>
        Stream Save_File = new MemoryStream();
        Stream Save_DC1_File = new MemoryStream();



        /// <summary>
        /// A fixed 10000-slot array; none of the methods shown here fill it.
        /// </summary>
        SortedHex[] sortHex = new SortedHex[10000];
        Inverter_Info inv_data = new Inverter_Info();

        /// <summary>
        /// Filled once in the constructor from one language's arrays; every text the page shows is
        /// taken from these two arrays by index.
        /// </summary>
        string[] Lang_Output;
        string[] Lang_Display;
        ushort id;
        /// <summary>
        /// countcheck is one past the highest row number, because the checkbox loops run i from 1
        /// while i &lt; countcheck.
        /// </summary>
        int countcheck, inv_id_burn_now, SortHexLen, HexSortLen;
        bool Is_OnAppearing, Is_Running_GetTypeInfo;
        Model_Info model_data;
        string model_temp;
        byte[] ByteArrayFile;
        HexInfo myHexInfo;
        Stream httpResponseFile;

        /// <summary>
        /// Sets the global update flags, copies the selected language set, then labels the
        /// controls.
        /// </summary>
        public DC1_InverterFWupdate()
        {
            // Must come first: it creates the named XAML controls that Change_Language writes to.
            InitializeComponent();
            Global.updateflag = true;               //Global(全域變數 Device.cs)，是否繼續更新韌體
            Global.nowpage = 20;                    //Global(全域變數 Device.cs)，運作中的page(DC1_InverterFWupdate)

            // Values 0 to 4 select EN, CH, DE, FR and JP in that order.
            switch (Global.LanguageSet)
            {
                case 0:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;
                case 1:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    break;
                case 2:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    break;
                case 3:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    break;
                case 4:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    break;
                // Any other value, such as 7 or a negative number, falls back to English.
                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;
            }
            // Runs after Lang_Output is filled, since every label text comes from it.
            Change_Language();
        }

        /// <summary>
        /// Writes the selected strings onto the named controls and sets the page icon or title for
        /// the platform.
        /// </summary>
        public void Change_Language()
        {
            //-----Page1-----
            this.download_status_label.Text = Lang_Output[6];
            this.update_status_label.Text = Lang_Output[7];
            this.Type_picker_label.Text = Lang_Output[9];

            this.Inverter.Text = Lang_Output[17];

            //-----Page2-----
            this.Update_part.Text = Lang_Output[18];
            this.Download_invfw.Text = Lang_Output[19];
            this.Inv_fw_update.Text = Lang_Output[20];
            this.Button_Multi_Upgrade.Text = Lang_Output[21];
            // This second write to update_status_label replaces index 7, so the label ends with
            // entry 22, "Update Status" in English.
            this.update_status_label.Text = Lang_Output[22];
            this.Firmware_Version.Text = Lang_Output[23];

            // On iOS the tab shows an image. Only an English and a Japanese image are chosen here,
            // so DE, FR and CH use the English one.
            if (Device.RuntimePlatform == Device.iOS)
            {
                switch (Global.LanguageSet)
                {
                    case 0:
                        this.Icon = "Inverter_FW_Update_EN.png";
                        break;
                    case 4:
                        this.Icon = "Inverter_FW_Update_JP.png";
                        break;
                    default:
                        this.Icon = "Inverter_FW_Update_EN.png";
                        break;
                }
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                // On Android the page title carries the text instead of an icon image.
                this.Title = Lang_Output[24];
            }

        }

        /// <summary>
        /// Compares the lengths of the EN, DE, FR and JP sets and their DisplayAlert sets, and
        /// shows an alert when they differ or the check throws.
        /// </summary>
        private void Check_Language_Array()
        {
            try
            {
                // Lang_CH and Lang_CH_DisplayAlert are not part of this comparison.
                if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length
                  || Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length || Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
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
        /// Runs when a row checkbox changes: it keeps the single selection and shows the firmware
        /// versions of the first checked row's inverter.
        /// </summary>
        private void checkbox1_chenged(object sender, EventArgs e)
        {
            try
            {
                //Page1
                //將checkbox全部取消
                for (int i = 1; i < countcheck; i++)
                {
                    // With checkbox1 ticked, every other row from 1 to countcheck - 1 is unticked,
                    // leaving row 1 as the only selection.
                    if (checkbox1.IsChecked)
                    {
                        // FindByName returns null for a missing row name; the cb.IsChecked write
                        // would then throw, and the catch ends the handler.
                        Xamarin.Forms.CheckBox cb = Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.CheckBox>(this, checkbox + i.ToString());
                        if (cb != checkbox1)
                        {
                            cb.IsChecked = false;
                        }
                    }
                }
                // One Modbus object serves all five reads below; each read refills its recievedata
                // buffer.
                Modbus modbus = new Modbus();
                // Rows are scanned in order. An unchecked row hides the version rows and disables
                // Download, and the first checked row undoes that and stops the loop. If no row is
                // checked, everything stays hidden.
                for (int i = 1; i < countcheck; i++)
                {

                    // This search runs inside the StackStart container, while the row ID label is
                    // looked up on the whole page.
                    if (Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.CheckBox>(StackStart, checkbox + i.ToString()).IsChecked)
                    {
                        ((Xamarin.Forms.VisualElement)this.FindByName("Download_invfw")).IsEnabled = true;    //Download button status
                        // The ID comes from the ID_val label of the same row, and the ushort cast
                        // keeps its low 16 bits. A non-numeric label throws, and the catch ends
                        // the handler.
                        id = (ushort)int.Parse(Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.Label>(this, invid + i.ToString()).Text);

                        // Each read passes the row's id, 3, one register number from 10123 to
                        // 10127 and 1. The shown version string is built from reply bytes 9 and
                        // 10.
                        modbus.RecieveAndCheckd(id, 3, 10123, 1);
                        string comm_tmp = "";
                        // Each byte is padded to two digits and joined with a dot, so bytes 1 and
                        // 5 give "01.05". A byte of 255 formats as "255", which gives "255.255".
                        comm_tmp = modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
                        // A reply of 255 in both bytes hides that version row rather than showing
                        // "255.255".
                        if (String.Compare(comm_tmp, "255.255") != 0)
                        {
                            ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver1")).IsVisible = true;
                            COMM_Val.Text = comm_tmp;
                        }
                        else
                        {
                            ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver1")).IsVisible = false;
                        }

                        modbus.RecieveAndCheckd(id, 3, 10124, 1);
                        string dsp_tmp = "";
                        dsp_tmp = modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
                        if (String.Compare(dsp_tmp, "255.255") != 0)
                        {
                            ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver2")).IsVisible = true;
                            DSP_Val.Text = dsp_tmp;
                        }
                        else
                        {
                            ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver2")).IsVisible = false;
                        }
                        modbus.RecieveAndCheckd(id, 3, 10125, 1);
                        string red_tmp = "";
                        red_tmp = modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
                        if (String.Compare(red_tmp, "255.255") != 0)
                        {
                            ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver3")).IsVisible = true;
                            RED_Val.Text = red_tmp;
                        }
                        else
                        {
                            ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver3")).IsVisible = false;
                        }

                        modbus.RecieveAndCheckd(id, 3, 10126, 1);
                        string arc_tmp = "";
                        arc_tmp = modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
                        if (String.Compare(arc_tmp, "255.255") != 0)
                        {
                            ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver4")).IsVisible = true;
                            ARC_Val.Text = arc_tmp;
                        }
                        else
                        {
                            ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver4")).IsVisible = false;
                        }

                        modbus.RecieveAndCheckd(id, 3, 10127, 1);
                        string cs_tmp = "";
                        cs_tmp = modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
                        if (String.Compare(cs_tmp, "255.255") != 0)
                        {
                            ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver5")).IsVisible = true;
                            CS_Val.Text = cs_tmp;
                        }
                        else
                        {
                            ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver5")).IsVisible = false;
                        }
                        // Only the first checked row is read; later rows are not visited.
                        break;
                    }
                    else
                    {
                        ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver1")).IsVisible = false;
                        ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver2")).IsVisible = false;
                        ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver3")).IsVisible = false;
                        ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver4")).IsVisible = false;
                        ((Xamarin.Forms.VisualElement)this.FindByName("stack_ver5")).IsVisible = false;
                        ((Xamarin.Forms.VisualElement)this.FindByName("Download_invfw")).IsEnabled = false;    //Download button status
                    }
                }
            }
            catch
            {
                // Any failure in the lookups, the ID parse or a Modbus read ends here.
                Version_Read_Failed();
            }
        }

        //-----Hex file handling-----
        public byte[] StreamToBytes(Stream stream)
        {
            // The buffer is sized from stream.Length, so the stream must support Length. A single
            // Read call fills it.
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            // Rewinding to the start lets the same stream be read again after the bytes are taken.
            stream.Seek(0L, SeekOrigin.Begin);
            return buffer;
        }

        /// <summary>
        /// Validates one record line in the Intel HEX layout: ':' at index 0, then hex pairs whose
        /// total, checksum byte included, must be 0 modulo 256. It returns 999 on a match and -1
        /// otherwise.
        /// </summary>
        public int JudgeCheckSum(char[] data)
        {
            int[] values = new int[256];
            int sum = 0;
            int count = 0;

            // Every pair from index 1 is decoded, including the trailing checksum pair. values has
            // 256 slots, so the line may hold at most 255 pairs.
            for (int pos = 1; pos < data.Length; pos += 2)
            {
                values[count] = HexToInt(data, pos, 2);
                count++;
            }
            // Worked example: ":0300300002337A1E" has byte sum 0xE2, plus the checksum 0x1E,
            // giving 0x100.
            for (int i = 0; i < count; i++)
            {
                sum += values[i];
            }
            // For the example, 0x100 & 255 is 0, 255 - 0 + 1 is 256, and the mask below turns that
            // into 0.
            sum = 255 - (sum & 255) + 1;
            sum &= 255;

            // values[count] is one slot past the last decoded pair and still holds 0, so a valid
            // line matches when the result is 0.
            if (sum == values[count])
            {
                return 999;
            }
            return -1;
        }

        /// <summary>
        /// Reads size hex characters starting at pos, most significant first. For example, "1F"
        /// gives 1*16 + 15 = 31.
        /// </summary>
        private int HexToInt(char[] hex, int pos, int size)
        {
            int value = 0;
            int digit = 0;
            int weight = 1;

            // Works from the rightmost character leftward, multiplying the weight by 16 at each
            // step.
            for (int i = size - 1; i >= 0; i--)
            {
                char ch = hex[pos + i];
                // A character outside 0-9, A-F and a-f keeps the digit value of the character to
                // its right, or 0 when it is the rightmost.
                if (ch >= '0' && ch <= '9')
                {
                    digit = ch - '0';
                }
                else if (ch >= 'A' && ch <= 'F')
                {
                    digit = ch - 'A' + 10;
                }
                else if (ch >= 'a' && ch <= 'f')
                {
                    digit = ch - 'a' + 10;
                }
                value += digit * weight;
                weight *= 16;
            }
            return value;
        }

        /// <summary>
        /// The string overload used by GetHexInfo on two- to eight-character hex strings.
        /// </summary>
        private int HexToInt(string strhex, int pos, int size)
        {
            return HexToInt(strhex.ToCharArray(), pos, size);
        }

        /// <summary>
        /// Copies the data bytes of one record line into des.data and returns des. It does not set
        /// dataLen.
        /// </summary>
        public HexStruct GetHexData(HexStruct des, char[] hexline)
        {
            int index = 0;
            // A fixed 128-byte buffer, so the record's byte count must be 128 or less.
            des.data = new byte[128];
            // The byte count is the pair at index 1; doubled, it becomes the number of data
            // characters. A count of 0x10 gives 32 characters.
            int length = 2 * HexToInt(hexline, 1, 2);

            // Data starts at index 9, after ':', two count characters, four address characters and
            // two type characters.
            for (int pos = 9; pos < length + 9; pos += 2)
            {
                des.data[index] = (byte)HexToInt(hexline, pos, 2);
                index++;
            }
            return des;
        }

        /// <summary>
        /// Reads the metadata block from records n to n + 4, using the same window GetStopPatLine
        /// checks for. Fields are taken backward from the byte just before the 63 C1 F8 0F F0 07 FE
        /// pattern. It always returns false; the values come back through Info.
        /// </summary>
        public bool GetHexInfo(out HexInfo Info, int n, List<HexStruct> st)
        {
            int index = 0;
            string[] hex_bytes = new string[200];
            Info = default(HexInfo);
            Info.SV = new string[2];
            Info.HV = new string[2];
            Info.Meta = new int[2];
            // The same byte sequence that GetStopPatLine searches for in decimal, from 99 to 254.
            string[] stop_pattern = new string[] { "63", "C1", "F8", "0F", "F0", "07", "FE" };
            int count = 0;

            // st must hold at least n + 5 records, and their combined dataLen must fit the 200
            // slots of hex_bytes.
            for (int line = 0; line < 5; line++)
            {
                for (int i = 0; i < st[line + n].dataLen; i++)
                {
                    hex_bytes[count] = st[line + n].data[i].ToString("X2");
                    count++;
                }
            }

            // The outer loop does not stop on a match, so the last occurrence of the pattern in
            // the window sets index.
            for (int m = 0; m < count; m++)
            {
                for (int p = 0; p < stop_pattern.Length; p++)
                {
                    if (String.Compare(hex_bytes[m + p].ToString(), stop_pattern[p]) != 0)
                    {
                        break;
                    }
                    if (p == stop_pattern.Length - 1)
                    {
                        // index is the byte just before the pattern. If the pattern is absent it
                        // stays 0, and the reads at index - 1 and below throw
                        // IndexOutOfRangeException.
                        index = m - 1;
                        break;
                    }
                }
            }

            // Multi-byte fields are stored low byte first, so the bytes are joined in reverse.
            // "12","34" just before the pattern (index holds "34") gives CheckSum "0x3412".
            Info.CheckSum = "0x" + hex_bytes[index] + hex_bytes[index - 1];
            Info.FillVal = "0x" + hex_bytes[index - 2];
            Info.Delay = HexToInt(hex_bytes[index - 3], 0, 2);
            Info.ProgSize = HexToInt(hex_bytes[index - 4], 0, 2);
            // ProgSize is raised to at least 32, so a stored 0x10 becomes 32.
            if (Info.ProgSize < 32)
            {
                Info.ProgSize = 32;
            }
            Info.EraseSize = HexToInt(hex_bytes[index - 5], 0, 2);
            // Each address is a four-byte hex string with its most significant byte first.
            // StopAddr lies nearer the pattern than StartAddr.
            Info.StartAddr = hex_bytes[index - 10].ToString() + hex_bytes[index - 11] + hex_bytes[index - 12] + hex_bytes[index - 13];
            Info.StopAddr = hex_bytes[index - 6].ToString() + hex_bytes[index - 7] + hex_bytes[index - 8] + hex_bytes[index - 9];
            // Two bytes joined into four hex digits. "0A","00" becomes "0A00", which is 2560.
            Info.BR = HexToInt(hex_bytes[index - 14] + hex_bytes[index - 15], 0, 4);
            Info.SV[0] = HexToInt(hex_bytes[index - 16], 0, 2).ToString("00");
            Info.SV[1] = HexToInt(hex_bytes[index - 17], 0, 2).ToString("00");
            Info.HV[0] = HexToInt(hex_bytes[index - 18], 0, 2).ToString("00");
            Info.HV[1] = HexToInt(hex_bytes[index - 19], 0, 2).ToString("00");
            Info.Processor = HexToInt(hex_bytes[index - 20], 0, 2);
            Info.ProductID = HexToInt(hex_bytes[index - 21] + hex_bytes[index - 22] + hex_bytes[index - 23] + hex_bytes[index - 24], 0, 8);
            Info.Meta[0] = HexToInt(hex_bytes[index - 25], 0, 2);
            Info.Meta[1] = HexToInt(hex_bytes[index - 26], 0, 2);
            // At least 26 bytes must come before the pattern, because the lowest read is at index
            // - 26.
            return false;
        }

        /// <summary>
        /// Returns the model name for the first ticked checkbox among checkbox1 to checkbox32 in
        /// StackStart. All 32 must exist, since a missing one throws on IsChecked.
        /// </summary>
        public string Selected_Model_Name()
        {
            int selected = 0;
            // selected stays 0 when nothing is ticked. Any non-empty list then matches its first
            // entry, because 0 is at or below every bound.
            for (int i = 1; i <= 32; i++)
            {
                if (Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.CheckBox>(StackStart, checkbox + i.ToString()).IsChecked)
                {
                    selected = i;
                    break;
                }
            }
            // With bounds [3, 7] and models [A, B], checkbox 5 fails 5 <= 3, passes 5 <= 7, and
            // returns B.
            for (int i = 0; i < Model_CheckBox_Index_List.Count; i++)
            {
                if (selected <= Model_CheckBox_Index_List[i])
                {
                    return model_list[i];
                }
            }
            // Reached when the list is empty or the selected number is above the last bound, for
            // example 9 with bounds [3, 7].
            return "";
        }

        /// <summary>
        /// Returns the index of the record where the start pattern ends, provided the stop pattern
        /// ends fewer than five records later. That keeps the block inside the five-record window
        /// GetHexInfo reads from that index.
        /// </summary>
        public int GetStopPatLine(List<HexStruct> st)
        {
            try
            {
                int match = 0;
                // Both patterns are byte values in decimal; stop_pattern is the hex sequence 63 C1
                // F8 0F F0 07 FE used by GetHexInfo.
                int[] start_pattern = new int[] { 76, 112, 240, 124, 15, 192, 63 };
                int[] stop_pattern = new int[] { 99, 193, 248, 15, 240, 7, 254 };
                int stop_line = 0;
                int start_line = 0;
                int line_count = st.Count;
                bool found = false;

                // match is not reset between records, so a pattern split across two records is
                // still found. The line kept is the one holding the pattern's last byte.
                for (int line = 0; line < line_count; line++)
                {
                    for (int i = 0; i < st[line].dataLen; i++)
                    {
                        // On a mismatch the count drops to 0, and the current byte is not retried
                        // as the first pattern byte.
                        if (start_pattern[match] == st[line].data[i])
                        {
                            match++;
                        }
                        else
                        {
                            // The count restarts, so only an unbroken run of all seven bytes
                            // counts as a match.
                            match = 0;
                        }
                        if (match == start_pattern.Length)
                        {
                            start_line = line;
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                }

                // The stop search restarts from record 0 with a fresh counter, independent of
                // where the start pattern was found.
                found = false;
                match = 0;
                for (int line = 0; line < line_count; line++)
                {
                    for (int i = 0; i < st[line].dataLen; i++)
                    {
                        if (stop_pattern[match] == st[line].data[i])
                        {
                            match++;
                        }
                        else
                        {
                            match = 0;
                        }
                        if (match == stop_pattern.Length)
                        {
                            stop_line = line;
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                }

                // If only the stop pattern is found, start_line stays 0 and 0 is returned when the
                // stop line is 1 to 4. A stop line of 0 always gives -1. Example: start 10 and
                // stop 12 return 10, while start 10 and stop 15 return -1.
                if (stop_line - start_line < 5 && stop_line > 0)
                {
                    return start_line;
                }
                return -1;
            }
            catch (Exception)
            {
                // Any exception, such as a record whose dataLen exceeds its data array, also gives
                // -1.
                return -1;
            }
        }
    }
}
