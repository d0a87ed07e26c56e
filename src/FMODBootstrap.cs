using UnityEngine;

/// <summary>
/// Makes sure one persistent FMODManager exists, trying the inspector prefab first and then
/// Resources/FMODManager.
/// </summary>
public class FMODBootstrap : MonoBehaviour
{

  [SerializeField]
  private GameObject fmodManagerPrefab;
  private void Awake()
  {
    // An existing manager wins, so placing this in several scenes never creates a second instance.
    if (FMODManager.Instance != null)
    { 
      return;
    }
    // fallback (si no te fías del inspector)
    if (fmodManagerPrefab != null)
    {
      // DontDestroyOnLoad is needed on the spawned root so the music survives scene loads.
      DontDestroyOnLoad(Instantiate(fmodManagerPrefab));
    }
    else
    {
      // Carga el prefab desde Resources/FMODManager.prefab
      GameObject prefab = Resources.Load<GameObject>("FMODManager");
      // When neither source yields a prefab, nothing is created and no warning is logged.
      if (prefab != null)
      {
        GameObject go = Instantiate(prefab);
        DontDestroyOnLoad(go);
      }
    }

  }
}
