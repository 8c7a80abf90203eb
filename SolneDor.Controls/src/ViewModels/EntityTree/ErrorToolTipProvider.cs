using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.EntityTree
{
    /// <summary>
    /// A <see cref="IToolTipProvider"/> which returns the <see cref="Error"/> associated to the entity.
    /// </summary>
    public class ErrorToolTipProvider : IToolTipProvider
    {
        /// <inheritdoc/>
        public string GetToolTip(ILightweightEntity entity)
        {
            string result = string.Empty;
            // Throws if entity is null, since ShowErrorToolTip reads its properties.
            if (ShowErrorToolTip(entity))
                result = new Error(entity.InheritedStatus).ToString();

            return result;
        }

        private bool ShowErrorToolTip(ILightweightEntity entity)
        {
            // Only enabled entities whose inherited status counts as an error show it, so a
            // disabled faulty device stays silent.
            return entity.InheritedStatus.IsStatusError() && entity.InheritedEnabled == true;
        }
    }
}
