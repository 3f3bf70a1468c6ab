/*
 * Declares the mission enumerations for file types, prompt types, actions, conditions and action
 * triggers, each member pinned to an explicit integer starting at zero.
 */
namespace WMission
{
    #region File and folder structures

    ///<summary>Enumeration pour le type de fichier</summary>
    public enum MissionFileType
    {
        /// <summary>
        /// Values run 0 to 8 with no gaps, so an int cast to this type names a member only within
        /// that range.
        /// </summary>
        Flight = 0,
        PDV = 1,
        Doc = 2,
        Image = 3,
        Scenery = 4,
        Others = 5,
        Wave = 6,
        MFile=7,
        MFolder=8
    }
    #endregion


    #region Message box

    public enum PromptType
    {
        Text = 0,
        FileType = 1,
        SpawnObject = 2
    }

    #endregion

    #region WM_Mission

    #region Action

    /// <summary>
    /// Action type
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Pinned values keep each member's number fixed if members are reordered.
        /// </summary>
        Message = 0,
        SimValue = 1,
        Spawn = 2,
        AddPoints = 3,
        EndMission = 4,
        Image = 5,
        Wave = 6,
        FailureOn=7,
        FailureOff=8   
    }

    #endregion

    #region Condition

    /// <summary>
    /// Condition type
    /// </summary>
    public enum ConditionType
    {
        GeoPoint = 0,
        Altitude = 1,
        GroundAltitude = 2,
        SpeedGS = 3,
        SpeedIAS = 4,
        Heading = 5,
        MnFromTakeoff = 6,
        Cylindre = 7
    }

    #endregion

    /// <summary>
    /// ActionTrigger
    /// </summary>
    public enum ActionTrigger
    {
        /// <summary>
        /// Only 0 and 1 name members; any other int cast here names none.
        /// </summary>
        OnEnter = 0,
        OnExit = 1
    }

    #endregion
}
