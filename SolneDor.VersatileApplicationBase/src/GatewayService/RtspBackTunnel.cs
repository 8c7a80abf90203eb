/*
 * Copies bytes one way, from the upstream socket passed as fromTg to the client socket, on a
 * thread of its own. RtspHandler runs Run on a background thread and forwards the opposite
 * direction itself. Stop only sets a flag that the loop reads between receives, so the tunnel ends
 * after the current Receive returns, at most one ten-second timeout later.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using SolneDor.Base;
// ReSharper disable InconsistentNaming

namespace SolneDor.GatewayService {
	public class RtspBackTunnel {
		private Socket _fromTg;
		private Socket _toTheClient;
		private ILogger _log = LoggerFactory.GetLogger(typeof(RtspBackTunnel));
		private bool _shutdown;
		private int _buffersize = 2048;
		/// <summary>
		/// Counts consecutive passes without data: timeouts, empty reads and other failed reads.
		/// Above 6000 the loop ends, and every chunk that is forwarded resets it to zero.
		/// </summary>
		private int _timeOutCounter;
		
		public RtspBackTunnel(Socket toTheClient, Socket fromTg) {
			const string methodName = "RTSPBackTunnel";
			_fromTg = fromTg;
			_toTheClient = toTheClient;
			try {
				// Run sizes its copy buffer from this value. If reading it throws, the default of
				// 2048 stays, and the timeouts below are skipped.
				_buffersize = _fromTg.ReceiveBufferSize;
				_fromTg.SendTimeout = 10000;
				_fromTg.ReceiveTimeout = 10000;
				_toTheClient.SendTimeout = 10000;
				_toTheClient.ReceiveTimeout = 10000;
			}
			catch (Exception ex) {
				_log.Error(methodName, " Exception occured: " + ex.Message);
			}
		}

		public void Stop() {
			_shutdown = true;
		}

		public void Run() {
			byte[] result = new byte[_buffersize];
			while(!_shutdown) {
				int bytesRead = -1;
				try {
					if(_shutdown || _fromTg == null) {
						_shutdown = true;
						break;
					}
					if(_fromTg != null && _fromTg.Connected == false) {
						_shutdown = true;
						break;
					}
					if(_fromTg != null)
						bytesRead = _fromTg.Receive(result);
				}
				catch (Exception ex) {
					var e = ex as SocketException;
					// A receive timeout is not treated as an error. It counts toward the idle
					// limit and retries at once, without the 10 ms sleep below.
					if(e != null && e.SocketErrorCode == SocketError.TimedOut) {
						if(++_timeOutCounter > 6000)
							_shutdown = true;
						continue;
					}
					if(_shutdown)
						break;
				}

				if(bytesRead <= 0) {
					if(_timeOutCounter > 6000)
						_shutdown = true; //No communication for more than 10 minute
					Thread.Sleep(10);
					_timeOutCounter++;
				}
				else {
					_timeOutCounter = 0;
					try {
						if(_toTheClient != null)
							_toTheClient.Send(result, 0, bytesRead, SocketFlags.None);
					}
					catch (Exception ex) {
						_log.Error("Run", " Exception occured: " + ex.Message);
					}
				}
			}
		}
	}
}
