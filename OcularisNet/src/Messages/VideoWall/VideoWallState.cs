/*
 * Keeps a serializable in-memory model of the video wall as nested dictionaries: sites by integer
 * id, stations by Guid inside each site, and panels by integer id inside each station.
 * VideoWallSystem is the entry point. Its methods look up the site and forward to VideoWallSite,
 * which looks up the station and forwards to VideoWallStation. Lookups return false when a key is
 * absent instead of creating it; only CreateSite, CreateStation and CreateStation2 add sites or
 * stations. A panel with no content shows a single placeholder viewport from SetPanelOffline, both
 * right after registration and after its station goes offline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OcularisNet.Messages.VideoWall.Client;
using OcularisNet.Messages.VideoWall.Server;

namespace OcularisNet.Messages.VideoWall
{
    [Serializable]
    public class VideoWallSystemMessage
    {
    }

    [Serializable]
    public class VideoWallSystem : VideoWallSystemMessage
    {
        public int _seq;
        public Dictionary<int, VideoWallSite> _sites = new Dictionary<int,VideoWallSite>();
      
        /// <summary>
        /// An id that is already present is left alone, so the stations it holds survive.
        /// </summary>
        public void CreateSite(int siteID)
        {
            if (!_sites.ContainsKey(siteID))
            {
                _sites[siteID] = new VideoWallSite();
            }
        }

        /// <summary>
        /// Registers or refreshes a station from a welcome message. The station is created or
        /// reused, its online flag is set, and its panels are rebuilt with ids 0, 1, 2 and so on in
        /// screen order, each showing the offline placeholder. Three screens give panels 0 to 2,
        /// even if the station had five before.
        /// </summary>
        public void CreateStation2(ServerWelcome welcome, bool isOnline)
        {
            VideoWallStation station = CreateStation(
                welcome._siteID,
                welcome._stationID, 
                welcome._screenInfos._desiredOffsetX, 
                welcome._screenInfos._desiredOffsetY, 
                welcome._screenInfos._screens.ToList()
            );

            if (isOnline)
                station._online = true;
            else
                station._online = false;

            // Clearing first drops panels from an earlier registration that no longer match a
            // screen.
            station._panels.Clear();

            int panelID = 0;

            foreach (System.Drawing.Rectangle screen in welcome._screenInfos._screens)
            {
                VideoWallPanel panel = new VideoWallPanel();

                panel._screen = screen;
                panel._siteID = welcome._siteID;
                panel._stationID = welcome._stationID;
                panel._panelID = panelID;

                SetPanelOffline(panel);

                station._panels[panelID] = panel;

                panelID++;
            }
        }

        /// <summary>
        /// Creates the site and station on demand; an existing station keeps its panels and online
        /// flag, and only its offsets are overwritten.
        /// </summary>
        public VideoWallStation CreateStation(int siteID, 
                                              Guid stationID,
                                              int offsetX, 
                                              int offsetY, 
                                              List<System.Drawing.Rectangle> screens)
        {
            if (!_sites.ContainsKey(siteID))
            {
                _sites[siteID] = new VideoWallSite();
            }

            VideoWallStation station = null;
            if (!_sites[siteID]._stations.ContainsKey(stationID))
            {
                station = new VideoWallStation();
                _sites[siteID]._stations[stationID] = station;
            }
            else
            {
                station = _sites[siteID]._stations[stationID];
            }

            station._offsetX = offsetX;
            station._offsetY = offsetY;

            return station;
        }

        /// <summary>
        /// The placeholder has id 0, "offline" as URL and name, and spans the whole panel from 0 to
        /// 1 on both axes.
        /// </summary>
        static internal void SetPanelOffline(VideoWallPanel panel)
        {
            VideoWallViewPort vp = new VideoWallViewPort();
            vp._cameraURL = "offline";
            vp._cameraName = "offline";
            vp._viewPortID = 0;
            vp._x = 0;
            vp._x2 = 1;
            vp._y = 0;
            vp._y2 = 1;

            panel.SetViewports(new VideoWallViewPort[]{vp});
        }

        public bool RemoveStation(int site, Guid station)
        {
            if (_sites.ContainsKey(site))
            {
                return _sites[site].RemoveStation(station);
            }

            return false;
        }

        public bool SetStationOffline(int site, Guid station)
        {
            if (_sites.ContainsKey(site))
            {
                return _sites[site].SetStationOffline(station);
            }
            return false;
        }

        public bool SetStationOnline(int site, Guid station)
        {
            if (_sites.ContainsKey(site))
            {
                return _sites[site].SetStationOnline(station);
            }

            return false;
        }

        public bool UpdatePanel(VideoWallPanel panel)
        {
            if (_sites.ContainsKey(panel._siteID))
            {
                return _sites[panel._siteID].UpdatePanel(panel);
            }

            return false;
        }

        /// <summary>
        /// Searches the sites in dictionary order and returns the first station stored under the
        /// Guid, or null if no site has it.
        /// </summary>
        public VideoWallStation GetStation(Guid guid)
        {
            foreach (KeyValuePair<int, VideoWallSite> kvp in _sites)
            {
                if (kvp.Value._stations.ContainsKey(guid))
                {
                    return kvp.Value._stations[guid];
                }
            }

            return null;
        }
    }

    [Serializable]
    public class VideoWallSite
    {
        public int _seq;
        public Dictionary<Guid, VideoWallStation> _stations = new Dictionary<Guid,VideoWallStation>();

        /// <summary>
        /// The station and its panels stay in place; only each panel's viewports are replaced with
        /// the placeholder.
        /// </summary>
        public bool SetStationOffline(Guid stationGuid)
        {
            if (_stations.ContainsKey(stationGuid))
            {
                _stations[stationGuid].SetOffline();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the flag changes; panel contents stay as they were.
        /// </summary>
        public bool SetStationOnline(Guid station)
        {
            if (_stations.ContainsKey(station))
            {
                _stations[station]._online = true;
                return true;
            }

            return false;
        }

        public bool RemoveStation(Guid station)
        {
            if (_stations.ContainsKey(station))
            {
                _stations.Remove(station);
                return true;
            }

            return false;
        }

        /// <summary>
        /// An unknown station gives false; for a known station, CreatePanel adds the panel or
        /// updates the stored one.
        /// </summary>
        public bool UpdatePanel(VideoWallPanel panel)
        {
            if (_stations.ContainsKey(panel._stationID))
            {
                _stations[panel._stationID].CreatePanel(panel);
                return true;
            }

            return false;
        }
    }

    [Serializable]
    public class VideoWallStation
    {
        public int _seq;
        public int _offsetX;
        public int _offsetY;
        public bool _online;

        public Dictionary<int, VideoWallPanel> _panels = new Dictionary<int, VideoWallPanel>();

        /// <summary>
        /// For a known panel id, only the viewports are taken from the incoming panel, and the
        /// stored screen is copied back into the incoming object, so the stored instance stays in
        /// the dictionary. An unknown id stores the incoming panel itself.
        /// </summary>
        public void CreatePanel(VideoWallPanel panel)
        {
            if (_panels.ContainsKey(panel._panelID))
            {
                _panels[panel._panelID]._viewports = panel._viewports;
                panel._screen = _panels[panel._panelID]._screen;
            }
            else
            {
                _panels[panel._panelID] = panel;
            }
        }

        public Dictionary<int, VideoWallPanel> GetPanels()
        {
            return _panels;
        }

        public void SetOffline()
        {
            _online = false;

            // clean up all screens
            if (_panels != null)
            {
                // Panel ids and screens are kept; only the viewports change.
                foreach (VideoWallPanel panel in _panels.Values)
                {
                    VideoWallSystem.SetPanelOffline(panel);
                }
            }
        }
    }
}
