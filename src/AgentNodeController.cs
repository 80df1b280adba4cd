/*
 * Places up to two agent avatars on a backdrop whose object name is BG_ followed by the resolved
 * location. When the count of unlocked agents is above zero and this backdrop matches the
 * location, it waits one frame. It then spawns avatars for the agents of the last two active
 * economy runners, one on each node, each node with its own sorting layer and tint. Leaving this
 * location, or any prestige, releases both avatars to the asset manager.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using Zenject;
using DG.Tweening;
using System;
using UnityEngine.Events;

public class AgentNodeController : MonoBehaviour
{
    [Inject] GameService game;
    [Inject] AvatarAssetManager avatarAssetManager;
    [SerializeField] Transform Node1;
    [SerializeField] string SortingLayer1;
    [SerializeField] Transform Node2;
    [SerializeField] string SortingLayer2;
    [SerializeField] AgentNodeData[] AgentDatas;
    [SerializeField] Color Tint1 = Color.clear;
    [SerializeField] Color Tint2 = Color.clear;
    [SerializeField] BackdropController backdropController;
    OtherAvatarController Agent1;
    OtherAvatarController Agent2;
    int sortingOrder;

    void Start()
    {
        // Pairwise first emits on the second location, and its previous value names the backdrop
        // being left, so only that backdrop clears its avatars.
        Observable.Merge(
            backdropController.ResolvedLocation.Pairwise().Select(rl => rl.Previous).Where(loc => $"BG_{loc}" == this.gameObject.name).Select(_ => true),
            game.Player.PrestigesDone.Select(_ => true)
            ).Subscribe(_ => {
                CleanUp();
            }).AddTo(this);

        game.UnlockedAgents.CombineLatest(backdropController.ResolvedLocation, 
                                         (c, l) => c > 0 && ($"BG_{l}" == this.gameObject.name))
                           .Where(b => b)
                           .DelayFrame(1)
                           .Subscribe(_ =>
        {
            instantiateAgents();
        }).AddTo(this);
    }

    void instantiateAgents()
    {
        var agent1 = getAgentID(0);
        if (!string.IsNullOrEmpty(agent1))
        {
            if (Agent1 != null)
            {
                avatarAssetManager.ReleaseAvatar(Agent1);
            }
            Agent1 = instantiateToNode(agent1, Node1, Tint1, SortingLayer1);
        }

        var agent2 = getAgentID(1);
        if (!string.IsNullOrEmpty(agent2))
        {
            if (Agent2 != null)
            {
                avatarAssetManager.ReleaseAvatar(Agent2);
            }
            Agent2 = instantiateToNode(agent2, Node2, Tint2, SortingLayer2);
        }
    }

    void CleanUp()
    {
        if (Agent1 != null)
        {
            avatarAssetManager.ReleaseAvatar(Agent1);
            Agent1 = null;
        }
        if (Agent2 != null)
        {
            avatarAssetManager.ReleaseAvatar(Agent2);
            Agent2 = null;
        }
    }

    OtherAvatarController instantiateToNode(string id, Transform t, Color c, string layer)
    {
        var agentData = AgentDatas.ToList().Find(ad=>ad.AgentID == id);
        var agentAvatar = NpcParser.NpcToAvatar(avatarAssetManager.Npcs[agentData.AgentID]);
        return avatarAssetManager.GetNpcAvatar(agentAvatar, false, layer, nextSortingOrder(), t, agentData.IntroAnimation, agentData.LoopAnimation, c);
    }

    string getAgentID(int stepsFromLast = 0)
    {
        var unlockedAgents = game.EconomyRunners.Values.Where(er => er.myState.Active.Value).Select(er=>er.myState.Agent?.id);
        // With three active runners, stepsFromLast 0 picks index 2 and 1 picks index 1. With one
        // runner, index -1 yields null, so the second node keeps what it had.
        return unlockedAgents.ElementAtOrDefault(unlockedAgents.Count() - 1 - stepsFromLast);
    }

    int nextSortingOrder()
    {
        // The order rises with each spawn and wraps from 999 back to 0.
        sortingOrder = (sortingOrder + 1) % 1000;
        return sortingOrder;
    }
}

[Serializable]
public class AgentNodeData
{
    public string AgentID;
    public string IntroAnimation;
    public string LoopAnimation;
}
