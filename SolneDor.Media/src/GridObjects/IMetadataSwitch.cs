namespace SolneDor.Media.GridObjects
{
    /// <summary>
    /// This interface is implemented by classes that need to give the opportunity tu overlay
    /// metadata in an image without any metadata visible, but in order to make it happen the objects 
    /// need to know that the metadata has those a state. Which is what this interface provides.
    /// </summary>
    public interface IMetadataSwitch
    {
        /// <summary>Indicates if the tracking information is shown.</summary>
        bool ShowTrackingData { get; set; }

        /// <summary>Indicates if the rule zones are shown.</summary>
        bool ShowRules { get; set; }

        /// <summary>Indicates if classification results are shown.</summary>
        bool ShowClassification { get; set; }

        /// <summary>Indicates if the tracking information is shown as path.</summary>
        bool ShowPath { get; set; }
    }
}
