/*
 * Handler that receives the sending adapter, the message text and an information-or-error type.
 */
namespace Ocularis
{
    public delegate void NVRStatusMessage(INVRAdapter who, string message, NVRStatusMessageType message_type);
}
