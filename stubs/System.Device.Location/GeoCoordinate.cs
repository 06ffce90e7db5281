// Stand-in for System.Device.Location.GeoCoordinate (System.Device.dll is not in Mono): only the
// members Pogo LT calls. GetDistanceTo is the great-circle (haversine) distance in metres on the
// Earth's mean radius.
using System;

namespace System.Device.Location
{
    public class GeoCoordinate
    {
        private const double EarthMeanRadiusMetres = 6371008.8;

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public double GetDistanceTo(GeoCoordinate other)
        {
            double lat1 = Latitude * Math.PI / 180, lat2 = other.Latitude * Math.PI / 180;
            double dLat = lat2 - lat1, dLon = (other.Longitude - Longitude) * Math.PI / 180;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * EarthMeanRadiusMetres * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }
    }
}
