namespace CCalsario
{
    /// <summary>
    /// A simulated object to place in the simulator: its title and initial position. OnGround is 1
    /// on the ground and 0 in the air; Airspeed is in knots.
    /// </summary>
    public class Object2Spawn
    {
        public string Title { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Pitch { get; set; }
        public double Bank { get; set; }
        public double Heading { get; set; }
        public uint OnGround { get; set; }
        public uint Airspeed { get; set; }
    }

    /// <summary>
    /// One waypoint of a spawned object's route; Altitude in feet, KtsSpeed in knots.
    /// </summary>
    public class SpawnObjectWaypoint
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double KtsSpeed { get; set; }
    }
}
