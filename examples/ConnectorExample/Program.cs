// Example: plays one simulator through its stand-in in stubs/, then drives the real connector as
// the tracking client does: connect, start, pump messages, read the snapshot, write, disconnect.
//   dotnet run --project examples/ConnectorExample -- fs2020|p3d|fsuipc
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using FSUIPC;
using PrilaVex;
using Msfs = Microsoft.FlightSimulator.SimConnect;
using P3d = LockheedMartin.Prepar3D.SimConnect;

// The argument is lower-cased, so "FS2020" also works; with no argument the name is empty, fails
// the check and the program exits with 1.
string sim = args.Length > 0 ? args[0].ToLowerInvariant() : "";
if (sim != "fs2020" && sim != "p3d" && sim != "fsuipc")
{
    Console.Error.WriteLine("usage: dotnet run --project examples/ConnectorExample -- fs2020|p3d|fsuipc");
    return 1;
}

// Each run gets its own folder under the temp path, named with a fresh GUID, and deletes it at the
// end.
string folder = Path.Combine(Path.GetTempPath(), "connectorexample" + Guid.NewGuid().ToString("n"));
// Creates the file's parent directory first, because File.WriteAllText does not create missing
// directories.
void Write(string name, string text)
{
    string file = Path.Combine(folder, name);
    Directory.CreateDirectory(Path.GetDirectoryName(file));
    File.WriteAllText(file, text);
}

// Each branch below sets both: the connector to drive, and a reader that reports what the
// simulator side holds after the connector has written to it.
IBaseSimConnectWrapper connector;
Func<string> received;
const string Title = "Cessna 172 Example";
if (sim == "fsuipc")
{
    // The simulator writes its offsets, as any FSUIPC client can.
    FSUIPCConnection.Open();
    // Pass a length only for strings; for byte, short, int, uint, long and double, Offset<T> takes
    // the size from T. Setting Value marks the offset changed, so Process copies it into memory.
    void Poke<T>(int address, T value, int length = 0)
    {
        var offset = length > 0 ? new Offset<T>("example", address, length) : new Offset<T>("example", address);
        offset.Value = value;
        FSUIPCConnection.Process("example");
    }
    Poke<short>(0x3308, 8);
    Poke(0x3D00, Title, 256);
    // Latitude 45.7 in the units FsLatitude decodes: degrees times 10001750 times 2^32, divided by
    // 90.
    Poke(0x560, (long)(45.7 * 10001750.0 * 65536.0 * 65536.0 / 90.0));
    // Longitude 4.9 in the units FsLongitude decodes: degrees times 2^64, divided by 360.
    Poke(0x568, (long)(4.9 * 65536.0 * 65536.0 * 65536.0 * 65536.0 / 360.0));
    // Puts 1500 in the high 32 bits and leaves the low 32 bits zero.
    Poke(0x570, 1500L << 32);
    Poke(0xB80, 26); Poke(0xB98, 26);
    Poke(0xB7C, 8388608 / 2); Poke(0xB94, 8388608 / 2);
    Poke(0x13FC, 2);
    Poke(0x1400, 185.0); Poke(0x1420, "Rear Passenger", 16);
    Poke(0x1430, 50.0); Poke(0x1450, "Baggage", 16);
    connector = new CFSUIPC.FSP3D(SimType.FSX);
    received = () =>
    {
        // A separate "check" group, so Process reads only these two offsets and does not write the
        // "example" ones again.
        var baggage = new Offset<double>("check", 0x1430);
        var pause = new Offset<short>("check", 0x262);
        FSUIPCConnection.Process("check");
        return $"station 2 weight {baggage.Value}, pause offset {pause.Value}";
    };
}
else if (sim == "fs2020")
{
    // A community package with the aircraft's loose config files.
    Directory.CreateDirectory(Path.Combine(folder, "community/pkg/SimObjects/Airplanes/example_c172"));
    Write("community/pkg/SimObjects/Airplanes/example_c172\\aircraft.CFG", "[GENERAL]\nicao_type_designator = \"C172\"\nui_createdby = \"Example Studio\"\n");
    Write("community/pkg/simobjects/airplanes/example_c172\\flight_model.cfg", "[WEIGHT_AND_BALANCE]\n" +
        "station_load.0 = \"185, 0, 0, 0, Rear Passenger, 1\"\nstation_load.1 = \"50, 0, 0, 0, Baggage, 2\"\n");
    // The "AircraftLoaded" system state answers with this relative path, unlike the full path
    // given in the Prepar3D branch.
    Msfs.SimConnectSimulator.AircraftLoaded = "SimObjects\\Airplanes\\example_c172\\aircraft.CFG";
    // Each value is stored on object 0, the user aircraft, under its variable name, with case
    // ignored and no unit conversion.
    foreach (var (name, value) in Aircraft()) Msfs.SimConnectSimulator.Set(name, value);
    var fs2020 = new CFS2020.SimConnectFS2();
    fs2020.SetSimFolders(Path.Combine(folder, "community"), Path.Combine(folder, "root"));
    connector = fs2020;
    received = () => $"station 2 weight {Msfs.SimConnectSimulator.Get("PAYLOAD STATION WEIGHT:2")}, events " +
        string.Join(", ", Msfs.SimConnectSimulator.TransmittedEvents.Select(e => $"{e.Name}({e.Data})"));
}
else
{
    Write("sim/example_c172\\aircraft.cfg", "[GENERAL]\nui_createdby = \"Example Studio\"\n[WEIGHT_AND_BALANCE]\n" +
        "station_load.0 = \"185, 0, 0, 0, Rear Passenger\"\nstation_load.1 = \"50, 0, 0, 0, Baggage\"\n" +
        "station_name.0 = \"Rear Passenger\"\nstation_name.1 = \"Baggage\"\n");
    P3d.SimConnectSimulator.AircraftLoaded = Path.Combine(folder, "sim/example_c172/aircraft.cfg");
    foreach (var (name, value) in Aircraft()) P3d.SimConnectSimulator.Set(name, value);
    connector = new CP3D.SimConnectP3D();
    received = () => $"station 2 weight {P3d.SimConnectSimulator.Get("PAYLOAD STATION WEIGHT:2")}, events " +
        string.Join(", ", P3d.SimConnectSimulator.TransmittedEvents.Select(e => $"{e.Name}({e.Data})"));
}

