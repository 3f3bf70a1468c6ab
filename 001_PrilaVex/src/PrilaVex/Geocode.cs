/*
 * Represents a geographic point in degrees and offers great-circle calculations on a sphere. The
 * instance methods use CNav's unit constants: distance returns nautical miles, bearingTo returns
 * degrees from 0 to 360, and coordinateAt takes a distance in nautical miles. Offset works in
 * kilometres instead, with its own earth radius, and returns a GeoCoordinate. GetGeoBox probes
 * Offset at the four cardinal bearings and folds the results into a GeoBox. An unset point has
 * positive infinity in both coordinates.
 */
using System;
using GeoCoordinatePortable;

namespace PrilaVex
{
	[Serializable]
	public class Geocode
    {
        private double myLatitude;
        private double myLongitude;
        public double Latitude
        {
            get { return myLatitude; }
            set { myLatitude = value; }
        }
        public double Longitude
        {
            get { return myLongitude; }
            set { myLongitude = value; }
        }

        /// <summary>
        /// Shared instance; since == compares values, a parameterless new Geocode() also equals it.
        /// </summary>
        public static readonly Geocode Null = new Geocode(double.PositiveInfinity, double.PositiveInfinity);

        public Geocode()
        {
            this.myLatitude = Double.PositiveInfinity;
            this.myLongitude = Double.PositiveInfinity;
        }
        public Geocode(double latitude, double longitude)
        {
            this.myLatitude = latitude;
            this.myLongitude = longitude;
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", this.myLatitude, this.myLongitude);
        }

        /// <summary>
        /// A null operand equals only another null; Equals answers false for anything that is not
        /// a Geocode.
        /// </summary>
        public static bool operator ==(Geocode left, Geocode right)
        {
            if (left is null || right is null) return ReferenceEquals(left, right);
            return left.myLongitude == right.myLongitude &&
                   left.myLatitude == right.myLatitude;
        }

        public static bool operator !=(Geocode left, Geocode right)
        {
            if (left is null || right is null) return !ReferenceEquals(left, right);
            return left.myLongitude != right.myLongitude ||
                   left.myLatitude != right.myLatitude;
        }
        public override bool Equals(object obj)
        {
            Geocode obj1 = obj as Geocode;
            return this == obj1;
        }
        public override int GetHashCode()
        {
            // Sum of the two hashes, so points that == reports equal also hash equal, as Equals
            // relies on ==.
            return this.myLatitude.GetHashCode() +
                   this.myLongitude.GetHashCode();
        }
        ///<summary>
        /// Distance Between 2 Point on earth
        /// Haversine formula
        /// </summary>
        public double distance(Geocode p2)
        {
            double lat1 = this.Latitude * CNav.degToRad;
            double lon1 = this.Longitude * CNav.degToRad;
            double lat2 = p2.Latitude * CNav.degToRad;
            double lon2 = p2.Longitude * CNav.degToRad;


            double dLon = lon1 - lon2;

            double a = Math.Pow(Math.Sin((lat1 - lat2) / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
            // The central angle c times radToNM gives nautical miles: points one degree of
            // latitude apart give 0.017453 × 3437.75 ≈ 60 NM.
            return 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)) * CNav.radToNM;
        }
        public double bearingTo(Geocode p2)
        {
            double lat1 = this.Latitude * CNav.degToRad;
            double lon1 = this.Longitude * CNav.degToRad;
            double lat2 = p2.Latitude * CNav.degToRad;
            double lon2 = p2.Longitude * CNav.degToRad;

            double dLon = lon1 - lon2;

            double a = Math.Pow(Math.Sin((lat1 - lat2) / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));

            // Acos of the spherical law of cosines gives the initial bearing, but only within
            // 0..π. For coincident points sin(c) is zero and the division yields NaN.
            double d = Math.Acos((Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(c)) / (Math.Sin(c) * Math.Cos(lat1)));
            // A target to the west (negative sine of the longitude gap) is mirrored to 2π − d. For
            // example, due west gives d = π/2, which becomes 3π/2, i.e. 270°.
            if (Math.Sin(lon2 - lon1) < 0)
            {
                d = 2 * Math.PI - d;
            }
            return d * CNav.radToDeg;
        }
        public Geocode coordinateAt(double distance, double heading)
        {
            // earthRadius × Met2Nm is the earth radius in nautical miles, about 3438, so 60 NM
            // becomes about 0.01745 rad, one degree of arc.
            double distRadians = distance / (CNav.earthRadius * CNav.Met2Nm);

            double latR = this.Latitude * CNav.degToRad;
            double lonR = this.Longitude * CNav.degToRad;
            double angRadian = CNav.degToRad * heading;

            double lat2;
            double lon2;

            lat2 = Math.Asin(Math.Sin(latR) * Math.Cos(distRadians) + Math.Cos(latR) * Math.Sin(distRadians) * Math.Cos(angRadian));
            double d = Math.Atan2(Math.Sin(angRadian) * Math.Sin(distRadians) * Math.Cos(latR), Math.Cos(distRadians) - Math.Sin(latR) * Math.Sin(lat2));

            // Adds 3π, wraps modulo 2π and subtracts π, which puts the longitude in −π..π.
            lon2 = (lonR + d + 3 * Math.PI) % (2 * Math.PI) - Math.PI;

            return new Geocode(lat2 * CNav.radToDeg, lon2 * CNav.radToDeg);
        }

