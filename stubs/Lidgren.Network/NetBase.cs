// Stands in for the Lidgren.Network NetBase: the UDP socket, its network thread, handshake, acks, resends and timeouts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Lidgren.Network
{
	/// <summary>
	/// These packet kinds make up the stub's own wire format, so a peer running the real
	/// Lidgren.Network library cannot talk to it.
	/// </summary>
	internal enum PacketKind : byte
	{
		Connect = 1,
		ConnectResponse,
		ConnectionEstablished,
		Data,
		Ack,
		Ping,
		Pong,
		Disconnect,
		Discovery,
		DiscoveryResponse
	}

	public abstract class NetBase : IDisposable
	{
		internal const double HandshakeInterval = 0.5;
		internal const int MaxHandshakeAttempts = 8;
		internal const double PingInterval = 1.0;
		internal const double ConnectionTimeout = 10.0;
		private const int Window = 64;

		protected readonly NetConfiguration Config;
		internal readonly object Sync = new object();
		internal readonly Dictionary<IPEndPoint, NetConnection> Connections = new Dictionary<IPEndPoint, NetConnection>();
		private readonly Queue<Incoming> incoming = new Queue<Incoming>();
		private readonly bool[] enabledTypes = new bool[Enum.GetValues( typeof( NetMessageType ) ).Length];
		private readonly List<Delayed> delayed = new List<Delayed>();
		private readonly Random random = new Random();
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private Socket socket;
		private volatile bool running;

		public NetStatistics Statistics = new NetStatistics();
		public float SimulatedMinimumLatency;
		public float SimulatedLatencyVariance;
		public float SimulatedLoss;
		public float SimulatedDuplicates;

		protected NetBase( NetConfiguration Config )
		{
			this.Config = Config;
			for ( int i = 0; i < this.enabledTypes.Length; i++ )
				this.enabledTypes[i] = true;
			this.enabledTypes[(int)NetMessageType.ConnectionApproval] = false;
		}

		internal static double Now
		{
			get { return clock.Elapsed.TotalSeconds; }
		}

		/// <summary>
		/// Binds the configuration's port (0 picks a free one); a port already in use throws NetException.
		/// </summary>
		public void Start()
		{
			lock ( this.Sync )
			{
				if ( this.running )
					return;
				Socket s;
				try
				{
					s = new Socket( AddressFamily.InterNetworkV6, SocketType.Dgram, ProtocolType.Udp );
					s.DualMode = true;
				}
				catch ( SocketException )
				{
					s = new Socket( AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp );
				}
				try
				{
					s.Bind( new IPEndPoint( s.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, this.Config.Port ) );
				}
				catch ( SocketException ex )
				{
					s.Close();
					throw new NetException( ex.Message, ex );
				}
				s.EnableBroadcast = true;
				s.SendBufferSize = Math.Max( this.Config.SendBufferSize, 1 << 18 );
				s.ReceiveBufferSize = 1 << 20;
				this.socket = s;
				this.incoming.Clear();
				this.running = true;
				Thread thread = new Thread( this.Run );
				thread.IsBackground = true;
				thread.Name = this.GetType().Name;
				thread.Start();
			}
		}

		/// <summary>
		/// Tells every peer the reason, then closes the socket; Start may be called again afterwards.
		/// </summary>
		public void Shutdown( string Reason )
		{
			lock ( this.Sync )
			{
				if ( !this.running )
					return;
				foreach ( NetConnection connection in new List<NetConnection>( this.Connections.Values ) )
					this.DisconnectConnection( connection, Reason, true );
				foreach ( Delayed d in this.delayed )
					this.SendNow( d.Data, d.Data.Length, d.To );
				this.delayed.Clear();
				this.running = false;
				this.socket.Close();
				this.socket = null;
			}
		}

		public void Dispose()
		{
			this.Shutdown( "Disposed" );
		}

		public NetBuffer CreateBuffer()
		{
			return new NetBuffer();
		}

		public void SetMessageTypeEnabled( NetMessageType Type, bool Enabled )
		{
			this.enabledTypes[(int)Type] = Enabled;
		}

		public string GetStatisticsString( NetConnection Connection )
		{
			if ( Connection == null )
				return "(no connection)";
			lock ( this.Sync )
				return Connection.RemoteEndPoint + " " + Connection.Status + ", RTT " + (int)( Connection.AverageRoundtripTime * 1000 ) + " ms, " +
					Connection.BytesSent + " Bytes Sent, " + Connection.BytesReceived + " Bytes Rec, " + Connection.Resends + " resends, " +
					Connection.InFlight.Count + " unacked";
		}

		/// <summary>
		/// Fills IntoBuffer with the next waiting message; false when none waits.
		/// </summary>
		protected bool ReadMessageInternal( NetBuffer IntoBuffer, out NetMessageType Type, out NetConnection Sender )
		{
			lock ( this.Sync )
			{
				if ( this.incoming.Count == 0 )
				{
					Type = NetMessageType.None;
					Sender = null;
					return false;
				}
				Incoming message = this.incoming.Dequeue();
				IntoBuffer.Reset( message.Data, message.Data.Length );
				Type = message.Type;
				Sender = message.Sender;
				return true;
			}
		}

		/// <summary>
		/// Splits the message into fragments that fit the MTU; they are sent in a window and resent until acked.
		/// </summary>
		protected void SendMessageInternal( NetBuffer Message, NetConnection Connection )
		{
			// Every message takes the same reliable, ordered fragment path. The real
			// Lidgren.Network also offers unreliable and sequenced delivery, which this stub
			// lacks.
			if ( Connection == null )
				throw new NetException( "No connection to send to" );
			lock ( this.Sync )
			{
				if ( Connection.Status == NetConnectionStatus.Disconnected || !this.running )
					return;
				int fragmentSize = Math.Max( 100, Math.Min( this.Config.MaximumTransmissionUnit, 60000 ) - 32 );
				int offset = 0;
				do
				{
					int count = Math.Min( fragmentSize, Message.LengthBytes - offset );
					Fragment fragment = new Fragment();
					fragment.Sequence = Connection.NextSendSequence++;
					fragment.Payload = new byte[count];
					Buffer.BlockCopy( Message.Data, offset, fragment.Payload, 0, count );
					offset += count;
					fragment.Last = offset >= Message.LengthBytes;
					Connection.SendQueue.Enqueue( fragment );
				} while ( offset < Message.LengthBytes );
				this.FlushReliable( Connection, Now );
			}
		}

		internal void Enqueue( NetMessageType Type, NetBuffer Data, NetConnection Sender )
		{
			if ( !this.enabledTypes[(int)Type] )
				return;
			Incoming message = new Incoming();
			message.Type = Type;
			message.Data = new byte[Data.LengthBytes];
			Buffer.BlockCopy( Data.Data, 0, message.Data, 0, Data.LengthBytes );
			message.Sender = Sender;
			this.incoming.Enqueue( message );
		}

		internal void EnqueueText( NetMessageType Type, string Text, NetConnection Sender )
		{
			NetBuffer buffer = new NetBuffer();
			buffer.Write( Text );
			this.Enqueue( Type, buffer, Sender );
		}

		internal bool IsEnabled( NetMessageType Type )
		{
			return this.enabledTypes[(int)Type];
		}

		internal void SetStatus( NetConnection Connection, NetConnectionStatus Status, string Reason )
		{
			if ( Connection.Status == Status )
				return;
			Connection.Status = Status;
			if ( Status == NetConnectionStatus.Disconnected )
			{
				NetConnection known;
				if ( this.Connections.TryGetValue( Connection.RemoteEndPoint, out known ) && known == Connection )
					this.Connections.Remove( Connection.RemoteEndPoint );
				Connection.SendQueue.Clear();
				Connection.InFlight.Clear();
			}
			this.EnqueueText( NetMessageType.StatusChanged, Reason, Connection );
		}

		internal void ApproveConnection( NetConnection Connection )
		{
			lock ( this.Sync )
			{
				if ( Connection.Status == NetConnectionStatus.Disconnected )
					throw new NetException( "The connection is already closed" );
				Connection.Approved = true;
				this.SendControl( PacketKind.ConnectResponse, Connection.RemoteEndPoint, Connection );
			}
		}

		internal void DisconnectConnection( NetConnection Connection, string Reason, bool TellPeer )
		{
			lock ( this.Sync )
			{
				if ( Connection.Status == NetConnectionStatus.Disconnected )
					return;
				if ( TellPeer && this.running )
					this.SendDisconnect( Connection.RemoteEndPoint, Reason, Connection );
				this.SetStatus( Connection, NetConnectionStatus.Disconnected, Reason ?? "" );
			}
		}

		/// <summary>
		/// Sent twice, as nothing resends it; a peer that misses both times out.
		/// </summary>
		internal void SendDisconnect( IPEndPoint To, string Reason, NetConnection Connection )
		{
			NetBuffer packet = new NetBuffer();
			packet.Write( (byte)PacketKind.Disconnect );
			packet.Write( Reason ?? "" );
			this.SendPacket( packet, To, Connection );
			this.SendPacket( packet, To, Connection );
		}

		internal void SendControl( PacketKind Kind, IPEndPoint To, NetConnection Connection )
		{
			NetBuffer packet = new NetBuffer();
			packet.Write( (byte)Kind );
			if ( Kind == PacketKind.Connect || Kind == PacketKind.Discovery )
				packet.Write( this.Config.AppIdentifier );
			this.SendPacket( packet, To, Connection );
		}

		/// <summary>
		/// Applies the simulated loss, duplicates and latency, then hands the datagram to the socket.
		/// </summary>
		internal void SendPacket( NetBuffer Packet, IPEndPoint To, NetConnection Connection )
		{
			this.Statistics.BytesSent += Packet.LengthBytes;
			if ( Connection != null )
				Connection.BytesSent += Packet.LengthBytes;
			if ( this.SimulatedLoss > 0 && this.random.NextDouble() < this.SimulatedLoss )
				return;
			int copies = this.SimulatedDuplicates > 0 && this.random.NextDouble() < this.SimulatedDuplicates ? 2 : 1;
			for ( int i = 0; i < copies; i++ )
			{
				double delay = this.SimulatedMinimumLatency + this.random.NextDouble() * this.SimulatedLatencyVariance;
				if ( delay <= 0 )
				{
					this.SendNow( Packet.Data, Packet.LengthBytes, To );
					continue;
				}
				Delayed d = new Delayed();
				d.Data = new byte[Packet.LengthBytes];
				Buffer.BlockCopy( Packet.Data, 0, d.Data, 0, Packet.LengthBytes );
				d.To = To;
				d.DueAt = Now + delay;
				this.delayed.Add( d );
			}
		}

		private void SendNow( byte[] Data, int Count, IPEndPoint To )
		{
			try
			{
				if ( this.socket != null )
					this.socket.SendTo( Data, 0, Count, SocketFlags.None, To );
			}
			catch ( SocketException )
			{
			}
		}

		private void Run()
		{
			byte[] receiveBuffer = new byte[65536];
			NetBuffer packet = new NetBuffer();
			Socket s = this.socket;
			EndPoint any = new IPEndPoint( s.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0 );
			while ( this.running )
			{
				try
				{
					if ( s.Poll( 5000, SelectMode.SelectRead ) )
					{
						while ( this.running && s.Available > 0 )
						{
							EndPoint from = any;
							int count = s.ReceiveFrom( receiveBuffer, ref from );
							packet.Reset( receiveBuffer, count );
							lock ( this.Sync )
							{
								if ( this.running )
									this.HandlePacket( packet, Normalize( (IPEndPoint)from ) );
							}
						}
					}
				}
				catch ( SocketException )
				{
				}
				catch ( ObjectDisposedException )
				{
					return;
				}
				lock ( this.Sync )
				{
					if ( this.running )
						this.Heartbeat( Now );
				}
			}
		}

		internal static IPEndPoint Normalize( IPEndPoint EndPoint )
		{
			if ( EndPoint.Address.IsIPv4MappedToIPv6 )
				return new IPEndPoint( EndPoint.Address.MapToIPv4(), EndPoint.Port );
			return EndPoint;
		}

		private void HandlePacket( NetBuffer Packet, IPEndPoint From )
		{
			this.Statistics.BytesReceived += Packet.LengthBytes;
			try
			{
				PacketKind kind = (PacketKind)Packet.ReadByte();
				NetConnection connection;
				this.Connections.TryGetValue( From, out connection );
				if ( connection == null )
				{
					this.HandleUnconnected( kind, Packet, From );
					return;
				}
				connection.BytesReceived += Packet.LengthBytes;
				connection.LastReceived = Now;
				switch ( kind )
				{
					case PacketKind.Data:
						this.OnPeerActive( connection );
						this.ReceiveFragment( connection, Packet );
						break;
					case PacketKind.Ack:
						int count = Packet.ReadByte();
						for ( int i = 0; i < count; i++ )
							connection.InFlight.Remove( Packet.ReadUInt32() );
						this.FlushReliable( connection, Now );
						break;
					case PacketKind.Ping:
						this.OnPeerActive( connection );
						NetBuffer pong = new NetBuffer();
						pong.Write( (byte)PacketKind.Pong );
						pong.Write( Packet.ReadDouble() );
						this.SendPacket( pong, From, connection );
						break;
					case PacketKind.Pong:
						connection.AddRoundtripSample( (float)( Now - Packet.ReadDouble() ) );
						break;
					case PacketKind.Disconnect:
						string reason = Packet.ReadString();
						if ( connection.Status == NetConnectionStatus.Connecting )
							this.EnqueueText( NetMessageType.ConnectionRejected, reason, connection );
						this.SetStatus( connection, NetConnectionStatus.Disconnected, reason );
						break;
					default:
						this.HandleConnected( kind, Packet, connection );
						break;
				}
			}
			catch ( NetException )
			{
				this.EnqueueText( NetMessageType.BadMessageReceived, "Malformed packet from " + From, null );
			}
		}

		/// <summary>
		/// Handles a packet from an address that has no connection here.
		/// </summary>
		internal abstract void HandleUnconnected( PacketKind Kind, NetBuffer Packet, IPEndPoint From );

		/// <summary>
		/// Handles a handshake packet from a peer that has a connection here.
		/// </summary>
		internal abstract void HandleConnected( PacketKind Kind, NetBuffer Packet, NetConnection Connection );

		/// <summary>
		/// Data or pings from the peer of a still-connecting connection show that its side has finished the handshake.
		/// </summary>
		internal abstract void OnPeerActive( NetConnection Connection );

		private void ReceiveFragment( NetConnection Connection, NetBuffer Packet )
		{
			Fragment fragment = new Fragment();
			fragment.Sequence = Packet.ReadUInt32();
			fragment.Last = Packet.ReadByte() != 0;
			fragment.Payload = Packet.ReadRemaining();
			if ( fragment.Sequence >= Connection.NextExpectedSequence + 0x10000 )
				return;
			Connection.PendingAcks.Add( fragment.Sequence );
			if ( fragment.Sequence < Connection.NextExpectedSequence )
				return;
			Connection.Early[fragment.Sequence] = fragment;
			Fragment next;
			while ( Connection.Early.TryGetValue( Connection.NextExpectedSequence, out next ) )
			{
				Connection.Early.Remove( Connection.NextExpectedSequence );
				Connection.NextExpectedSequence++;
				Connection.Partial.Write( next.Payload, 0, next.Payload.Length );
				if ( !next.Last )
					continue;
				NetBuffer message = new NetBuffer();
				message.Reset( Connection.Partial.GetBuffer(), (int)Connection.Partial.Length );
				Connection.Partial.SetLength( 0 );
				this.Enqueue( NetMessageType.Data, message, Connection );
			}
		}

		private void FlushReliable( NetConnection Connection, double Now )
		{
			if ( Connection.Status != NetConnectionStatus.Connected )
				return;
			double resendDelay = 0.05 + Connection.AverageRoundtripTime * 2.5;
			foreach ( Fragment fragment in Connection.InFlight.Values )
			{
				if ( Now - fragment.SentAt < resendDelay )
					continue;
				Connection.Resends++;
				this.SendFragment( Connection, fragment, Now );
			}
			while ( Connection.InFlight.Count < Window && Connection.SendQueue.Count > 0 )
			{
				Fragment fragment = Connection.SendQueue.Dequeue();
				Connection.InFlight[fragment.Sequence] = fragment;
				this.SendFragment( Connection, fragment, Now );
			}
		}

		private void SendFragment( NetConnection Connection, Fragment Fragment, double Now )
		{
			NetBuffer packet = new NetBuffer();
			packet.Write( (byte)PacketKind.Data );
			packet.Write( Fragment.Sequence );
			packet.Write( (byte)( Fragment.Last ? 1 : 0 ) );
			packet.Write( Fragment.Payload, 0, Fragment.Payload.Length );
			Fragment.SentAt = Now;
			this.SendPacket( packet, Connection.RemoteEndPoint, Connection );
		}

		private void Heartbeat( double Now )
		{
			for ( int i = this.delayed.Count - 1; i >= 0; i-- )
			{
				if ( this.delayed[i].DueAt > Now )
					continue;
				this.SendNow( this.delayed[i].Data, this.delayed[i].Data.Length, this.delayed[i].To );
				this.delayed.RemoveAt( i );
			}
			this.OnHeartbeat( Now );
			foreach ( NetConnection connection in new List<NetConnection>( this.Connections.Values ) )
			{
				if ( Now - connection.LastReceived > ConnectionTimeout )
				{
					this.DisconnectConnection( connection, "Connection timed out", false );
					continue;
				}
				if ( connection.Status != NetConnectionStatus.Connected )
					continue;
				if ( Now - connection.LastPing > PingInterval )
				{
					connection.LastPing = Now;
					NetBuffer ping = new NetBuffer();
					ping.Write( (byte)PacketKind.Ping );
					ping.Write( Now );
					this.SendPacket( ping, connection.RemoteEndPoint, connection );
				}
				this.FlushReliable( connection, Now );
				while ( connection.PendingAcks.Count > 0 )
				{
					int count = Math.Min( 255, connection.PendingAcks.Count );
					NetBuffer ack = new NetBuffer();
					ack.Write( (byte)PacketKind.Ack );
					ack.Write( (byte)count );
					for ( int i = 0; i < count; i++ )
						ack.Write( connection.PendingAcks[i] );
					connection.PendingAcks.RemoveRange( 0, count );
					this.SendPacket( ack, connection.RemoteEndPoint, connection );
				}
			}
		}

		/// <summary>
		/// Runs on the network thread every few milliseconds, under the lock.
		/// </summary>
		internal virtual void OnHeartbeat( double Now )
		{
		}

		private struct Incoming
		{
			public NetMessageType Type;
			public byte[] Data;
			public NetConnection Sender;
		}

		private struct Delayed
		{
			public byte[] Data;
			public IPEndPoint To;
			public double DueAt;
		}
	}
}
