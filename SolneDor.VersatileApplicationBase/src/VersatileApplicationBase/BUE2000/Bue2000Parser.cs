/*
 * Reads semicolon-terminated text commands from a serial port on a background thread and turns
 * them into video wall actions: "Connect," routes a camera to a tile, and "Zoom," either zooms a
 * tile or restores the layer shown before. The constructor configures and opens the port, then
 * starts the reader thread, which passes each message to ParseCommand. ParseCommand dispatches to
 * SendCameraToTile, ZoomTile or UnZoomTile. All three resolve a tile string to a video wall by
 * adding the workstation number times ten to the digits after its third character. ZoomTile stores
 * the pre-zoom layer per video wall in _zoomedLayers so that UnZoomTile can send it back.
 */
using System;
using System.IO.Ports;
using System.Threading;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.VideoWall;

namespace SolneDor.VersatileApplicationBase.BUE2000
{
    public class Bue2000Parser
    {
        private ILogger _log = LoggerFactory.GetLogger(typeof(Bue2000Parser));
        /// <summary>
        /// Static, so every parser instance shares one port, and a second construction replaces the
        /// port object the first instance's reader thread is using.
        /// </summary>
        static SerialPort Bue2000SerialPort;
        private Guid _installationID;
        /// <summary>
        /// Holds, per video wall, the layer captured just before ZoomTile switched it to a single
        /// element; UnZoomTile consumes the entry.
        /// </summary>
        private System.Collections.Generic.Dictionary<VideoWallInterface, GridLayerEntity> _zoomedLayers =
            new System.Collections.Generic.Dictionary<VideoWallInterface, GridLayerEntity>();
        private int _workstationNumber;

        public Bue2000Parser(Guid installationID, int workstationNumber, int comPortNumber)
        {
            // The thread is only created here and is started after the port opens; as a background
            // thread it does not keep the process alive.
            Thread t = new Thread(ReadThreadFunction);
            t.Name = "BUE 2000 read thread";
            t.IsBackground = true;

            _workstationNumber = workstationNumber;
            _installationID = installationID;

            Bue2000SerialPort = new SerialPort();
            // The port number is appended to a name, for example 3 gives "COM3".
            Bue2000SerialPort.PortName = "COM" + comPortNumber;
            Bue2000SerialPort.BaudRate = 19200;
            Bue2000SerialPort.Parity = Parity.Even;
            Bue2000SerialPort.DataBits = 8;
            Bue2000SerialPort.StopBits = StopBits.One;
            Bue2000SerialPort.Handshake = Handshake.None;
            Bue2000SerialPort.ReadBufferSize = 4096;
            // With a 5000 ms timeout, ReadTo throws TimeoutException whenever no complete message
            // arrives in that time, and the read loop ignores it and tries again.
            Bue2000SerialPort.ReadTimeout = 5000;
            Bue2000SerialPort.WriteTimeout = 5000;

            // If Open throws, the constructor fails before t.Start, so no reader thread runs.
            Bue2000SerialPort.Open();
            t.Start();
        }

        private void ReadThreadFunction()
        {
            // The loop never ends; any failure is logged or ignored and the next read starts at
            // once.
            while (true)
            {
                try
                {
                    // Reopens the port if it was closed, so reading resumes after the port is
                    // reopened.
                    if (!Bue2000SerialPort.IsOpen)
                    {
                        Bue2000SerialPort.Open();
                    }

                    // ReadTo returns the text before the ';' and consumes the delimiter; on
                    // timeout, bytes already received stay buffered for the next call.
                    string messageFromBue = Bue2000SerialPort.ReadTo(";");
                    ParseCommand(messageFromBue);

                }
                catch (TimeoutException)
                {
                }     
                catch (Exception ex)
                {
                    _log.Error("ReadThreadFunction", "Error while Reading COM Port: " + ex.Message);
                }
            }
        }

