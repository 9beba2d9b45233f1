using XLabs.Platform.Services;

namespace Modbusbutton3.Droid
{
    /// <summary>The device service XLabs' resolver hands the app: the application's context.</summary>
    public class DeviceService_Android : IDeviceService
    {
        public Android.Content.Context ApplicationContext => Android.App.Application.Context;
    }
}
