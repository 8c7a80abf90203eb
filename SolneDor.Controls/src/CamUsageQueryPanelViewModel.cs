using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    /// <summary>
    /// Query panel for who watched which camera live: the checked cameras (PanelItemsBinding) and users
    /// (UserItemsBinding), none checked meaning all listed; each camera's recorder reports the usage.
    /// </summary>
    public class CamUsageQueryPanelViewModel : QueryPanelViewModel
    {
        public ObservableCollection<QueryPanelItemViewModel> UserItemsBinding { get; } = new ObservableCollection<QueryPanelItemViewModel>();

        public override Error Query(long minTime, long maxTime)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(InstallationID);
            if (installation == null)
            {
                return new Error(ErrorCode.NoConnection);
            }
            var cameraIDs = GetSourceIDs();
            var userIDs = GetCauseIDs();
            ResultItemsBinding.Clear();
            var cameras = cameraIDs.Select(id => installation.EntityAgent.GetLightweightEntity(id)).Where(camera => camera != null);
            foreach (var recorder in cameras.GroupBy(camera => (camera.GetPhysicalParent() ?? camera).ID))
            {
                var usage = new DeviceManagementAgentImpl(InstallationID, recorder.Key)
                    .GetLiveCameraUsage(recorder.Select(camera => camera.ID), userIDs, new string[0], minTime, maxTime);
                if (usage.Result != Error.OK)
                {
                    return usage.Result;
                }
                foreach (var info in usage.ReturnValue)
                {
                    ResultItemsBinding.Add(new CamUsageQueryResultItemViewModel(InstallationID, info));
                }
            }
            return Error.OK;
        }

        public override string GetCategoryName()
        {
            return Resource1.CategoryCameraUsage;
        }

        /// <summary>
        /// The usage comes from the recorders, not from events.
        /// </summary>
        protected override void UpdateResultItemsBinding(List<HeavyweightEvent> events)
        {
            ResultItemsBinding.Clear();
        }

        protected override long[] GetSourceIDs()
        {
            return CheckedOrAll(PanelItemsBinding);
        }

        protected override long[] GetCauseIDs()
        {
            return CheckedOrAll(UserItemsBinding);
        }

        protected override void UpdatePanelItems()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(UpdatePanelItems));
                return;
            }

            var entityAgent = InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent;
            Fill(PanelItemsBinding, entityAgent.GetLightweightEntitiesByType(EntityType.VideoSource));
            Fill(UserItemsBinding, entityAgent.GetLightweightEntitiesByType(EntityType.ACCESS_GROUP_USER));
        }

        private void Fill(ObservableCollection<QueryPanelItemViewModel> items, List<LightweightEntity> entities)
        {
            var checkedIDs = items.Where(item => item.IsChecked).Select(item => item.ID).ToList();
            items.Clear();
            foreach (var entity in FilterEntities(entities).OrderBy(entity => entity.LocalizedName))
            {
                items.Add(new QueryPanelItemViewModel(entity.LocalizedName, checkedIDs.Contains(entity.ID), entity.ID));
            }
        }

        private static long[] CheckedOrAll(IEnumerable<QueryPanelItemViewModel> items)
        {
            var checkedIDs = items.Where(item => item.IsChecked).Select(item => item.ID).ToArray();
            return checkedIDs.Length > 0 ? checkedIDs : items.Select(item => item.ID).ToArray();
        }
    }
}
