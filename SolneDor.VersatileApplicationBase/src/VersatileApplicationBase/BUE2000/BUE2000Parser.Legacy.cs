/*
 * Listens on a serial port for semicolon-terminated text commands and turns them into video wall
 * actions for one installation and workstation. The constructor configures and opens the port,
 * then starts a background thread that reads one command at a time and hands it to ParseCommand.
 * Connect commands put a camera on a wall tile. Zoom commands show one grid element of the tile's
 * layer, and unzoom commands restore the layer saved in ZoomedLayers. A tile name is resolved to a
 * wall from its fourth character plus ten times the workstation number.
 */
using System;
using System.IO.Ports;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System.Threading;
using System.Collections.Generic;
using SolneDor.BusinessLogic.VideoWall;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase.BUE2000
{
    public class BUE2000Parser
    {
        private Logger Log = SolneDor.Base.LoggerFactory.GetLogger(typeof(BUE2000Parser));
        /// <summary>
        /// The field is static, so every instance shares the port object created by the most recent
        /// constructor call.
        /// </summary>
        private static SerialPort BUE2000SerialPort;
        private Guid InstallationID;
        private int WorkstationNumber;
        /// <summary>
        /// Stores, per wall, the layer read before a zoom so UnZoomTile can put it back. It is only
        /// used from the read thread through ParseCommand.
        /// </summary>
        private Dictionary<VideoWallInterface, GridLayerEntity> ZoomedLayers = new Dictionary<VideoWallInterface, GridLayerEntity>();

        public BUE2000Parser(Guid installationID, int workstationNumber, int ComPortNumber)
        {
            Thread readThread = new Thread(ReadThreadFunction);
            readThread.Name = "BUE 2000 read thread";
            readThread.IsBackground = true;
            WorkstationNumber = workstationNumber;
            InstallationID = installationID;
            BUE2000SerialPort = new SerialPort();
            BUE2000SerialPort.PortName = "COM" + ComPortNumber.ToString();
            // Line settings are 19200 baud, 8 data bits, even parity, one stop bit and no
            // handshake. Reads and writes time out after 5 seconds.
            BUE2000SerialPort.BaudRate = 19200;
            BUE2000SerialPort.Parity = Parity.Even;
            BUE2000SerialPort.DataBits = 8;
            BUE2000SerialPort.StopBits = StopBits.One;
            BUE2000SerialPort.Handshake = Handshake.None;
            BUE2000SerialPort.ReadBufferSize = 4096;
            BUE2000SerialPort.ReadTimeout = 5000;
            BUE2000SerialPort.WriteTimeout = 5000;

            // The port is opened before the thread starts. If Open throws, the exception leaves
            // the constructor and the created thread is never started.
            BUE2000SerialPort.Open();
            // Hier starten wir einen Thread - dieser Thread läuft vollständig in unserem Programm, parallel zum Programm-Start.
            readThread.Start();
        }

        /// <summary>
        /// Thread for reading from the COM Port
        /// </summary>
        private void ReadThreadFunction()
        {
            // Runs for the life of the process; because it is a background thread, it does not
            // keep the process alive.
            while (true)
            {
                try
                {
                    // Reopens the port if it was closed. A failing Open is logged by the general
                    // catch and retried on the next pass.
                    if (!BUE2000SerialPort.IsOpen)
                    {
                        BUE2000SerialPort.Open();
                    }

                    // ReadTo drops the semicolon from the returned text. If no semicolon arrives
                    // within 5 seconds, the TimeoutException is ignored and the read starts again.
                    // Exceptions thrown inside ParseCommand also land in the general catch and are
                    // logged.
                    string readString = BUE2000SerialPort.ReadTo(";");
                    ParseCommand(readString);
                }
                catch (System.TimeoutException)
                {
                }
                catch (Exception e)
                {
                    Log.Error("ReadThreadFunction", "Error while Reading COM Port: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Parses the received Message
        /// </summary>
        /// <param name="message"></param>
        private void ParseCommand(string message)
        {
            if (message.Contains("Connect,"))
            {
                string CONNECT_COMMAND_STRING = "Connect,";
                // Text before Connect, is discarded. The rest needs at least 9 characters: a
                // 4-character camera string, one separator and a 4-character tile name. For
                // example, C012,W003 gives camera C012 and tile W003.
                message = message.Substring(message.IndexOf(CONNECT_COMMAND_STRING) + CONNECT_COMMAND_STRING.Length); //  Fall# 114889
                if (!string.IsNullOrEmpty(message) && message.Length >= 9)
                {
                    string camera = message.Substring(0, 4);
                    string videowallTileName = message.Substring(5, 4);
                    SendCameraToTile(camera, videowallTileName);
                }
            }
            else if (message.Contains("Zoom,"))
            {
                string ZOOM_COMMAND_STRING = "Zoom,";
                message = message.Substring(message.IndexOf(ZOOM_COMMAND_STRING) + ZOOM_COMMAND_STRING.Length); //  Fall# 114889
                if (!string.IsNullOrEmpty(message) && message.Length >= 6)
                {
                    // The Zoom payload is a state character, a separator and a 4-character tile
                    // name. For example, 0,W006 unzooms tile W006, and any other state character
                    // zooms it.
                    string zoomState = message.Substring(0, 1);
                    string videowallTileName = message.Substring(2, 4);
                    if (zoomState.Equals("0"))
                    {
                        UnZoomTile(videowallTileName);
                    }
                    else
                    {
                        ZoomTile(videowallTileName);
                    }
                }
            }
            else if (message.Length > 0)
            {
                Log.Error("ParseCommand", "Command not recognized: " + message);                
            } // else: empty message, nothing tu do

            // Pauses briefly after every message, whether or not it was recognized.
            Thread.Sleep(5);
        }

        /// <summary>
        /// Sends the received camera to the received videowall tile
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="videowallTileName"></param>
        private void SendCameraToTile(string camera, string videowallTileName)
        {
            InstallationFacade installationFacade = InstallationManager.GetInstance().GetInstallation(InstallationID);
            if (installationFacade != null)
            {
                VideoWallInterface videowall = this.FindVideowallByString(videowallTileName);
                // FAll 110811: Suche nach der Kamera, kann null liefern, dann der Kamera-Channel auf -1 setzen
                LightweightEntity cameraEntiy = this.FindCameraByString(camera);
                int tilenumber = 0;
                // Fall 109901: For workstation 2 the related tile number need to be incremented by 10. For workstation 3 by 20 ... WorkstationSpace + tilenumber
                if( int.TryParse(videowallTileName.Substring(3), out tilenumber) == true )
                {
                    tilenumber += this.WorkstationNumber * 10;
                }
                // Sends -1 when no camera name contains the given string.
                long camID = -1;
                if( cameraEntiy != null )
                {
                    camID = cameraEntiy.ID;
                }
                // Nothing is sent when the tile did not resolve to a wall, which includes the case
                // where its fourth character is not a digit.
                if( videowall != null )
                {
                    videowall.SendCameraToVideowall(this.InstallationID, camID, tilenumber);
                }
            }
        }

        /// <summary>
        /// Zooms the received videowall tile
        /// </summary>
        /// <param name="videowallTileName"></param>
        private void ZoomTile(string videowallTileName)
        {
            VideoWallInterface videowall = this.FindVideowallByString(videowallTileName);
            GridLayerEntity layer = videowall.GetLayerFromVideowall();
            int index = 0;
            // Maps tile positions 1-4 and 5-8 onto grid indexes 0-3. For example, tile W006 gives
            // 6, minus 4 is 2, and minus 1 selects element index 1.
            if (int.TryParse(videowallTileName.Substring(3), out index))
            {
                if (index > 4)
                {
                    index -= 4;
                }
                index--;

                videowall.SendCameraToVideowall(InstallationID, layer.GridElements[index].ID);                

                // Saves the layer read before zooming so a later unzoom can restore it. A second
                // zoom on the same wall replaces the saved entry with the layer read at that
                // moment.
                ZoomedLayers[videowall] = layer;
            }
        }

        /// <summary>
        /// Unzooms the received videowall tile
        /// </summary>
        /// <param name="videowallTileName"></param>
        private void UnZoomTile(string videowallTileName)
        {
            GridLayerEntity layer = null;
            VideoWallInterface videowall = this.FindVideowallByString(videowallTileName);
            // An unzoom with no saved layer for this wall does nothing.
            if (ZoomedLayers.TryGetValue(videowall, out layer))
            {
                videowall.SendLayerToVideowall(layer);
                ZoomedLayers.Remove(videowall);
            }
        }

        /// <summary>
        /// Parses a camera entity by a string
        /// </summary>
        /// <param name="CameraName"></param>
        /// <returns></returns>
        private LightweightEntity FindCameraByString(string CameraName)
        {
            InstallationFacade installationFacade = InstallationManager.GetInstance().GetInstallation(InstallationID);
            if (installationFacade != null)
            {
                List<LightweightEntity> cameras = installationFacade.EntityAgent.GetLightweightEntitiesByType(EntityType.ENT_CAM);

                // Returns the first camera whose name contains the string, or null when none does.
                return cameras.Find(a => a.Name.Contains(CameraName));
            }
            return null;
        }

        /// <summary>
        /// Parses a videowall by a string
        /// </summary>
        /// <param name="videowallTileName"></param>
        /// <returns></returns>
        private VideoWallInterface FindVideowallByString( string videowallTileName )
        {
            InstallationFacade installationFacade = InstallationManager.GetInstance().GetInstallation(InstallationID);
            if (installationFacade != null)
            {
                int tilenumber = 0;
                // Uses the same tile-number rule as SendCameraToTile. Returns null when the
                // installation is unknown or the fourth character is not a number.
                if( int.TryParse(videowallTileName.Substring(3), out tilenumber) == true )
                {
                    // n-tes Tabblatt
                    tilenumber += this.WorkstationNumber * 10;
                    // Hole das Videowall-Interface zur TilenNumber für diese Installation
                    VideoWallInterface videowall = VideoWallInterface.GetInstanceByTileNumber( this.InstallationID, tilenumber );
                    return videowall;
                }
            }
            return null;
        }
    }
}
