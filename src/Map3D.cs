/*
 * Shows the intact circus up to and including the TIEASSAULT deadline day and the burnt one after
 * it, once the game has initialized.
 */
using UnityEngine;
using System.Collections;

public class Map3D : MonoBehaviour
{
    [SerializeField] private GameObject CircusNormal;
    [SerializeField] private GameObject CircusBurnt;

    private IEnumerator Start()
    {
        yield return new WaitUntil(() => GameManager.GameInitialized);


        CircusNormal.SetActive(GameManager.State.Day <= AssaultDatabase.Instance["TIEASSAULT"].Deadline);
        CircusBurnt.SetActive(GameManager.State.Day > AssaultDatabase.Instance["TIEASSAULT"].Deadline);
    }
}
