/*
 * Sends one-way UDP datagrams to a fixed address and port: DREF packets that set a named value to
 * a float, and CMND packets that carry a named command. Both methods share one UdpClient, which
 * the constructor creates and Dispose closes.
 */
using System;
using System.Net.Sockets;
using System.Text;

namespace CFSUIPC
{
    public class XPlaneUdpClient : IDisposable
    {
        private readonly UdpClient _udpClient;
        private readonly string _ipAddress;
        private readonly int _port;

        public XPlaneUdpClient(string ipAddress = "127.0.0.1", int port = 49000)
        {
            _ipAddress = ipAddress;
            _port = port;
            _udpClient = new UdpClient();
        }

        // Write Dataref
        public void WriteDataRef(string dataref, float value)
        {
            byte[] header = Encoding.ASCII.GetBytes("DREF\0");
            byte[] valueBytes = BitConverter.GetBytes(value);
            byte[] dataRefBytes = Encoding.ASCII.GetBytes(dataref);
            // The packet is a fixed 509 bytes: a 5-byte header, the float at offset 5 and the name
            // from offset 9. Unused bytes stay zero and end the name. A name over 500 bytes makes
            // BlockCopy throw.
            byte[] buffer = new byte[509];
            Buffer.BlockCopy(header, 0, buffer, 0, header.Length);
            Buffer.BlockCopy(valueBytes, 0, buffer, 5, valueBytes.Length);
            Buffer.BlockCopy(dataRefBytes, 0, buffer, 9, dataRefBytes.Length);
            _udpClient.Send(buffer, buffer.Length, _ipAddress, _port);
        }

        // Write Command
        public void SendCommand(string command)
        {
            byte[] header = Encoding.ASCII.GetBytes("CMND\0");
            byte[] commandBytes = Encoding.ASCII.GetBytes(command);
            // Header plus name only, so the name has no trailing zero.
            byte[] dataBuffer = new byte[header.Length + commandBytes.Length];
            Buffer.BlockCopy(header, 0, dataBuffer, 0, header.Length);
            Buffer.BlockCopy(commandBytes, 0, dataBuffer, header.Length, commandBytes.Length);
            _udpClient.Send(dataBuffer, dataBuffer.Length, _ipAddress, _port);
        }

        public void Dispose()
        {
            _udpClient?.Close();
        }
    }
}
