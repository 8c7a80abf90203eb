/*
 * Response carrying a result code, where OK is 0 and FAILED is 1, and a text message.
 */
using System;

namespace OcularisNet.Messages.VideoWall
{
    [Serializable]
    public class VideoWallResponse : VideoWallMessage
    {
        public enum ResponseCodes
        {
            OK = 0,
            FAILED = 1
        }

        public ResponseCodes ResponseCode;
        public string Message;
    }
}
