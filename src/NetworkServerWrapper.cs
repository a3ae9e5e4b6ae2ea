/*
 * Runs a Lidgren NetServer as one shared game host: it starts the server with retries, approves
 * clients, hands received data to Game and sends messages to one client or to all of them.
 * CheckServer is the pump and must be called repeatedly. While a start is pending it calls
 * StartServerInternal; otherwise it reads all waiting messages, tries one queued send per client
 * and drops disconnected clients. Each client is a NetConnectionData holding its connection, a
 * unique ConnectionIndex, an assigned player number and a FIFO of messages that could not be sent
 * yet. Each wire message is one type byte followed by a string on reliable ordered channel 1.
 */
using Lidgren.Network;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

public sealed class NetworkServerWrapper
{
  public NetConfiguration config;
  public NetServer server;
  public NetBuffer buffer;
  public EndPoint lastDiscoveryEndpoint;
  private bool isServerRunning = false;
  private List<NetworkServerWrapper.NetConnectionData> connections = new List<NetworkServerWrapper.NetConnectionData>();
  public static NetworkServerWrapper Instance = new NetworkServerWrapper();
  /// <summary>
  /// Shared counter for client IDs; it is incremented before use, so the first client gets 1, and
  /// IDs are not handed out twice while the process runs.
  /// </summary>
  public static int ConnectionIndex = 0;
  public byte[] discoveryBuffer = new byte[6000];
  /// <summary>
  /// -1 means no start is pending; otherwise it counts failed attempts. Starting from 0, values 0
  /// to 4 allow five attempts before StartServerInternal gives up.
  /// </summary>
  private int TryingToStartAttemptNumber = -1;
  /// <summary>
  /// Reused scratch list, so that disconnected clients are removed only after the loop over
  /// connections ends.
  /// </summary>
  private List<NetworkServerWrapper.NetConnectionData> ConnectionsToRemove = new List<NetworkServerWrapper.NetConnectionData>();
  public bool LogGlobalMessagesInsteadOfSending = false;
  public StringBuilder GlobalMessageLog = new StringBuilder();

  public NetworkServerWrapper()
  {
    this.config = new NetConfiguration("avww");
    this.config.MaxConnections = 128;
    this.config.SendBufferSize = 128000;
    // Until GameSettings exists, MTU 1400 and port 32320 are used.
    this.config.MaximumTransmissionUnit = Game.Instance.GameSettings == null ? 1400 : Game.Instance.GameSettings.MaximumTransmissionUnit;
    this.config.Port = Game.Instance.GameSettings == null ? 32320 : Game.Instance.GameSettings.NetworkPort;
  }

  /// <summary>
  /// Linear search that stops at the first record with this index; the default is returned when no
  /// such record exists or its connection is null.
  /// </summary>
  public double GetRoundTripTimeByConnectionIndex(int ConnectionIndex, float DefaultRoundTripTimeIfNotFound)
  {
    if (this.connections != null)
    {
      for (int index = 0; index < this.connections.Count; ++index)
      {
        NetworkServerWrapper.NetConnectionData connection = this.connections[index];
        if (connection != null && connection.ConnectionIndex == ConnectionIndex)
        {
          if (connection.Connection != null)
            return (double) connection.Connection.AverageRoundtripTime;
          break;
        }
      }
    }
    return (double) DefaultRoundTripTimeIfNotFound;
  }

  public string GetPerformanceString()
  {
    try
    {
      if (this.server == null)
        return "";
      string str = this.server.Statistics.BytesReceived.ToString() + "Bytes Rec, " + this.server.Statistics.BytesSent + "Bytes Sent";
      foreach (NetworkServerWrapper.NetConnectionData connection in this.connections)
      {
        str += ", ";
        try
        {
          // A failure for one client appends "ERROR" and the loop goes on with the others.
          str += this.server.GetStatisticsString(connection.Connection);
        }
        catch
        {
          str += "ERROR";
        }
      }
      return str;
    }
    catch
    {
      return "ERROR";
    }
  }

