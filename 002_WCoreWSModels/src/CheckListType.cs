namespace WCoreWS.Models
{
    public enum CheckListType
    {
        /// <summary>
        /// Checks carried out before engine startup
        /// </summary>
        BeforeStart,
        /// <summary>
        /// Checks carried out before the aircraft moves
        /// </summary>
        BeforeTaxi,
        /// <summary>
        /// Checks to be carried out before take-off
        /// </summary>
        BeforeTakeOff,
        /// <summary>
        /// Control to be carried out as soon as the plane takes off
        /// </summary>
        AfterTakeOff,
        /// <summary>
        /// Later phases, declared without summaries.
        /// </summary>
        Climb,
        Approach,
        Landing,
        Parking
    }
}
