/*
 * Landing and take-off runway names; the constructor starts both lists empty, never null.
 */
namespace WCoreWS.Models
{
    public class RunwaysResponse
    {
        public List<string> LandingRunways { get; set; }
        public List<string> TakeOffRunways { get; set; }

        public RunwaysResponse()
        {
            LandingRunways = new List<string>();
            TakeOffRunways = new List<string>();
        }
    }
}
