// Stand-in registers of the inverter settings pages: the new country-logic flag 0xA110 follows the
// logic country list flag (0xA130); the reconnection time in effect (33587) follows the one set (48154);
// the country is one of the inverter's countries, read and written as its code (797) or its grid number
// in the new country logic (48161): a value it does not offer leaves it without a country (0 in both).
namespace Devices
{
    public sealed partial class Inverter
    {
        [Registers(COUNTRY)]
        ushort CountryCode(int address) => (ushort)(country < 0 ? 0 : countries[country].index);

        [Registers(COUNTRY)]
        void SetCountryCode(int address, ushort value) => country = countries.FindIndex(c => c.index == value);

        [Registers(COUNTRY_INDEX)]
        ushort CountryGrid(int address) => (ushort)(country < 0 ? 0 : countries[country].grid);

        [Registers(COUNTRY_INDEX)]
        void SetCountryGrid(int address, ushort value) => country = countries.FindIndex(c => c.grid == value);

        [Registers(0xA110)]
        ushort NewCountryLogic(int address) => Registers[LOGIC_COUNTRY];

        [Registers(48154)]
        void ReconnectionTime(int address, ushort value) => Registers[33587] = value;
    }
}
