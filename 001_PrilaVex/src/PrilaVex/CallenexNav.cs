using System;
using GeoCoordinatePortable;

namespace PrilaVex
{
	public class DPoint
	{
		public double x;
		public double y;
	}
	public class CNav
	{
		public CNav()
		{
		}
		/// <summary>
		/// π/180.
		/// </summary>
		public const double degToRad		= 0.017453292519943295;
		public const double degToMeters		= 111130;
		public const double radToDeg		= 57.29577951308232;
		/// <summary>
		/// Earth radius in nautical miles: 180*60/π.
		/// </summary>
		public const double radToNM			= 3437.7467707849396;
		public const double earthRadius		= 6367279.9772888385;
		public const double NMTomet			= 0;
		public static double Met2Nm			= 0.0005399568034557236; //1M = 0.000539956 Nm -> one nautic mile = 1852M
		

		static public double IAS2TAS(double IAS,double alt)
		{
			// Rule of thumb: TAS is IAS plus 2% per 1000 ft, so 100 kt at 10000 ft gives 120 kt.
			return IAS*(1.0+0.02*(alt/1000.0));
		}
		
		static public double IAS2Mach(double ias,double alt)
		{
			// 0.514 converts kt to m/s. NormTemp is in Celsius, so +273 turns it to Kelvin, and
			// 20*sqrt(K) approximates the speed of sound in m/s.
			return (IAS2TAS(ias,alt)*0.514) /(20* Math.Sqrt(NormTemp(15,alt)+273));
		}
		
	
		static public double TAS2IAS(double TAS,double alt)
		{
			return TAS/(1.0+0.02*(alt/1000.0));
		}
		
		static public double TimeToGo(double TAS,double dist)
		{
			// dist in NM and TAS in knots: 100 NM at 100 kt gives 3600 s.
			return dist/(TAS/3600.0);	//returns secondes
		}
		static public double Mach2TAS(double mach,double tempc)
		{
			double tas=39.0*Math.Sqrt(tempc+273.0);
			tas = mach*tas;
			 return tas;
		}
		
		static public double NormTemp(double tempsol,double altfeet)
		{
			// Lapse rate of 1.9812 °C per 1000 ft: 15 °C at sea level becomes about −4.8 °C at
			// 10000 ft.
			return tempsol-altfeet*0.0019812;
		}
		
		static public double VVI(double TAS,double angle)
		{
			//angle in deg , tas in kts
			return  angle*(TAS/60.0*100);
		}
		static public double Mach2IAS(double mach,double tempc,double alt)
		{
			double tas = 39* Math.Sqrt(tempc+273);
			return TAS2IAS(mach*tas,alt);
			
		}
		
		static public double IAS2GS(double ias,double alt,double heading,double winddir, double windspeed,ref double course)
		{
			double tas = IAS2TAS(ias,alt);
			return TAS2GS(tas,heading,winddir,windspeed,out course);
			
		}
		
		
		
		static public double TAS2GS(double tas , double heading,double winddir,double windspeed, out double course)
		{
			
			
			double heading2	= heading *degToRad;
			double winddir2 = winddir *degToRad;
			
			
		    double headingr = heading * degToRad;
		    double theta;
		
		    // Wind-correction term (windspeed/tas ratio). The Asin below needs |so| ≤ 1, otherwise
		    // the heading is left uncorrected.
		    double so = windspeed / tas * Math.Sin(winddir2 - heading2);
		    if (!(Math.Abs(so) > 1))
		    {
		        heading2 = headingr + Math.Asin(so);
		        if (heading2 < 0)  heading2 += Math.PI*2;
		        if (heading2 > Math.PI*2)  heading2 -= Math.PI*2;
		    }

		    heading2 %= Math.PI*2;

		    double gspeed	=Math.Sqrt( Math.Pow(windspeed,2)+Math.Pow(tas,2)-2*windspeed*tas*Math.Cos(heading2-winddir2));
		    theta			=Math.Atan2(windspeed*Math.Sin(heading2-winddir2),tas-windspeed*Math.Cos(heading2-winddir2));
		    headingr		=heading2+(theta%(Math.PI*2));
		    course			=(headingr*radToDeg);
		    /*
		     *	theta( the course taken ) = ATAN2 (WINDSPEED X SIN(HEADING - WINDDIR),TAS - (WINDSPEED X COS(HEADING - WINDDIR)))
		     *	The ground plot by the plane will have a length equal to the ground speed G, and a direction equal to the course taken by the aeroplane over the ground (theta)
		     *  GROUND SPEED G = SQRT ( WINDSPEED^2 + TAS^2 - 2 X TAS X WINDSPEED X COS(HEADING - WINDDIR))
		     */
		    return gspeed;
		}
		
