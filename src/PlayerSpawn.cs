/*
 * Scene singleton, set in Awake, that hands out per-player materials and spawn positions by player
 * index. Both lists need an entry for every index in use.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerSpawn : MonoBehaviour
{
    public static PlayerSpawn instance;

    [SerializeField]
    List<Material> materials;
    [SerializeField]
    List<Vector3> positions;

    private void Awake()
    {
        instance = this;
    }

    public Material GetPlayerMaterial(int i)
    {
        return materials[i];
    }

    public Vector3 GetPosition(int i)
    {
        return positions[i];
    }
}
