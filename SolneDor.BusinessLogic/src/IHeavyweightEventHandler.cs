/*
 * Single callback for receiving a heavyweight event; IEntityAgent extends this interface.
 */
namespace SolneDor.BusinessLogic
{
	public interface IHeavyweightEventHandler
	{
		void OnHeavyweightEventReceived(HeavyweightEvent evt);
	}
}
