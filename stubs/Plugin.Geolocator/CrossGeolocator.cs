// Stand-in for the Plugin.Geolocator library: the stand-in phone's GPS (StandIn.Phone: location on or
// off, and the position PHONE_GPS="lat,lon", none meaning no fix). The phone has no geocoding service,
// so addresses for a position are none.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using StandIn;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position()
        {
        }

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public DateTimeOffset Timestamp { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>In metres.</summary>
        public double Accuracy { get; set; }
    }

    public class Address
    {
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) { Position = position; }

        public Position Position { get; }
    }

    public enum GeolocationError
    {
        PositionUnavailable,
        Unauthorized,
    }

    public class GeolocationException : Exception
    {
        public GeolocationException(GeolocationError error) : base("A geolocation error occured: " + error) { Error = error; }

        public GeolocationError Error { get; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        event EventHandler<PositionEventArgs> PositionChanged;
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
        Task<Position> GetPositionAsync(int timeoutMilliseconds, CancellationToken? token = null, bool includeHeading = false);
        Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position, string mapKey = null);
        Task<bool> StartListeningAsync(int minTime, double minDistance, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        static readonly Lazy<IGeolocator> current = new Lazy<IGeolocator>(() => new PhoneGeolocator());

        public static bool IsSupported => true;

        public static IGeolocator Current => current.Value;
    }

    class PhoneGeolocator : IGeolocator
    {
        public double DesiredAccuracy { get; set; } = 100;

        public bool IsGeolocationAvailable => true;

        public bool IsGeolocationEnabled => Phone.LocationEnabled;

        public event EventHandler<PositionEventArgs> PositionChanged;

        /// <summary>The phone's position, as accurate as desired; with no fix it waits the time out and gives up with
        /// TaskCanceledException (an endless wait without a time out), as a GPS finding no satellite.</summary>
        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            if (!Phone.LocationEnabled)
                throw new GeolocationException(GeolocationError.PositionUnavailable);
            var gps = Phone.Gps;
            if (gps == null)
            {
                await Task.Delay(timeout ?? Timeout.InfiniteTimeSpan, token ?? CancellationToken.None);
                throw new TaskCanceledException();
            }
            return new Position(gps[0], gps[1]) { Timestamp = DateTimeOffset.Now, Accuracy = DesiredAccuracy };
        }

        public Task<Position> GetPositionAsync(int timeoutMilliseconds, CancellationToken? token = null, bool includeHeading = false) =>
            GetPositionAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds), token, includeHeading);

        public Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position, string mapKey = null) =>
            Task.FromResult(Enumerable.Empty<Address>());

        /// <summary>Starts listening: the phone stands still, so the listener hears its position once, if it has a fix.</summary>
        public Task<bool> StartListeningAsync(int minTime, double minDistance, bool includeHeading = false)
        {
            var gps = Phone.Gps;
            if (Phone.LocationEnabled && gps != null)
                PositionChanged?.Invoke(this, new PositionEventArgs(new Position(gps[0], gps[1]) { Timestamp = DateTimeOffset.Now, Accuracy = DesiredAccuracy }));
            return Task.FromResult(true);
        }
    }
}
