/*
 * Pickup that, on a Player contact, shows its text object, destroys the door at index numberDoor
 * in its Doors list and removes itself.
 */
using UnityEngine;

public class Key : MonoBehaviour
{
    [SerializeField]
    private Doors doors;
    [SerializeField]
    private int numberDoor;
    [SerializeField]
    private GameObject text;

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Player"))
        {
            text.SetActive(true);
            doors.DestroyDoor(numberDoor);
            Destroy(gameObject);
        }
    }
}
