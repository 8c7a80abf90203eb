/*
 * A plain result record filled by the parser and the target store; each id starts at -1 to mean
 * not set, and ToString leaves out an undefined sub-target.
 */
namespace SolneDor.BusinessLogic.Joystick
{
    public class JoystickButtonSequence
    {
        public Source Source;
        public int SourceId = -1;
        public int DimensionIdOfTemporaryLayer = -1; // Set if Source.TemporaryLayer.
        public Target MainTarget;
        public int MainTargetId = -1;
        public Target SubTarget;
        public int SubTargetId = -1;

        public override string ToString() => $"{GetType().Name} {Source} {SourceId} {MainTarget} {MainTargetId} {(SubTarget == Target.UNDEFINED ? "" : $"{SubTarget} {SubTargetId}")}";
    }
}
