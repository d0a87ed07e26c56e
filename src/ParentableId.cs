using UnityEngine;

/// <summary>
/// Marks a possessable object and keeps the parent to put it back under when it is released.
/// </summary>
public class ParentableId : MonoBehaviour
{
    public Transform parent;

    public void CacheParent()
    {
        parent = transform.parent;
    }
}
