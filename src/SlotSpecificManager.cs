/*
 * Base for per-slot views: Init(id) takes that slot's runner, state and economy from gameService
 * and then calls bindSubscriptions, so subclasses can use these fields there.
 */
using Big;
using Zenject;
using UniRx;
using UnityEngine;

public abstract class SlotSpecificManager : MonoBehaviour
{
	[Inject] protected GameService gameService;
	protected SlotState myState;
	protected AgentEconomy economy;
	protected SlotEconomyRunner economyRunner;

	public void Init(int id)
	{
		economyRunner = gameService.EconomyRunners[id];
		myState = economyRunner.myState;
		economy = economyRunner.Economy;

		bindSubscriptions();
	}

	protected abstract void bindSubscriptions();
}
