/*
 * Defines the contract for a dispatcher that pushes video on a port, sends cameras to recipients
 * and raises events, along with the argument and message types those events carry; recipients
 * expose only an ID and a display name.
 */
using System;
using System.Collections.Generic;

namespace Ocularis
{
    public class RecipientsEventArgs : EventArgs
    {
        public IList<IRecipient> Recipients
        {
            get; private set;
        }

        public RecipientsEventArgs(IList<IRecipient> recipients)
            : base()
        {
            // Keeps the caller's list reference, so later changes to that list show through these
            // arguments.
            Recipients = recipients;
        }
    }

    public class RecipientMessage
    {
        public ICamera m_camera = null;
    }

    public delegate void InfoDispatchEvent(RecipientMessage msg);

    public interface IInfoDispatcher
    {
        void StartPushVideo(int port);
        void StopPushVideo();

        void SendCamera(ICamera cam, IRecipient recipient);

        IEnumerable<IRecipient> Recipients();
        event InfoDispatchEvent OnMessageForRecipient;
        event EventHandler<RecipientsEventArgs> RecipientsChanged;
    }

    public interface IRecipient
    {
        string GetID();
        string GetDisplayName();
    }
}
