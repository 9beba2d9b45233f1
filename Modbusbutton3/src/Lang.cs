/*
 * Holds the app's alert and status texts as static string tables, one per language, that are read
 * by index. The five tables (English, Chinese, German, French, Japanese) each hold 23 entries,
 * indices 0 to 22, and an index names the same message in every table. Lang_Display is the field
 * meant to point at the chosen table, so callers can read Lang_Display[i] without checking the
 * language again.
 */
using Xamarin.Forms;


namespace Modbusbutton3
{
	/// <summary>
	/// Every member is static, so the tables exist once per process and are shared by all callers.
	/// </summary>
	class lang
	{

		/// <summary>
		/// Not set in this class, so it stays null until something assigns a table to it; indexing
		/// it before then throws a NullReferenceException. Once it is set, it refers to that same
		/// array rather than a copy, so changing an entry also changes the source table.
		/// </summary>
		static public string[] Lang_Display;

		

		/// <summary>
		/// English table; the trailing //10 and //15 comments mark zero-based positions, so
		/// Lang_EN_DisplayAlert[10] is "Error" and [15] is the Wi-Fi busy message. Indices 7 and 14
		/// hold the same text, so either index shows the same message.
		/// </summary>
		public static string[] Lang_EN_DisplayAlert = new string[]{
			"First Disconnect Detected",
			"When your mobile device is not connected to the inverter via Wi-Fi, the APP will remain in OFFLINE mode.",
			"OK","Blocked","Loading/Updating","Scanning","Updating","Need To Set Country First",
			"State Error",
			"Please cancel and restart APP later",
			"Error", //10
			"Success","Note","OFFLINE","Need To Set Country First"
			 ,"Could it be that Wi-Fi connection is occupied by the inverter,\n or inverter is uploading data to Cloud.\n Please try again later." //15
			,"Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
			 "Scanning","Updating",
			"Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
			"Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",//20
			"Please connect your mobile device to the Internet. If your mobile device is already connected to the Internet, check the signal quality or select another Internet access point.",
			"Click on 'OK'. The APP will automatically direct you to the page for Inverter connection."
		};




		/// <summary>
		/// Chinese table, kept in the same order as the English one. The //8 comment marks index 8
		/// as the state-error text, so index 9 is the restart request and index 10 is the error
		/// title.
		/// </summary>
		public static string[] Lang_CH_DisplayAlert = new string[]{
			"偵測到第一次斷線", "當無法連接到逆變器，APP將保持在離線狀態", "OK",
			"阻擋", "讀取/更新中", "掃描中", "更新中", "需要先設定國家",
			"狀態錯誤", //8
			"請稍後強制停止並重新啟動APP", "錯誤", "成功", "注意", "離線",  "需要先設定國別"
			, "請確認逆變器的Wi-Fi連接,或者逆變器正在上傳資料到雲端，請稍後重試。"
			, "點選'OK'，APP將自動導向連接路由器的頁面"
			,  "捜索中", "更新中",
			"點選'OK'，APP將自動導向連接DC1的頁面", "點選'OK'，APP將自動導向連接DC1的頁面",
			"請將您的行動裝置連接到網際網路。 如果您的行動裝置已經連接到網際網路，請檢查其訊號強度或選擇其他的網路作連接。",
			"點選'OK'，APP將自動導向連接逆變器的頁面"
		};


		/// <summary>
		/// German table, 23 entries in the same positional order. Any entry added or removed must
		/// be matched in every other table, or all later indices shift and show the wrong message.
		/// </summary>
		public static string[] Lang_DE_DisplayAlert = new string[]{
			"Wi-Fi-Verbindung zum Wechselrichter verloren.",
			"Wenn Ihr Mobilgerät nicht über WLAN (Wi-Fi) mit einem Wechselrichter verbunden ist, verbleibt die App im OFFLINE-Modus.",
			"OK","verstopft","Laden / Aktualisieren","Scannen","Aktualisierung","Land muss zuerst festgelegt werden",
			"Statusfehler",
			"Bitte abbrechen und APP später neu starten.",
			"Error",//10
			"Erfolg","Hinweis","OFFLINE","Land muss zuerst festgelegt werden"
			,"Könnte es sein, dass die Wi-Fi-Verbindung durch den Wechselrichter belegt ist,\n oder der Wechselrichter Daten in die Cloud hochlädt.\n Bitte versuchen Sie es später noch einmal." //15
			,"Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Router weiter.",
			"Scannt",
			"Aktualisiert", //18
			"Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.",
			"Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.",//20
			"Dieser Datenkollektor ist noch mit keinem Wechselrichter verbunden, Wechseln Sie zur Verbindungsseite, um den Datenkollektor mit einem Wechselrichter zu verbinden.",
			"Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Wechselrichter weiter."
		};

		/// <summary>
		/// French table with the same layout, so for example index 13 is the offline label, "HORS
		/// LIGNE".
		/// </summary>
		public static string[] Lang_FR_DisplayAlert = new string[]{
			"Détection d'une perte de connexion Wi-Fi avec l'onduleur",
			"En cas d'absence de connexion Wi-Fi avec l'onduleur, l'application restera en mode HORS CONNEXION.",
			"OK","Bloqué","Chargement / Mise à jour","Balayage","Mise à jour","Besoin de définir le pays d'abord",
			"Erreur d'état",
			"Veuillez forcer l'arrêt et redémarrer l'APP plus tard.",
			"Erreur",//10
			"Succès","Remarque","HORS LIGNE","Besoin de définir le pays d'abord"
			,"Se pourrait-il que la connexion Wi-Fi soit occupée par l'onduleur, ou que l'onduleur télécharge des données vers le Cloud. Veuillez réessayer plus tard." //15
			,"Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion au routeur.",
			 "Recherche","Mise à jour", //18
			"Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.",
			"Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.",//20
			"Ce DC1 n'est pas encore connecté à aucun onduleur ! Veuillez vous rendre sur la page de connexion pour connecter le collecteur de données à un onduleur.",
			"Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion de l'onduleur."
		};

		/// <summary>
		/// Japanese table; index 10 repeats the state-error text from index 8, and indices 16 and
		/// 19 to 22 hold English strings.
		/// </summary>
		public  static string[] Lang_JP_DisplayAlert = new string[]{
			"パワコンへのWi-Fi接続が切断されました",
			"パワコンとのWi-Fi接続がない場合、アプリはオフラインモードになります",
			"OK","ブロック","ロード/更新","スキャン","更新","最初に国を選択してください。",
			"状態エラー",
			"アプリを強制停止し再起動してください。",
			"状態エラー",//10
			"成功","注意","パワコンが接続されていません","最初に国を選択してください。"
			,"インバータとのWi-Fi接続を確認してください。\nまたはインバータがクラウドにデータをアップロードしていますもう一度やり直してください。" //15
			,"Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
			"捜索中","更新中", //18
			"Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
			"Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",//20
			"Please connect your mobile device to the Internet. If your mobile device is already connected to the Internet, check the signal quality or select another Internet access point.",
			"Click on 'OK'. The APP will automatically direct you to the page for Inverter connection."
		};


		/// <summary>
		/// Has nothing to set up, since all state is static and created when the class is first
		/// used.
		/// </summary>
		public lang()
		{
			
		}
	}

}
