/*
 * Presents a camera tree built from camera node view models and gathers the entities whose nodes
 * are fully checked.
 */
using SolneDor.BusinessLogic;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    public class CameraTreeViewModel : UserEntityTreeViewModel
    {
        public CameraTreeViewModel()
            : base(false)
        {
        }

        /// <summary>
        /// Every node comes from here, which is what makes the cast in GetCheckedEntities hold.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new CameraTreeNodeViewModel();
        }

        public IEnumerable<LightweightEntity> GetCheckedEntities()
        {
            var checkedModels = new List<LightweightEntity>();
            foreach (var root in Roots)
            {
                // Only a checked state of true counts, so unchecked and null (indeterminate) nodes
                // are left out. Results from all roots are concatenated.
                checkedModels.AddRange(root.FindAllNodes(n => ((CameraTreeNodeViewModel)n).NullableIsChecked == true, true).Select(n => n.EntityModel));
            }
            return checkedModels;
        }
    }
}
