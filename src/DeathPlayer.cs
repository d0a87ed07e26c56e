/*
 * Start and Update have empty bodies, so this component adds no behaviour.
 */
using UnityEngine;

public class DeathPlayer : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }
}
