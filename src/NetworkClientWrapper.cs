/*
 * Wraps one Lidgren NetClient for the game client: it finds LAN servers, connects to a typed
 * server address, pumps incoming messages and sends typed string messages to the server.
 * CheckClient is the pump and has to be called repeatedly. It drains queued messages, routes
 * discovery replies to the LAN window and data to OnDataReceived, and drops a connection that has
 * sat disconnected for more than ten seconds. The client and buffer fields are replaced together
 * in ConnectClient. isClientRunning and IsDiscovering decide whether CheckClient does anything.
 * The working* fields hold a message arriving in pieces while workingExpectedMessageLength is
 * positive.
 */
using System;
using Lidgren.Network;
using System.Net;
using UnityEngine;
using System.Net.Sockets;
using Ionic.Zlib;
using Ionic.Zip;
 
public sealed class NetworkClientWrapper{
    /// <summary>
    /// Built during type initialization, so the constructor reads Game.Instance at that moment.
    /// </summary>
    public static NetworkClientWrapper Instance = new NetworkClientWrapper();//Strong Pointer

    public NetConfiguration config;
    public NetClient client;
    public NetBuffer buffer;









    public DateTime discoveryStartTime;
    public NetworkMessageType workingMessageType = NetworkMessageType.None;
    public string workingMessageData = "";
    public int workingExpectedMessageLength = 0;
    public string workingExpectedMessageLabelText = "";


    public NetworkClientWrapper() {
        config = new NetConfiguration("avww");
        config.SendBufferSize = 128000;
        // Falls back to 1400 bytes when game settings are not loaded yet at construction time.
        config.MaximumTransmissionUnit = Game.Instance.GameSettings == null ? 1400 :
            Game.Instance.GameSettings.MaximumTransmissionUnit;
        client = new NetClient(config);
        // This one buffer is overwritten by every ReadMessage in CheckClient, so handlers must
        // read from it before the next message is read.
        buffer = client.CreateBuffer();
    }
    /// <summary>
    /// Returns the byte counters followed by per-connection statistics for LastServer:LastPort. If
    /// LastServer is empty or a host name, IPAddress.Parse throws, and the inner catch still
    /// returns the counters with ERROR appended.
    /// </summary>
    public string GetPerformanceString() {
        try {
            if (client == null)
                return "";
            string result =
                client.Statistics.BytesReceived +
                "Bytes Rec, " + client.Statistics.BytesSent + "Bytes Sent, ";
            try {
                result += client.GetStatisticsString(client.GetConnection(new IPEndPoint(IPAddress.Parse(LastServer), LastPort)));
            }
            catch {
                result += "ERROR";
            }
            return result;
        }
        catch {
            return "ERROR";
        }
    }





    bool isClientRunning = false;
    public bool IsClientRunning {
        get { return isClientRunning; }
    }

    private string lastServer = "";
    public string LastServer {
        get { return lastServer; }
        set { lastServer = value; }
    }
    /// <summary>
    /// Stays -1 until ConnectClient records a port.
    /// </summary>
    public int LastPort = -1;





    /// <summary>
    /// Elapsed discovery time, in milliseconds, at the last message color change;
    /// DiscoveryStatusCheck uses it to pace the pulse.
    /// </summary>
    private int lastColorTotalMilliseconds = 0;
    public bool IsDiscovering = false;
    /// <summary>
    /// Returns early when already discovering, so a second click does not clear the list found so
    /// far. IsDiscovering stays true until ShutDown or ConnectClient clears it.
    /// </summary>
    public void StartServerDiscovery() {
        if (IsDiscovering)
            return;
        IsDiscovering = true;
        FindLANGameWindow.Instance.ClearServers();
        discoveryStartTime = DateTime.Now;
        client.DiscoverLocalServers(Game.Instance.GameSettings.NetworkPort, 1f, 5f);
    }
    
    /// <summary>
    /// Meant to be polled. After 5 seconds it asks the window to stop; before that it pulses the
    /// message color about every 200 ms. Example: last change at 200 ms and now 450 ms gives 250
    /// &gt; 200, so the color updates and 450 is stored.
    /// </summary>
    public void DiscoveryStatusCheck() {
        if (!IsDiscovering)
            return;
        TimeSpan ts = DateTime.Now - discoveryStartTime;
        if (ts.TotalSeconds > 5) {
            FindLANGameWindow.Instance.StopDiscovery();
        }
        else {
            // A new discovery restarts the clock, so the value left from an earlier run can exceed
            // the elapsed time; clamping it down lets the pulse resume 200 ms later instead of
            // stalling.
            if (lastColorTotalMilliseconds > ts.TotalMilliseconds)
                lastColorTotalMilliseconds = (int)ts.TotalMilliseconds;
            if (ts.TotalMilliseconds - lastColorTotalMilliseconds > 200) {
                FindLANGameWindow.Instance.UpdateMessageColor();
                lastColorTotalMilliseconds = (int)ts.TotalMilliseconds;
            }
        }
    }

