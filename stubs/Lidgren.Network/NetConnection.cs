// Stands in for the Lidgren.Network NetConnection: one peer, with the state of its reliable ordered channel.
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Lidgren.Network
{
	public sealed class NetConnection
	{
		internal readonly NetBase Owner;
		internal readonly IPEndPoint RemoteEndPoint;
		private volatile NetConnectionStatus status = NetConnectionStatus.Connecting;
		private float averageRoundtripTime = -1f;
		internal bool Approved;
		internal double LastReceived;
		internal double LastPing;
		internal double LastHandshake = double.MinValue;
		internal int HandshakeAttempts;
		internal uint NextSendSequence;
		internal uint NextExpectedSequence;
		internal readonly Queue<Fragment> SendQueue = new Queue<Fragment>();
		internal readonly Dictionary<uint, Fragment> InFlight = new Dictionary<uint, Fragment>();
		internal readonly Dictionary<uint, Fragment> Early = new Dictionary<uint, Fragment>();
		internal readonly MemoryStream Partial = new MemoryStream();
		internal readonly List<uint> PendingAcks = new List<uint>();
		internal long BytesSent;
		internal long BytesReceived;
		internal long Resends;

		internal NetConnection( NetBase Owner, IPEndPoint RemoteEndPoint, double Now )
		{
			this.Owner = Owner;
			this.RemoteEndPoint = RemoteEndPoint;
			this.LastReceived = Now;
		}

		public NetConnectionStatus Status
		{
			get { return this.status; }
			internal set { this.status = value; }
		}

		/// <summary>
		/// In seconds; 0.1 until the first ping has been answered.
		/// </summary>
		public float AverageRoundtripTime
		{
			get { return this.averageRoundtripTime < 0 ? 0.1f : this.averageRoundtripTime; }
		}

		internal void AddRoundtripSample( float Seconds )
		{
			this.averageRoundtripTime = this.averageRoundtripTime < 0 ? Seconds : this.averageRoundtripTime * 0.8f + Seconds * 0.2f;
		}

		public void Approve()
		{
			this.Owner.ApproveConnection( this );
		}

		/// <summary>
		/// The reason reaches the peer as its status change text; queued reliable messages are not waited for.
		/// </summary>
		public void Disconnect( string Reason, float LingerSeconds )
		{
			this.Owner.DisconnectConnection( this, Reason, true );
		}
	}

	internal sealed class Fragment
	{
		public uint Sequence;
		public bool Last;
		public byte[] Payload;
		public double SentAt;
	}
}
