/*
 * Polls a smart card reader once a second through the Windows smart card API and reports when a
 * card appears or is removed. The constructor opens a context, and only when that succeeds is the
 * poll handler attached, so after a failure StartListening has no visible effect. Each poll reads
 * the state of one fixed reader; on a new card it connects, requests the card's identifier, turns
 * the reply into a token, raises CardAttached and disconnects. Dispose stops polling and releases
 * the context.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;
using SolneDor.Base;
using HID = SolneDor.Controls.ViewModels.AccessControl.CardReader.HIDWinScard;

namespace SolneDor.Controls.ViewModels.AccessControl.CardReader
{
	public class CardReaderManager : IDisposable
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CardReaderManager));
		private IntPtr _ptrContext;
		private IntPtr _ptrCard;
		private IntPtr _protocol;
		/// <summary>
		/// Elapsed runs on a thread pool thread, so subscribers must move to the UI thread
		/// themselves.
		/// </summary>
		private Timer _statusTimer = new Timer(1000);
		private bool _disposed;
		/// <summary>
		/// Attach and detach are each reported once per transition, not on every poll.
		/// </summary>
		private bool _isCardAttached;
		public event Action<AccessControlToken> CardAttached;
		public event Action<AccessControlToken> CardDetached;
		private HIDWinScard.SCardReaderState _scardReaderState;
		

		public CardReaderManager()
		{
			try
			{
				int result = HID.SCardEstablishContext(2u, IntPtr.Zero, IntPtr.Zero, out _ptrContext);
				if (result == 0)
				{
					_statusTimer.Elapsed += StatusTimer_Elapsed;
				}
				else
				{
					Log.Info("CardReaderManager", "Failed to establish context because of error: " + result.ToString());
				}
			}
			catch (Exception e)
			{
				Log.Warn("CardReaderManager", "The following exception occurred: " + e);
			}
		}

		private void StatusTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (_disposed)
			{
				return;
			}

			_scardReaderState.RdrName = "OMNIKEY CardMan 5x21-CL 0";
			// A timeout of 0 returns the current state at once; a nonzero result or an empty ATR
			// both count as no card.
			int result = HID.SCardGetStatusChange(_ptrContext, 0, ref _scardReaderState, 1);
			// If ATRLength is 0, no card has been set
			if (_scardReaderState.ATRLength == 0 || result != 0)
			{
				// Only report changed if the card is removed after it was previous set as reader (i.e. _isCardAttached == true)
				// otherwise we report constantly that the card has been removed, which is fine, but causes logs to be filled etc.
				if (_isCardAttached)
				{
					_isCardAttached = false;
					FireCardDetached(null);
				}
			}
			else
			{
				if (!_isCardAttached)
				{
					try
					{
						int openResult = HID.SCardConnect(_ptrContext, "OMNIKEY CardMan 5x21-CL 0", 2u, 2u, ref _ptrCard, ref _protocol);
						if (openResult == 0)
						{
							byte[] bytesResponse = new byte[0xff];
							HIDWinScard.SCardIoRequest pioSendRequest = new HIDWinScard.SCardIoRequest();
							pioSendRequest.dwProtocol = 2;
							pioSendRequest.cbPciLength = Marshal.SizeOf(typeof(HIDWinScard.SCardIoRequest));
							byte[] bytesSend = new byte[255];
							bytesSend[0] = 0xff;
							bytesSend[1] = 0xca;
							bytesSend[2] = 0x00;
							bytesSend[3] = 0x00;
							bytesSend[4] = 0x04;
							// Only the first five bytes of the 255-byte buffer are sent.
							int iSendBufferLength = 5 ;
							// On return this holds the number of bytes actually received.
							int iRecvBufferLength = bytesResponse.Length;

							// send command for getting the UID
							var transmitResult = HID.SCardTransmit(_ptrCard, ref pioSendRequest, bytesSend, iSendBufferLength, ref pioSendRequest, bytesResponse, ref iRecvBufferLength);
							// If the transmit fails the event carries null, and the attached flag
							// is still set, so the card is not read again until it is removed.
							AccessControlToken card = null;
							if (transmitResult == 0)
							{
								// convert the first four bytes to a single unsigned integer
								var cardId = BitConverter.ToUInt32(bytesResponse.Take(4).ToArray(), 0).ToString();
								// The ID is the decimal text of that value; reply bytes 01 02 03
								// 04 on a little-endian machine give "67305985".
								card = new AccessControlToken { ID = cardId };
							}
							_isCardAttached = true;
							FireCardAttached(card);
							HID.SCardDisconnect(_ptrCard, 2);
						}
					}
					catch (Exception)
					{
						 
					}
				}
			}
		}

		public void StartListening()
		{
			_statusTimer.Enabled = true;
		}

		public void StopListening()
		{
			_statusTimer.Enabled = false;
		}

		public void Dispose()
		{
			try
			{
				// Set first so that a poll already in progress returns early; any exception is
				// logged rather than thrown.
				_disposed = true;
				_statusTimer.Elapsed -= StatusTimer_Elapsed;
				_statusTimer.Enabled = false;
				_statusTimer.Dispose();
				int result = HID.SCardReleaseContext(_ptrContext);
				if (result != 0)
				{
					Log.Info("Dispose", "Failed to release context because of error: " + result.ToString());
				}
			}
			catch (Exception e)
			{
				Log.Warn("Dispose", "The following exception occurred: " + e);
			}
		}

		private void FireCardAttached(AccessControlToken card)
		{
			CardAttached?.Invoke(card);
		}

		private void FireCardDetached(AccessControlToken card)
		{
			CardDetached?.Invoke(card);
		}
	}
}
