using System.Runtime.InteropServices;

namespace CP3D
{
    /// <summary>
    /// Sequential layout with no padding matches the raw 8-byte data block marshaled from
    /// SimConnect.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    internal struct DoubleData
    {
        public double Value;
    }
}
