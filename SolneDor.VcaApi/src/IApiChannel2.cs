using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace SolneDor.VcaApi
{
    /// <summary>
    /// This class is used as a communication link to a provider module.
    /// LPR only
    /// </summary>
    public interface IApiChannel2 : ApiChannel
    {
        /// <summary>
        /// Event raised if plugin transmitts LPR metadata.
        /// </summary>
        event EventHandler<LPRMetaData> LPRMetaDataAvailable;
        
        /// <summary>
        /// Process the frame asynchronously producing fast results.
        /// </summary>
        /// <param name="frame">A image with the width and the height specified in ApiChannel.InitActiveChannel(...)</param>
        /// <param name="timeStamp">The exact time in milliseconds (retrieved by DateTime.Now.ToFileTimeUtc() method) when the image was captured.</param>
        /// <returns>Returns a task delivering the LPR metadata.</returns>
        Task<LPRMetaData> ProcessFrameLPRAsync(byte[] frame, Int64 timeStamp);



        /// <summary>
        /// Process the frame synchronously producing reliable results.
        /// </summary>
        /// <param name="frame">A image with the width and the height specified in ApiChannel.InitActiveChannel(...)</param>
        /// <param name="timeStamp">The exact time in milliseconds (retrieved by datetime.Now.Ticks() method) when the image was captured.</param>
        /// <returns></returns>
        LPRMetaData ProcessFrameLPR(byte[] frame, long timeStamp);



        /// <summary>
        /// Search in the image for plates and assign all available LPR information to the channel
        /// </summary>
        void DoLPR();


        /// <summary>
        /// Test code.
        /// </summary>
        int LPRCount { get; }

        /// <summary>
        /// Regions that decide where plates are read; see IImageArea.Enabled.
        /// </summary>
        IEnumerable<IImageArea> ImageAreas { get; }

        /// <summary>
        /// The caller supplies the id, and DeleteImageArea needs the same string later.
        /// </summary>
        IImageArea CreateImageArea(string id, string name, Rect area, bool enabled);

        /// <summary>
        /// Image areas are deleted by the id given to CreateImageArea.
        /// </summary>
        void DeleteImageArea(string id);



    }
}
