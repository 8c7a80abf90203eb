/*
 * Backs configuration pages that edit video-source entities through the page's EntityAgent. Any
 * multi-config value change runs one cycle: raise Modified, write the page's fields into the
 * entity with UpdateEntity, then reload the fields with UpdateViewModel. This class's own
 * UpdateEntity does nothing, so derived pages supply the write-back. Two helpers change entity
 * children. One deletes surplus actions of a type, and the other adds a missing child. Each
 * applies the same change on the core, to the edited entity and to its original copy, so that the
 * two copies keep matching.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
	public class VSConfigPageViewModel : ConfigPageViewModel
	{
		#region Member
		private static ILogger Log = LoggerFactory.GetLogger(typeof(VSConfigPageViewModel));
		[Obsolete] protected LightweightEntity LayerLightweightEntity;
		[Obsolete] protected HeavyweightEntity LayerHeavyweightEntity;
		public bool ConversionInProgress = false;
		#endregion

		#region DependencyProperty event handler
		protected virtual void OnMultiConfigValueChanged()
		{
			// Modified is raised even while IgnoreModified is set; only the write-back and the
			// reload below are skipped.
			Modified(this, new EventArgs());

			if (!IgnoreModified)
			{
				// The write-back must come first: the reload then reads values derived from the
				// new entity state, and the layer's stream names are refreshed from them.
				UpdateEntity(EntityAgent);
				UpdateViewModel(EntityAgent, false);
				if (VideoConfigLayerViewModel != null)
				{
					VideoConfigLayerViewModel.UpdateStreamNames();
				}
			}
		}

		/// <summary>
		/// Static callback with the shape WPF dependency-property metadata uses; it forwards to the
		/// instance handler above.
		/// </summary>
		public static void OnMultiConfigValueChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			VSConfigPageViewModel configPageViewModel = (VSConfigPageViewModel)source;
			if (configPageViewModel != null)
			{
				configPageViewModel.OnMultiConfigValueChanged();
			}
		}
		#endregion

		#region properties (TopicConfigPageViewModel)
		/// <summary>
		/// Empty, and it does not call the base implementation; derived pages call it before
		/// writing their own fields.
		/// </summary>
		public override void UpdateEntity(IEntityAgent entityAgent)
		{
		}

		public override void PageShow()
		{
			base.PageShow();
			UpdateViewModel(EntityAgent, false);
		}

		protected VideoConfigLayerViewModel VideoConfigLayerViewModel
		{
			get
			{
				return ConfigLayerViewModel as VideoConfigLayerViewModel;
			}
		}

		#endregion
		#region methods for derived classes (TopicPageViewModel)


		public override void BeforeSave()
		{
			UpdateViewModel(EntityAgent, false);
		}

		/// <summary>
		/// Keeps the first expectedNumberOfActions children of the given type and deletes the rest,
		/// in list order. Example: three actions and an expected count of 1 delete the items at
		/// indices 1 and 2. A deletion that the core rejects is logged, and that child stays in
		/// both lists.
		/// </summary>
		protected void DeleteRedundantVideoSourceActions(EntityType typeToDelete, int expectedNumberOfActions, VideoSourceEntity videoSource, VideoSourceEntity originalVideoSourceEntity)
		{
			List<HeavyweightEntity> actionsOfVideoSourceCam;
			actionsOfVideoSourceCam = videoSource.Children.FindAll(a => { return a.Type == typeToDelete; });
			if (actionsOfVideoSourceCam.Count > expectedNumberOfActions) //if actions exist too much
			{
				for (int i = expectedNumberOfActions; i < actionsOfVideoSourceCam.Count; i++)
				{
					HeavyweightEntity actionToDelete = actionsOfVideoSourceCam[i];
					Error error = EntityAgent.DeleteEntity(actionToDelete.ID, VmsTimeout.Default);
					if (error != Error.OK)
					{
						Log.Error("DeleteRedundantVideoSourceActions", "Error deleting Redundant Action Entity: " + actionToDelete + error);
					}
					else
					{
						Log.Warn("DeleteRedundantVideoSourceActions", actionToDelete + " deleted because it is a duplicate or no longer supported by this device");
						// The loop indexes the separate list built by FindAll, so removing from
						// Children here does not shift its positions. The original copy is pruned
						// too, so that the two copies still match.
						videoSource.Children.RemoveAll(a => { return a.ID == actionToDelete.ID; });
						originalVideoSourceEntity.Children.RemoveAll(a => { return a.ID == actionToDelete.ID; });

					}
				}
			}
		}

		/// <summary>
		/// Adds a child that a page found missing: on the core, to the edited entity, and (as a second instance with the
		/// same ID) to its original copy, so that the save, which compares the two child by child, takes it for no edit.
		/// </summary>
		protected Error AddMissingChild(Func<long, HeavyweightEntity> create, HeavyweightEntity parent, HeavyweightEntity originalParent)
		{
			// The new child takes its ID from EntityAgent.NextId and inherits the parent's
			// InstallationID.
			HeavyweightEntity child = create(EntityAgent.NextId);
			child.InstallationID = parent.InstallationID;
			Error error = EntityAgent.AddEntity(child, parent.ID, -1, parent.ID, -1);
			if (error != Error.OK)
			{
				Log.Error("AddMissingChild", "Error adding " + child + ": " + error);
				// On failure neither the parent nor its original copy is touched.
				return error;
			}
			parent.AddChild(child);
			if (originalParent != null)
			{
				HeavyweightEntity copy = create(child.ID);
				copy.InstallationID = parent.InstallationID;
				originalParent.AddChild(copy);
			}
			return error;
		}

		#endregion
	}
}
