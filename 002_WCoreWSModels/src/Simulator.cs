/*
 * Supported simulators numbered by declaration order; inserting a value earlier would renumber
 * every later one.
 */
namespace WCoreWS.Models;

public enum Simulator
{
    FSX,
    P3DV2,
    P3DV3,
    P3DV4,
    P3DV5,
    FS2020,
    XPlane,
    P3DV6,
    FS2024
}
