/*
 * Runs button actions and URL tests. StartPatrol is a write-only callback, taking an installation
 * id and an entity id, that the owner supplies.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
	public interface IButtonHelper
	{
		Action<Guid, long> StartPatrol { set; }
		void DoButtonAction(Button button);
		void TestUrl(string url, string user, string password);
		void DoAction(Guid installationID, long id);
	}
}
