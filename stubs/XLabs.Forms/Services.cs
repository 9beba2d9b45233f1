// Stand-in for the XLabs libraries: the service registries (XLabs.Forms' ServiceContainer and
// XLabs.Ioc's Resolver, one store here) and the device service the app asks them for. The phone's
// head registers a service; asking for one that is not registered throws.
using System;
using System.Collections.Generic;
using XLabs.Forms.Services;

namespace XLabs.Forms.Services
{
    public static class ServiceContainer
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void Register<T>(T service) where T : class
        {
            lock (services)
                services[typeof(T)] = service;
        }

        public static T Resolve<T>() where T : class
        {
            lock (services)
                return services.TryGetValue(typeof(T), out var service)
                    ? (T)service
                    : throw new InvalidOperationException("No " + typeof(T).FullName + " is registered");
        }
    }
}

namespace XLabs.Ioc
{
    public static class Resolver
    {
        public static T Resolve<T>() where T : class => ServiceContainer.Resolve<T>();
    }
}

namespace XLabs.Platform.Services
{
    public interface IDeviceService
    {
        Android.Content.Context ApplicationContext { get; }
    }
}