        private void ParseCommand(string message)
        {
            string format;

            // Anything before "Connect," is dropped. For example "Connect,abcd,wxyz" leaves
            // "abcd,wxyz" (9 chars), so the camera is "abcd" and the tile "wxyz", with the fifth
            // char skipped as a separator.
            if (message.Contains("Connect,"))
            {
                format = "Connect,";
                message = message.Substring(message.IndexOf(format) + format.Length);
                if (!String.IsNullOrEmpty(message) && message.Length >= 9) // we need at least 9 chars to parse cam and tile
                { 
                    var camera = message.Substring(0, 4);
                    var tile = message.Substring(5, 4);

                    SendCameraToTile(camera, tile);
                }
            }
            else if (message.Contains("Zoom,"))
            {
                format = "Zoom,";
                message = message.Substring(message.IndexOf(format) + format.Length);

                // For example "Zoom,1,wxyz" leaves "1,wxyz" (6 chars), so kind is "1" and tile is
                // "wxyz"; shorter remainders are dropped without logging.
                if (!String.IsNullOrEmpty(message) && message.Length >= 6) // we need at least 6 chars to parse cam and tile
                {
                    var kind = message.Substring(0, 1);
                    var tile = message.Substring(2, 4);

                    // Only "0" restores; any other kind character, not just "1", zooms.
                    if (kind.Equals("0"))
                    {
                        UnZoomTile(tile);
                    }
                    else
                    {
                        ZoomTile(tile);
                    }

                }
            }
            else if (message.Length > 0)
            {
                //invalid command
                _log.Error("ParseCommand", "Command not recognized: " + message);
            }

            // Every message, recognised or not, is followed by a 5 ms pause on the reader thread.
            Thread.Sleep(5);
        }

        private void SendCameraToTile(string camera,string videowallTileName)
        {
            // Without the installation nothing is sent; the lookup helpers below also return null
            // in that case.
            if (InstallationManager.GetInstance().GetInstallation(_installationID) != null)
            {
                var tile = FindVideowallByString(videowallTileName);
                var cam = FindCameraByString(camera);

                int number;
                // Same tile number as FindVideowallByString computes. For tile "abc3" on
                // workstation 2, 3 + 20 = 23. If parsing fails, number stays 0, but then tile is
                // null and nothing is sent.
                if (Int32.TryParse(videowallTileName.Substring(3), out number))
                {
                    number = number + (_workstationNumber*10);
                }

                // -1 is passed on when no camera name contains the given string.
                long camID = -1;
                if (cam != null)
                {
                    camID = cam.ID;
                }

                if (tile != null)
                {
                    tile.SendEntityToVideowall(_installationID, camID, number,"");
                }
            }
        }

        private void ZoomTile(string videowallTileName)
        {
            var videowall = FindVideowallByString(videowallTileName);
            var layer = videowall.GetLayerFromVideowall();

            int number;
            // Tile numbers above 4 are folded onto 1..4 and made zero-based. For example tile 6
            // gives 2 and then index 1, and tile 3 gives index 2.
            if (Int32.TryParse(videowallTileName.Substring(3), out number))
            {
                // Adapter works with tiles as there are used in standalone client
                // In this web gui tiles are used counter clockwise
                if (number > 4) { number -= 4; } // convert tiles to acurate web gui tiles
                number--; // convert tiles to index

                videowall.SendEntityToVideowall(_installationID,layer.GridElements[number].ID);
                // Records the layer read before the zoom, overwriting any earlier entry for the
                // same wall.
                _zoomedLayers[videowall] = layer;
            }
        }

        private void UnZoomTile(string videowallTileName)
        {
            var videowall = FindVideowallByString(videowallTileName);
            GridLayerEntity layer;
            // Acts only on a wall zoomed by ZoomTile; removing the entry makes a repeated unzoom
            // do nothing.
            if (_zoomedLayers.TryGetValue(videowall, out layer))
            {
                videowall.SendLayerToVideowall(layer);
                _zoomedLayers.Remove(videowall);
            }
        }

        private LightweightEntity FindCameraByString(string cameraName)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(_installationID);
            if (installation != null)
            {
                // Returns the first camera whose name contains the string, so "Cam1" also matches
                // a camera named "Cam10".
                return installation.EntityAgent.GetLightweightEntitiesByType(EntityType.Camera).Find(a => a.Name.Contains(cameraName));
            }

            return null;
        }

        private VideoWallInterface FindVideowallByString(string videowallTileName)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(_installationID);
            if (installation != null)
            {
                int number;
                // Only the characters from index 3 on are parsed, which for a 4-char tile is just
                // the last one. For example "abc3" on workstation 2 gives tile number 23.
                if (Int32.TryParse(videowallTileName.Substring(3), out number))
                {
                    number = number + (_workstationNumber*10);
                    return VideoWallInterface.GetInstanceByTileNumber(_installationID,number);
                }
            }

            return null;
        }


    }
}