        /// <summary>
        /// Builds the bounding box of the points distanceKm away to the north, east, south and west
        /// of ori. Each probe widens Min and Max, so the box covers just those four points.
        /// </summary>
        public static GeoBox GetGeoBox(Geocode ori, double distanceKm)
        {
            GeoBox gb = new GeoBox();

            for (double i = 0; i < 360; i += 90)
            {
                var pt = Geocode.Offset(ori, i, distanceKm);
                if (pt.Latitude > gb.Max.Latitude)
                {
                    gb.Max.Latitude = pt.Latitude;
                }
                if (pt.Latitude < gb.Min.Latitude)
                {
                    gb.Min.Latitude = pt.Latitude;
                }

                if (pt.Longitude > gb.Max.Longitude)
                {
                    gb.Max.Longitude = pt.Longitude;
                }
                if (pt.Longitude < gb.Min.Longitude)
                {
                    gb.Min.Longitude = pt.Longitude;
                }

            }
            return gb;
        }

        /// <summary>
        /// Destination point at distanceInKm along bearing angle (degrees), using an earth radius
        /// of 6378100 m.
        /// </summary>
        public static GeoCoordinate Offset(Geocode point, double angle, double distanceInKm)
        {
            var h = angle * CNav.degToRad;

            var lat = point.Latitude * CNav.degToRad;
            var lon = point.Longitude * CNav.degToRad;
            var earth_r = 6378100.0;

            var d = distanceInKm * 1000.0;

            var lat2 = Math.Asin(Math.Sin(lat) * Math.Cos(d / earth_r) + Math.Cos(lat) * Math.Sin(d / earth_r) * Math.Cos(h));
            // This is the change in longitude, not a longitude; the next step adds it to the start
            // longitude.
            var lon2 = Math.Atan2(Math.Sin(h) * Math.Sin(d / earth_r) * Math.Cos(lat), Math.Cos(d / earth_r) - Math.Sin(lat) * Math.Sin(lat2));

            var dLon = lon + lon2;
            if (Math.Abs(dLon) > Math.PI)
                dLon -= Math.Sign(dLon) * 2 * Math.PI;
            // Exact cardinal bearings snap one coordinate back to the origin's. North or south
            // keeps the longitude, and east or west keeps the latitude, so the GeoBox edges line
            // up with ori.
            if (angle == 0 || angle == 180)
                dLon = lon;
            if (angle == 90 || angle == 270)
                lat2 = lat;

            lat2 = lat2 * 180.0 / Math.PI;
            dLon = dLon * 180.0 / Math.PI;
            if (dLon < -180)
                dLon += 180;
            if (dLon > 180)
                dLon -= 180;
            return new GeoCoordinate(lat2, dLon);
        }

    }


    public class GeoBox
    {
        public Geocode Min
        {
            get;
            set;
        }
        public Geocode Max
        {
            get;
            set;
        }

        /// <summary>
        /// Min starts at the largest coordinates and Max at the smallest, so the first point
        /// compared in GetGeoBox replaces both.
        /// </summary>
        public GeoBox()
        {
            Min = new Geocode(90, 180);
            Max = new Geocode(-90, -180);
        }
        public override string ToString()
        {
            return $"minLat={Min.Latitude}\tmaxLat={Max.Latitude}\tminLon={Min.Longitude}\tmaxLon={Max.Longitude}\t";
        }
    }
}
