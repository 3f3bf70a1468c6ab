/*
 * Tests the navigation math in Geocode and CNav: great-circle distance and bearing in nautical
 * miles, offset points and bounding boxes, airspeed and temperature conversions, and the wind
 * triangle. It also covers a magnetic variation lookup from a grid file that the last test
 * generates so every cell value is predictable.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GeoCoordinatePortable;
using PrilaVex;
using Xunit;

namespace SimLayer.Tests
{
    public class NavigationTests
    {
        [Fact]
        public void GeocodeDistanceBearingAndDestination()
        {
            var origin = new Geocode(0, 0);
            // At the equator one degree of longitude is 60 nm, and due east is bearing 90.
            Assert.Equal(60.0, origin.distance(new Geocode(0, 1)), 6);
            Assert.Equal(90.0, origin.bearingTo(new Geocode(0, 1)), 6);
            Assert.Equal(270.0, origin.bearingTo(new Geocode(0, -1)), 6);
            Assert.Equal(0.0, origin.bearingTo(new Geocode(1, 0)), 6);

            // Going 60 nm on bearing 90 from 0,0 lands on longitude 1. It is checked to two
            // decimals only.
            var east = origin.coordinateAt(60, 90);
            Assert.Equal(0.0, east.Latitude, 6);
            Assert.Equal(1.0, east.Longitude, 2);
            var north = CNav.coordinateAt(0, 0, 60, 0);
            Assert.Equal(1.0, north.Latitude, 2);

            Geocode none = null;
            // The == and != operators handle a null left side as well as a null right side, and
            // Equals compares by coordinates.
            Assert.True(none == null);
            Assert.False(origin == null);
            Assert.True(origin != null);
            Assert.False(origin.Equals(null));
            Assert.True(origin.Equals(new Geocode(0, 0)));
        }

        [Fact]
        public void GeoBoxSpansTheOffsetsOnEachSide()
        {
            GeoCoordinate up = Geocode.Offset(new Geocode(10, 20), 0, 100);
            // 100 distance units north of latitude 10 moves 0.8983° of latitude.
            Assert.Equal(10.8983, up.Latitude, 3);
            Assert.Equal(20.0, up.Longitude, 6);
            // East, the same distance covers more longitude: 0.8983 / cos(10°) gives 0.912°.
            Assert.Equal(20.912, Geocode.Offset(new Geocode(10, 20), 90, 100).Longitude, 3);
            // Longitude wraps across the antimeridian: 179.5 + 0.898 = 180.398 becomes -179.602.
            Assert.Equal(-179.602, Geocode.Offset(new Geocode(0, 179.5), 90, 100).Longitude, 3);

            GeoBox box = Geocode.GetGeoBox(new Geocode(10, 20), 100);
            Assert.Equal(9.1017, box.Min.Latitude, 3);
            Assert.Equal(10.8983, box.Max.Latitude, 3);
            // The box extends the same distance on each side, so it is centred on the origin
            // longitude, with 0.912° to the east edge.
            Assert.Equal(20.0, (box.Min.Longitude + box.Max.Longitude) / 2, 6);
            Assert.Equal(0.912, box.Max.Longitude - 20, 2);
        }

        [Fact]
        public void SpeedConversions()
        {
            // IAS to TAS adds 2% per 1000 ft: 100 at 10000 ft gives 100 * 1.2 = 120. TAS2IAS
            // reverses it.
            Assert.Equal(120, CNav.IAS2TAS(100, 10000), 6);
            Assert.Equal(100, CNav.TAS2IAS(120, 10000), 6);
            // Standard temperature drops 1.9812° per 1000 ft: 15 - 19.812 = -4.812.
            Assert.Equal(-4.812, CNav.NormTemp(15, 10000), 6);
            // 100 nm at 100 kt takes one hour, returned as 3600 seconds.
            Assert.Equal(3600, CNav.TimeToGo(100, 100), 6);
            Assert.Equal(100, CNav.VVI(120, 0.5), 6);
            Assert.Equal(661.85, CNav.Mach2TAS(1, 15), 2);
            Assert.Equal(551.54, CNav.Mach2IAS(1, 15, 10000), 2);
        }

        [Fact]
        public void WindTriangleGivesGroundSpeedAndCourse()
        {
            double course;
            // A 20 kt wind from straight ahead leaves 80 kt over the ground, on the same course.
            Assert.Equal(80, CNav.TAS2GS(100, 0, 0, 20, out course), 6);
            Assert.Equal(0, course, 6);

            // A 20 kt crosswind from 90 gives sqrt(100² - 20²) = 97.98 kt, and the course stays 0.
            double gs = CNav.TAS2GS(100, 0, 90, 20, out course);
            Assert.Equal(97.98, gs, 2);
            Assert.Equal(0, course, 6);
        }

        [Fact]
        public void TrueCoursePointOnTrueCourseAndMidPoint()
        {
            double dist = 0;
            // Due north is reported as 360, not 0, and 1° of latitude is 60 nm.
            Assert.Equal(360, CNav.TrueCourse(0, 0, 1, 0, ref dist), 6);
            Assert.Equal(60, dist, 6);

            double lat = 0, lon = 0;
            CNav.PointOnTC(0, 0, ref lat, ref lon, 0, 60);
            Assert.Equal(1, lat, 6);
            Assert.Equal(0, lon, 6);
            // A true course of 90 moves to longitude -1, so PointOnTC counts east longitudes as
            // negative.
            CNav.PointOnTC(0, 0, ref lat, ref lon, 90, 60);
            Assert.Equal(0, lat, 6);
            Assert.Equal(-1, lon, 6);

            CNav.midPoint(0, 0, 0, 90, ref lat, ref lon);
            Assert.Equal(0, lat, 6);
            Assert.Equal(45, lon, 6);
        }

        [Fact]
        public void BearingBetweenGeoCoordinatesGivesMetresInNauticalMiles()
        {
            double tc = CNav.bearingTo(new GeoCoordinate(0, 0), new GeoCoordinate(0, 1), out double distNm);
            Assert.Equal(90, tc, 6);
            // Distance comes from GeoCoordinate in metres: about 111195 m for 1° at the equator, /
            // 1852 gives 60.04 nm.
            Assert.Equal(60.04, distNm, 2);
        }

        [Fact]
        public void MagneticVariationComesFromTheLoadedGrid()
        {
            using var dir = new TempDir();
            var sb = new StringBuilder();
            // The grid has 181 rows for latitude -90..90 and 361 columns for longitude -180..180,
            // separated by two spaces. Each cell holds lat + lon/1000, so any lookup shows which
            // cell was used.
            for (int lat = -90; lat <= 90; lat++)
                sb.AppendLine(string.Join("  ", Enumerable.Range(-180, 361).Select(lon => (lat + lon / 1000.0).ToString(CultureInfo.InvariantCulture))));
            string file = dir.Write("magvar.dat", sb.ToString());

            CNav.LoadMagVar(file);

            // 45.4, -73.6 returns 45 + (-74)/1000 = 44.926, so both coordinates are rounded to the
            // nearest whole degree.
            Assert.Equal(44.926, CNav.GetMagVar(45.4, -73.6), 6);
            Assert.Equal(-90.18, CNav.GetMagVar(-90, -180), 6);
            // The corner cells are reachable: (-90,-180) gives -90.18 and (90,180) gives 90.18.
            Assert.Equal(90.18, CNav.GetMagVar(90, 180), 6);
        }
    }
}
