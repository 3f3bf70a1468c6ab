/*
 * Asks for runway choices at an airport given wind direction and speed.
 */
namespace WCoreWS.Models
{
    public class RunwaysRequest
    {
        public string Icao { get; set; }
        public double WinDir { get; set; }
        public double WinSpeed { get; set; }
    }
}
