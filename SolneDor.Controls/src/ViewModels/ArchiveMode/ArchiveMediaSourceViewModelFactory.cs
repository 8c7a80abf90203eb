/*
 * Creates archive media source view models from an archive grid object and a dispatcher wrapper.
 */
using SolneDor.Media.GridObjects;
using SolneDor.Base;
using Lanratra.Media.Contract;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.ArchiveMode
{
    public class ArchiveMediaSourceViewModelFactory : IArchiveMediaSourceViewModelFactory
    {
        /// <summary>
        /// Virtual, so a subclass can return another view model; each call makes a new instance.
        /// </summary>
        public virtual IArchiveMediaSourceViewModel Create(IArchiveGridObject archiveGridObject, IDispatcherWrapper dispatcherWrapper)
        {
            return new ArchiveMediaSourceViewModelImpl(archiveGridObject, dispatcherWrapper);
        }
    }
}
