// Stand-in for the GeoCoordinatePortable package, which the package registry here does not serve.
// It does the real work its callers need: a point with latitude, longitude, altitude, course and
// speed, and the great-circle distance in metres between two points.
using System;

namespace GeoCoordinatePortable
{
    public class GeoCoordinate
    {
        private const double EarthRadiusMetres = 6371000.0;

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Course { get; set; }
        public double Speed { get; set; }

        public GeoCoordinate()
        {
        }

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>Haversine distance in metres on a sphere of mean Earth radius.</summary>
        public double GetDistanceTo(GeoCoordinate other)
        {
            double rad = Math.PI / 180.0;
            double dLat = (other.Latitude - Latitude) * rad;
            double dLon = (other.Longitude - Longitude) * rad;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(Latitude * rad) * Math.Cos(other.Latitude * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * EarthRadiusMetres * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }
}
