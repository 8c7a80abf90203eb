/*
 * Carries length-prefixed messages over a connected TCP socket in both directions and raises
 * events for what arrives. Received bytes collect in _readBuffer. socket_Receive advances
 * _readBufferOffset and calls ProcessBuffer, which cuts complete frames off the front and hands
 * each body to ProcessGotMessage to raise GotMessage, deserializing object bodies with a
 * BinaryFormatter. Outgoing data goes through SendMessage, which, under a lock on _messages,
 * either starts a send or queues the message; SendDataDone then starts the next queued one, so one
 * send is in flight at a time. Open, or OpenAsync followed by ReadyToSend, must run before
 * anything is received, and a zero-byte read or a receive error closes the socket and raises
 * Closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using System.Xml.XPath;
using System.Threading;

namespace OcularisNet
{
	public class Channel : IDisposable
	{
		/// <summary>
		/// Starting size of the receive buffer; a larger frame makes ProcessBuffer grow the buffer
		/// to fit it, up to ReceiveMaximumMessageSize.
		/// </summary>
		public const int ReceiveBufferLengthDefault = 32768;
		/// <summary>
		/// Default limit for GrowBuffer; when a frame's 6-byte header plus body exceeds it,
		/// processing stops at that frame's header.
		/// </summary>
		public const int ReceiveMaximumMessageSizeDefault = 1024000;

		private int _receiveMaximumMessageSize = ReceiveMaximumMessageSizeDefault;

		public int ReceiveMaximumMessageSize
		{
			get { return _receiveMaximumMessageSize; }
            set { _receiveMaximumMessageSize = value; }
		}

		/// <summary>
		/// First byte of every frame; ProcessBuffer dispatches on it and treats any other value as
		/// unknown.
		/// </summary>
		public enum TransmissionTypes : byte
		{
			Bye = 0,
            Message = 1,
			GrowSize = 2
		}

		/// <summary>
		/// Second byte of a Message frame; it tells ProcessGotMessage whether to pass the body on
		/// as bytes or to deserialize it first.
		/// </summary>
		public enum ContentTypes : byte
		{
			Binary = 0,
			SoapObject = 1,
			XML = 2, 
			BufferSize = 3
		}

		/// <summary>
		/// One outgoing message waiting in _messages while an earlier send is still running.
		/// </summary>
		private class ClientMessage
		{
			public ContentTypes _type;
			public byte[] _content;
			public int _bytessent;
		}

		/// <summary>
		/// Binary and XML bodies arrive as raw bytes in ContentData; SoapObject bodies arrive
		/// already deserialized in ContentObject, with ContentData left null.
		/// </summary>
		public class GotMessageEventArgs : EventArgs 
		{
			private ContentTypes _contentType;
			private byte[] _contentData;
			private object _contentObject;

			public ContentTypes ContentType { get { return _contentType;} } 
			public byte[] ContentData { get { return _contentData; } }
			public object ContentObject { get { return _contentObject; } }

			public GotMessageEventArgs(byte[] contentData, ContentTypes type)
				: base() 
			{
				_contentType = type;
				_contentData = contentData;
			}
			public GotMessageEventArgs(object contentObject)
				: base()
			{
				_contentType = ContentTypes.SoapObject;
				_contentObject = contentObject;
			}
		}

	    public event EventHandler<GotMessageEventArgs> GotMessage;

		public class ClosedEventArgs : EventArgs 
		{
			private bool _wasAborted;

			public bool WasAborted { get { return _wasAborted; } }
			
			public ClosedEventArgs(bool wasAborted) : base() 
			{ 
				_wasAborted = wasAborted; 
			}
		}
		public event EventHandler<ClosedEventArgs> Closed;

		private Socket _socket;
		/// <summary>
		/// Received bytes not yet consumed start at index 0; _readBufferOffset counts them and is
		/// also where the next receive writes.
		/// </summary>
		byte[] _readBuffer;
		int _readBufferOffset;
		public EndPoint _remoteEndPoint;
		/// <summary>
		/// Set after this side sends Bye, and by ProcessBuffer when a Bye arrives, so Disconnect
		/// does not send a second one.
		/// </summary>
		bool _bye = false;
		int receiveCount;
		Semaphore _messageCount = new Semaphore(0, 100);
		Queue<ClientMessage> _messages = new Queue<ClientMessage>();
		/// <summary>
		/// True while a BeginSend is outstanding; read and written only under the lock on
		/// _messages.
		/// </summary>
		bool _isSending = false;
		IFormatter _objectFormatter;
		public EndPoint RemoteEndPoint { get { return _remoteEndPoint; } }

		public Channel()
		{
			_objectFormatter = new BinaryFormatter();
			_readBuffer = new byte[ReceiveBufferLengthDefault];
		}

		/// <summary>
		/// For a socket that is already connected: records the peer, turns on TCP keep-alive and
		/// starts the receive loop at buffer offset 0.
		/// </summary>
		public void Open(Socket connectedSocket)
		{
			_socket = connectedSocket;
			_remoteEndPoint = connectedSocket.RemoteEndPoint;
			_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
			_socket.BeginReceive(_readBuffer, 0, _readBuffer.Length, SocketFlags.None, socket_Receive, null);
		}

		/// <summary>
		/// Only stores the socket; receiving starts when ReadyToSend is called after the connect
		/// completes, as Client.OnConnected does.
		/// </summary>
		public void OpenAsync(Socket connectingSocket)
		{
			_socket = connectingSocket;
		}

	    /// <summary>
	    /// RemoteEndPoint is read here rather than in OpenAsync because the socket has no peer
	    /// until the connect finishes.
	    /// </summary>
	    public void ReadyToSend()
		{
			_remoteEndPoint = _socket.RemoteEndPoint;
			_socket.BeginReceive(_readBuffer, 0, _readBuffer.Length, SocketFlags.None, socket_Receive, null);
		}

		/// <summary>
		/// Completion callback of each BeginReceive; it re-arms itself at the end, so one receive
		/// is pending at a time until the socket closes or fails.
		/// </summary>
		void socket_Receive(IAsyncResult ar)
		{
			try
			{
				receiveCount = _socket.EndReceive(ar);
				// A zero-byte read means the peer closed its side; the socket is shut down and
				// Closed fires with WasAborted true.
				if (receiveCount == 0)
				{
					try
					{
						_socket.Disconnect(false);
						_socket.Close();	// NOT THREAD SAFE
					}
					catch (Exception)
					{
						Trace.WriteLine("excp. when closing");
					}
					if (Closed!= null) Closed(this, new ClosedEventArgs(true));
					return;
				}
				// Example: 4 leftover bytes plus 10 new ones give an offset of 14; ProcessBuffer
				// removes whole frames and moves the rest to the front, and the next receive fills
				// only the space after them.
				_readBufferOffset += receiveCount;
				ProcessBuffer();
				_socket.BeginReceive(_readBuffer, _readBufferOffset, _readBuffer.Length - _readBufferOffset, SocketFlags.None, socket_Receive, null);
			}
			catch (ObjectDisposedException)
			{
			}
			catch (Exception)
			{
				// Any other failure while receiving or processing closes the socket and raises
				// Closed with WasAborted true; a disposed socket, caught above, ends the loop
				// without raising Closed.
				try
				{
					_socket.Disconnect(false);
					_socket.Close();	// NOT THREAD SAFE
				}
				catch (Exception exc)
				{
					Trace.WriteLine("Failing in Channel.cs while closing socket " + exc.Message);
				}
				if (Closed != null) Closed(this, new ClosedEventArgs(true));
			}
		}

		/// <summary>
		/// Replaces the buffer with one of exactly newSize bytes, keeping the _readBufferOffset
		/// valid bytes; returns false and changes nothing when newSize exceeds
		/// ReceiveMaximumMessageSize.
		/// </summary>
		private bool GrowBuffer(int newSize)
		{
			if (newSize > ReceiveMaximumMessageSize )
			{
				return false;
			}
			byte[] newBuffer = new byte[newSize];
			Buffer.BlockCopy(_readBuffer, 0, newBuffer, 0, _readBufferOffset);
			_readBuffer = newBuffer;
			return true;
		}

		/// <summary>
		/// Makes room for a body of lSize bytes plus the 6-byte header, e.g. lSize 100000 with a
		/// 32768-byte buffer gives 100006 bytes; it only grows, only within the maximum, and
		/// Array.Resize keeps the contents.
		/// </summary>
		public void AllocateNewBufferSize(long lSize)
		{
			if (lSize > _readBuffer.Length && lSize + 6 <= ReceiveMaximumMessageSize)
			{
				Array.Resize(ref _readBuffer, ((int)lSize) + 6);	// HACK: prevent lock up when 'large messages are transmitted'
			}
		}

		/// <summary>
		/// Each pass handles the frame at the start of the buffer; socket_Receive ignores the
		/// result and always issues the next receive.
		/// </summary>
		bool ProcessBuffer()
		{	// If true is returned; then no new data needs to be sent to the client.
			while (_readBufferOffset >= sizeof(byte))
			{
				TransmissionTypes transmissionType = (TransmissionTypes)_readBuffer[0];
				switch (transmissionType)
				{
					// Processing stops here and the Bye byte stays in the buffer.
					case TransmissionTypes.Bye:
                        if (Closed != null) _bye = true;
						return false;	// do not process any further.
					case TransmissionTypes.Message:
						// Header layout: transmission type, content type, then an Int32 body
						// length in the machine's byte order as BitConverter reads it.
						if (_readBufferOffset >= 6) // byte,byte,int32
						{
							ContentTypes contentType = (ContentTypes)_readBuffer[1];
							int contentLength = BitConverter.ToInt32(_readBuffer, 2);
							// The buffer must hold the whole frame before it can complete, e.g. a
							// 50000-byte body needs 50006 bytes, so a 32768-byte buffer is grown
							// to 50006.
							if (6 + contentLength > _readBuffer.Length)
							{	// then try to grow it.
								if (!GrowBuffer(6 + contentLength))
								{
									return false;
								}
							}
							// The body is copied out and trailing bytes are shifted to index 0
							// before the event fires, e.g. offset 20 with length 10 consumes 16
							// bytes and leaves offset 4.
							if (_readBufferOffset >= 6 + contentLength)
							{
								byte[] data = new byte[contentLength];
								Buffer.BlockCopy(_readBuffer, 6, data, 0, data.Length);

								int consumedBytes = 6 + contentLength;
								int trailingData = _readBufferOffset - consumedBytes;
								Buffer.BlockCopy(_readBuffer, consumedBytes, _readBuffer, 0, trailingData);
								_readBufferOffset = trailingData;

								// Process incoming, and hopefully only then send new data.
								ProcessGotMessage(contentType, data);
							} else
							{
								return true;	// Prevent anything from being sent before last receive callback
							}
				        } else
				        {
							return true;	// Prevent anything from being sent before last receive callback
				        }
					   break;
					// A GrowSize frame is a type byte and an Int32 size; the buffer is enlarged
					// for that size and the offset reset to 0, discarding every buffered byte,
					// including any after the 5-byte header.
					case TransmissionTypes.GrowSize : 
						// new expected message size in bytes
						int newMessageByteSize = BitConverter.ToInt32(_readBuffer, 1);
						if (newMessageByteSize > _readBuffer.Length)
						{
							AllocateNewBufferSize(newMessageByteSize);
						}
						_readBufferOffset = 0;
						return true; 
						
					// Stops processing and leaves the unknown bytes at the front of the buffer.
					default:
						Trace.WriteLine(String.Format("Unknown message received from client. Dropping connection."));
						return false;
				}

			}
			return false;
		}

		/// <summary>
		/// Does nothing when GotMessage has no subscribers; handler and deserialization exceptions
		/// are traced and swallowed so the receive loop keeps running.
		/// </summary>
		void ProcessGotMessage(ContentTypes contentType, byte[] data)
		{
			if (GotMessage != null)
			{
				switch (contentType)
				{
					case ContentTypes.Binary:
					case ContentTypes.XML:
						try
						{
							GotMessage(this, new GotMessageEventArgs(data, contentType));
						} catch (Exception exc)
						{
							Trace.WriteLine(string.Format("Error processing message from peer '{0}'. {1}", RemoteEndPoint, exc.Message));
						}
						break;
					case ContentTypes.SoapObject:
						MemoryStream ms = new MemoryStream(data);
						try
						{
							object o = null;
							o = _objectFormatter.Deserialize(ms);
							// A deserialized "ping" string is consumed here and never reaches
							// GotMessage.
							if ( (o is string) && ( ((string)o).CompareTo("ping") == 0 ) )
							{	// ignore this
								return;
							}
							else
							{
								GotMessage(this, new GotMessageEventArgs(o));
							}
						} catch (Exception exc)
						{
							Trace.WriteLine(string.Format("Error processing message from peer '{0}'. {1}", RemoteEndPoint, exc.Message));
						}
						break;
					default:
						Trace.WriteLine(string.Format("Unrecognized content type '{0}'. Dropping message.", contentType));
						break;
				}
			}
		}
        
		List<ArraySegment<byte>> _outData;

		/// <summary>
		/// Serializes with the same BinaryFormatter the receiving side uses and sends the result as
		/// a SoapObject frame.
		/// </summary>
		public void Send(object o)
		{
			MemoryStream ms = new MemoryStream();
			_objectFormatter.Serialize(ms, o);
			SendMessage(ContentTypes.SoapObject, ms.ToArray());
		}

		public void Send(byte[] data)
		{
			SendMessage(ContentTypes.Binary, data);
		}

        public void Send(byte[] data, ContentTypes type)
        {
            SendMessage(type, data);
        }

        /// <summary>
        /// Runs when a send finishes; under the lock it starts the next queued message or marks the
        /// channel idle, so messages leave in the order SendMessage got them. Exceptions are
        /// swallowed.
        /// </summary>
        void SendDataDone(IAsyncResult res)
		{
			try
			{
				_socket.EndSend(res);
				lock (_messages)
				{
					if (_messages.Count > 0)
					{
                        ClientMessage msg = _messages.Dequeue();
						SendData(msg);
					}
					else
					{
						_isSending = false;
					}
				}
			} 
			catch (Exception) { }
		}

		/// <summary>
		/// Sends the 6-byte header and body as four segments in one gather BeginSend. Content whose
		/// first byte equals the GrowSize value goes out as-is with no header; empty content throws
		/// on that check and returns false.
		/// </summary>
		bool SendData(ClientMessage msg)
		{
			try
			{
				_outData = new List<ArraySegment<byte>>();
				if (msg._content[0] == (byte)TransmissionTypes.GrowSize)
				{	// there is no body. GrowSize header already has content in it.
					// So don't add GrowSize header :)
					_socket.BeginSend(msg._content, 0, msg._content.Length, SocketFlags.None, SendDataDone, this);
				}
				else
				{
					// First is to define that this is a message.
					_outData.Add(new ArraySegment<byte>(new byte[] { (byte)TransmissionTypes.Message }));

					// Then add the content type
					_outData.Add(new ArraySegment<byte>(new byte[] { (byte)msg._type }));

					// Then add length
					_outData.Add(new ArraySegment<byte>(BitConverter.GetBytes(msg._content.Length)));

					// Then add content
					_outData.Add(new ArraySegment<byte>(msg._content));
					// Example: a 3-byte Binary body goes out as 01 00 03 00 00 00 followed by the
					// 3 bytes on a little-endian machine.
					_socket.BeginSend(_outData, SocketFlags.None, SendDataDone, this);
				}
				return true;
			} catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// A null message or unset socket is traced and dropped; otherwise the message is sent now
		/// or queued behind the one in flight.
		/// </summary>
		void SendMessage(ContentTypes messageContent, byte[] message)
		{
			if (message == null || _socket == null)
			{
				Trace.TraceError("Attempt to send data on null socket, or null message");
				return;
			} 
            ClientMessage msg;
			lock (_messages)
			{
                // New message to send, make it ready.
				msg = new ClientMessage();
				msg._bytessent = 0;
				msg._content = message;
                msg._type = messageContent;

				// So that only one message is being sent at all time
				// this is necessary. If not, server might send another
				// message and this process also suddenly has to send message
				//
				if (!_isSending)
				{
					_isSending = true;
					SendData(msg);
				}
				else
				{
					_messages.Enqueue(msg);
				}
			}
		}

		/// <summary>
		/// Sends the one-byte Bye frame synchronously, outside the send queue; on failure _bye
		/// stays false, so a later Disconnect tries again.
		/// </summary>
		private void SendBye()
		{
			try
			{
				// Inform teh other side that we are shutting down
				_socket.SendTimeout = 200;	// ms, time to inform the other end.
				byte[] bye = new byte[] { (byte)TransmissionTypes.Bye };
				_socket.Send(bye);
				_bye = true;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sends Bye at most once and does not close the socket; closing is left to the owner, as
		/// Client.Dispose does.
		/// </summary>
		public void Disconnect()
		{
			if (_socket != null)
			{
				try
				{
					if (!_bye)
					{
						SendBye();
					}
				}
				catch (Exception exc)
				{
					Trace.WriteLine("Error disconnecting client. " + exc.Message + " Dropping.");
				}
			}
		}

		public void Drop()
		{
		}

		public string GetStatus()
		{
			StringBuilder status = new StringBuilder();
			if (_socket == null)
			{
				status.AppendLine("socket is null");
			}
			if (_bye)
			{
				status.AppendLine("bye has been sent");
			}
			status.AppendLine("msg queue length : "+_messages.Count.ToString());
			status.AppendLine("max recv. size   : "+_receiveMaximumMessageSize.ToString());
			status.AppendLine("sending          : "+_isSending.ToString());
			return status.ToString();
		}

		#region IDisposable Members
		bool _disposed = false;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Later calls do nothing; disposing only sends Bye through Disconnect.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (!this._disposed)
			{
				if (disposing)
				{
					Disconnect();
				}
				_disposed = true;
			}
		}
		#endregion

	}
}
