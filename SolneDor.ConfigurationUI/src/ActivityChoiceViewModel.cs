using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// What ActivityChoiceWindow shows: a page's tree of the activities (triggers or actions) it may choose from, with
    /// the chosen ones checked. The page presets the choice, shows the window, and on OK reads the checked activities
    /// with the entity (service or device) each belongs to.
    /// </summary>
    public class ActivityChoiceViewModel : ObservableObject
    {
        public ActivityChoiceViewModel(IConfigLayerViewModel configLayerViewModel, ActivityTreeViewModel activities)
        {
            ConfigLayerViewModel = configLayerViewModel;
            Activities = activities;
        }

        public IConfigLayerViewModel ConfigLayerViewModel { get; private set; }

        public ActivityTreeViewModel Activities { get; private set; }

        /// <summary>
        /// Checks the given activities and unchecks all others; null or an empty list leaves none checked.
        /// </summary>
        public void SetSelectedActivities(List<LightweightEntity> activities)
        {
            Activities.UncheckAll();
            if (activities == null || activities.Count == 0)
            {
                return;
            }
            foreach (ActivityTreeNodeViewModel node in AllNodes())
            {
                LightweightEntity activity = node.Activity;
                node.IsChecked = activity != null
                    && activities.Any(a => a != null && a.ID == activity.ID && a.InstallationID == activity.InstallationID);
            }
            Activities.ExpandAllChecked();
        }

        /// <summary>
        /// The checked activities, each with the entity it belongs to (Item1 the activity, Item2 its parent).
        /// </summary>
        public List<Tuple<LightweightEntity, LightweightEntity>> GetSelectedActivities()
        {
            return AllNodes().Where(node => node.IsChecked && node.Activity != null)
                .Select(node => new Tuple<LightweightEntity, LightweightEntity>(node.Activity, node.ActivityParent))
                .ToList();
        }

        private IEnumerable<ActivityTreeNodeViewModel> AllNodes()
        {
            var pending = new Stack<EntityTreeNodeViewModel>(Activities.Roots);
            while (pending.Count > 0)
            {
                EntityTreeNodeViewModel node = pending.Pop();
                if (node is ActivityTreeNodeViewModel activityNode)
                {
                    yield return activityNode;
                }
                foreach (EntityTreeNodeViewModel child in node.Nodes.Concat(node.InvisibleNodes))
                {
                    pending.Push(child);
                }
            }
        }
    }
}