  public bool IsServerRunning
  {
    get
    {
      return this.isServerRunning;
    }
  }

  /// <summary>
  /// Disconnects and removes clients from the front until none are left, ignoring failures. Unlike
  /// KillConnection, it does not report the removed clients to Game.
  /// </summary>
  public void ShutDown(bool IsClosingApplication)
  {
    while (this.connections.Count > 0)
    {
      try
      {
        this.connections[0].Connection.Disconnect("", 0.0f);
      }
      catch
      {
      }
      if (this.connections.Count > 0)
        this.connections.RemoveAt(0);
    }
    this.connections.Clear();
    this.isServerRunning = false;
    // The server is shut down and disposed, with errors ignored, and then dropped, so the next
    // start builds a fresh NetServer.
    if (this.server == null)
      return;
    try
    {
      this.server.Shutdown("");
    }
    catch
    {
    }
    try
    {
      this.server.Dispose();
    }
    catch
    {
    }
    this.server = null;
  }

  public bool IsTryingToStart
  {
    get
    {
      return this.TryingToStartAttemptNumber >= 0;
    }
  }

  /// <summary>
  /// Only marks a start as pending; the actual start happens on later CheckServer calls, and
  /// calling this again while pending does nothing.
  /// </summary>
  public void StartServer()
  {
    if (this.TryingToStartAttemptNumber >= 0)
      return;
    this.TryingToStartAttemptNumber = 0;
  }