    /// <summary>
    /// Only the responder's IP address is shown and its port is dropped. A malformed reply is
    /// swallowed so it cannot break the CheckClient read loop.
    /// </summary>
    void OnDiscoveryDataReceived() {// A found a server in discovery mode?
        if(!IsDiscovering) {
        }else {
            try {
                string ipAddress = buffer.ReadIPEndPoint().Address.ToString();
                FindLANGameWindow.Instance.ShowFoundServer(ipAddress,"");
            }catch(Exception e) {
            }
        }
    }


    /// <summary>
    /// Clearing both flags makes CheckClient return early afterwards, and the partial incoming
    /// message is discarded.
    /// </summary>
    public void ShutDown(bool IsClosingApplication) {
        client.Disconnect("");
        client.Shutdown("Application exiting");
        isClientRunning = false;
        IsDiscovering = false;




        workingMessageType = NetworkMessageType.None;
        workingMessageData = "";
    }


    /// <summary>
    /// Does nothing unless a connection attempt or a discovery is active.
    /// </summary>
    public void CheckClient() {
        if (client == null || (!IsClientRunning && !IsDiscovering))
            return;
        NetMessageType msgType;

        // Drains every queued message in a single call.
        while (client.ReadMessage(buffer, out msgType)) {
            switch (msgType) {
                case NetMessageType.ServerDiscovered:
                    OnDiscoveryDataReceived();
                    break;
                case NetMessageType.ConnectionRejected:
                    Debug.Log("Rejected: " + buffer.ReadString());
                    break;
                case NetMessageType.BadMessageReceived:
                case NetMessageType.ConnectionLatencyUpdated:
                    break;
                case NetMessageType.StatusChanged:
                    ZenmevelDebugging.TellTheDeveloper("New status: " + client.Status + " (" + buffer.ReadString() + ")");
                    break;
                case NetMessageType.Data:
                    // The payload layout is one type byte followed by a string, the same layout
                    // SendMessageToServer writes.
                    NetworkMessageType type = (NetworkMessageType)buffer.ReadByte();
                    string message = buffer.ReadString();
                    OnDataReceived(type, message);
                    break;
            }
        }//end while

        // Two-step timer: the first disconnected poll records the time, and a later poll more than
        // 10 seconds after that kills the connection. Any other status resets the flag. Example:
        // disconnected at 0 s, polls at 4 s do nothing, and a poll at 11 s calls KillConnection.
        if (client.Status == NetConnectionStatus.Disconnected && (!IsDiscovering)) {
            if (IsDisconnectedAndNotDiscovering) {//if it's already been awhile...
                if ((DateTime.Now - disconnectedAndNotDiscoveringStartTime).TotalSeconds > 10) {//after 10 seconds, just drop the connection. we're not doing anything with it anyway
                    IsDisconnectedAndNotDiscovering = false;
                    KillConnection("Disconnected And Not Discovering");
                }
            } else {//if this is the first step
                IsDisconnectedAndNotDiscovering = true;
                disconnectedAndNotDiscoveringStartTime = DateTime.Now;
            }
        } else
            IsDisconnectedAndNotDiscovering = false;

        // Runs only during a chunked transfer with the status window visible and a label set, and
        // it reports progress to the server on every such call. Example: 250 of 1000 characters
        // gives 25.0, shown as "25.0%  (250/1,000)"; 5% formats as "05.0".
        if (workingExpectedMessageLength > 0 && ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame && workingExpectedMessageLabelText != "") {
            double percentDone = (double)workingMessageData.Length / workingExpectedMessageLength;
             if (percentDone < 0)
                      percentDone = 0;
                  if (percentDone > 1)
                      percentDone = 1;
                  percentDone *= 100;
                  ConnectionStatusWindow.Instance.SetStatus(workingExpectedMessageLabelText + "\n" +
                      percentDone.ToString("#00.0") + "%  (" + workingMessageData.Length.ToString("#,##0") + "/" + workingExpectedMessageLength.ToString("#,##0") + ")");
                  SendMessageToServer(NetworkMessageType.S_LoadProgress, Game.Instance.LocalPlayerNumber + "," + percentDone.ToString("#00.0"));
        }
    }
    public bool IsDisconnectedAndNotDiscovering = false;
    public DateTime disconnectedAndNotDiscoveringStartTime = DateTime.Now;
    /// <summary>
    /// Does nothing while a client is already running. Otherwise it disposes the old client and
    /// builds a new one, replacing the buffer as well. isClientRunning is set before the address is
    /// resolved, so if resolution fails no Connect is made and CheckClient drops the client after
    /// ten seconds.
    /// </summary>
    public void ConnectClient(string Server,int Port) {
        if (IsClientRunning)
            return;
        try {
            IsDiscovering = false;
            ShutDown(true);
            client.Dispose();
            client = new NetClient(config);
            buffer = client.CreateBuffer();
            client.Start();

            // Adds 0.1 s minimum latency with 0.05 s variance, 10% loss and 5% duplicated packets.
            if (Configuration.SimulateLatancy) {
                client.SimulatedMinimumLatency = 0.1f;
                client.SimulatedLatencyVariance = 0.05f;
                client.SimulatedLoss = 0.1f;
                client.SimulatedDuplicates = 0.05f;
            }


            LastServer = Server;
            LastPort = Port;
            isClientRunning = true;


            //-------------------------------------------------------------

            ServerAddressResolutionResult serverAddress = ResolveServerAddress(Server);
            if (serverAddress.SuccessfulResolution) {
                client.Connect(new IPEndPoint(serverAddress.IPAddress, Port));
            }

        }
        catch (Exception e) {
            // Any failure shuts the client down. A "No connection could be made" socket error only
            // closes the status window and shows a popup; every other failure is written to the
            // error file.
            ShutDown(false);

            if (e is SocketException) {
                SocketException sockExc = (SocketException)e;
                ZenmevelDebugging.TellTheDeveloper("ConnectClient: Socket Exception: \n Message:" + sockExc.Message +
                    "\n ErrorCode:" + sockExc.ErrorCode + "\n SocketErrorCode:" + sockExc.SocketErrorCode);

                if (sockExc.Message.Contains("No connection could be made")) {
                    ConnectionStatusWindow.Instance.Close(true);//Close connection status window
                    Game.Instance.ShowModelessPopup(Language.Current.GetValue("ConnectionFailedT"), Language.Current.GetValue("ConnectionFailed1"));
                    return;
                }
            }
            else {
                ZenmevelDebugging.TellTheDeveloper("ConnectClient: Non-Socket Exception: \n Message:" + e.Message + "\n StackTrace:\n" + e.StackTrace);
            }
            //Report error.
            Configuration.WriteToErrorFile("NetworkClientErrors.txt", "Client Connect Error", e.ToString());
        }
    }

