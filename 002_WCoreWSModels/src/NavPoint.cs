/*
 * Navigation point with an identifier, a region, a NavType kind and coordinates.
 */
namespace WCoreWS.Models
{
    public class NavPoint
    {
        public string Ident { get; set; }
        public string Region { get; set; }
        public NavType Type { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
