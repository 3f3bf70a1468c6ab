namespace WCoreWS.Models;

/// <summary>
/// There's two kind of admin roles
/// - One is per activity (VR/...)
/// - The other is generic
/// </summary>
public enum AdminRoles
{
    /// <summary>
    /// Pilot
    /// </summary>
    None = 0,
    /// <summary>
    /// Tester
    /// </summary>
    Testeur = 70,
    /// <summary>
    /// Create Mission
    /// </summary>
    MissionCreateur = 80,
    /// <summary>
    /// Manage VR
    /// </summary>
    AdminVR = 90,
    /// <summary>
    /// Manage Cargo
    /// </summary>
    AdminCargo = 91,
    /// <summary>
    /// Manage VIP
    /// </summary>
    AdminVIP = 92,
    /// <summary>
    /// Manage Mission
    /// </summary>
    AdminMission = 93,
    /// <summary>
    /// Generic Admin
    /// </summary>
    AllAdmin = 99
}