		static public double TrueCourse(double lat1,double lon1,double lat2,double lon2,ref double distNm)
		{
			Geocode gc	= new Geocode(lat1,lon1);
			Geocode gc2	= new Geocode(lat2,lon2);
			distNm		= gc.distance(gc2);
			double tc	= gc.bearingTo(gc2);
			// bearingTo already returns 0..360, so this only maps an exact 0 to 360.
			if(tc<=0)
			{
				tc= tc +360;
			}
			return tc;
			
		}
		
		
		
		/// <summary>
		/// Rhumb-line destination: d in NM, tc in degrees, with the result written into lat and
		/// lon.
		/// </summary>
		static public void PointOnTC(double lat1,double lon1,ref double lat,ref double lon,double tc,double d) 
		{
			double tinycos = 1e-15;

			double dphi,dlon;

			lat1					= degToRad*lat1;
			lon1					= degToRad * lon1;
			lat						= lat1 + (d*(Math.PI/(180*60)))* Math.Cos(tc*degToRad);
			dphi					= Math.Log(Math.Tan(lat/2+Math.PI/4)/Math.Tan(lat1/2+Math.PI/4));

			// On near east-west courses dphi tends to 0/0, so the limit cos(lat1) is used instead.
			if (Math.Abs(lat-lat1) < Math.Sqrt(tinycos))
			{
				 
				 dphi					= Math.Cos(lat1);
			}else{
				dphi							= (lat-lat1) / dphi;
			}

			// The sign is negative, so positive longitude here points west.
			dlon					= -1.0 *(d*(Math.PI/(180*60)))*Math.Sin(tc*degToRad) / dphi;
			lon						= (lon1 + dlon + 3 * Math.PI) % (2 * Math.PI) - Math.PI;
			lat						= radToDeg * lat;
			lon						= radToDeg * lon;
		}
		/// <summary>
		/// Conversion Spherical to Cartesian coordinates. Angles are in degrees.
		/// </summary>
		static public void StoC(ref double x,ref double y,ref double z, double lat,double lon,double r)
	
		{
			// Axes: y toward the north pole, z toward lon 0, x toward lon 90°E.
			z	= r * Math.Cos(lon*degToRad) * Math.Sin((90-lat)*degToRad);
			x	= r * Math.Sin(lon*degToRad) * Math.Sin((90-lat)*degToRad);
			y	= r * Math.Cos((90-lat)*degToRad );
		}
		
		/// <summary>
		/// Conversion Cartesian to Spherical coordinates. Angles are in degrees.
		/// </summary>
		
		static public void CtoS(double x, double y,double z,ref double lat, ref double lon, ref double r)
		{
			lon				= Math.Atan2(x,z) / degToRad;
			r				= Math.Sqrt(x*x+y*y+z*z);
			lat				= 90-(Math.Acos(y/r))/degToRad;
		}
		
		
		/// <summary>
		/// Conversion Spherical to Cartesian coordinates on the ellipsoid. Angles are in degrees.
		/// <remarks>
		/// WARNING : RIGHT NOW - THIS IS A CONVERSION ON THE EARTH SPHERE
		/// </remarks>
		///
		/// </summary>
		static public void StoCe(ref double x, ref double y, ref double z, double lat, double lon)
		{
			z		 = Math.Cos(lon*degToRad) * Math.Sin((90-lat)*degToRad);
			x		 = Math.Sin(lon*degToRad) * Math.Sin((90-lat)*degToRad);
			y		 = Math.Cos((90-lat)*degToRad );
		}
		
		/// <summary>
		/// Computes the midpoint between two geographic points.
		/// </summary>
		
		static public void midPoint(double slat, double slon, double elat, double elon, ref double mlat, ref double mlon)
		{
			double r = 0.0;
			double x1 = 0.0,y1=0.0,z1=0.0,x2=0.0,y2=0.0,z2=0.0;
			StoCe(ref x1,ref y1,ref z1, slat, slon);
			StoCe(ref x2,ref y2 ,ref z2, elat, elon);
			// The midpoint of the chord is not on the unit sphere, but CtoS ignores the radius, so
			// the direction gives the midpoint of the great circle.
			CtoS((x1+x2)/2, (y1+y2)/2, (z1+z2)/2, ref mlat, ref mlon, ref r);
		}
		
		
		
		
		
		
		
		
		// define fields
		public static double[,] mVar = new double[361,181];  // magnetic variation
		


