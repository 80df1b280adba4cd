using UnityEngine;
using Zenject;

/// <summary>
/// Makes live copies of prefabs through the container, so that their components are injected.
/// </summary>
public class GameInstantiator
{
    [Inject]
    private DiContainer container;

    public GameObject Instantiate(GameObject prefab)
    {
        return container.InstantiatePrefab(prefab);
    }

    public GameObject Instantiate(string resourcePath)
    {
        return container.InstantiatePrefabResource(resourcePath);
    }
}
