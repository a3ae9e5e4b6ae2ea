// Stands in for the Lidgren.Network NetClient: one connection to a server, and LAN discovery of servers.
using System.Net;

namespace Lidgren.Network
{
	public sealed class NetClient : NetBase
	{
		private NetConnection serverConnection;
		private IPEndPoint discoveryTarget;
		private double discoveryInterval;
		private double discoveryUntil;
		private double nextDiscovery;

		public NetClient( NetConfiguration Config ) : base( Config )
		{
		}

		public NetConnection ServerConnection
		{
			get { return this.serverConnection; }
		}

		public NetConnectionStatus Status
		{
			get { return this.serverConnection == null ? NetConnectionStatus.Disconnected : this.serverConnection.Status; }
		}

		/// <summary>
		/// Starts the client if needed; the status becomes Connected, or Disconnected when the server does not answer within a few seconds.
		/// </summary>
		public void Connect( IPEndPoint RemoteEndPoint )
		{
			this.Start();
			lock ( this.Sync )
			{
				if ( this.serverConnection != null )
					this.DisconnectConnection( this.serverConnection, "Reconnecting", true );
				IPEndPoint target = Normalize( RemoteEndPoint );
				this.serverConnection = new NetConnection( this, target, Now );
				this.Connections[target] = this.serverConnection;
				this.EnqueueText( NetMessageType.StatusChanged, "Connecting", this.serverConnection );
			}
		}

		/// <summary>
		/// Sends a discovery request to the configuration's broadcast address every ResendInterval seconds until Timeout; each answer arrives as a ServerDiscovered message holding the server's IPEndPoint.
		/// </summary>
		public void DiscoverLocalServers( int ServerPort, float ResendInterval, float Timeout )
		{
			this.Start();
			lock ( this.Sync )
			{
				this.discoveryTarget = new IPEndPoint( this.Config.BroadcastAddress, ServerPort );
				this.discoveryInterval = ResendInterval;
				this.discoveryUntil = Now + Timeout;
				this.nextDiscovery = Now;
			}
		}

		public bool ReadMessage( NetBuffer IntoBuffer, out NetMessageType Type )
		{
			NetConnection sender;
			return this.ReadMessageInternal( IntoBuffer, out Type, out sender );
		}

		public void SendMessage( NetBuffer Message, NetChannel Channel )
		{
			// Channel is ignored here, unlike Lidgren, whose channel picks reliable or unreliable,
			// ordered or sequenced delivery.
			this.SendMessageInternal( Message, this.serverConnection );
		}

		public void Disconnect( string Reason )
		{
			if ( this.serverConnection != null )
				this.DisconnectConnection( this.serverConnection, Reason, true );
		}

		public NetConnection GetConnection( IPEndPoint RemoteEndPoint )
		{
			NetConnection connection = this.serverConnection;
			return connection != null && connection.RemoteEndPoint.Equals( Normalize( RemoteEndPoint ) ) ? connection : null;
		}

		internal override void HandleUnconnected( PacketKind Kind, NetBuffer Packet, IPEndPoint From )
		{
			if ( Kind != PacketKind.DiscoveryResponse || this.discoveryTarget == null )
				return;
			NetBuffer found = new NetBuffer();
			found.Write( From );
			this.Enqueue( NetMessageType.ServerDiscovered, found, null );
		}

		internal override void HandleConnected( PacketKind Kind, NetBuffer Packet, NetConnection Connection )
		{
			if ( Kind != PacketKind.ConnectResponse )
				return;
			this.OnPeerActive( Connection );
			this.SendControl( PacketKind.ConnectionEstablished, Connection.RemoteEndPoint, Connection );
		}

		internal override void OnPeerActive( NetConnection Connection )
		{
			if ( Connection.Status == NetConnectionStatus.Connecting )
				this.SetStatus( Connection, NetConnectionStatus.Connected, "Connected" );
		}

		internal override void OnHeartbeat( double Now )
		{
			NetConnection connection = this.serverConnection;
			if ( connection != null && connection.Status == NetConnectionStatus.Connecting && Now - connection.LastHandshake >= HandshakeInterval )
			{
				if ( connection.HandshakeAttempts >= MaxHandshakeAttempts )
					this.DisconnectConnection( connection, "Failed to establish connection - no response from remote host", false );
				else
				{
					connection.HandshakeAttempts++;
					connection.LastHandshake = Now;
					this.SendControl( PacketKind.Connect, connection.RemoteEndPoint, connection );
				}
			}
			if ( this.discoveryTarget == null || Now < this.nextDiscovery )
				return;
			if ( Now > this.discoveryUntil )
			{
				this.discoveryTarget = null;
				return;
			}
			this.nextDiscovery = Now + this.discoveryInterval;
			this.SendControl( PacketKind.Discovery, this.discoveryTarget, null );
		}
	}
}
