/*
 * Drives a client and a server over the loopback address on one fixed port through a set of
 * connection scenarios: graceful disconnect from either end, abrupt drop from either end, server
 * shutdown, and sending an object and a large byte array each way. Init must run first, because
 * every scenario waits on the AutoResetEvent fields and every handler signals them. Each scenario
 * subscribes handlers to server and channel events, triggers an action, then blocks up to one
 * second per expected event. The handlers record the latest event arguments in fields and signal
 * the matching event, and using blocks dispose each scenario's server and client before it
 * returns.
 */
using System;
using System.Net;
using System.Threading;

namespace OcularisNet
{
  public class Net
  {
    /// <summary>
    /// Shared by every server and every client endpoint in this class; the loopback clients reach
    /// the server only because both use this value.
    /// </summary>
    const int port = 5050;

    /// <summary>
    /// An AutoResetEvent is released by one WaitOne and then resets itself; a signal with no waiter
    /// stays set until the next wait consumes it.
    /// </summary>
    AutoResetEvent _serverConnected;
    AutoResetEvent _serverChannelClosed;
    AutoResetEvent _serverChannelGotMessage;
    AutoResetEvent _clientChannelClosed;
    AutoResetEvent _clientChannelGotMessage;

    /// <summary>
    /// These fields hold the arguments from the latest event of each kind, and each handler
    /// overwrites its own field.
    /// </summary>
    Channel.ClosedEventArgs _clientChannel_ClosedEventArgs;
    Channel.GotMessageEventArgs _clientChannel_GotMessageEventArgs;

    Channel.ClosedEventArgs _serverChannel_ClosedEventArgs;
    /// <summary>
    /// Read by the send scenarios to reach the server-side channel of the new connection.
    /// </summary>
    Server.ConnectedEventArgs _server_ConnectedEventArgs;
    Channel.GotMessageEventArgs _serverChannel_GotMessageEventArgs;

    /// <summary>
    /// Must be called before any scenario, since the waits and handlers use these fields and they
    /// start null. All events start unsignalled (false), so a wait blocks until its handler fires
    /// or the timeout passes.
    /// </summary>
    public void Init()
    {
      _serverConnected = new AutoResetEvent(false);
      _clientChannelClosed = new AutoResetEvent(false);
      _serverChannelClosed = new AutoResetEvent(false);
      _clientChannelGotMessage = new AutoResetEvent(false);
      _serverChannelGotMessage = new AutoResetEvent(false);
    }

    public void StartServer()
    {
      // Starts a server on the port and disposes it at once, with no client and no handlers
      // attached.
      Server server = Server.Start(port);
      server.Dispose();
      server = null;
    }

    public void ConnectAndClientDisconnect()
    {
      using (Server server = Server.Start(port))
      {
        // Subscribed before the client connects so the Connected event for this connection reaches
        // the handler.
        server.Connected += Server_Connected;

        using (Client client = new Client())
        {
          client.Connect(new IPEndPoint(IPAddress.Loopback, port));
          client.Channel.Closed += ClientChannel_Closed;
          // Waits up to 1000 ms for Server_Connected; only then is the server-side channel read
          // from Clients, index 0 being the single connection.
          _serverConnected.WaitOne(1000);
          Channel serverChannel = server.Clients[0];
          serverChannel.Closed += ServerChannel_Closed;

          // Client disconnects.
          client.Channel.Disconnect();
          // One wait per side: both Closed handlers are expected after the client disconnects.
          _clientChannelClosed.WaitOne(1000);
          _serverChannelClosed.WaitOne(1000);
        }
      }
    }

