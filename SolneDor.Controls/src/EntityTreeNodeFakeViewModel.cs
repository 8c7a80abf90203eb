/*
 * Builds a placeholder tree node with the fixed text "FakeNode" that attaches itself to a parent
 * when it is constructed. The constructor calls SetModel with a null entity. SetModel stores the
 * loading and visibility logic, clears the node lists, sets the text, makes the node visible and
 * finally appends the node to the parent's Nodes. Child model processing, child add and remove
 * notifications and sorting are all overridden to do nothing. Equality uses the == operator on the
 * node references, and the type check returns false.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System;

namespace SolneDor.Controls
{
    public class EntityTreeNodeFakeViewModel : EntityTreeNodeViewModel
    {
        private static string FakeNode = "FakeNode";

        /// <summary>
        /// The parent must not be null, because SetModel dereferences Parent.Nodes as its last
        /// step.
        /// </summary>
        public EntityTreeNodeFakeViewModel(EntityTreeNodeViewModel parent, TreeLoadingLogic loadingLogic, TreeVisibilityLogic visibilityLogic)
        {
            SetModel(null, parent, loadingLogic, visibilityLogic);
        }

        protected override void SetModel(LightweightEntity userEntity, EntityTreeNodeViewModel parent, TreeLoadingLogic loadingLogic, TreeVisibilityLogic visibilityLogic)
        {
            LoadingLogic = loadingLogic;
            VisibilityLogic = visibilityLogic;
            Parent = parent;
            this.ClearNodes();
            ClearInvisibleNodes();
            UpdateName();
            UpdateVisible();
            // Appending comes last, so the node has its text and visibility set before it appears
            // in the parent's collection.
            Parent.Nodes.Add(this);
        }
        protected override void UpdateName()
        {
            Text = FakeNode;
        }

        private void UpdateVisible()
        {
            IsVisible = true;
        }

        protected override void ProcessChildModels()
        {
            //do nothing because we do not want extra fake nodes
        }

        protected override void ProcessChildModel(LightweightEntity childModel, EntityTreeNodeViewModel parent)
        {
            //do nothing because we do not want extra fake nodes
        }

        protected override void OnLogicalChildAdded(Int64 id)
        {
        }
        protected override void OnLogicalChildRemoved(Int64 id)
        {
        }

        protected override void OnPhysicalChildAdded(Int64 id)
        {
        }
        protected override void OnPhysicalChildRemoved(Int64 id)
        {
        }

        /// <summary>
        /// Any child created here is another fake node attached to this one, and it carries the
        /// same loading and visibility logic.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new EntityTreeNodeFakeViewModel(this, LoadingLogic, VisibilityLogic);
        }

        protected override void SortNodes()
        {
            //Do nothing. Sort is not necessary for fake nodes
        }

        /// <summary>
        /// Compares the node references rather than entity models, because this SetModel never
        /// stores the entity it receives.
        /// </summary>
        public override bool Equals(EntityTreeNodeViewModel that)
        {
            return this == that;
        }
        public override string ToString()
        {
            return Text;
        }
        protected override bool IsEqualOrSubtypeOf(EntityType superType, EntityType typeToCheck)
        {
            return false;
        }
    }
}
