/*
 * Kinds of NavPoint, numbered from zero in declared order.
 */
namespace WCoreWS.Models
{
    public enum NavType
    {
        VOR,
        NDB,
        WPT
    }
}
