/*
 * Holds two fixed lists of entity types that decide how tree nodes may be dragged, and exposes
 * each list as an enumerable. The lists are filled when an instance is built.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// Has no logic of its own and only supplies these type lists to the drop calculation.
    /// </summary>
    internal class DraggableTypeInformation
    {
        /// <summary>
        /// If a drag source is this type or a subtype, IsDropTargetValid accepts only a DomainMap
        /// target or a target whose logical parent is a DomainMap. Any other target is swapped for
        /// its branch in CalculateNewParent.
        /// </summary>
        internal IEnumerable<EntityType> Free => _freeDraggableTypes;

        /// <summary>
        /// Exposes the list of types marked as draggable only between branches. No check is made on
        /// these types here.
        /// </summary>
        internal IEnumerable<EntityType> OnlyBetweenBranches => _draggableOnlyBetweenBranchesTypes;

        // Freies Verschieben ist vom Branch weg sonst erlaubt
        private readonly List<EntityType> _freeDraggableTypes = new List<EntityType>
        {
            EntityType.StructEntry,
            EntityType.Tab,
            EntityType.Camera,
            EntityType.Webcam,
            EntityType.Catena,
            EntityType.CombinedMap,              // Kombinierte Karte
            EntityType.Share,                    // LogicalShare
            EntityType.Map                       // Karte
        };

        // Kein freies Verschieben
        private readonly List<EntityType> _draggableOnlyBetweenBranchesTypes = new List<EntityType>
        {
            EntityType.ActionPlan,
            EntityType.AddOutForm,              // AddOutFormInstance
            EntityType.DigitalOutputSequence,   // OutputSeq
            EntityType.GPIO,
            EntityType.ClassBookAccessPoint,
            EntityType.ClassBookSaveObject,
            EntityType.ConfiguredShare,
            EntityType.ControlVideoWallButton,
            EntityType.InfraredReceiver,
            EntityType.IO,
            EntityType.IODigitalInput,          // DigitalInput
            EntityType.IODigitalOutput,         // DigitalOutput
            EntityType.IOInputGroup,            // AlarmInputGroup
            EntityType.IOOutputGroup,           // DigOutGrp
            EntityType.IOSensor,                // AlarmSensor
            EntityType.InfraredSender,
            EntityType.ReproductionProfile,
            EntityType.Agent,
            EntityType.ReproductionClient,
            EntityType.Media,
            EntityType.SpecialControlCommand    // DefinedCmd
        };

        public DraggableTypeInformation()
        {
        }
    }
}
