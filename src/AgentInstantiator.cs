/*
 * Rebuilds one agent object under each child of this object whenever the player's location stream
 * emits. The objects spawned last time are destroyed first, then a prefab copy is parented under
 * each child and initialised with a slot number.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using UniRx;
using System;
using System.Linq;

public class AgentInstantiator : MonoBehaviour
{
	[Inject] GameInstantiator instantiator;
	[Inject] PlayerData player;
	public GameObject AgentParentPrefab;
    List<GameObject> current = new List<GameObject>();

	[Inject]
	void Init () {
        player.Location.Subscribe(l=>
        {
            ClearPreviousObjects();
            InitializeSlots();
        }).AddTo(this);

	}

    void InitializeSlots()
    {
        var gos = gameObject.Children().ToArray();
        for(int i = 0; i < gos.Count(); i++)
        {
            // Slots are one-based, so the third child (index 2) gets slot 3 and the name suffix
            // _Slot_3.
            var slot = i + 1;
			var g = instantiator.Instantiate(AgentParentPrefab);
			g.transform.SetParent(gos[i].transform, false);
			g.GetComponent<SlotSpecificManager>().Init(slot);
            g.name = AgentParentPrefab.name + "_Slot_" + slot.ToString();
            current.Add(g);
        }
    }

    void ClearPreviousObjects()
    {
        for (int i = 0; i < current.Count; i++)
        {
            current[i].DestroyAndNotify();
        }
        // Emptying the list stops the next rebuild from destroying these objects a second time.
        current.Clear();
    }
}
