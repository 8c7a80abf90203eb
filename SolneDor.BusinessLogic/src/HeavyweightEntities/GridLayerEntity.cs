/*
 * Holds a grid layout of video tiles, serialized as XML, with an extra row of audio-only tiles
 * just below the last multimedia row. Reading GridElements, NumberRows, NumberColums,
 * FocusTileGridElements or AlarmTileGridElements first turns percent-based V5 elements into row
 * and column indexes. GridElements then appends four audio-only tiles if none exist, so a plain
 * read can change the object. Static helpers hand out copies of a lazily built, lock-guarded set
 * of predefined layouts and build 1x1 and 2x2 alarm layers. EditLayout moves tile content into a
 * new layout by reading-order position.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    [XmlRoot(ElementName = @"GridLayerEntity")]
    public class GridLayerEntity : HeavyweightEntity, IGridLayerInfo
    {
        #region fields
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(GridLayerEntity));

        /// <summary>
        /// Stays -1 until set; IsVideoWall is true only once this is above zero.
        /// </summary>
        [XmlIgnore]
        public long VideowallScreenModuleID { get; set; } = -1;

        [XmlIgnore]
        public long OriginalEntityID { get; set; } = -1;

        /// <summary>
        /// Filled once by GetGridLayerDefinitions under GridLayerDefinitionsLock. Callers only ever
        /// get copies, so these instances are never handed out directly.
        /// </summary>
        private static List<GridLayerEntity> AllGridLayerDefinitions = null;
        private static readonly object GridLayerDefinitionsLock = new object();

        public static long LayerIDCustom = -12345;

        #endregion
        /// <summary>
        /// Defaults to ID -1, a 1x1 grid, no elements and the GridLayer1x1 value as media ID.
        /// </summary>
        public GridLayerEntity()
            : this(-1, "GridLayer", (long)GridLayerType.GridLayer1x1, new List<GridElement>(), EntityType.GridLayer, 1, 1)
        {
        }

        public GridLayerEntity(long id, string layerName, long mediaID, List<GridElement> gridElements, int numRows,
            int numColumns)
            : this(id, layerName, mediaID, gridElements, EntityType.GridLayer, numRows, numColumns)
        {
        }

        public GridLayerEntity(long id, string layerName, List<GridElement> gridElements, EntityType type, int numRows, int numColumns)
            : this(id, layerName, (long)GridLayerType.GridLayer1x1, gridElements, type, numRows, numColumns)
        {
        }

        /// <summary>
        /// Every other constructor ends here. A null element list is replaced by an empty one, so
        /// GridElements is never null after construction.
        /// </summary>
        public GridLayerEntity(long id, string layerName, long mediaID, List<GridElement> gridElements, EntityType type, int numRows,
            int numColumns)
            : base(id, layerName, type, mediaID)
        {
            GridElements = gridElements ?? new List<GridElement>();
            NumberRows = numRows;
            NumberColums = numColumns;
        }

        private List<GridElement> _gridElementsProperty = new List<GridElement>();

        [XmlElement(typeof(GridElement))]
        public List<GridElement> GridElements
        {
            get
            {
                // Only the first element's IsV5 flag is checked. Once ConvertV5ToV6 clears the
                // flags, later reads skip the conversion.
                if (_gridElementsProperty.Count > 0 && _gridElementsProperty[0].IsV5)
                {
                    ConvertV5ToV6();
                }

                if (_gridElementsProperty.Count > 0)
                {
                    // The audio row is added only to a non-empty list that has no audio-only tile
                    // yet. For example, with NumberRows 2 this adds four empty tiles at row 2,
                    // columns 0 to 3.
                    if (!_gridElementsProperty.Any(a => a.IsAudioOnly))
                    {
                        var result = Enumerable.Range(0, 4)
                            .Select(column =>
                                new GridElement(Guid.Empty, 0, column, NumberRows) { IsAudioOnly = true });

                        _gridElementsProperty.AddRange(result);
                    }

                }
                return _gridElementsProperty;
            }
            set => _gridElementsProperty = value;
        }

        /// <summary>
        /// Each read filters GridElements again into a new list. Because the audio row sits at
        /// RowIndex == NumberRows, the two lists split the elements by that row.
        /// </summary>
        [XmlIgnore]
        public IReadOnlyList<GridElement> AudioOnlyGridElements => GridElements.FindAll(a => a.RowIndex == NumberRows);

        [XmlIgnore]
        public IReadOnlyList<GridElement> MultiMediaGridElements =>
            GridElements.FindAll(a => a.RowIndex < NumberRows);

        private int _numberColumsProperty = -1;
        /// <summary>
        /// Locked by default. IsReplacingOfTileAllowed then admits only focus and alarm tiles.
        /// </summary>
        [XmlElement(typeof(bool))]
        public bool IsLocked { get; set; } = true;

        [XmlElement(typeof(int))]
        public int NumberColums
        {
            get
            {
                if (_gridElementsProperty.Count > 0 && _gridElementsProperty[0].IsV5)
                {
                    ConvertV5ToV6();
                }
                return _numberColumsProperty;
            }
            set => _numberColumsProperty = value;
        }

        public bool IsVideoWall => VideowallScreenModuleID > 0;

        private int _numberRowsProperty = -1;

        [XmlElement(typeof(int))]
        public int NumberRows
        {
            get
            {
                if (_gridElementsProperty.Count > 0 && _gridElementsProperty[0].IsV5)
                {
                    ConvertV5ToV6();
                }
                return _numberRowsProperty;
            }
            set => _numberRowsProperty = value;
        }

        private List<GridElement> _focusTileGridElementsProperty = new List<GridElement>();

        [XmlElement(typeof(GridElement))]
        public List<GridElement> FocusTileGridElements
        {
            get
            {
                if (_gridElementsProperty.Count > 0 && _gridElementsProperty[0].IsV5)
                {
                    ConvertV5ToV6();
                }
                return _focusTileGridElementsProperty;
            }
            set => _focusTileGridElementsProperty = value;
        }

        private List<GridElement> _alarmTileGridElementsProperty = new List<GridElement>();

        [XmlElement(typeof(GridElement))]
        public List<GridElement> AlarmTileGridElements
        {
            get
            {
                if (_gridElementsProperty.Count > 0 && _gridElementsProperty[0].IsV5)
                {
                    ConvertV5ToV6();
                }
                return _alarmTileGridElementsProperty;
            }
            set => _alarmTileGridElementsProperty = value;
        }

        [XmlIgnore]
        public Guid VideowallScreenModuleInstallationID { get; set; }

        [XmlIgnore]
        public long AlarmEventID { get; set; }

        [XmlIgnore]
        // valid datetime: DateTimeToLong
        public long AlarmEventTime { get; set; }

        /// <summary>
        /// The version of the client that made the layer.
        /// </summary>
        public string Version { get; set; }

        public bool UseDetailedAlarmView { get; set; }

        private void ConvertV5ToV6()
        {
            //calculate the size of the gridlayer if not
            //yet done.
            var gridSize = CalculateGridSize(_gridElementsProperty);
            // The Point holds doubles, so they are cast back to whole counts. If detection failed,
            // both become -1.
            _numberColumsProperty = (int)gridSize.X;
            _numberRowsProperty = (int)gridSize.Y;

            //the old (v5) gridelements have the size based
            //on a percentage. e.g. 66% and so on.
            //so lets calculate the length of one colum and
            //one row based on a 100% value;
            var lengthOfOneColum = 100.0f / _numberColumsProperty;
            // Gives the percentage width of one cell. For example, 3 columns make each column
            // 33.333 percent wide.
            var lengthOfOneRow = 100.0f / _numberRowsProperty;

            // Only the main and focus tile lists are converted here. AlarmTileGridElements keeps
            // whatever values it had.
            ConvertGridElementV5ToV6(_gridElementsProperty, lengthOfOneColum, lengthOfOneRow);
            ConvertGridElementV5ToV6(_focusTileGridElementsProperty, lengthOfOneColum, lengthOfOneRow);
        }

        private void ConvertGridElementV5ToV6(List<GridElement> gridElements, float lengthOfOneColum,
            float lengthOfOneRow)
        {
            foreach (var gridElement in gridElements)
            {
                //we take the values from the old version here
                //and calculate the new ones which are not percentages.
                //also we make a calculation, that the values are exactly
                //as they were in the old version. Sometimes there where
                //not complete integer values, when calculating about the 
                //grid column and row indexes. We do a very tolerant calculation
                //here by comparing just if the values are at least eqal in
                //12-13 decimal places.
                var calculatedGridColum = (int)(gridElement.X / lengthOfOneColum);
                var calculatedGridRow = (int)((gridElement.Y) / lengthOfOneRow);

                // The 0.001 keeps a span from truncating one short. For example, a width of 66.666
                // divided by 33.3333 gives 1.99998, which becomes 1, while 66.667 gives 2.00003,
                // which becomes 2.
                var calculatedGridWidth = (int)((gridElement.Width + 0.001f) / lengthOfOneColum);
                var calculatedGridHeight = (int)((gridElement.Height + 0.001f) / lengthOfOneRow);

                gridElement.RowIndex = calculatedGridRow;
                gridElement.RowSpan = calculatedGridHeight;

                // Clearing the flag first stops the property getters from converting the same
                // element again.
                gridElement.IsV5 = false;

                gridElement.ColumIndex = calculatedGridColum;
                gridElement.ColumSpan = calculatedGridWidth;

            }
        }

        /// <summary>
        /// Size is the furthest right and bottom edge of any element, never below 1x1. Audio-only
        /// tiles are not counted.
        /// </summary>
        public void ReCalculateGridSize()
        {
            // Starting at 1 keeps an empty or audio-only layer at 1x1.
            int maxColums = 1;
            int maxRows = 1;

            foreach (var gridElement in _gridElementsProperty.Where(e => !e.IsAudioOnly))
            {
                // The far edge is index plus span. For example, an element at column 1 spanning 2
                // needs 3 columns.
                maxColums = Math.Max(gridElement.ColumIndex + gridElement.ColumSpan, maxColums);
                maxRows = Math.Max(gridElement.RowIndex + gridElement.RowSpan, maxRows);
            }

            _numberColumsProperty = maxColums;
            _numberRowsProperty = maxRows;
        }

        private Point CalculateGridSize(IReadOnlyCollection<GridElement> gridElements)
        {
            // Columns are found from the elements' X percentages and rows from their Y
            // percentages. Each axis is searched separately.
            int columNumber = CalculateGridDimension(gridElements, (element) => element.X);
            int rowNumber = CalculateGridDimension(gridElements, (element) => element.Y);
            // Both axes must succeed. Otherwise the size is reported as -1 by -1 after logging an
            // error.
            if (columNumber != -1 && rowNumber != -1)
            {
                return new Point(columNumber, rowNumber);
            }

            Log.Error(nameof(CalculateGridSize), $"Can't find a valid Grid Row or Column number for the given GridLayerEntity V5");
            return new Point(-1, -1);
        }

        private int CalculateGridDimension(IReadOnlyCollection<GridElement> gridElements, Func<GridElement, float> getDimension)
        {
            // Tries every cell count n up to 65 and returns the smallest one whose evenly spaced
            // starts (0, 100/n, 200/n, ...) include every element's coordinate. With n 0 the list
            // of starts is empty, so a non-empty input can only match from n 1 on.
            for (int n = 0; n < 66; n++)
            {//n == 66 perhaps invalid
                if (n >= 65)
                {
                    // Reached only on the last try, n 65.
                    Log.Info(nameof(CalculateGridDimension), $"calculateGridSize loop perhaps invalid. n = {n}");
                }

                // For n 3 this gives 0, 33.333 and 66.666.
                List<float> dimens = Enumerable.Range(0, n).Select(loop => loop / (float)n * 100).ToList();
                // Values are truncated to thousandths before comparing. For example, 33.3333 and
                // 33.3339 both become 33333 and count as a hit. n 2 (0, 50) fails for 33.333, so n
                // 3 is returned.
                bool found = gridElements.Select(gridElement =>
                        dimens.Any(item => (int)(item * 1000) == (int)(getDimension(gridElement) * 1000)))
                    .All(isHit => isHit);
                if (found)
                {
                    return n;
                }
            }

            // No count up to 65 fits every element.
            return -1;
        }

        public static IEnumerable<GridLayerEntity> GetGridLayerDefinitions()
        {
            lock(GridLayerDefinitionsLock)
            {
                // If the factory yields null, the cache stays null, the next call tries again, and
                // this call returns an empty list.
                if (AllGridLayerDefinitions == null)
                {
                    AllGridLayerDefinitions = GridLayerDefinitions.CreateGridLayerDefinitions();
                }

                // Select is lazy, so each enumeration of the result creates fresh copies through
                // CreateCopy.
                return AllGridLayerDefinitions == null ?
                    new List<GridLayerEntity>() :
                    AllGridLayerDefinitions.Select(ent => ent.CreateCopy());
            }
        }

        public static GridLayerEntity FindSuitableGridLayerEntity(int maxTiles)
        {
            // Only the first 13 predefined layouts are considered, in their stored order. The
            // result is the first with at least maxTiles multimedia cells (rows times columns,
            // audio row excluded), or null if none. For example, a 2x2 layout is skipped for
            // maxTiles 5.
            var layouts = GetGridLayerDefinitions().ToList().GetRange(0, 13);
            var suitableLayout = layouts.FirstOrDefault(selectedLayout =>
                selectedLayout.NumberColums * selectedLayout.NumberRows >= maxTiles);

            return suitableLayout;
        }

        public static GridLayerEntity GetGridLayerDefinition(Guid installationID, long id)
        {
            // The list holds copies, so removing an entry or setting InstallationID below leaves
            // the cache untouched.
            var gridLayerDefinitions = new List<GridLayerEntity>(GetGridLayerDefinitions());

            // Was removed from the dialog
            gridLayerDefinitions.Remove(gridLayerDefinitions.Last());

            GridLayerEntity gridLayer = gridLayerDefinitions.Find(delegate (GridLayerEntity a) { return a.ID == id; });
            // An installation ID already set on the definition is kept. The result is null when no
            // definition has the ID.
            if (gridLayer != null && gridLayer.InstallationID == Guid.Empty)
            {
                gridLayer.InstallationID = installationID;
            }
            return gridLayer;
        }

        public static GridLayerEntity GetGridLayerDefinition(GridLayerEntity gridLayerEntity)
        {
            var comparer = new GridLayerEntityLayoutComparer();
            var gridLayerDefinitions = new List<GridLayerEntity>(GetGridLayerDefinitions());
            // Returns the first predefined layout the layout comparer treats as equal to the given
            // one. When none matches, it falls back to the last definition.
            foreach (var definition in gridLayerDefinitions.Where(definition => comparer.Equals(gridLayerEntity, definition)))
            {
                return definition;
            }

            return gridLayerDefinitions.Last();
        }

        public bool IsReplacingOfTileAllowed(GridElement tile)
        {
            // An unlocked layer allows any tile to be replaced. A locked one allows only tiles
            // found in the focus or alarm lists.
            return !IsLocked || FocusTileGridElements.Contains(tile) || AlarmTileGridElements.Contains(tile);
        }

        public static GridLayerEntity Create1X1Layer(HeavyweightEntity ent, string name = null)
        {
            // The entity fills the single cell at column 0, row 0 with span 1x1. The layer name
            // falls back to the entity's name.
            return Create1X1Layer(new GridElement(ent.InstallationID, ent.ID, 0, 0, 1, 1), 
                name ?? ent.Name, ent.InstallationID, ent.ID, ent.MediaID);
        }

        public static GridLayerEntity Create1X1Layer(LightweightEntity ent)
        {
            var gridElement = new GridElement(ent.InstallationID, ent.ID, 0, 0, 1, 1);
            // For a digital preset, the tile shows the preset's logical parent and records the
            // preset's own ID in DigitalPresetID.
            if (ent.Type == EntityType.GeoDigitalPreset)
            {
                gridElement.ID = ent.LogicalParentID;
                gridElement.DigitalPresetID = ent.ID;
            }
            return Create1X1Layer(gridElement, ent.Name, ent.InstallationID, ent.ID, ent.MediaID);
        }

        /// <summary>
        /// creates the grid element with properties from the given entity.
        /// </summary>
        /// <param name="gridElement">the grid element that should be part of the grid layout.</param>
        /// <param name="layerName"></param>
        /// <param name="installationId"></param>
        /// <param name="entityId"></param>
        /// <param name="mediaId"></param>
        /// <returns></returns>
        private static GridLayerEntity Create1X1Layer(GridElement gridElement, string layerName, System.Guid installationId,
            long entityId, long mediaId)
        {
            var gridElements = new List<GridElement>() { gridElement };
            // An audio-only element gets a default-constructed element added after it.
            if (gridElement.IsAudioOnly)
            {
                gridElements.Add(new GridElement());
            }

            // A fresh ID is taken from the installation's entity agent. When the installation
            // isn't found, the entity's own ID is reused.
            long newID = entityId;
            var installation = InstallationManager.GetInstance().GetInstallation(installationId);
            if (installation != null)
            {
                newID = installation.EntityAgent.NextId;
            }

            var tmp = new GridLayerEntity(newID, layerName, mediaId, gridElements, 1, 1)
            {
                InstallationID = installationId
            };
            return tmp;
        }

        public static GridLayerEntity CreateAlarmGridLayer(LightweightEntity ent, Alarm alarmInfo, long eventID)
        {
            var gridElements = new List<GridElement>();

            // Builds four 1x1 tiles in row-major order, (0,0), (1,0), (0,1) and (1,1) as column
            // and row, all showing the same entity.
            for (int row = 0; row < 2; row++)
            {
                for (int col = 0; col < 2; col++)
                {
                    var gridElement = new GridElement(ent.InstallationID, ent.ID, col, row, 1, 1);
                    gridElements.Add(gridElement);
                }
            }

            var triggeredAlarm = InstallationManager.GetInstance().AlarmManager.GetTriggeredAlarm(ent.InstallationID, eventID);

            // The layer's name and media come from the alarm. Its time comes from the triggered
            // alarm found by installation and event ID.
            var tmp = new GridLayerEntity(GetEntityAgent(ent.InstallationID).NextId, alarmInfo.Name, alarmInfo.MediaID, gridElements, 2, 2)
            {
                InstallationID = ent.InstallationID,
                AlarmEventID = eventID,
                UseDetailedAlarmView = true,
                AlarmEventTime = TimeConversion.DateTimeToLong(triggeredAlarm.Time),
                Version = ProductInfo.GetFormattedCurrentProductVersion()
            };

            return tmp;
        }

        public static IEntityAgent GetEntityAgent(Guid installationID)
        {
            return InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent;
        }

        public bool EqualsExtendedForVideowall(object obj)
        {
            // Stricter than Equals. It also compares installation, ID, videowall fields, original
            // entity ID and lock state, and all three tile lists in order. Reading the lists can
            // trigger V5 conversion and the audio-row append on both objects.
            var other = obj as GridLayerEntity;

            if (other == null)
                return false;

            if (!InstallationID.Equals(other.InstallationID))
                return false;

            if (ID != other.ID)
                return false;

            if (VideowallScreenModuleID != other.VideowallScreenModuleID)
                return false;

            if (VideowallScreenModuleInstallationID != other.VideowallScreenModuleInstallationID)
                return false;

            if (OriginalEntityID != other.OriginalEntityID)
                return false;

            if (Name != other.Name)
                return false;

            if (IsLocked != other.IsLocked)
                return false;

            //equivalent to FocusTileGridElements.SequenceEqual(other.FocusTileGridElements);
            if (!other.FocusTileGridElements.SequenceEqual(FocusTileGridElements))
                return false;

            //equivalent to AlarmTileGridElements.SequenceEqual(other.AlarmTileGridElements);
            if (!other.AlarmTileGridElements.SequenceEqual(AlarmTileGridElements))
                return false;

            if (!other.GridElements.SequenceEqual(GridElements))
                return false;

            return true;
        }

        public GridLayerEntity CreateCopy()
        {
            // Casts the base class copy back to this type.
            return (GridLayerEntity)base.CreateCopy();
        }

        public void EditLayout(GridLayerEntity newLayout)
        {
            // Throws ArgumentException when LayerLayoutFilter rejects the change, before anything
            // is modified.
            if (!LayerLayoutFilter.IsChangingLayoutPossible(this, newLayout))
            {
                throw new ArgumentException("It is not allowed to reduce the layer size.");
            }

            // Both lists must be taken before NumberRows changes, since their filters compare
            // against NumberRows. FindAll returns new lists, so they survive the swap below.
            var oldGridElements = MultiMediaGridElements;
            var audioGridElements = AudioOnlyGridElements;

            NumberRows = newLayout.NumberRows;
            NumberColums = newLayout.NumberColums;
            // The new layout's list object is taken over, not copied. Later content copies
            // therefore also change the elements inside newLayout.
            GridElements = newLayout.GridElements;

            CopyContentOfCameraGridElements(oldGridElements);
            CopyContentOfAudioGridElements(audioGridElements);

            // Special tiles are remapped last because they must point at elements in the new
            // GridElements list.
            AlarmTileGridElements = CopySpecialTilesToNewLayout(AlarmTileGridElements, oldGridElements);
            FocusTileGridElements = CopySpecialTilesToNewLayout(FocusTileGridElements, oldGridElements);
        }

        /// <summary>
        /// Copies the given (special) tiles into the current grid.
        /// </summary>
        /// <param name="oldSpecialTiles">the special tiles to copy</param>
        /// <param name="oldGridElements">the grid elements not belonging to special tiles</param>
        /// <returns>the copied list of the special tiles</returns>
        private List<GridElement> CopySpecialTilesToNewLayout(IEnumerable<GridElement> oldSpecialTiles,
            IEnumerable<GridElement> oldGridElements)
        {
            // Each old special tile is turned into its reading-order position among the old
            // multimedia tiles. The result is the new element at the same position.
            return oldSpecialTiles
                .Select(alarmTile =>
                    CalculateLayerPosition(alarmTile, oldGridElements))
                .Select(position => GridElements[(int)FindIndexForPosition(position, GridElements)])
                .ToList();
        }

        /// <summary>
        /// Copy the content of the 4 source image grid elements to the new assigned ones, that they again show their cameras.
        /// </summary>
        /// <param name="oldGridElements">the old grid elements, which content should be copied</param>
        private void CopyContentOfCameraGridElements(IEnumerable<GridElement> oldGridElements)
        {
            // Empty tiles are skipped. Each remaining tile's index is the number of old tiles
            // before it in row-major order. For example, in an old 2x2 grid the tile at row 1,
            // column 0 has index 2. That index is used directly as a list index into GridElements,
            // which relies on the new list being in reading order.
            var gridElements = oldGridElements.ToList();
            gridElements.Where(gridElement => !gridElement.IsEmpty()).ForEach(gridElement =>
            {
                //this magic calculates the index in the new list of grids
                int index = CalculateLayerPosition(gridElement, gridElements.ToList());
                GridElements[index].ID = gridElement.ID;
                GridElements[index].InstallationID = gridElement.InstallationID;
                GridElements[index].DigitalPresetID = gridElement.DigitalPresetID;
                GridElements[index].DigitalPresetPosition = gridElement.DigitalPresetPosition;
            });
        }

        private void CopyContentOfAudioGridElements(IEnumerable<GridElement> oldAudioGridElements)
        {
            oldAudioGridElements.Where(gridElement => !gridElement.IsEmpty()).ForEach(gridElement =>
            {
                // Moves the old audio tile onto the new audio row, which changes the old element
                // itself. For example, going from 2 to 3 rows moves it from row 2 to row 3. If no
                // new element shares its row and column, its content is dropped.
                gridElement.RowIndex = NumberRows;

                GridElement element = GridElements.FirstOrDefault(e =>
                    e.RowIndex == gridElement.RowIndex && e.ColumIndex == gridElement.ColumIndex);

                if (element != null)
                {
                    element.ID = gridElement.ID;
                    element.InstallationID = gridElement.InstallationID;
                    element.DigitalPresetID = gridElement.DigitalPresetID;
                    element.DigitalPresetPosition = gridElement.DigitalPresetPosition;
                    element.IsMuted = gridElement.IsMuted;
                }
            });
        }

        /// <summary>
        ///     Calculates the position of a source element within the gridElements behind it.
        /// </summary>
        /// <param name="targetElement">
        ///     This method calculates the index of the given 
        ///     gridElement for list of gridElements behind it. The order of the gridElements behind must not be already
        ///     sorted by position and the properties cell positions have a valid value.
        /// </param>
        /// <param name="gridElements"></param>
        public static int CalculateLayerPosition(GridElement targetElement, IEnumerable<GridElement> gridElements)
        {
            // Counts the elements strictly before the target in row-major order, ignoring spans.
            // For example, in a 3x3 grid the tile at row 1, column 2 has 3 tiles in row 0 and 2 to
            // its left, giving position 5.
            int positionInLayer =
                gridElements.Count(
                    gridElement =>
                        targetElement.RowIndex > gridElement.RowIndex ||
                        targetElement.RowIndex == gridElement.RowIndex &&
                        targetElement.ColumIndex > gridElement.ColumIndex);

            return positionInLayer;
        }

        public static GridElement FindGridElementForPosition(int position, List<GridElement> gridElements)
        {
            // Inverse of CalculateLayerPosition. Returns null when no element has that position.
            return gridElements.FirstOrDefault(gridElement => CalculateLayerPosition(gridElement, gridElements) == position);
        }

        private static long FindIndexForPosition(long position, List<GridElement> gridElements)
        {
            // Returns the element's list index, or -1 when no element has that position.
            GridElement gridElement =
                gridElements.FirstOrDefault(gridEle => CalculateLayerPosition(gridEle, gridElements) == position);
            return gridElements.IndexOf(gridElement);
        }

        protected bool Equals(GridLayerEntity other)
        {
            // GridElements is read before the raw size fields, so any V5 conversion has already
            // updated them when they are compared.
            bool levelOfEqualityName = Equals(Name, other.Name);
            bool levelOfEqualityElements = GridElements.SequenceEqual(other.GridElements);
            bool levelOfEqualityRowsAndColumns = Equals(_numberColumsProperty, other._numberColumsProperty) && Equals(_numberRowsProperty, other._numberRowsProperty);
            return levelOfEqualityName && levelOfEqualityElements && levelOfEqualityRowsAndColumns;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact same runtime type, so an instance of a derived class never equals
            // a GridLayerEntity.
            return obj.GetType() == typeof(GridLayerEntity) && Equals((GridLayerEntity)obj);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
        public override int GetHashCode()
        {
            unchecked
            {
                // Uses only name and size. Objects that are equal share both, so they get the same
                // hash. unchecked lets the multiply by 397 wrap instead of throwing.
                int hashCode = Name.GetHashCode();
                hashCode = (hashCode*397) ^ _numberRowsProperty;
                hashCode = (hashCode*397) ^ _numberColumsProperty;
                return hashCode;
            }
        }
    }
}
