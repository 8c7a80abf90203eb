/*
 * Describes one video wall site by name, int site ID and its stations.
 */
using System.Collections.Generic;
using OcularisNet.Messages.VideoWall;

namespace Ocularis
{
    public interface IVideoWallInfo
    {
        IEnumerable<IVideoWallStation> GetStations();

        string GetName();

        int GetSiteID();
    }
}
