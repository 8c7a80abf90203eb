/*
 * Connects an IPv4 TCP socket to a host and hands it to a Channel, which does all message framing.
 * Connect blocks and opens the channel at once, while AsyncConnect starts a connect and
 * OnConnected calls Channel.ReadyToSend when it finishes. OnDropped fires when the channel reports
 * Closed or the asynchronous connect fails.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace OcularisNet
{
	public class Client : IDisposable
	{
		public delegate void Dropped(Client who);
		public Dropped OnDropped;

		private Socket _socket;
		private Channel _channel;
		public Channel Channel { get { return _channel; }  }

		public Client()
		{
			_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			_channel = new Channel();
			_channel.Closed += new EventHandler<Channel.ClosedEventArgs>(_channel_Closed);
		}

		void _channel_Closed(object sender, Channel.ClosedEventArgs e)
		{
			if(OnDropped != null)
				OnDropped(this);
		}

		void OnConnected (IAsyncResult res)
		{
			try
			{
				_socket.EndConnect(res);
				_channel.ReadyToSend();
			}
			catch (Exception)
			{
				if (OnDropped != null)
					OnDropped(this);
			}
		}

        /// <summary>
        /// Returns true once the connect has started, not when it succeeds; a failure is reported
        /// later through OnDropped.
        /// </summary>
        public bool AsyncConnect(string host)
        {
			var peer = Dns.GetIPEndPoint(host);
			if (peer.Any())
			{
				_socket.BeginConnect(peer.First(), new AsyncCallback(OnConnected), this);
				_channel.OpenAsync(_socket);
				return true;
			} else
			{
				return false;
			}
        }

        public bool Connect(IPEndPoint ipEndPoint)
		{
			try
			{
				_socket.Connect(ipEndPoint);
				_channel.Open(_socket);
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Joins the parts into "host:port" so Dns.GetIPEndPoint splits them again, e.g. "host" and
		/// 8080 become "host:8080".
		/// </summary>
		public bool Connect(string hostname, int port)
		{
			return Connect(hostname + ":" + port.ToString());
		}

		/// <summary>
		/// Without a colon the port defaults to 80; only the first resolved endpoint is tried.
		/// </summary>
		public bool Connect(string url)
		{
			var peers  = Dns.GetIPEndPoint(url);
			if (peers.Any()) return Connect(peers.First());
			else return false;
		}

        #region IDisposable Members
		bool _disposed = false;

		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The channel is disposed first, so its Bye can go out before the socket closes.
		/// </summary>
		protected void Dispose(bool disposing) 
		{
			if(!this._disposed)
			{
				if(disposing)
				{
					if(_channel != null)
						_channel.Dispose();

					if(_socket != null)
					{
						try
						{
							_socket.Close();
						}
						catch
						{ }
					}
				}
				_disposed = true;         
			}
		}
		#endregion

	}
}
