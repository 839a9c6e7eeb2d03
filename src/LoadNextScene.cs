/*
 * Loads the scene named by NextScene as soon as this component starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class LoadNextScene : MonoBehaviour
{
    public string NextScene;
    void Start()
    {
        SceneManager.LoadScene(NextScene);
    }
}
