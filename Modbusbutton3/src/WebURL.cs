namespace  Modbusbutton3
{
	
	class WebURL
	{
		public WebURL()
		{
			
		}

		public static string test_server = "http://203.0.113.39/";
		public static string online_server = "https://solarportal.example/";
		/// <summary>
		/// URL starts as the live server address, and both addresses end with a slash.
		/// </summary>
		public static string URL = "https://solarportal.example/"; 
		/// <summary>
		/// Timeout of the portal's registration requests, in milliseconds.
		/// </summary>
		public static int Time_out = 10000;
	}
}
