/*
 * Manages the layer branch of the configuration tree, where the branch node itself is the single
 * root. Creating a layer asks for a unique name and a grid template in one dialog. Choosing the
 * custom template opens a grid editor, and its cells become a new template. The name and template
 * then go to CreateGridLayer on a worker task, whose result is handled by the inherited
 * CreateNewEntityCallback. Create, delete and copy need the LayerCreate right; drag and drop needs
 * LayerModify.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.LayerEditor;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class LayerConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        #region Properties

        public override bool IsFlat { get { return false; } }
        public override bool IsCreateEnabled { get { return EntityRightCombinationValid(RightType.LayerCreate) && CurrentUserHasRight(RightType.LayerCreate); } }
        public override bool IsDeleteEnabled { get { return EntityRightCombinationValid(RightType.LayerCreate) && CurrentUserHasRight(RightType.LayerCreate); } }
        public override bool IsCopyEnabled { get { return EntityRightCombinationValid(RightType.LayerCreate) && CurrentUserHasRight(RightType.LayerCreate); } }
        public override bool IsMultiEnabled { get { return false; } }
        public override bool IsDragDropEnabled { get { return EntityRightCombinationValid(RightType.LayerModify) && CurrentUserHasRight(RightType.LayerModify); } }

        #endregion Properties

        #region public overrides

        /// <summary>
        /// Yields the branch node as the only root, so layers appear beneath it and the tree is not
        /// flat.
        /// </summary>
        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            yield return FindBranch();
        }

        #endregion public overrides

        #region private overrides

        protected override string GetUnformattedNotUniqueNameMessage()
        {
            return Resource1.AddEntityNameNotUniqueLayer;
        }

        protected override bool CheckName(string proposedNewName)
        {
            // Uniqueness is checked among Layer2 entities; a clash shows the layer not-unique
            // message.
            return CheckUniqueNameForType(proposedNewName, EntityType.Layer2);
        }

        public override void CreateNewEntity()
        {
            string entitiyName;
            var getNameViewModel = new CreateGridLayerViewModel();
            getNameViewModel.Message = Resource1.AddEntityMessageLayer;
            getNameViewModel.Name = Resource1.AddEntityNameLayer;
            getNameViewModel.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);

            bool? dialogResult;
            // Repeats while the user confirms a name that CheckName rejects; each pass builds a
            // new view bound to the same view model, so the name and chosen template are kept.
            do
            {
                var getNameView = new CreateGridLayerView();
                getNameView.DataContext = getNameViewModel;

                if (!getNameViewModel.Initialized)
                {
                    getNameView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }

                dialogResult = VmsDialogs.ShowDialog(getNameView);
                getNameViewModel.UpdateConfiguration();
            } while (dialogResult.HasValue && dialogResult.Value && !CheckName(getNameViewModel.Name));

            // Cancel or close ends here, before any template handling.
            if (!(dialogResult.HasValue && dialogResult.Value))
            {
                return;
            }

            GridLayerEntity entTemplate = (GridLayerEntity) getNameViewModel.SelectedItemGridLayer.Entity;
            // Only the custom template needs the editor; any other selection is passed on as
            // chosen.
            if (entTemplate.ID == GridLayerEntity.LayerIDCustom)
            {
                GridLayerEditor gridLayerEditor = new GridLayerEditor();
                gridLayerEditor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                gridLayerEditor.ShowDialog();

                // A null GridLayerVM after the editor closes ends the creation without creating
                // anything.
                if (gridLayerEditor.GridLayerVM == null)
                {
                    return;
                }

                int numRows = gridLayerEditor.GridLayerVM.NumRows;
                int numColumns = gridLayerEditor.GridLayerVM.NumColumns;

                List<GridElement> gridElements = new List<GridElement>();

                // Items that are not an EditorGridObjectView are skipped. Each other item becomes
                // one GridElement with an empty Guid and 0, plus its column, row, column span and
                // row span, read from its view model and cast to int.
                foreach (var item in gridLayerEditor.GridLayerVM.EditorGridObjectViews)
                {
                    EditorGridObjectView gridObj = item as EditorGridObjectView;
                    if (gridObj == null)
                    {
                        continue;
                    }
                    GridElement newElement = new GridElement(Guid.Empty, 0, (int)((EditorGridObjectViewModel)gridObj.DataContext).ColumIndex, (int)((EditorGridObjectViewModel)gridObj.DataContext).RowIndex, (int)((EditorGridObjectViewModel)gridObj.DataContext).ColumSpan, (int)((EditorGridObjectViewModel)gridObj.DataContext).RowSpan);
                    gridElements.Add(newElement);
                }

                // The new template has id -1, the chosen template's media id, the collected
                // elements, and the editor's row and column counts. Its installation is the first
                // id in the installation list.
                GridLayerEntity newTemplate = new GridLayerEntity(-1, "Benutzerdefiniert", entTemplate.MediaID, gridElements, numRows, numColumns);
                newTemplate.InstallationID = InstallationManager.GetInstance().GetInstallationIDs()[0];

                entTemplate = newTemplate;
            }

            if (dialogResult.HasValue && dialogResult.Value)
            {
                entitiyName = getNameViewModel.Name;
                // The confirmed name is copied into a local first, so the task uses that value.
                var createTask = new Task<MethodResult<long>>(() => CurrentEntityAgent.CreateGridLayer(CurrentBranchID, entitiyName, entTemplate));
                createTask.ContinueWith(CreateNewEntityCallback);
                createTask.Start();
            }
        }

        protected override string GetCreateNewEntityMessage()
        {
            return Resource1.AddEntityMessageLayer;
        }

        protected override string GetNewEntityDefaulName()
        {
            return Resource1.AddEntityNameLayer;
        }

        protected override EntityType GetNewEntityType()
        {
            return EntityType.Layer2;
        }

        #endregion privat overrides

    }
}
