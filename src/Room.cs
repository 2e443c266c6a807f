/*
 * Tracks one room's contents and completion. Start counts and hides the Enemy-tagged elements.
 * ActivateRoom shows every element while the room is unfinished and tweens the camera to the
 * room's view, and DeactivateRoom hides them again and moves enemies back to their recorded
 * positions. Each enemy death calls UpdateEnemies, and when the enemy and puzzle counts both reach
 * zero the room is marked complete and its reward appears. A completed room's elements are no
 * longer shown or reset.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Room : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> roomElements;
    [SerializeField]
    private GameObject reward;
    [SerializeField]
    private Vector3 cameraPosition;
    [SerializeField]
    private float cameraSize;

    private bool roomComplete = false;
    [SerializeField]
    private int numberOfEnemies;
    [SerializeField]
    private int numberOfPuzzels;

    public List<Vector3> originalEnemiesPosition;


    void Start()
    {
        foreach(var element in roomElements)
        {
            if(element.CompareTag("Enemy"))
            {
                numberOfEnemies++;

                element.SetActive(false);
            }
        }
    }

    public void ActivateRoom()
    {
        if (!roomComplete)
        {
            foreach (var element in roomElements)
            {
                element.SetActive(true);
            }
        }
        MySceneManager.instance.mainCamera.transform.DOMove(cameraPosition, 0.5f);
        MySceneManager.instance.mainCamera.DOOrthoSize(cameraSize, 0.5f);
    }

    public void DeactivateRoom()
    {
        int index = 0;
        if(!roomComplete)
        {
            foreach (var element in roomElements)
            {
                if(element.CompareTag("Enemy"))
                {
                    // Positions are matched to Enemy-tagged elements by their order in
                    // roomElements.
                    element.transform.position = originalEnemiesPosition[index];
                    index++;
                }
                element.SetActive(false);
            }
            // Setting the count to the number of enemies walked through restores a full wave, for
            // example back to 3 after two of three were killed.
            numberOfEnemies = index;
        }
    }

    public void UpdateEnemies()
    {
        numberOfEnemies--;

        if(numberOfEnemies == 0 && numberOfPuzzels == 0)
        {
            roomComplete = true;
            ActivateReward();
        }
    }

    void UpdateReward()
    {
        numberOfPuzzels--;

        if (numberOfEnemies == 0 && numberOfPuzzels == 0)
        {
            roomComplete = true;
            ActivateReward();
        }
    }

    void ActivateReward()
    {
        Debug.Log("Win");
        reward.SetActive(true);
    }
}
