/*
 * Tracks one archive grid object given at construction and reports it as selected only while that
 * object's own IsSelected flag is set.
 */
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    /// <summary>
    /// single object manager for grid objects
    /// </summary>
    public class SingleGridObjectManager : GridObjectManager
    {
        /// <summary>
        /// This field is set only by the constructor and may be null, which IsSelected treats as
        /// nothing selected.
        /// </summary>
        private ArchiveGridObject ArchiveGridObject;

        public SingleGridObjectManager(ArchiveGridObject archiveGO)
        {
            ArchiveGridObject = archiveGO;
        }

        public void Register(ArchiveGridObject gridObject)
        {

        }

        public void RegisterSelected(ArchiveGridObject gridObject)
        {
            
        }
        public void Deregister(ArchiveGridObject gridObject)
        {
            
        }

        public void DeregisterSelected(ArchiveGridObject gridObject)
        {
            
        }

        public void PositionChanged(ArchiveGridObject gridObject)
        {
            
        }

        public void Dispose()
        {
            
        }

        /// <summary>
        /// This returns the tracked object itself when it exists and is selected, otherwise null,
        /// so callers test the result for null rather than reading a bool.
        /// </summary>
        public ArchiveGridObject IsSelected
        {
            get
            {
                if(ArchiveGridObject != null && ArchiveGridObject.IsSelected)
                {
                    return ArchiveGridObject;
                }
                return null;
            }
        }

        public void UpdateTimeRange()
        {
        }
        /// <summary>
        /// This is a plain stored value that is not linked to the tracked object.
        /// </summary>
        public long CurrentArchiveTime {get; set;}
    }
}
