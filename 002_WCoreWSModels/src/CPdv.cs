/*
 * Groups one Id with several byte-array payloads and two text forms, Stext and Sjson.
 */
namespace WCoreWS.Models;

public class CPdv
{
    public int Id { get; set; }
   
    /// <summary>
    /// None of these reference members is initialised, so each stays null until assigned.
    /// </summary>
    public byte[] Fs { get; set; }

    public byte[] Pmdg { get; set; }

    public byte[] Airbusx { get; set; }

    public byte[] Qualitywings { get; set; }

    public byte[] Ifly747 { get; set; }

    public byte[] Xplane { get; set; }

    public byte[] Squawbox { get; set; }

    public byte[] Fcsv { get; set; }

    public byte[] Pdf { get; set; }
    public byte[] Kml { get; set; }
    public string Stext { get; set; }
    public string Sjson { get; set; }
}