    public void Connect2AndClientDisconnect()
    {
      using (Server server = Server.Start(port))
      {
        server.Connected += Server_Connected;

        using (Client client = new Client()) // #1
        {
          client.Connect(new IPEndPoint(IPAddress.Loopback, port));
          // Waited once per connection: the event resets after each release, so the wait after
          // client #2 connects needs a fresh signal from that connection.
          _serverConnected.WaitOne(1000);

          using (Client client2 = new Client()) // #2
          {
            client2.Connect(new IPEndPoint(IPAddress.Loopback, port));
            _serverConnected.WaitOne(1000);

            client2.Channel.Closed += ClientChannel_Closed;

            // Index 1 is taken as client #2's channel, the second connection accepted.
            Channel serverChannel = server.Clients[1];
            serverChannel.Closed += ServerChannel_Closed;

            // Client #2 disconnects.
            client2.Channel.Disconnect();
            _clientChannelClosed.WaitOne(1000);
            _serverChannelClosed.WaitOne(1000);

            serverChannel.Closed -= ClientChannel_Closed;
            client2.Channel.Closed -= ServerChannel_Closed;
          }

            client.Channel.Closed += ClientChannel_Closed;

            // After client #2 has closed, client #1's server channel is read at index 0.
            Channel serverChannel2 = server.Clients[0];
            serverChannel2.Closed += ServerChannel_Closed;

            // Client #1 disconnects.
            client.Channel.Disconnect();
            _clientChannelClosed.WaitOne(1000);
            _serverChannelClosed.WaitOne(1000);

            serverChannel2.Closed -= ClientChannel_Closed;
            client.Channel.Closed -= ServerChannel_Closed;
          }
        }
      }
    

    public void ConnectAndClientDrop()
    {
      using (Server server = Server.Start(port))
      {
        server.Connected += Server_Connected;

        using (Client client = new Client())
        {
          client.Connect(new IPEndPoint(IPAddress.Loopback, port));
          client.Channel.Closed += ClientChannel_Closed;
          _serverConnected.WaitOne(1000);
          Channel serverChannel = server.Clients[0];
          serverChannel.Closed += ServerChannel_Closed;

          // Client mess up his socket.
          client.Channel.Drop();
          // Same two waits as a graceful disconnect, here after Drop instead of Disconnect.
          _clientChannelClosed.WaitOne(1000);
          _serverChannelClosed.WaitOne(1000);
        }
      }
    }
    
    public void ConnectAndServerChannelDisconnect()
    {
      using (Server server = Server.Start(port))
      {
        server.Connected += Server_Connected;

        using (Client client = new Client())
        {
          client.Connect(new IPEndPoint(IPAddress.Loopback, port));
          client.Channel.Closed += ClientChannel_Closed;
          _serverConnected.WaitOne(1000);
          Channel serverChannel = server.Clients[0];
          serverChannel.Closed += ServerChannel_Closed;

          // Here the server side ends the connection; the waits expect Closed on the client
          // channel as well as on the server channel.
          serverChannel.Disconnect();
          _clientChannelClosed.WaitOne(1000);
          _serverChannelClosed.WaitOne(1000);
        }
      }
    }

    public void ConnectAndServerChannelDrop()
    {
      using (Server server = Server.Start(port))
      {
        server.Connected += Server_Connected;

        using (Client client = new Client())
        {
          client.Connect(new IPEndPoint(IPAddress.Loopback, port));
          client.Channel.Closed += ClientChannel_Closed;
          _serverConnected.WaitOne(1000);
          Channel serverChannel = server.Clients[0];
          serverChannel.Closed += ServerChannel_Closed;

          // Server channel dropped.
          serverChannel.Drop();
          _clientChannelClosed.WaitOne(1000);
          _serverChannelClosed.WaitOne(1000);
        }
      }
    }

    public void ConnectAndServerDisconnect()
    {
      using (Server server = Server.Start(port))
      {
        server.Connected += Server_Connected;

        using (Client client = new Client())
        {
          client.Connect(new IPEndPoint(IPAddress.Loopback, port));
          client.Channel.Closed += ClientChannel_Closed;
          _serverConnected.WaitOne(1000);
          Channel serverChannel = server.Clients[0];
          serverChannel.Closed += ServerChannel_Closed;

          // Server disconnects - closes his listening socket.
          server.Dispose();
          // The waits expect both channels' Closed events after the server is disposed inside its
          // using block.
          _clientChannelClosed.WaitOne(1000);
          _serverChannelClosed.WaitOne(1000);
        }
      }
    }

