using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of the scene controllers: goes to another scene.
/// </summary>
public class SceneController : MonoBehaviour
{
    protected void LoadScene(SceneType sceneType)
    {
        SceneManager.LoadScene(sceneType.ToString());
    }
}
