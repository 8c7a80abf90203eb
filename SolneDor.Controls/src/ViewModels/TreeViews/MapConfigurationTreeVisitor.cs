/*
 * Offers map creation in the configuration tree as either a standard map or, when the license
 * allows, an advanced map. Each creation action first writes the entity type, default name and
 * prompt into fields, then calls the base CreateNewEntity, and the Get overrides hand back those
 * fields, so the fields must be set before the base call. Create, delete and copy need the
 * new-entity right; drag and drop needs the assign-children right. Names must be unique across
 * both map types.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class MapConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        /// <summary>
        /// Start with the standard map values and keep whatever the last creation action chose.
        /// </summary>
        private EntityType _entityType = EntityType.Map;
        private string _entityDefaulName = Resource1.AddEntityNameMap;
        private string _createNewEntityMessage = Resource1.AddEntityMessageMap;

        public override bool IsFlat { get { return false; } }

        public override bool IsCreateEnabled
        {
            get { return EntityRightCombinationValid(RightType.t_CreateNewEntity) && CurrentUserHasRight(RightType.t_CreateNewEntity); }
        }

        public override bool IsDeleteEnabled
        {
            get { return EntityRightCombinationValid(RightType.t_CreateNewEntity) && CurrentUserHasRight(RightType.t_CreateNewEntity); }
        }

        public override bool IsCopyEnabled
        {
            get { return EntityRightCombinationValid(RightType.t_CreateNewEntity) && CurrentUserHasRight(RightType.t_CreateNewEntity); }
        }

        public override bool IsMultiEnabled { get { return false; } }

        public override bool IsDragDropEnabled
        {
            get { return EntityRightCombinationValid(RightType.t_AssignChildrenEntities) && CurrentUserHasRight(RightType.t_AssignChildrenEntities); }
        }

        public MapConfigurationTreeVisitor(ILicenseAgent licenseAgent)
        {
            // The Key values are what CreateNewEntityParameter is matched against.
            CreateNewEntityActions.Add(new EntityActionItem { Action = new System.Action(CreateStandardMap), IsEnabled = true, Name = "Standard Map", Key = "standard" });
            if (licenseAgent.CurrentLicense.EnableAdvancedMap)
                CreateNewEntityActions.Add(new EntityActionItem { Action = new System.Action(CreateAdvancedMap), IsEnabled = true, Name = "Advanced Map", Key = "advanced" });
        }

        private void CreateStandardMap()
        {
            _entityType = EntityType.Map;
            _entityDefaulName = Resource1.AddEntityNameMap;
            _createNewEntityMessage = Resource1.AddEntityMessageMap;
            base.CreateNewEntity();
        }

        private void CreateAdvancedMap()
        {
            _entityType = EntityType.AdvancedMap;
            _entityDefaulName = Resource1.AddEntityNameAdvancedMap;
            _createNewEntityMessage = Resource1.AddEntityMessageAdvancedMap;
            base.CreateNewEntity();
        }

        public override void CreateNewEntity()
        {
            // With a single action (no advanced map licence) it runs at once, without a choice.
            if (CreateNewEntityActions.Count == 1)
            {
                CreateNewEntityActions.First().Action();
                return;
            }

            // An empty parameter shows the action list; the key lookup that follows then finds no
            // match, so nothing else runs.
            if (string.IsNullOrEmpty(CreateNewEntityParameter))
                ShowCreateNewEntityActions?.Invoke();

            // Matching ignores case, so "Advanced" runs the advanced action; an unknown key does
            // nothing.
            var action = CreateNewEntityActions.FirstOrDefault(x => x.Key.Equals(CreateNewEntityParameter, System.StringComparison.CurrentCultureIgnoreCase));
            if (action != null)
                action.Action();
        }

        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            // The branch entity itself is the only root, so maps are shown as its tree rather than
            // a flat list.
            yield return FindBranch();
        }

        protected override string GetUnformattedNotUniqueNameMessage()
        {
            return Resource1.AddEntityNameNotUniqueMap;
        }

        protected override bool CheckName(string proposedNewName)
        {
            // A name already used by either a standard or an advanced map is refused.
            return CheckUniqueNameForType(proposedNewName, EntityType.Map) && CheckUniqueNameForType(proposedNewName, EntityType.AdvancedMap);
        }

        protected override string GetCreateNewEntityMessage()
        {
            return _createNewEntityMessage;
        }

        protected override string GetNewEntityDefaulName()
        {
            return _entityDefaulName;
        }

        protected override EntityType GetNewEntityType()
        {
            return _entityType;
        }
    }
}
