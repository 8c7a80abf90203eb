/*
 * Lets the user pick which profiles take part in a patrol. UpdateViewModel lists every
 * profile-type entity in the layer's whole branch and pre-selects a profile when its PatrolIDs
 * already contains the patrol's ID. UpdateEntity then adds or removes that ID on each listed
 * profile and saves the profiles. The link is stored on the profiles, and the patrol entity itself
 * is not changed here.
 */
using GalaSoft.MvvmLight.Command;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.Controls.ViewModels.Patrol;
using SolneDor.Controls.ViewModels.TreeViews;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SolneDor.ConfigurationUI.ViewModels.Patrol
{
    // The entity types, not the configuration pages' namespaces of the same names.
    using Profile = SolneDor.BusinessLogic.HeavyweightEntities.Profile;

    public class PatrolPersonsConfigPageViewModel : ConfigPageViewModel
    {
        #region Fields

        private EntitySelectionListViewModel _profiles;

        #endregion Fields

        #region Properties

        public EntitySelectionListViewModel Profiles
        {
            get
            {
                return this._profiles;
            }
            private set
            {
                if (object.Equals(this._profiles, value))
                {
                    return;
                }
                this._profiles = value;
                this.RaisePropertyChanged("Profiles");
            }
        }

        /// <summary>
        /// Passed to the selection list as its change callback, so toggling a profile is reported
        /// as a page property change.
        /// </summary>
        private void ProfilesChange()
        {
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }




        #endregion Properties

        #region Init
        public PatrolPersonsConfigPageViewModel() : base()
        {
            this.IgnoreModified = true;
            this.PageCaption = "Persons involved";

            this.IgnoreModified = false;
        }

        #endregion Init

        #region Update

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            this.IgnoreModified = true;


            try
            {
                // PatrolEntity must be set before the list is built, because IsSelected reads its
                // ID for each entry.
                this.PatrolEntity = (BusinessLogic.HeavyweightEntities.Patrol)this.LayerHeavyweightEntity;
                // Create profile list
                this.Profiles =
                    new Controls.ViewModels.ListViewModels.EntitySelectionListViewModel(entityAgent, this.LayerLightweightEntity.GetBranchID(),
                    Controls.ViewModels.ListViewModels.EntitySelectionBranches.WholeBranch, new List<EntityType>(Controls.EntityTypeLists.Profile), IsSelected, p => true, false, ProfilesChange, false);
            }
            catch (Exception ex)
            {
                // The exception is written to the console and rethrown unchanged.
                global::System.Console.WriteLine(ex);
                throw;
            }

            this.IgnoreModified = false;
        }

        public BusinessLogic.HeavyweightEntities.Patrol PatrolEntity { get; set; }

        private bool IsSelected(LightweightEntity obj)
        {
            // Loads the full profile for one entry. A failed fetch, or a result that is not a
            // Profile, counts as not selected.
            var profileRes = this.EntityAgent.GetHeavyweightEntitiesByID(new List<long> { obj.ID }, VmsTimeout.Default);
            if(profileRes.Result == Error.OK && profileRes.ReturnValue.First() is Profile profile)
                return profile.PatrolIDs.Contains(this.PatrolEntity.ID);

            return false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {

            // Every listed profile is fetched, selected or not, so that a deselected profile can
            // lose the patrol ID.
            var IDs = this.Profiles.Elements.Select(x => x.ID).ToList();

            var profileRes = this.EntityAgent.GetHeavyweightEntitiesByID(IDs, VmsTimeout.Default);
            if (profileRes.Result == Error.OK)
            {
                foreach (var item in profileRes.ReturnValue)
                {
                    var profile = item as BusinessLogic.HeavyweightEntities.Profile;
                    if (profile != null)
                    {
                        var list = this.Profiles.Elements.FirstOrDefault(x => x.ID.Equals(profile.ID));
                        // A missing entry, or IsSelected false, takes the removal branch. Example:
                        // for patrol 7, a selected profile with PatrolIDs [] becomes [7], and an
                        // unselected one with [3, 7] becomes [3].
                        if (list?.IsSelected ?? false)
                        {
                            if (!profile.PatrolIDs.Contains(this.PatrolEntity.ID))
                                profile.PatrolIDs.Add(this.PatrolEntity.ID);
                        }
                        else
                        {
                            if (profile.PatrolIDs.Contains(this.PatrolEntity.ID))
                                profile.PatrolIDs.Remove(this.PatrolEntity.ID);
                        }
                    }
                }

                // All fetched entities are saved, including unchanged ones. If the fetch failed,
                // nothing is saved.
                this.EntityAgent.SetEntities(profileRes.ReturnValue, VmsTimeout.Default);
            }

        }

        #endregion Update
    }
}
