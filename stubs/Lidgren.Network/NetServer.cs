// Stands in for the Lidgren.Network NetServer: accepts connections on the configured port and answers discovery requests.
using System.Net;

namespace Lidgren.Network
{
	public sealed class NetServer : NetBase
	{
		public NetServer( NetConfiguration Config ) : base( Config )
		{
		}

		public bool ReadMessage( NetBuffer IntoBuffer, out NetMessageType Type, out NetConnection Sender )
		{
			return this.ReadMessageInternal( IntoBuffer, out Type, out Sender );
		}

		public void SendMessage( NetBuffer Message, NetConnection Connection, NetChannel Channel )
		{
			// Channel is ignored here, unlike Lidgren, whose channel picks reliable or unreliable,
			// ordered or sequenced delivery.
			this.SendMessageInternal( Message, Connection );
		}

		/// <summary>
		/// A connect request makes a connection that waits for Approve when ConnectionApproval messages are enabled.
		/// </summary>
		internal override void HandleUnconnected( PacketKind Kind, NetBuffer Packet, IPEndPoint From )
		{
			if ( Kind != PacketKind.Connect && Kind != PacketKind.Discovery )
				return;
			if ( Packet.ReadString() != this.Config.AppIdentifier )
				return;
			if ( Kind == PacketKind.Discovery )
			{
				this.SendControl( PacketKind.DiscoveryResponse, From, null );
				return;
			}
			if ( this.Connections.Count >= this.Config.MaxConnections )
			{
				this.SendDisconnect( From, "Server full", null );
				return;
			}
			NetConnection connection = new NetConnection( this, From, Now );
			this.Connections[From] = connection;
			if ( this.IsEnabled( NetMessageType.ConnectionApproval ) )
				this.Enqueue( NetMessageType.ConnectionApproval, new NetBuffer(), connection );
			else
				this.ApproveConnection( connection );
		}

		internal override void HandleConnected( PacketKind Kind, NetBuffer Packet, NetConnection Connection )
		{
			if ( Kind == PacketKind.Connect && Connection.Approved )
				this.SendControl( PacketKind.ConnectResponse, Connection.RemoteEndPoint, Connection );
			else if ( Kind == PacketKind.ConnectionEstablished )
				this.OnPeerActive( Connection );
		}

		internal override void OnPeerActive( NetConnection Connection )
		{
			if ( Connection.Status == NetConnectionStatus.Connecting && Connection.Approved )
				this.SetStatus( Connection, NetConnectionStatus.Connected, "Connected" );
		}
	}
}
