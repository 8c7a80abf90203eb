/*
 * Polls a smart card reader once a second through the Windows smart card API, wrapped by HID, and
 * turns card insertion and removal into CardAttached and CardDetached events. The constructor
 * opens a context and only hooks the timer handler if that succeeds, so StartListening has no
 * effect after a failed setup. On each tick the handler checks the reader state, connects once per
 * insertion, sends a fixed command, reads an ID from the reply and disconnects. Dispose stops the
 * timer and releases the context.
 */
using System;
using System.Linq;
using SolneDor.Base;
using System.Timers;
using SolneDor.TextResources;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Threading;
using SiPass.Exception;
using System.Windows.Forms;

namespace SolneDor.Controls
{
    public class CardReaderManager
    {
        private static Logger Log = LoggerFactory.GetLogger(typeof(CardReaderManager));
        /// <summary>
        /// Both events are raised from the timer's Elapsed handler, which runs on a thread pool
        /// thread, so subscribers that touch WPF or WinForms controls have to marshal to their own
        /// thread.
        /// </summary>
        public event Action<AccessControlToken> CardAttached;
        public event Action<AccessControlToken> CardDetached;

        /// <summary>
        /// Errors are logged and not rethrown, so construction always succeeds, even when no
        /// context could be opened.
        /// </summary>
        public CardReaderManager()
        {
            try
            {
                uint dunno = 2;
                int retVal = HID.SCardEstablishContext(dunno, IntPtr.Zero, IntPtr.Zero, out ptrContext);
                if (retVal == 0)
                {
                    StatusTimer.Elapsed += StatusTimer_Elapsed;
                }
                else
                {
                    Log.Info("CardReaderManager", "Failed to establish context because of error: " + retVal);
                }
            }
            catch (System.Exception exp)
            {
                Log.Warn("CardReaderManager", "The following exception occurred: " + exp.ToString());
            }
        }

        /// <summary>
        /// The interval is 1000 ms; the timer stays disabled until StartListening is called.
        /// </summary>
        private System.Timers.Timer StatusTimer = new System.Timers.Timer(1000d);
        private IntPtr ptrContext = new IntPtr();
        private IntPtr ptrCard = new IntPtr();
        private IntPtr protocol;
        private bool Disposed = false;
        private bool IsCardAttached = false;
        /// <summary>
        /// One state struct is kept across ticks and passed by reference, so each status query
        /// starts from whatever the previous query left in it.
        /// </summary>
        private HIDWinScard.SCARD_READERSTATE ScardReaderState;

        private void StatusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Set by Dispose before the timer is torn down, so a tick that starts after that point
            // returns without touching the released context.
            if (Disposed==true)
            {
                return;
            }
            ScardReaderState.RdrName = "OMNIKEY CardMan 5x21-CL 0";
            int retVal = HID.SCardGetStatusChange(ptrContext, 0, ref  ScardReaderState, 1);
            // A card counts as present only when the status call succeeds and the reader reports a
            // non-empty answer-to-reset; any other result falls into the removal branch below.
            if (ScardReaderState.ATRLength != 0 && retVal == 0)
            {
                // Guards against reconnecting on every tick while the same card stays on the
                // reader; only the first tick after insertion reads it.
                if (!IsCardAttached)
                {
                    try
                    {
                        retVal = HID.SCardConnect(ptrContext, "OMNIKEY CardMan 5x21-CL 0", 2, 2, ref ptrCard, ref protocol);
                        // On a failed connect IsCardAttached stays false, so the next tick tries
                        // again.
                        if (retVal != 0)
                        {
                            // Card or Reader not available.
                        }
                        else
                        {
                            byte[] buff = new byte[255];
                            HIDWinScard.SCARD_IO_REQUEST sctIoRequest;
                            sctIoRequest = new HIDWinScard.SCARD_IO_REQUEST();
                            sctIoRequest.dwProtocol = 2;
                            sctIoRequest.cbPciLength = Marshal.SizeOf(typeof(HIDWinScard.SCARD_IO_REQUEST));
                            byte[] buffer = new Byte[255];
                            buffer[0] = 0xFF;
                            buffer[1] = 0xCA;
                            buffer[2] = 0x00;
                            buffer[3] = 0x00;
                            buffer[4] = 0x04;

                            int send = 5;
                            // rec goes in as the reply buffer size (255) and comes back as the
                            // number of bytes actually received.
                            int rec = buff.Length;
                            int retcode = HID.SCardTransmit(ptrCard, ref sctIoRequest, buffer, send, ref sctIoRequest, buff, ref rec);
                            AccessControlToken token = null;
                            if (retcode == 0)
                            {
                                // The first four reply bytes become an unsigned integer in the
                                // machine's byte order, which is little-endian on Windows, and
                                // then a decimal string; for example bytes 01 00 00 00 give ID
                                // "1".
                                var bArray = buff.Take(4).ToArray();
                                var id = BitConverter.ToUInt32(bArray, 0).ToString();
                                token = new AccessControlToken();
                                token.ID = id;
                            }
                            // Set even when the transmit failed, so the attach event fires once
                            // with a null token and no retry happens until the card is removed.
                            IsCardAttached = true;
                            FireCardAttached(token);
                            int disconnectResult = HID.SCardDisconnect(ptrCard, 2);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            else
            {
                // Removal is reported only once per attachment, and always with a null token,
                // since the card can no longer be read.
                if (IsCardAttached)
                {
                    IsCardAttached = false;
                    FireCardDetached(null);
                }
            }
        }

        public void StartListening()
        {
            StatusTimer.Enabled = true;
        }

        public void StopListening()
        {
            StatusTimer.Enabled = false;
        }

        /// <summary>
        /// The handler is unhooked and the timer disabled before the context is released, so a tick
        /// that begins after this point cannot use the freed context.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Disposed = true;
                StatusTimer.Elapsed -= StatusTimer_Elapsed;
                StatusTimer.Enabled = false;
                StatusTimer.Dispose();
                int retVal = HID.SCardReleaseContext(ptrContext);
                if (retVal != 0)
                {
                    Log.Info("Dispose", "Failed to release context because of error: " + retVal);
                }
            }
            catch (System.Exception exp)
            {
                Log.Warn("Dispose", "The following exception occurred: " + exp.ToString());
            }
        }

        private void FireCardAttached(AccessControlToken card)
        {
            if (CardAttached != null)
            {
                CardAttached(card);
            }
        }

        private void FireCardDetached(AccessControlToken card)
        {
            if (CardDetached != null)
            {
                CardDetached(card);
            }
        }
    }
}