  private void StartServerInternal()
  {
    if (this.IsServerRunning)
    {
      this.TryingToStartAttemptNumber = -1;
      return;
    }
    try
    {
      // ShutDown leaves server null, so every attempt builds a new NetServer and receive buffer.
      this.ShutDown(false);
      if (this.server == null)
      {
        this.server = new NetServer(this.config);
        this.server.SetMessageTypeEnabled(NetMessageType.ConnectionApproval, true);
        if (Configuration.SimulateLatancy)
        {
          this.server.SimulatedMinimumLatency = 0.1f;
          this.server.SimulatedLatencyVariance = 0.05f;
          this.server.SimulatedLoss = 0.1f;
          this.server.SimulatedDuplicates = 0.05f;
        }
        this.buffer = this.server.CreateBuffer();
      }
      this.config.Port = Game.Instance.GameSettings.NetworkPort;
      this.config.MaximumTransmissionUnit = Game.Instance.GameSettings == null ? 1400 : Game.Instance.GameSettings.MaximumTransmissionUnit;
      this.server.Start();
      this.isServerRunning = true;
      this.TryingToStartAttemptNumber = -1;
      ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("ServerStarted"), Game.Instance.GameSettings.NetworkPort), ColorMath.White);
    }
    catch (Exception ex)
    {
      this.ShutDown(false);
      // Retries on later CheckServer calls until the counter exceeds 3. After that the pending
      // state is cleared: a port already in use shows a popup naming the port, and any other error
      // is written to the error file.
      if (this.TryingToStartAttemptNumber > 3)
      {
        this.TryingToStartAttemptNumber = -1;
        if (ex is NetException)
        {
          NetException netException = (NetException) ex;
          if (netException.Message.Contains("Only one usage of each socket address") || netException.Message.Contains("already in use"))
          {
            this.ShutDown(false);
            Popup.Instance.Show(Language.Current.GetValue("err_HostInitT"), string.Format(Language.Current.GetValue("err_HostInit1"), Game.Instance.GameSettings.NetworkPort), false, OptOutType.None, () => {});
            return;
          }
        }
        Configuration.WriteToErrorFile("NetworkServerErrors.txt", "Sever Start Error", ex.ToString());
      }
      else
        ++this.TryingToStartAttemptNumber;
    }
  }

  public void CheckServer()
  {
    if (this.TryingToStartAttemptNumber >= 0)
    {
      this.StartServerInternal();
    }
    else
    {
      if (this.server == null || !this.IsServerRunning)
        return;
      NetMessageType messageType;
      NetConnection sender;
      while (this.server.ReadMessage(this.buffer, out messageType, out sender))
      {
        switch (messageType)
        {
          // If Approve throws, the sender is disconnected and the whole call returns, so the
          // remaining messages, the queue flush and the cleanup wait for the next CheckServer
          // call.
          case NetMessageType.ConnectionApproval:
            try
            {
              sender.Approve();
            }
            catch
            {
              sender.Disconnect("", 0.0f);
              return;
            }
            this.OnClientConnect(sender);
            continue;
          case NetMessageType.Data:
            // Data payload layout is one type byte followed by a string, both read from the shared
            // buffer.
            NetworkMessageType Type = (NetworkMessageType) this.buffer.ReadByte();
            string Message = this.buffer.ReadString();
            this.OnDataReceived(Type, Message, sender);
            continue;
          default:
            continue;
        }
      }
      this.ConnectionsToRemove.Clear();
      // Iterates a copy because StartSendingData can call KillConnection, which removes entries
      // from connections.
      using (List<NetworkServerWrapper.NetConnectionData>.Enumerator enumerator = new List<NetworkServerWrapper.NetConnectionData>(this.connections).GetEnumerator())
      {
        NetworkServerWrapper.NetConnectionData dat;
        while (enumerator.MoveNext())
        {
          dat = enumerator.Current;
          if (dat.Connection.Status == NetConnectionStatus.Disconnected)
          {
            this.ConnectionsToRemove.Add(dat);
          }
          else
          {
            if (dat.CachedMessages.Count <= 0)
              continue;
            // Only the head of each queue is tried, with caching off, and it is dequeued only when
            // sent or discarded; so at most one queued message per client goes out per call.
            if (this.StartSendingData(dat, dat.CachedMessages.Peek(), false))
              dat.CachedMessages.Dequeue();
          }
        }
      }
      foreach (NetworkServerWrapper.NetConnectionData Connection in this.ConnectionsToRemove)
      {
        NetworkServerWrapper.NetConnectionData connectionToRemove = Connection;
        this.KillConnection(connectionToRemove);
      }
    }
  }

  /// <summary>
  /// Registers the client and gives it the next ID, then requests its customer ID with caching on;
  /// if the connection is not yet Connected, the request waits in the queue until CheckServer sends
  /// it.
  /// </summary>
  private void OnClientConnect(NetConnection sender)
  {
    try
    {
      NetworkServerWrapper.NetConnectionData item = new NetworkServerWrapper.NetConnectionData();
      this.connections.Add(item);
      item.Connection = sender;
      item.ConnectionIndex = NetworkServerWrapper.ConnectionIndex = NetworkServerWrapper.ConnectionIndex + 1;
      this.StartSendingData(item, NetworkServerWrapper.PlayerMessage.Create(NetworkMessageType.C_ReceiveRequestForCustomerID, ""), true);
    }
    catch (ObjectDisposedException ex)
    {
      if (!this.IsServerRunning)
        return;
      Configuration.WriteToErrorFile("NetworkServerErrors.txt", "OnClientConnect ObjectDisposedException", "OnClientConnection: Socket has been closed");
    }
    catch (Exception ex)
    {
      if (!this.IsServerRunning)
        return;
      Configuration.WriteToErrorFile("NetworkServerErrors.txt", "OnClientConnect Error", ex.ToString());
    }
  }

  /// <summary>
  /// Finds the record by connection reference; data from a sender with no record is dropped.
  /// </summary>
  private void OnDataReceived(NetworkMessageType Type, string Message, NetConnection Sender)
  {
    NetworkServerWrapper.NetConnectionData netConnectionData = null;
    foreach (NetworkServerWrapper.NetConnectionData connection in this.connections)
    {
      if (connection.Connection == Sender)
      {
        netConnectionData = connection;
        break;
      }
    }
    if (netConnectionData == null)
      return;
    try
    {
      this.DeliverMessageToServer(netConnectionData.ConnectionIndex, Type, Message);
    }
    catch (ObjectDisposedException ex)
    {
      this.KillConnection(netConnectionData);
    }
    catch (Exception ex)
    {
      if (ex is SocketException)
      {
        SocketException socketException = (SocketException) ex;
        if (socketException.Message.Contains("was forcibly closed by the remote host"))
        {
          this.KillConnection(netConnectionData);
          return;
        }
      }
      else if (ex is NullReferenceException)
      {
        this.KillConnection(netConnectionData);
        return;
      }
      Configuration.WriteToErrorFile("NetworkServerErrors.txt", "OnDataReceived Error", ex.ToString());
    }
  }

  /// <summary>
  /// Setting Connection to null makes later StartSendingData calls on a stale record return true
  /// without sending. Game is told the player number, which is still -1 if none was assigned,
  /// together with the connection index.
  /// </summary>
  private void KillConnection(NetworkServerWrapper.NetConnectionData Connection)
  {
    if (Connection.Connection != null)
    {
      try
      {
        Connection.Connection.Disconnect("", 0.0f);
      }
      catch
      {
      }
      Connection.Connection = null;
    }
    this.connections.Remove(Connection);
    Game.Instance.ServerHasDisconnectedClient(Connection.PlayerNumber, Connection.ConnectionIndex);
  }

  /// <summary>
  /// Returns true when the message was sent, was queued behind earlier ones, or had nothing to send
  /// (null connection or type None). Returns false when the client is not yet Connected, queuing
  /// the message only if AllowCaching is set, and on any error.
  /// </summary>
  private bool StartSendingData(NetworkServerWrapper.NetConnectionData Connection, NetworkServerWrapper.PlayerMessage pMessage, bool AllowCaching)
  {
    try
    {
      if (Connection.Connection == null || pMessage.Type == NetworkMessageType.None)
        return true;
      if (Connection.Connection.Status != NetConnectionStatus.Connected)
      {
        if (AllowCaching)
          Connection.CachedMessages.Enqueue(pMessage);
        return false;
      }
      // The server learns a client's player number from its own outgoing message: the first
      // '|'-separated field, so "3|..." sets PlayerNumber to 3. A non-numeric field throws, which
      // is logged and returns false.
      if (pMessage.Type == NetworkMessageType.C_LobbyPlayerNumberAssigned)
      {
        string[] strArray = pMessage.Message.Split('|');
        Connection.PlayerNumber = Convert.ToInt32(strArray[0]);
      }
      else if (pMessage.Type == NetworkMessageType.C_ReconnectPlayer)
      {
        // A reconnect claiming a number that another record already holds is replaced by a "game
        // is full" message carrying the "InProgress" text; otherwise the client takes that number.
        string[] strArray = pMessage.Message.Split('|');
        int playerNumber = Convert.ToInt32(strArray[0]);
        bool isNumberTaken = false;
        foreach (NetworkServerWrapper.NetConnectionData connection in this.connections)
        {
          if (connection != Connection && connection.PlayerNumber == playerNumber)
          {
            isNumberTaken = true;
            break;
          }
        }
        if (isNumberTaken)
          pMessage = NetworkServerWrapper.PlayerMessage.Create(NetworkMessageType.C_LobbyGameIsFull, Compressor.CompressStringGZip(Language.Current.GetValue("InProgress"), true));
        else
          Connection.PlayerNumber = playerNumber;
      }
      // While older messages are still queued, new cached sends join the back of the queue, which
      // keeps delivery order.
      if (AllowCaching && Connection.CachedMessages.Count > 0)
        Connection.CachedMessages.Enqueue(pMessage);
      else
      {
        NetBuffer netBuffer = this.server.CreateBuffer();
        netBuffer.Write((byte) pMessage.Type);
        netBuffer.Write(pMessage.Message);
        this.server.SendMessage(netBuffer, Connection.Connection, NetChannel.ReliableInOrder1);
      }
      return true;
    }
    catch (Exception ex)
    {
      if (ex is SocketException)
      {
        SocketException socketException = (SocketException) ex;
        if (socketException.Message.Contains("was forcibly closed by the remote host"))
        {
          this.KillConnection(Connection);
          return false;
        }
      }
      else if (ex is NullReferenceException)
      {
        this.KillConnection(Connection);
        return false;
      }
      Configuration.WriteToErrorFile("NetworkServerErrors.txt", "StartSendingData Error", ex.ToString());
    }
    return false;
  }

  /// <summary>
  /// Only ObjectDisposedException is swallowed here; other exceptions from Game reach the handler
  /// in OnDataReceived.
  /// </summary>
  public void DeliverMessageToServer(int ConnectionIndex, NetworkMessageType Type, string Message)
  {
    try
    {
      Game.Instance.ServerReceivingData(ConnectionIndex, Type, Message);
    }
    catch (ObjectDisposedException ex)
    {
    }
  }

  /// <summary>
  /// In log mode nothing is sent, not even to self; each entry is the numeric type, '|', then the
  /// uncompressed message, with entries joined by '\n', so type 5 with "abc" adds "5|abc".
  /// </summary>
  public void SendGlobalMessage(bool SendDirectlyToSelf, NetworkMessageType Type, string Message)
  {
    if (this.LogGlobalMessagesInsteadOfSending)
    {
      if (this.GlobalMessageLog.Length > 0)
        this.GlobalMessageLog.Append('\n');
      this.GlobalMessageLog.Append((int) (byte) Type).Append('|').Append(Message);
    }
    else
    {
      if (this.IsServerRunning)
      {
        // Sends go to a snapshot of the list, because a failed send can remove connections.
        List<NetworkServerWrapper.NetConnectionData> connectionDataList = new List<NetworkServerWrapper.NetConnectionData>();
        foreach (NetworkServerWrapper.NetConnectionData connection in this.connections)
        {
          NetworkServerWrapper.NetConnectionData dat = connection;
          connectionDataList.Add(dat);
        }
        // Compressed once and shared by all clients. Clients that have no player number yet are
        // skipped, and the local copy passed to ClientReceivingData stays uncompressed, even when
        // the server is not running.
        string str = Compressor.CompressStringGZip(Message, true);
        foreach (NetworkServerWrapper.NetConnectionData Connection in connectionDataList)
        {
          NetworkServerWrapper.NetConnectionData dat = Connection;
          if (dat.PlayerNumber >= 0)
            this.StartSendingData(dat, NetworkServerWrapper.PlayerMessage.Create(Type, str), true);
        }
      }
      if (!SendDirectlyToSelf)
        return;
      Game.Instance.ClientReceivingData(Type, Message);
    }
  }

  /// <summary>
  /// Sends only to the first client with this index, and does nothing while the server is not
  /// running.
  /// </summary>
  public void SendPerConnectionIndexMessage(bool SendDirectlyToSelf, NetworkMessageType Type, string Message, int ConnectionIndex)
  {
    if (!this.IsServerRunning)
      return;
    string str = Compressor.CompressStringGZip(Message, true);
    foreach (NetworkServerWrapper.NetConnectionData Connection in this.connections)
    {
      if (Connection.ConnectionIndex == ConnectionIndex)
      {
        this.StartSendingData(Connection, NetworkServerWrapper.PlayerMessage.Create(Type, str), true);
        break;
      }
    }
  }

  private struct PlayerMessage
  {
    public NetworkMessageType Type;
    public string Message;

    public static NetworkServerWrapper.PlayerMessage Create(NetworkMessageType Type, string Message)
    {
      return new NetworkServerWrapper.PlayerMessage()
      {
        Type = Type,
        Message = Message
      };
    }
  }

  private class NetConnectionData
  {
    public NetConnection Connection;
    /// <summary>
    /// -1 until OnClientConnect gives the client its ID.
    /// </summary>
    public int ConnectionIndex = -1;
    public Queue<NetworkServerWrapper.PlayerMessage> CachedMessages = new Queue<NetworkServerWrapper.PlayerMessage>();
    /// <summary>
    /// -1 until a number-assigning or reconnect message is sent; while -1 the client receives no
    /// global messages.
    /// </summary>
    public int PlayerNumber = -1;
    public string PlayerName = "";
  }
}
