/*
 * Turns a finished list of button codes into a JoystickButtonSequence that names a source and a
 * target, then hands it to a callback. In every accepted length, the last two entries give the
 * source, and any entries before them give a main target and, optionally, a tile sub-target. A
 * private TargetStore keeps the last consumed target between calls, so a sequence that names only
 * a source can reuse it. Parse is the only public entry point, and the store is the only state it
 * keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.Joystick
{
    public class ButtonSequenceParser
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ButtonSequenceParser));

        /// <summary>
        /// In the sequence, each of these type codes follows its id, so [3, 17] reads as window 3.
        /// </summary>
        private const long PREDEFINED_LAYER = 12;

        private const long CAMERA = 13;

        private const long TILE = 14;

        private const long TEMPORARY_LAYER = 15;

        private const long MAP = 16;

        private const long WINDOW = 17;

        private const long DISPLAY_AGENT = 18;

        private const long WEBPAGE = 21;

        /// <summary>
        /// Holds the target of the last sequence the callback consumed, and is shared by every
        /// Parse call on this instance.
        /// </summary>
        private readonly TargetStore _targetStore = new TargetStore();

        /// <summary>
        /// Sequences of any other length, such as three or five entries, are dropped without
        /// calling the callback. Example: [3, 17, 2, 16] has four entries and no tile at index 1,
        /// so the source is MAP 2 and the main target is WINDOW 3.
        /// </summary>
        public void Parse(List<long> sequence, Func<JoystickButtonSequence, bool> callback)
        {
            Log.Info("Parse", string.Join(",", sequence));
            var result = new JoystickButtonSequence();

            bool saveTargetFromSequence = false;
            bool processCallback = false;

            // Source only, so the target must come from the store; if nothing is stored, the
            // sequence is rejected.
            if (sequence.Count == 2)
            {
                ParseSource(result, sequence);
                processCallback = UseStoredTarget(result);
            }
            else if (sequence.Count == 4 && ContainsSubTarget(sequence))
            {
                // A tile with no main target: the stored main target is loaded first, and then the
                // new tile id overwrites any stored sub-target, so this order matters. Example:
                // [4, 14, 2, 16] keeps the stored window and sets tile 4.
                ParseSource(result, sequence);
                processCallback = UseStoredTarget(result);
                ParseTileWithoutTarget(result, sequence);
                saveTargetFromSequence = true;
            }
            else if (sequence.Count == 4 || sequence.Count == 6)
            {
                // The full target is given here. The four-entry form has only a main target, and
                // the six-entry form has a tile pair before or after it.
                ParseSource(result, sequence);
                processCallback = ParseTarget(result, sequence);
                saveTargetFromSequence = true;
            }
            
            // Acceptance depends only on finding a target; an unknown source code leaves the
            // source fields untouched but does not reject the sequence.
            if (!processCallback)
            {
                Log.Info("Parse", "sequence not valid");
                return;
            }

            Log.Info("Parse", $"Resulting sequence: {result}");
           
            // The callback's return value decides whether the target is remembered, so a rejected
            // sequence leaves the store as it was.
            var sequenceWasConsumed = callback(result);
            
            // A sequence that took its whole target from the store is not saved again.
            if (sequenceWasConsumed && saveTargetFromSequence)
            {
                Log.Info("Parse", $"Store target from sequence {result}");
                StoreTarget(result);
            }
        }

        private bool ContainsSubTarget(List<long> sequence)
        {
            // Only index 1 is checked; in a four-entry sequence, that is the type code of the
            // first pair.
            return sequence[1] == TILE;
        }

        private bool UseStoredTarget(JoystickButtonSequence buttonSequence)
        {
            return _targetStore.LoadToSequence(buttonSequence);
        }

        private void StoreTarget(JoystickButtonSequence buttonSequence)
        {
            _targetStore.SaveFromSequence(buttonSequence);
        }

        private static bool ParseTarget(JoystickButtonSequence buttonSequence, List<long> sequence)
        {
            // This is only reached with four or six entries, so any count other than four means
            // six.
            return sequence.Count == 4 ? ParseTargetWithoutTile(buttonSequence, sequence) : ParseTargetWithTile(buttonSequence, sequence);
        }

        private static bool ParseTargetWithoutTile(JoystickButtonSequence buttonSequence, List<long> sequence)
        {
            var targetType = sequence[1];
            var targetId = (int)sequence[0];
            return ParseMainTarget(buttonSequence, targetType, targetId);
        }

        /// <summary>
        /// Only WINDOW and DISPLAY_AGENT are accepted as main targets; any other code returns false
        /// and fails the whole sequence.
        /// </summary>
        private static bool ParseMainTarget(JoystickButtonSequence buttonSequence, long targetType, int targetId)
        {
            bool processed = false;
            switch (targetType)
            {
                case WINDOW:
                    buttonSequence.MainTarget = Target.WINDOW;
                    buttonSequence.MainTargetId = targetId;
                    processed = true;
                    break;
                case DISPLAY_AGENT:
                    buttonSequence.MainTarget = Target.DISPLAY_AGENT;
                    buttonSequence.MainTargetId = targetId;
                    processed = true;
                    break;
            }

            return processed;
        }

        private static void ParseTileWithoutTarget(JoystickButtonSequence buttonSequence, List<long> sequence)
        {
            var tileTargetId = (int)sequence[0];
            buttonSequence.SubTarget = Target.TILE;
            buttonSequence.SubTargetId = tileTargetId;
        }

        private static bool ParseTargetWithTile(JoystickButtonSequence buttonSequence, List<long> sequence)
        {
            long mainTargetType;
            int mainTargetId;
            int tileTargetId;
            // The tile pair may come first or second of the two target pairs, and entries 4 and 5
            // are the source. Example: [5, 14, 3, 17, 2, 16] gives tile 5 and window 3.
            if (sequence[1] == TILE)
            {
                tileTargetId = (int)sequence[0];
                mainTargetType = sequence[3];
                mainTargetId = (int)sequence[2];
            }
            else if (sequence[3] == TILE)
            {
                tileTargetId = (int)sequence[2];
                mainTargetType = sequence[1];
                mainTargetId = (int)sequence[0];
            }
            else 
            {
                return false;
            }

            // The sub-target is written even if the main target then proves invalid; the false
            // result keeps the callback from running.
            buttonSequence.SubTarget = Target.TILE;
            buttonSequence.SubTargetId = tileTargetId;
            return ParseMainTarget(buttonSequence, mainTargetType, mainTargetId);
        }

        private static void ParseSource(JoystickButtonSequence buttonSequence, List<long> sequence)
        {
            // The source pair is the last two entries: the id, then the type.
            var sourceType = sequence[sequence.Count - 1];
            var sourceId = (int)sequence[sequence.Count - 2];
            switch (sourceType)
            {
                case PREDEFINED_LAYER:
                    buttonSequence.Source = Source.PREDEFINED_LAYER;
                    buttonSequence.SourceId = sourceId;
                    break;
                case CAMERA:
                    buttonSequence.Source = Source.CAMERA;
                    buttonSequence.SourceId = sourceId;
                    break;
                // A temporary layer puts its id in DimensionIdOfTemporaryLayer and leaves SourceId
                // at -1.
                case TEMPORARY_LAYER:
                    buttonSequence.Source = Source.TEMPORARY_LAYER;
                    buttonSequence.DimensionIdOfTemporaryLayer = sourceId;
                    break;
                case MAP:
                    buttonSequence.Source = Source.MAP;
                    buttonSequence.SourceId = sourceId;
                    break;
                case WEBPAGE:
                    buttonSequence.Source = Source.WEBPAGE;
                    buttonSequence.SourceId = sourceId;
                    break;
            }
        }
    }
}
