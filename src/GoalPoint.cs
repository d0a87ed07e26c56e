using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the next scene once DoorKey lets the player through.
/// </summary>
public class GoalPoint : MonoBehaviour
{
    [SerializeField]private string SceneName;

    public void ExecuteChange()
    {
        SceneManager.LoadScene(SceneName);
    }
}
