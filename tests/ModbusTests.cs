using System;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Modbusbutton3.Tests
{
    /// <summary>Modbus through the Android head's InterfaceFunction, with the phone in a device's Wi-Fi.</summary>
    public class ModbusTests
    {
        static void Start(Phone phone, string ssid)
        {
            phone.Show(() => new ContentPage { Content = new Label { Text = "phone" } });
            phone.WaitFor("phone");
            var network = StandIn.Phone.Air.First(n => n.Ssid.Contains(ssid));
            Assert.True(StandIn.Phone.Join(network.Ssid, network.Password));
        }

        [Fact]
        public void ReadsAndWritesTheInverterAndRaisesWhenNoneAnswers()
        {
            using (var phone = new Phone(devices: true))
            {
                Start(phone, "Delta-H5A");
                var modbus = new Modbus();
                // Function 6 writes 0x55AA to register 60515, and function 3 then reads one
                // register back. The value decoded from the reply at index 1 must equal what was
                // written.
                modbus.RecieveAndCheck(1, 6, 60515, 0x55AA);
                modbus.RecieveAndCheck(1, 3, 60515, 1);
                Assert.True(modbus.FormatCheck);
                Assert.Equal(0x55AA, modbus.bytetovalue(modbus.recievedata, 1));

                Start(phone, "HomeRouter");
                // On a router no inverter answers. The exception lists id, function, address and
                // length separated by bars, and the same fields are appended to the Modbus TCP log
                // setting.
                var error = Assert.Throws<Exception>(() => modbus.RecieveAndCheck(1, 4, 49152, 1));
                Assert.Equal("Inv TCP error:1|4|49152|1|\n", error.Message);
                Assert.Contains("||1|4|49152|1|", Settings.Log_Inv_ModbusTCP);
            }
        }

        [Fact]
        public void ReadsTheDataCollectorAtTheAddressOfItsNetwork()
        {
            using (var phone = new Phone(devices: true))
            {
                Start(phone, "O9C");
                // This flag is static, so it is set only for the body and cleared in the finally
                // whatever the assertions do.
                Global.Enter_From_Registeration = true;
                try
                {
                    var modbus = new Modbus();
                    modbus.RecieveAndCheckd(1, 3, 101, 1);
                    Assert.Equal(StandIn.Phone.Connected.Subnet + ".100", Global.DC1_IP_For_Modbus);
                    Assert.Equal(1, modbus.TCP_bytetovalue(modbus.recievedata, 1));
                }
                finally
                {
                    Global.Enter_From_Registeration = false;
                }
            }
        }
    }
}
