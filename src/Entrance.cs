/*
 * Trigger that moves the party to the next room. On a Player contact it queues each player's move
 * to this entrance's matching spawn point, activates the next room, deactivates the current one
 * and heals every player.
 */
using System.Collections.Generic;
using UnityEngine;

public class Entrance : MonoBehaviour
{
    [SerializeField]
    private Room actualRoom;
    [SerializeField]
    private Room nextRoom;
    [SerializeField]
    private List<Transform> playerPostions;

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Player"))
        {
            TranslatePlayer();
            nextRoom.ActivateRoom();
            actualRoom.DeactivateRoom();

            for(int i = 0; i < MySceneManager.instance.players.Count; i++)
            {
                MySceneManager.instance.players[i].GetComponent<PlayerHealth>().Heal();
            }
        }
    }

    void TranslatePlayer()
    {
        for (int i = 0; i < MySceneManager.instance.players.Count; i++)
        {
            // Player i goes to playerPostions[i], so the list needs an entry per registered
            // player. The jump happens in that player's next Update.
            MySceneManager.instance.players[i].PlayerTranslate(playerPostions[i].position);
        }
    }
}
