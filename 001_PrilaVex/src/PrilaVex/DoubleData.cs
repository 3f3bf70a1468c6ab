/*
 * Holds one double in a struct whose memory layout is fixed and unpadded.
 */
using System.Runtime.InteropServices;

namespace PrilaVex
{
    /// <summary>
    /// Pack=1 removes alignment padding, so the struct takes exactly eight bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct DoubleData
    {
        public double Value;
    }
}