// Subscribed before Connect and Start, so events raised while they run reach the handler.
connector.RaiseFSEvent += (s, e) => Console.WriteLine($"event: {e.Event} {e.Value}");
connector.SetWindowHandle(IntPtr.Zero);
Console.WriteLine($"connect: {connector.Connect()}");
connector.Start();
// Polls for 3.5 s, with a 50 ms sleep after each poll, so about 70 rounds, to let the connector's
// requests be answered before the snapshot is read.
Pump(3500);

SimData data = connector.Current;
Console.WriteLine($"aircraft: {data.Sim.PlaneName}");
Console.WriteLine($"ICAO: {(string.IsNullOrEmpty(data.PlaneIcao) ? "-" : data.PlaneIcao)}, ATC model: {(string.IsNullOrEmpty(data.Sim.AtcModel) ? "-" : data.Sim.AtcModel)}");
Console.WriteLine($"position: {data.Plane.PlaneLatitude:0.0000}, {data.Plane.PlaneLongitude:0.0000}, altitude {data.Plane.PlaneAltitude:0} ft");
Console.WriteLine($"fuel: {data.GetFuelQuantity():0.#} of {data.FuelCapacity():0.#} gal");
Console.WriteLine($"passengers: {data.GetPassengers()}, cargo: {data.GetCargo():0.#} lb");

// The reader below shows whether station 2 moved from its 50 lb.
Console.WriteLine($"set payload baggage 80 lb: {connector.SetPayload("baggage", 80)}");
// Paused before the reader runs, so the pause offset or the transmitted events appear in the
// printout.
connector.SetPause(true);
Console.WriteLine($"simulator received: {received()}");
connector.Disconnect();
// Cleanup failures are ignored, so the exit code stays 0.
try { Directory.Delete(folder, true); } catch { }
return 0;

void Pump(int milliseconds)
{
    var clock = Stopwatch.StartNew();
    while (clock.ElapsedMilliseconds < milliseconds)
    {
        connector.ReceiveSimConnectMessage();
        Thread.Sleep(50);
    }
}

// These variables match the aircraft files and offsets above: two 26-unit tanks, each half full,
// and stations of 185 and 50. It can be static because Title is a const.
static (string, object)[] Aircraft() => new (string, object)[]
{
    ("TITLE", Title), ("ATC MODEL", "C172"), ("PLANE LATITUDE", 45.7), ("PLANE LONGITUDE", 4.9), ("PLANE ALTITUDE", 4921.0),
    ("FUEL TANK LEFT MAIN CAPACITY", 26), ("FUEL TANK RIGHT MAIN CAPACITY", 26), ("FUEL TANK LEFT MAIN LEVEL", 0.5), ("FUEL TANK RIGHT MAIN LEVEL", 0.5),
    ("MAX GROSS WEIGHT", 2550), ("FUEL TOTAL QUANTITY WEIGHT", 156.0), ("PAYLOAD STATION COUNT", 2),
    ("PAYLOAD STATION WEIGHT:1", 185.0), ("PAYLOAD STATION WEIGHT:2", 50.0),
};
