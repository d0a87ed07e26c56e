using UnityEngine;

/// <summary>
/// Pickup: the player that touches it gets the key that DoorKey asks for, and the key is removed.
/// </summary>
public class Key : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponentInChildren<PlayerBase>().HasKey = true;
            Destroy(gameObject);
        }
    }
}
