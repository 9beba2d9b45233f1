/*
 * Wraps a platform Modbus service obtained through DependencyService and turns its replies into
 * register values. A caller first runs RecieveAndCheck or RecieveAndCheckd, which store the reply
 * bytes, its length and two check flags in the public fields. It then passes recievedata to one of
 * the byte-to-value helpers with a register index. The other methods forward settings and Wi-Fi
 * screens, or reset the stored reply.
 */
using System;
using Xamarin.Forms;

namespace Modbusbutton3
{
    class Modbus
    {
        /// <summary>
        /// Starts as 256 zero bytes; each request replaces the array with whatever the service
        /// returns.
        /// </summary>
        public byte[] recievedata = new byte[256];
        public int recievelength;
        public bool CRCCheck;
        public bool FormatCheck;


        /// <summary>
        /// Gives the request up to three attempts in nested try blocks. After a third failure it
        /// logs the parameters and throws crash1, which carries the parameters but not the inner
        /// exception.
        /// </summary>
        public void RecieveAndCheck(ushort ID, ushort Funct, ushort Addre, ushort Len)
		{
			var crash1 = new Exception("Inv TCP error:" + ID.ToString() + "|" + Funct.ToString() + "|" + Addre.ToString() + "|" + Len.ToString() + "|\n");

            try
			{

				// The service is queried four times in this order. If a later call throws, earlier
				// fields already hold the new reply while later ones keep the old values.
				recievedata = DependencyService.Get<InterfaceFunction>().ModbusTCP(ID, Funct, Addre, Len);
				recievelength = DependencyService.Get<InterfaceFunction>().rcvlenFunc();
				CRCCheck = DependencyService.Get<InterfaceFunction>().CRCCheckFunc();
				FormatCheck = DependencyService.Get<InterfaceFunction>().FormatCheckFunc();
			}
			catch (System.Exception)
			{
				try
				{

					recievedata = DependencyService.Get<InterfaceFunction>().ModbusTCP(ID, Funct, Addre, Len);
					recievelength = DependencyService.Get<InterfaceFunction>().rcvlenFunc();
					CRCCheck = DependencyService.Get<InterfaceFunction>().CRCCheckFunc();
					FormatCheck = DependencyService.Get<InterfaceFunction>().FormatCheckFunc();
				}
				catch (System.Exception)
				{
					try
					{

						recievedata = DependencyService.Get<InterfaceFunction>().ModbusTCP(ID, Funct, Addre, Len);
						recievelength = DependencyService.Get<InterfaceFunction>().rcvlenFunc();
						CRCCheck = DependencyService.Get<InterfaceFunction>().CRCCheckFunc();
						FormatCheck = DependencyService.Get<InterfaceFunction>().FormatCheckFunc();
					}
					catch (System.Exception)
					{
						Settings.Log_Inv_ModbusTCP = Settings.Log_Inv_ModbusTCP + "|" + System.DateTime.Now.ToString() + "||" + ID.ToString() + "|" + Funct.ToString() + "|" + Addre.ToString() + "|" + Len.ToString() + "|\n";
						// Keeps the log bounded: past 20000 characters, the first 15000 are
						// dropped.
						if (Settings.Log_Inv_ModbusTCP.Length > 20000)
						{
							try
							{
								Settings.Log_Inv_ModbusTCP = Settings.Log_Inv_ModbusTCP.Substring(15000);
							}
							catch
							{
							}
						}
						throw crash1;
					}
				}
			}
		}

        /// <summary>
        /// Makes a single attempt against Global.DC1_IP_For_Modbus. Any failure becomes one generic
        /// exception.
        /// </summary>
        public void RecieveAndCheckd(ushort ID, ushort Funct, ushort Addre, ushort Len)
        {
            // Refreshes the stored address first when entering from registration, so the request
            // uses the current IP.
            if (Global.Enter_From_Registeration) WiFi_Control_Center.Refresh_DC1_IP();
			var crash1 = new Exception("RecieveAndCheckd exception");
			try
			{
			    recievedata = DependencyService.Get<InterfaceFunction>().ModbusTCPd(ID, Funct, Addre, Len, Global.DC1_IP_For_Modbus);
			    recievelength = DependencyService.Get<InterfaceFunction>().rcvlenFuncd();
			    CRCCheck = DependencyService.Get<InterfaceFunction>().CRCCheckFuncd();
			    FormatCheck = DependencyService.Get<InterfaceFunction>().FormatCheckFuncd();
			}
			catch (System.Exception)
			{
				throw crash1;
			}
        }