    public ServerAddressResolutionResult ResolveServerAddress(string serverName) {
        //remove spaces that users accidentally add, and that the IP address parser knows automatically knows how to handle
        serverName = serverName.Replace(" ", "").Replace("\n", "").Replace("\t", "").Replace("\r", "");

        IPAddress output;
        bool isAlreadyValidIP = IPAddress.TryParse(serverName, out output);
        if (isAlreadyValidIP)
            return new ServerAddressResolutionResult(output, ServerAddressResolutionResultType.VALID_LITERAL_IP_ADDRESS);
        else {
            try {
                IPAddress[] addr = Dns.GetHostAddresses(serverName);
                string address = addr[0].ToString();
                output = IPAddress.Parse(address);
                return new ServerAddressResolutionResult(output, ServerAddressResolutionResultType.FOUND_IP_ADDRESS_FROM_DNS_LOOKUP);
            } catch (SocketException sex) {
                if (sex.SocketErrorCode == SocketError.HostNotFound) //should be 11001, but the SocketException class has a handy string display SocketError for things like this
                    return new ServerAddressResolutionResult(null, ServerAddressResolutionResultType.HOST_NOT_FOUND);
                else
                    return new ServerAddressResolutionResult(null, ServerAddressResolutionResultType.MALFORMED_SERVER_ADDRESS);
            } catch (Exception ex) {
                return new ServerAddressResolutionResult(null, ServerAddressResolutionResultType.MALFORMED_SERVER_ADDRESS);
            }
        }
    }
    
