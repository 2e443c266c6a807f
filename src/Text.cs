/*
 * Destroys its game object three seconds after its Start runs.
 */
using UnityEngine;

public class Text : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject, 3);
    }
}