		/// <summary>
		/// Reads the grid file: 181 lines for latitude -90..90, each with 361 values separated by
		/// white space for longitude -180..180, in degrees.
		/// </summary>
		static public void LoadMagVar(string fn)
		{
			string[] lines = System.IO.File.ReadAllLines(fn);
			for (int lat = 0; lat < 181 && lat < lines.Length; lat++)
			{
				string[] vals = lines[lat].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				for (int lon = 0; lon < 361 && lon < vals.Length; lon++)
				{
					mVar[lon, lat] = double.Parse(vals[lon], System.Globalization.CultureInfo.InvariantCulture);
				}
			}
		}
		
		/// <summary>
		/// Rounds to the nearest whole degree and indexes [lon+180, lat+90], so inputs must lie in
		/// −90..90 and −180..180.
		/// </summary>
		static public double GetMagVar(double lat, double lon) 
		{
		    lat				= Math.Floor(lat+0.5);
		    lon				= Math.Floor(lon+0.5);
			int latIndex	=(int) (90+lat);
			int lonIndex	=(int) (180+lon);
   			return mVar[lonIndex,latIndex];
		}

		static public double max(double v1, double v2)                           
		{
		    if (v1 > v2) return v1;
		    else return v2;
		}     
		
		static public double min(double v1, double v2) 
		{
		    if (v1 < v2) return v1;
		    else return v2; 
		}    

		static public double distance(double lat1, double lon1, double lat2, double lon2)
		{
		    // distance in NM
		    lat1 *= degToRad;
		    lon1 *= degToRad;
		    lat2 *= degToRad;
		    lon2 *= degToRad;
		
		    double dLon = lon1 - lon2;
		
		    double a = Math.Pow(Math.Sin((lat1-lat2)/2),2) + Math.Cos(lat1)*Math.Cos(lat2)*Math.Pow(Math.Sin(dLon/2),2);
		    return 2*Math.Atan2(Math.Sqrt(a), Math.Sqrt(1-a))*radToNM;
		}

		static public double bearingTo(GeoCoordinate from,GeoCoordinate to,out double distNM)
		{
			double tc = bearingTo(from.Latitude,from.Longitude,to.Latitude,to.Longitude);
			// The distance comes from GeoCoordinate's meters divided by 1852, not from the
			// haversine NM used elsewhere.
			distNM = from.GetDistanceTo(to) / 1852.0;
			return tc;
		}
		/// <summary>
		/// bearingTo
		/// </summary>
		static public double bearingTo(double lat1,double lon1,double lat2,double lon2)
		{
		    lat1 *= degToRad;
		    lon1 *= degToRad;
		    lat2 *= degToRad;
		    lon2 *= degToRad;
		
		    double dLon = lon1 - lon2;
		
		    double a = Math.Pow(Math.Sin((lat1-lat2)/2),2) + Math.Cos(lat1)
		    	*Math.Cos(lat2)*Math.Pow(Math.Sin(dLon/2),2);
		    double c = 2*Math.Atan2(Math.Sqrt(a), Math.Sqrt(1-a));
		
		    double d = Math.Acos((Math.Sin(lat2)-Math.Sin(lat1)*Math.Cos(c))
		        / (Math.Sin(c)*Math.Cos(lat1)));
		    if (Math.Sin(lon2-lon1) < 0)
		    {
		        d = 2*Math.PI - d;
		    }
		    return d * radToDeg;
		}
		
		static public Geocode coordinateAt(double lat1, double lon1, double distance, double heading)
		{
		    double distRadians = distance / (earthRadius*Met2Nm);
		
		    lat1 *= degToRad;
		    lon1 *= degToRad;
		    double angRadian = degToRad * heading;
		
		    double lat2;
		    double lon2;
		
		    lat2 = Math.Asin( Math.Sin(lat1) * Math.Cos(distRadians) + Math.Cos(lat1) * Math.Sin(distRadians) * Math.Cos(angRadian) );
		
		    double d = Math.Atan2(Math.Sin(angRadian) * Math.Sin(distRadians) * Math.Cos(lat1), Math.Cos(distRadians) - Math.Sin(lat1) * Math.Sin(lat2));
		
		    lon2 = (lon1 + d + 3 * Math.PI) % (2 * Math.PI) - Math.PI;
		
		    return new Geocode(lat2*radToDeg , lon2*radToDeg);
		}
	}
}
