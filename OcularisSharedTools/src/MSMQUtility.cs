/*
 * Opens an MSMQ queue by path, creating it when absent. Before returning, it tries to set its
 * access rights. AttachToQueue calls GrantPermissionToQueue, then refreshes and closes its working
 * instance and hands back a fresh MessageQueue for the same path. The caller owns that returned
 * instance.
 */
using System;
using System.Messaging;
using System.Security.Principal;

namespace OcularisSharedTools
{
    public class MSMQUtility
    {
        public static MessageQueue AttachToQueue(String queueName)
        {
            MessageQueue queue;

            if (MessageQueue.Exists(queueName) == false)
            {
                // The false argument creates a non-transactional queue.
                queue = MessageQueue.Create(queueName, false);
            }
            else
            {
                queue = new MessageQueue(queueName);
            }

            GrantPermissionToQueue(queue);

            // Refresh() and Close() as the OS seemed to sometimes not open queues properly with new Formatters and permissions.
            queue.Refresh();
            queue.Close();

            // A new instance is returned rather than the closed one, so the caller starts with
            // state read after the permission change.
            return new MessageQueue(queueName);
        }

        public static void GrantPermissionToQueue(MessageQueue queue)
        {
            EnvironmentUtility.WindowsVersion OSVersion = EnvironmentUtility.GetOSVersion();

            // WinXP can crash the system with this operation.
            if (OSVersion == EnvironmentUtility.WindowsVersion.Windows_XP)
            {
                return;
            }

            try
            {
                if (queue != null)
                {
                    // The current user first gets full control. Then an ACL gives write access to
                    // "Everyone" and "ANONYMOUS LOGON" and all rights to the current user, and
                    // anonymous write is applied once more at the end.
                    Trustee currentUser = new Trustee(Environment.UserName);
                    MessageQueueAccessControlEntry ACE = new MessageQueueAccessControlEntry(currentUser, MessageQueueAccessRights.FullControl, AccessControlEntryType.Allow);

                    queue.SetPermissions(ACE);

                    AccessControlList acl = new AccessControlList();

                    acl.Add(new MessageQueueAccessControlEntry(new Trustee("Everyone"), MessageQueueAccessRights.WriteMessage, AccessControlEntryType.Allow));
                    acl.Add(new MessageQueueAccessControlEntry(new Trustee("ANONYMOUS LOGON"), MessageQueueAccessRights.WriteMessage, AccessControlEntryType.Allow));
                    acl.Add(new AccessControlEntry(new Trustee(Environment.UserName), GenericAccessRights.All, StandardAccessRights.All, AccessControlEntryType.Allow));

                    queue.SetPermissions(acl);
                    queue.SetPermissions(new MessageQueueAccessControlEntry(new Trustee("ANONYMOUS LOGON"), MessageQueueAccessRights.WriteMessage, AccessControlEntryType.Allow));
                }
            }
            catch (Exception e)
            {
                // Permission failures are only written to standard error. AttachToQueue still
                // returns the queue.
                Console.Error.WriteLine("GrantPermissionToQueue error: " + e.Message);
            }
        }
    }
}
