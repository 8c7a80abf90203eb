/*
 * Wraps one lightweight entity and forwards listing, retrying and discarding of automatic export
 * errors to an ImportExportAgent addressed by the entity's container descendant. All three methods
 * repeat the same CASE-then-container lookup. Each returns a general failure, without contacting
 * the server, when that lookup fails.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;

namespace SolneDor.ClientUI.ViewModels
{
    /// <summary>
    /// ViewModel for a single Automatic Export
    /// </summary>
    public class AutomaticExportErrorViewModel : AbstractEntityViewModel
    {
        public AutomaticExportErrorViewModel(LightweightEntity entity)
            : base(entity)
        {
        }

        public MethodResult<List<AutomaticExportError>> GetAutomaticExportErrors()
        {
            // Walks entity to CASE child to CASEMULTIMEDIADATABASECONTAINER child. The container's
            // installation and ID address the ImportExportAgent. If either step is missing,
            // a general failure is returned instead of calling the server.
            var find = base.LightweightEntity.GetLogicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.CASE));
            if (find == null)
                return new MethodResult<List<AutomaticExportError>>(new Error(ErrorCode.ALoose_GeneralFailure));
            find = find.GetLogicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.CASEMULTIMEDIADATABASECONTAINER));
            if (find == null)
                return new MethodResult<List<AutomaticExportError>>(new Error(ErrorCode.ALoose_GeneralFailure));

            // The agent's result, including its Error, is returned unchanged; the list view model
            // treats any Result other than OK as a failure of this element.
            var result = new ImportExportAgent(find.InstallationID, find.ID).GetAutomaticExportErrors(VmsTimeout.Default);
            return result;
        }

        /// <summary>
        /// The error is passed to this element's agent as given. This method does not itself check
        /// that the error's installation and device manager IDs match the container; the list view
        /// model does that before calling.
        /// </summary>
        public Error RetryAutomaticExportError(AutomaticExportError automaticexporterror)
        {
            var find = base.LightweightEntity.GetLogicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.CASE));
            if (find == null)
                return new Error(ErrorCode.ALoose_GeneralFailure);
            find = find.GetLogicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.CASEMULTIMEDIADATABASECONTAINER));
            if (find == null)
                return new Error(ErrorCode.ALoose_GeneralFailure);

            
            return new ImportExportAgent(find.InstallationID, find.ID).RetryAutomaticExportError(automaticexporterror, VmsTimeout.Default);
        }

        /// <summary>
        /// Mirrors RetryAutomaticExportError and differs only in the agent call made with the found
        /// container.
        /// </summary>
        public Error DiscardAutomaticExportError(AutomaticExportError automaticexporterror)
        {
            var find = base.LightweightEntity.GetLogicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.CASE));
            if (find == null)
                return new Error(ErrorCode.ALoose_GeneralFailure);
            find = find.GetLogicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.CASEMULTIMEDIADATABASECONTAINER));
            if (find == null)
                return new Error(ErrorCode.ALoose_GeneralFailure);


            return new ImportExportAgent(find.InstallationID, find.ID).DiscardAutomaticExportError(automaticexporterror, VmsTimeout.Default);
        }
    }
}
