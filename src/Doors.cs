/*
 * Holds door objects so that a Key can destroy one by its list index.
 */
using System.Collections.Generic;
using UnityEngine;

public class Doors : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> doors;

    public void DestroyDoor(int i)
    {
        Destroy(doors[i]);
    }
}
