using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// The built-in grid layer layouts, by growing number of tiles, and the custom layout last.
    /// </summary>
    public static class GridLayerDefinitions
    {
        private static readonly int[,] Layouts =
        {
            { 1, 1 }, { 1, 2 }, { 2, 2 }, { 2, 3 }, { 3, 3 }, { 3, 4 }, { 4, 4 }, { 4, 5 }, { 5, 5 }, { 5, 6 }, { 6, 6 }, { 7, 7 }, { 8, 8 },
        };

        public static List<GridLayerEntity> CreateGridLayerDefinitions()
        {
            var definitions = new List<GridLayerEntity>();
            for (int index = 0; index < Layouts.GetLength(0); index++)
            {
                int rows = Layouts[index, 0];
                int columns = Layouts[index, 1];
                definitions.Add(CreateLayout(-100 - index, rows + "x" + columns, rows, columns));
            }
            definitions.Add(CreateLayout(GridLayerEntity.LayerIDCustom, "Custom", 1, 1));
            return definitions;
        }

        public static GridLayerEntity CreateEmptyGridLayer()
        {
            return new GridLayerEntity(-1, string.Empty, (long)GridLayerType.GridLayer1x1, new List<GridElement>(), 1, 1);
        }

        /// <summary>
        /// A layout of the given type with rows x columns empty tiles of one installation (the alarm window's layer).
        /// </summary>
        public static GridLayerEntity CreateRegularRowsxColumnsLayer(long id, string name, EntityTypes type, int rows, int columns, Guid installationID)
        {
            var layer = CreateLayout(id, name, rows, columns);
            layer.Type = (EntityType)type;
            layer.InstallationID = installationID;
            layer.GridElements.ForEach(tile => tile.InstallationID = installationID);
            return layer;
        }

        private static GridLayerEntity CreateLayout(long id, string name, int rows, int columns)
        {
            var tiles = new List<GridElement>();
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    tiles.Add(new GridElement(Guid.Empty, -1, column, row));
                }
            }
            return new GridLayerEntity(id, name, (long)GridLayerType.GridLayer1x1, tiles, rows, columns);
        }
    }
}
