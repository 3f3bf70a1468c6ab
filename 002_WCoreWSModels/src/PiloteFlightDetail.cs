/*
 * Position snapshot for a call sign: coordinates, altitude, heading, ground speed and transponder.
 */
namespace WCoreWS.Models
{
    public class PiloteFlightDetail
    {
        public string CallSign { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Altitude { get; set; }
        public int Heading { get; set; }
        public int GroundSpeed { get; set; }
        /// <summary>
        /// Transponder is a string, so leading zeros in a code are kept.
        /// </summary>
        public string Transponder { get; set; }

    }
}