    /// <summary>
    /// Falls back to the caller's default when there is no client or no server connection.
    /// </summary>
    public double GetRoundTripTimeToServer(float DefaultRoundTripTimeIfNotFound) {
        if (client != null && client.ServerConnection != null) {
            return client.ServerConnection.AverageRoundtripTime;
        }
        return DefaultRoundTripTimeIfNotFound;

    }
    /// <summary>
    /// While workingExpectedMessageLength is positive, incoming strings are appended until the
    /// total reaches it. Example: with 1000 expected, chunks of 400, 400 and 300 are delivered once
    /// as 1100 characters under the last chunk's type, and then all working state resets.
    /// Exceptions from delivery are sorted by kind: disposal reports a disconnect, a forcibly
    /// closed socket or a null reference kills the connection, and any other exception is logged.
    /// </summary>
    void OnDataReceived(NetworkMessageType Type, string Message) {

        try {
            if (workingExpectedMessageLength > 0) {
                workingMessageType = Type;
                workingMessageData += Message;

                if (workingMessageData.Length >= workingExpectedMessageLength) {
                    Game.Instance.ClientReceivingData(workingMessageType, workingMessageData);
                    workingExpectedMessageLength = 0;
                    workingMessageData = "";
                    workingExpectedMessageLabelText = "";
                    workingMessageType = NetworkMessageType.None;
                }
            } else
                Game.Instance.ClientReceivingData(Type, Message);
        }catch(ObjectDisposedException exc) {
            Game.Instance.ClientDisconnectedFromServer(exc.ToString());
        }
        catch (Exception e) {
            if (e is SocketException) {
                SocketException sockExc = (SocketException)e;

                if (sockExc.Message.Contains("was forcibly closed by the remote host")) {
                    KillConnection(sockExc.ToString());
                    return;
                }
            } else if (e is NullReferenceException) {
                KillConnection(e.ToString());
                return;
            }

            Configuration.WriteToErrorFile("NetworkClientErrors.txt", "OnDataReceived Error", e.ToString());

        }
    }

    /// <summary>
    /// Notifies the game before shutting down, so handlers run while the client state still
    /// reflects the old connection.
    /// </summary>
    void KillConnection(string Message) {
        Game.Instance.ClientDisconnectedFromServer(Message);
        ShutDown(false);
    }





    /// <summary>
    /// Only clients in Running or Paused state with a remembered server try again. ConnectClient's
    /// guard means this takes effect only after a ShutDown has cleared isClientRunning.
    /// </summary>
    public void TryReconnect() {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) return;//bail out if this is a server
        switch (Game.Instance.RunStatus) {
            case RunStatus.Running:
            case RunStatus.Paused:
                if (LastServer != "")
                    ConnectClient(LastServer,LastPort);
                break;
        }

    }

    public void SendMessageToServer(NetworkMessageType Type, string Message) {
        // A hosting process passes the message straight to its own server logic, using -3 as the
        // sender.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) Game.Instance.ServerReceivingData(-3, Type, Message);//if we're a multiplayer server (AKA the player is hosting) then send that to ourselves
        else if (IsClientRunning) {
            if (client.Status == NetConnectionStatus.Connected) {
                // A fresh local buffer, so the shared receive buffer field is not overwritten.
                NetBuffer buffer = new NetBuffer();
                buffer.Write((byte)Type);
                buffer.Write(Message);
                client.SendMessage(buffer, NetChannel.ReliableInOrder1);
            } else {
                // Messages sent while not connected are dropped after logging.
                Configuration.WriteToInfoFile("LogFileICanActuallyFind.txt", "failed to send");
            }
        }
    }
    /// <summary>
    /// Sends the buffer's string form through the string overload.
    /// </summary>
    public void SendMessageToServer(NetworkMessageType Type, ZenmevelSerializationBuffer Buffer) {
        SendMessageToServer(Type,Buffer.ToString());
    }

} //ends NetworkClientWrapper
/// <summary>
/// Immutable result of an address lookup. Success depends only on a non-null address, and Type
/// records how the address was found or why the lookup failed.
/// </summary>
public class ServerAddressResolutionResult{
    public readonly IPAddress IPAddress;
    public readonly ServerAddressResolutionResultType Type;

    public bool SuccessfulResolution {
        get { return IPAddress != null; }
    }

    public ServerAddressResolutionResult(IPAddress ipAddress, ServerAddressResolutionResultType type){
        this.IPAddress = ipAddress;
        this.Type = type;
    }
}
