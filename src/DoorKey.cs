/*
 * When a Player-tagged collider enters this trigger and its child PlayerBase has a key, the
 * GoalPoint on this object runs ExecuteChange.
 */
using UnityEngine;

public class DoorKey : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            Debug.Log("Player");
            if (other.GetComponentInChildren<PlayerBase>().HasKey)
            {
                GetComponent<GoalPoint>().ExecuteChange();
            }
        }
    }
}
