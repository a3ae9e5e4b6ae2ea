// Stands in for the Lidgren.Network configuration, enums and exception that the game's network wrappers use.
using System;
using System.Net;

namespace Lidgren.Network
{
	public sealed class NetConfiguration
	{
		internal readonly string AppIdentifier;
		public int MaxConnections = 32;
		public int Port = 0;
		public int SendBufferSize = 131071;
		public int MaximumTransmissionUnit = 1400;
		/// <summary>
		/// Where DiscoverLocalServers sends its request; the loopback address keeps every packet on this machine.
		/// </summary>
		public IPAddress BroadcastAddress = IPAddress.Loopback;

		public NetConfiguration( string AppIdentifier )
		{
			this.AppIdentifier = AppIdentifier ?? "";
		}
	}

	public enum NetMessageType
	{
		None,
		Data,
		StatusChanged,
		ServerDiscovered,
		ConnectionApproval,
		ConnectionRejected,
		BadMessageReceived,
		ConnectionLatencyUpdated
	}

	public enum NetConnectionStatus
	{
		Disconnected,
		Connecting,
		Connected
	}

	/// <summary>
	/// Every message is delivered reliably and in order; the game uses no other channel.
	/// </summary>
	public enum NetChannel
	{
		ReliableInOrder1
	}

	public sealed class NetException : Exception
	{
		public NetException( string Message ) : base( Message )
		{
		}

		public NetException( string Message, Exception Inner ) : base( Message, Inner )
		{
		}
	}

	public sealed class NetStatistics
	{
		public long BytesSent;
		public long BytesReceived;
	}
}
