/*
 * Remembers the main target and tile sub-target of the last consumed sequence, so a later
 * source-only sequence can reuse them.
 */
namespace SolneDor.BusinessLogic.Joystick
{
    internal class TargetStore
    {
        private int _mainTargetId = -1;
        private int _subTargetId = -1;
        private Target _mainTarget;
        private Target _subTarget;

        internal void SaveFromSequence(JoystickButtonSequence sequence)
        {
            _mainTarget = sequence.MainTarget;
            _mainTargetId = sequence.MainTargetId;
            _subTarget = sequence.SubTarget;
            _subTargetId = sequence.SubTargetId;
        }

        internal bool LoadToSequence(JoystickButtonSequence sequence)
        {
            // Nothing can be loaded before the first save, because the id starts at -1.
            if (_mainTarget == Target.UNDEFINED || _mainTargetId < 0)
                return false;            

            sequence.MainTarget = _mainTarget;
            sequence.MainTargetId = _mainTargetId;
            // A stored tile is copied only when the source is not a predefined layer, a temporary
            // layer or undefined; otherwise the sequence keeps the sub-target it already had.
            if (ShouldSetSubTarget(sequence))
            {
                sequence.SubTarget = _subTarget;
                sequence.SubTargetId = _subTargetId;
            }

            return true;
        }

        private bool ShouldSetSubTarget(JoystickButtonSequence sequence)
        {
            return IsStoredValueValid() && IsSourceValidForSubtarget(sequence.Source);
        }

        private bool IsStoredValueValid()
        {
            return _subTarget != Target.UNDEFINED;
        }

        private static bool IsSourceValidForSubtarget(Source source)
        {
            return source != Source.PREDEFINED_LAYER && source != Source.TEMPORARY_LAYER && source != Source.UNDEFINED;
        }
    }
}
