/*
 * An item that carries the OnGuard system connection state, set from outside, next to its id, name
 * and type.
 */
using SolneDor.EventInterface;


namespace SolneDor.LenelOnGuard.SEIPlugin
{
    public class OnGuardSystemSeiDevice : SeiItem
    {
        public ConnectionState ConnectionStatus { get; set; }

        public OnGuardSystemSeiDevice(int id, string name, int typeId) : base(id, name, typeId)
        {
        }
    }

}
