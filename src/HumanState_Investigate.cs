using UnityEngine;

/// <summary>
/// MonoBehaviour with empty Start and Update; it is not a BaseState.
/// </summary>
public class HumanState_Investigate : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
