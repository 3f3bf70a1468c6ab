/*
 * Lists the configured fault checks as seventeen MalusParameters entries, each naming a fault with
 * a Threshold and a Duration. Many names match FlightLogHeader members, such as StartTaxiOverspeed
 * or ClimbOverSpeed10000. Count is never set here, so every entry starts at 0.
 */
namespace WCoreWS.Models;

public class MalusParameters
{
    public string? Name { get; set; }
    public int Count { get; set; }
    public int Threshold { get; set; }
    public int Duration { get; set; }
}

public class CFaults
{

    /// <summary>
    /// Faults is a public field, so callers can replace the whole list as well as edit its entries.
    /// </summary>
    public List<MalusParameters> Faults;

    public CFaults()
    {
        Faults = new List<MalusParameters>();

        // Threshold 1 is used for the names that FlightLogHeader stores as bool flags, such as
        // Stall or TakeOffNoFlaps. The other names carry larger limits, such as 21 for Pitch or
        // 5000 for VS.
        Faults.Add(new MalusParameters{Name = "Pitch", Threshold = 21, Duration = 30});
        Faults.Add(new MalusParameters{Name = "Bank", Threshold = 36, Duration = 30});
        Faults.Add(new MalusParameters{Name = "GForce", Threshold = 4, Duration = 10});
        Faults.Add(new MalusParameters{Name = "VS", Threshold = 5000, Duration = 60});
        Faults.Add(new MalusParameters{Name = "Overspeed", Threshold = 1, Duration = 30});
        Faults.Add(new MalusParameters{Name = "Stall", Threshold = 1, Duration = 30});
        Faults.Add(new MalusParameters{Name = "TakeOffNoFlaps", Threshold = 1, Duration = 30});
        Faults.Add(new MalusParameters{Name = "TakeOffFlapsOver5000", Threshold = 1, Duration = 30});
        Faults.Add(new MalusParameters{Name = "TakeOffGearDownOver1500", Threshold = 1, Duration = 30});
        Faults.Add(new MalusParameters{Name = "LandingFlapsUpUnder1000", Threshold = 1, Duration = 30});
        Faults.Add(new MalusParameters{Name = "LandingGearUpOver1000", Threshold = 1, Duration = 30});
        Faults.Add(new MalusParameters{Name = "StartTaxiOverspeed", Threshold = 36, Duration = 30});
        Faults.Add(new MalusParameters{Name = "EndTaxiOverspeed", Threshold = 36, Duration = 30});
        // The 5000 and 10000 speed checks differ only in Threshold, 260 against 290, and all four
        // of them use Duration 60.
        Faults.Add(new MalusParameters{Name = "ClimbOverSpeed5000", Threshold = 260, Duration = 60});
        Faults.Add(new MalusParameters{Name = "ClimbOverSpeed10000", Threshold = 290, Duration = 60});
        Faults.Add(new MalusParameters{Name = "DescentOverSpeed5000", Threshold = 260, Duration = 60});
        Faults.Add(new MalusParameters{Name = "DescentOverSpeed10000", Threshold = 290, Duration = 60});

       
        
    }

}