    public void ConnectAndSendObject()
    {
      using (Server server = Server.Start(port))
      {
        server.Connected += Server_Connected;

        using(Client client = new Client())
        {
          client.Connect(new IPEndPoint(IPAddress.Loopback, port));
          client.Channel.Closed += ClientChannel_Closed;
          _serverConnected.WaitOne(1000);
          // Taken from the stored Connected arguments rather than Clients; Server_Connected stores
          // them before setting the event, so once the wait is released by that signal the field
          // holds this connection's arguments.
          Channel serverChannel = _server_ConnectedEventArgs.ConnectedChannel;
          // GotMessage handlers are attached before any Send so neither incoming message can
          // arrive unobserved.
          serverChannel.GotMessage += ServerChannel_GotMessage;
          client.Channel.GotMessage += ClientChannel_GotMessage;

          SerializableObject test = new SerializableObject();
          // The same instance goes client-to-server, then back server-to-client, and each
          // direction is waited on separately.
          client.Channel.Send(test);
          _serverChannelGotMessage.WaitOne(1000);
          serverChannel.Send(test);
          _clientChannelGotMessage.WaitOne(1000);

          // Closed on the server channel is attached only now, so only the final disconnect is
          // observed.
          serverChannel.Closed += ServerChannel_Closed;
          client.Channel.Disconnect();
          _clientChannelClosed.WaitOne(1000);
          _serverChannelClosed.WaitOne(1000);
        }
      }
    }

    /// <summary>
    /// Test payload with three public fields and fixed initial values, marked for serialization.
    /// </summary>
    [Serializable]
    public class SerializableObject : IEquatable<SerializableObject>
    {
      public string StringValue = "A string.";
      public int IntValue = 7;
      public float FloatValue = 4.7f;

      /// <summary>
      /// Compares all three fields; FloatValue uses exact ==, which holds for a value that
      /// round-trips unchanged, e.g. 4.7f against 4.7f.
      /// </summary>
      public bool Equals(SerializableObject other)
      {
        return StringValue.Equals(other.StringValue) &&
               IntValue == other.IntValue &&
               FloatValue == other.FloatValue;
      }
    }

    public void ConnectAndSendBulkData()
    {
      using (Server server = Server.Start(port))
      {
        server.Connected += Server_Connected;

        using(Client client = new Client())
        {
          client.Connect(new IPEndPoint(IPAddress.Loopback, port));
          client.Channel.Closed += ClientChannel_Closed;
          _serverConnected.WaitOne(1000);
          Channel serverChannel = _server_ConnectedEventArgs.ConnectedChannel;
          serverChannel.GotMessage += ServerChannel_GotMessage;
          client.Channel.GotMessage += ClientChannel_GotMessage;

          // 640 × 480 × 3 = 921,600 bytes, zero-filled as allocated and sent in a single Send each
          // way.
          const int dataSize = 640 * 480 * 3;
          byte[] testData = new byte[dataSize];
          client.Channel.Send(testData);
          _serverChannelGotMessage.WaitOne(1000);

          serverChannel.Send(testData);
          _clientChannelGotMessage.WaitOne(1000);

          serverChannel.Closed += ServerChannel_Closed;
          client.Channel.Disconnect();
          _clientChannelClosed.WaitOne(1000);
          _serverChannelClosed.WaitOne(1000);
        }
      }
    }

    /// <summary>
    /// Each handler signals its event and records its arguments; the scenarios themselves act only
    /// on the signal.
    /// </summary>
    void ClientChannel_GotMessage(object sender, Channel.GotMessageEventArgs e)
    {
      _clientChannelGotMessage.Set();
      _clientChannel_GotMessageEventArgs = e;
    }

    void ServerChannel_GotMessage(object sender, Channel.GotMessageEventArgs e)
    {
      _serverChannelGotMessage.Set();
      _serverChannel_GotMessageEventArgs = e;
    }

    void ServerChannel_Closed(object sender, Channel.ClosedEventArgs e)
    {
      _serverChannelClosed.Set();
      _serverChannel_ClosedEventArgs = e;
    }

    void Server_Connected(object sender, Server.ConnectedEventArgs e)
    {
      // Stored before Set so a waiter released by this signal sees the new arguments.
      _server_ConnectedEventArgs = e;
      _serverConnected.Set();
    }

    void ClientChannel_Closed(object sender, Channel.ClosedEventArgs e)
    {
      _clientChannelClosed.Set();
      _clientChannel_ClosedEventArgs = e;
    }
  }
}