        /// <summary>
        /// Reads the high byte at want*2+7 and the low byte at want*2+8. For example, 0xFF and 0xFE
        /// give 65534, which the short cast turns into -2.
        /// </summary>
        public short TCP_bytetovalue_int16(byte[] bytes, int want)
        {
            if (bytes.Length > want * 2 + 8)
            {
                return (short)(bytes[want * 2 + 7] * 256 + bytes[want * 2 + 8]);
            }
            else
            {
                return 0;
            }
        }

        public void gosetting()
        {

            DependencyService.Get<InterfaceFunction>().gosetting();
        }


        public void Popup_WiFi_Setting()
        {
            DependencyService.Get<InterfaceFunction>().Popup_WiFi_Setting();
        }

        /// <summary>
        /// Null input gives "". The len argument must not exceed bytes.Length. For example,
        /// {0x01,0xAB} with len 2 gives "01 AB ".
        /// </summary>
        public string byteToHexStr(byte[] bytes,int len)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < len; i++)
                {
                    returnStr += bytes[i].ToString("X2") + " ";
                }
            }
            return returnStr;
        }

        public int bytetovalue(byte[] bytes, int want)
        {
            // When byte 1 is 1, it returns byte 3 whatever want is. Otherwise want=1 reads indices
            // 3 and 4 big-endian, so 0x01,0x2C gives 300.
            if (bytes[1] == 1)
            {
                if (bytes.Length > want * 2 + 2)
                {
                    return (int)(bytes[3]);
                }
                else
                {
                    throw new System.Exception("Data transmission error");
                }

            } else { 
                if (bytes.Length > want * 2 + 2)
                {
                    return (int)(bytes[want * 2 + 1] * 256 + bytes[want * 2 + 2]);
                }
                else
                {
                    throw new System.Exception("Data transmission error");
                }

            }

        }

        /// <summary>
        /// Same offsets as bytetovalue, but little-endian: want=1 with bytes[3]=0x2C and
        /// bytes[4]=0x01 gives 300.
        /// </summary>
        public int bytetovalue2(byte[] bytes, int want)
        {
            if (bytes.Length > want * 2 + 2)
            {
                return (int)(bytes[want * 2 + 1] + bytes[want * 2 + 2] * 256);
            }
            else
            {
                throw new System.Exception("Data transmission error");
            }
        }

        public int TCP_bytetovalue(byte[] bytes, int want)
        {
            if (bytes.Length > want * 2 + 8)
            {
                return (int)(bytes[want * 2 + 7] * 256 + bytes[want * 2 + 8]);
            }
            else
            {
                // 65537 cannot come from two bytes (max 65535), so callers can tell a short reply
                // from real data.
                return 65537;
            }
        }
        public ulong TCP_bytetovalue_int32(byte[] bytes, int want)
        {
            if (bytes.Length > want * 2 + 8)
            {
                return (ulong)(bytes[want * 2 + 7] * 256 + bytes[want * 2 + 8]);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>Writes one register (function 6).</summary>
        public void WriteRegisterAndCheck(ushort ID, ushort Addre, ushort Value)
        {
            // The value travels in the Len argument with function code 6.
            RecieveAndCheck(ID, 6, Addre, Value);
        }

        /// <summary>Clears the last reply before a new series of reads.</summary>
        public void reset_snd()
        {
            // With 256 zero bytes, the TCP readers return 0 for want up to 123 rather than their
            // short-reply results.
            recievedata = new byte[256];
        }

        // The connection itself is made per request by InterfaceFunction; these keep the address a
        // caller names and open or close nothing of their own.
        public string EndPoint;
        public int Port;
        public void Connect() { }
        public void Disconnect() { }
        public void Dispose() { }
    }
}
