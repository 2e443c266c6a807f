/*
 * Scene-wide singleton, set in Awake, that exposes the main camera and the player list each
 * PlayerController joins in Start. CheckGameOver reloads the current scene once no player is
 * active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MySceneManager : MonoBehaviour
{
    public static MySceneManager instance;
    public Camera mainCamera;
    public List<PlayerController> players;
    private void Awake()
    {
        instance = this;
    }

    public void CheckGameOver()
    {
        foreach(var player in players)
        {
            if(player.gameObject.active)
            {
                return;
            }
        }
        // Reached only when no listed player is active, which includes an empty list.
        SceneManager.LoadScene(gameObject.scene.buildIndex);
    }
}
