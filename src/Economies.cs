/*
 * Loads agent economies, agents, milestones and coin upgrades once, during injection, and exposes
 * them as public fields for other services.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using TinyLife;
using UnityEngine;
using Zenject;

public class Economies
{
	public const int SlotAmount = 8;

	[Inject] private UpgradeParser upgradeParser;
	[Inject] private MilestoneParser milestoneParser;
	public Dictionary<int, CycledMilestone> Milestones;
	public List<AgentEconomy> AgentEconomies;
	public List<Agent> Agents;

	public CycledUpgrade CoinUpgrades;

	[Inject]
	private void Init()
	{
		AgentEconomies = AgentEconomyParser.parseEconomies();
		Agents = AgentEconomyParser.parseAgents();
		// Zenject sets the injected parser fields before calling this method.
		Milestones = milestoneParser.parseMilestones();
		CoinUpgrades = upgradeParser.parseCoinUpgrades();
	}
}
