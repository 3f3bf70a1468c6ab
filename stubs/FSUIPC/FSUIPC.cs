// Stand-in for the FSUIPC client library and the FSUIPC module inside the simulator, which cannot
// be had on this machine. An in-memory offset area plays the module's memory: offsets are
// registered in groups, Process writes a group's changed (and write-only) offsets into the area
// and reads the others back, little-endian. A test or example plays the simulator by writing
// offsets through its own Offset<T> objects, as any FSUIPC client can; FSUIPCSimulator says
// whether a simulator runs. Only the members the FSUIPC connector calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FSUIPC
{
    public enum FSUIPCError
    {
        FSUIPC_ERR_NOFS = 2,
        FSUIPC_ERR_NOTOPEN = 4,
        FSUIPC_ERR_SENDMSG = 9,
    }

    public class FSUIPCException : Exception
    {
        public FSUIPCError FSUIPCErrorCode { get; }

        public FSUIPCException(FSUIPCError code, string message) : base(message)
        {
            FSUIPCErrorCode = code;
        }
    }

    /// <summary>The simulator side: whether a simulator with its FSUIPC module runs.</summary>
    public static class FSUIPCSimulator
    {
        internal static readonly object Gate = new object();
        internal static readonly byte[] Memory = new byte[0x10000];
        internal static readonly Dictionary<string, List<Offset>> Groups = new Dictionary<string, List<Offset>>();

        public static bool Running { get; set; } = true;

        /// <summary>A fresh simulator: memory cleared, every offset unregistered, connection closed.</summary>
        public static void Reset()
        {
            lock (Gate)
            {
                Array.Clear(Memory, 0, Memory.Length);
                Groups.Clear();
                FSUIPCConnection.Close();
                Running = true;
            }
        }
    }

    /// <summary>One offset of FSUIPC memory, as bytes; Offset&lt;T&gt; gives them a type.</summary>
    public abstract class Offset
    {
        internal readonly int Address;
        internal readonly bool WriteOnly;
        internal readonly byte[] Data;
        internal bool Changed;

        internal Offset(string group, int address, int length, bool writeOnly)
        {
            Address = address;
            WriteOnly = writeOnly;
            Data = new byte[length];
            lock (FSUIPCSimulator.Gate)
            {
                if (!FSUIPCSimulator.Groups.TryGetValue(group, out var list)) FSUIPCSimulator.Groups[group] = list = new List<Offset>();
                list.Add(this);
            }
        }
    }

    public class Offset<T> : Offset
    {
        public Offset(int address) : this("", address, 0, false) { }
        public Offset(int address, bool writeOnly) : this("", address, 0, writeOnly) { }
        public Offset(int address, int length) : this("", address, length, false) { }
        public Offset(string group, int address) : this(group, address, 0, false) { }
        public Offset(string group, int address, bool writeOnly) : this(group, address, 0, writeOnly) { }
        public Offset(string group, int address, int length) : this(group, address, length, false) { }
        public Offset(string group, int address, int length, bool writeOnly)
            : base(group, address, length > 0 ? length : Size(), writeOnly) { }

        static int Size()
        {
            Type t = typeof(T);
            if (t == typeof(byte)) return 1;
            if (t == typeof(short)) return 2;
            if (t == typeof(int) || t == typeof(uint)) return 4;
            if (t == typeof(long) || t == typeof(double)) return 8;
            throw new ArgumentException("A length is needed for an offset of " + t.Name);
        }

        public T Value
        {
            get
            {
                lock (FSUIPCSimulator.Gate)
                {
                    object v;
                    Type t = typeof(T);
                    if (t == typeof(byte)) v = Data[0];
                    else if (t == typeof(short)) v = BitConverter.ToInt16(Data, 0);
                    else if (t == typeof(int)) v = BitConverter.ToInt32(Data, 0);
                    else if (t == typeof(uint)) v = BitConverter.ToUInt32(Data, 0);
                    else if (t == typeof(long)) v = BitConverter.ToInt64(Data, 0);
                    else if (t == typeof(double)) v = BitConverter.ToDouble(Data, 0);
                    else if (t == typeof(string))
                    {
                        int end = Array.IndexOf(Data, (byte)0);
                        v = Encoding.ASCII.GetString(Data, 0, end < 0 ? Data.Length : end);
                    }
                    else if (t == typeof(BitArray)) v = new BitArray(Data);
                    else v = Data.Clone();
                    return (T)v;
                }
            }
            set
            {
                byte[] raw;
                switch (value)
                {
                    case byte b: raw = new[] { b }; break;
                    case short s: raw = BitConverter.GetBytes(s); break;
                    case int i: raw = BitConverter.GetBytes(i); break;
                    case uint u: raw = BitConverter.GetBytes(u); break;
                    case long l: raw = BitConverter.GetBytes(l); break;
                    case double d: raw = BitConverter.GetBytes(d); break;
                    case string text: raw = Encoding.ASCII.GetBytes(text); break;
                    case BitArray bits: raw = new byte[Data.Length]; bits.CopyTo(raw, 0); break;
                    default: raw = (byte[])(object)value; break;
                }
                Put(raw);
            }
        }

        /// <summary>Sets the value from any number, or from raw bytes.</summary>
        public void SetValue(object value)
        {
            if (value is byte[] raw) Put(raw);
            else Value = (T)Convert.ChangeType(value, typeof(T));
        }

        void Put(byte[] raw)
        {
            lock (FSUIPCSimulator.Gate)
            {
                Array.Clear(Data, 0, Data.Length);
                Array.Copy(raw, Data, Math.Min(raw.Length, Data.Length));
                Changed = true;
            }
        }
    }

    public static class FSUIPCConnection
    {
        static bool open;

        public static void Open()
        {
            lock (FSUIPCSimulator.Gate)
            {
                if (!FSUIPCSimulator.Running)
                    throw new FSUIPCException(FSUIPCError.FSUIPC_ERR_NOFS, "FSUIPC Error #2: FSUIPC_ERR_NOFS. Cannot find FSUIPC or WideFS.");
                open = true;
            }
        }

        public static void Close()
        {
            lock (FSUIPCSimulator.Gate) open = false;
        }

        public static void Process() => Process("");

        /// <summary>Writes the group's offsets set since the last process (write-only ones every
        /// time), then reads the others from memory.</summary>
        public static void Process(string group)
        {
            lock (FSUIPCSimulator.Gate)
            {
                if (!open) throw new FSUIPCException(FSUIPCError.FSUIPC_ERR_NOTOPEN, "FSUIPC Error #4: FSUIPC_ERR_NOTOPEN. The connection to FSUIPC is not open.");
                if (!FSUIPCSimulator.Running) throw new FSUIPCException(FSUIPCError.FSUIPC_ERR_SENDMSG, "FSUIPC Error #9: FSUIPC_ERR_SENDMSG. The simulator has closed.");
                if (!FSUIPCSimulator.Groups.TryGetValue(group, out var offsets)) return;
                var written = offsets.Where(o => o.Changed || o.WriteOnly).ToList();
                foreach (Offset o in written)
                {
                    Array.Copy(o.Data, 0, FSUIPCSimulator.Memory, o.Address, o.Data.Length);
                    o.Changed = false;
                }
                foreach (Offset o in offsets.Except(written))
                    Array.Copy(FSUIPCSimulator.Memory, o.Address, o.Data, 0, o.Data.Length);
            }
        }

        /// <summary>The simulator's UTC date and time, from its zulu offsets.</summary>
        public static DateTime UTCDateTime
        {
            get
            {
                lock (FSUIPCSimulator.Gate)
                {
                    byte[] m = FSUIPCSimulator.Memory;
                    int year = BitConverter.ToInt16(m, 0x240);
                    if (year < 1) return new DateTime();
                    return new DateTime(year, 1, 1, m[0x23B], m[0x23C], m[0x23A]).AddDays(BitConverter.ToInt16(m, 0x23E) - 1);
                }
            }
        }
    }

    public class FsLatitude
    {
        public double DecimalDegrees { get; }

        public FsLatitude(long fsUnits)
        {
            DecimalDegrees = fsUnits * 90.0 / (10001750.0 * 65536.0 * 65536.0);
        }
    }

    public class FsLongitude
    {
        public double DecimalDegrees { get; }

        public FsLongitude(long fsUnits)
        {
            DecimalDegrees = fsUnits * 360.0 / (65536.0 * 65536.0 * 65536.0 * 65536.0);
        }
    }

    /// <summary>Only a field type of the connector; it is never used.</summary>
    public class FsLatLonQuadrilateral { }

    /// <summary>Only a field type of the connector; it is never used.</summary>
    public class AITrafficServices { }
}
