/*
 * Describes a runway by both of its ends, each with its own ident, coordinates and heading, so one
 * record covers either direction of use.
 */
namespace WCoreWS.Models;

public class SimRunway
{
    public string PrimaryIdent { get; set; }
    public string SecondaryIdent { get; set; }
    public double PrimaryLatitude { get; set; }
    public double PrimaryLongitude { get; set; }
    public double SecondaryLatitude { get; set; }
    public double SecondaryLongitude { get; set; }
    public double PrimaryHeading { get; set; }
    public double SecondaryHeading { get; set; }
}
