// Stand-in registers of the inverter settings pages (P3): the new country-logic flag 0xA110 follows the
// logic country list flag (0xA130); the reconnection time in effect (33587) follows the one set (48154).
namespace Devices
{
    public sealed partial class Inverter
    {
        [Registers(0xA110)]
        ushort NewCountryLogic(int address) => Registers[LOGIC_COUNTRY];

        [Registers(48154)]
        void ReconnectionTime(int address, ushort value) => Registers[33587] = value;
    }
}
