/*
 * Exposes TcpClient through ICrossTcpClient with explicit interface members that forward to the
 * inherited ones. The interface's GetStream wraps the network stream in a CrossStream with no
 * decompression.
 */
using System.Net.Sockets;
using Garsaro.Interfaces;

namespace Garsaro.Helpers.NetStandard.CrossPlatform
{
    public class CrossTcpClient : TcpClient, ICrossTcpClient
    {
        /// <summary>
        /// Each call builds a new CrossStream around TcpClient.GetStream.
        /// </summary>
        ICrossStream ICrossTcpClient.GetStream() { return new CrossStream(GetStream()); }
		bool ICrossTcpClient.Connected { get { return Connected; } }

		bool ICrossTcpClient.NoDelay { get { return NoDelay; } set { NoDelay = value; } }

		int ICrossTcpClient.ReceiveBufferSize { get { return ReceiveBufferSize; } set { ReceiveBufferSize = value; } }

		int ICrossTcpClient.ReceiveTimeout { get { return ReceiveTimeout; } set { ReceiveTimeout = value; } }

		int ICrossTcpClient.SendBufferSize { get { return SendBufferSize; } set { SendBufferSize = value; } }

		int ICrossTcpClient.SendTimeout { get { return SendTimeout; } set { SendTimeout = value; } }

		void ICrossTcpClient.Close() { Close(); }

		void ICrossTcpClient.Connect(string hostname, int port) { Connect(hostname, port); }
    }
}
