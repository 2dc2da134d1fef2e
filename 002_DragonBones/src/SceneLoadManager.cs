/*
 * Keeps one scene loader alive across scene changes; LoadScene clears the pool, records the target
 * in loadSceneName, then switches to LoadingScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoadManager : MonoBehaviour
{
    public static SceneLoadManager Instance;

    private void Awake()
    {
        // Each Awake overwrites Instance, so the most recent copy wins.
        Instance = this;
        DontDestroyOnLoad(this);
    }

    public string loadSceneName = "";
    private SceneLoadManager()
    {

    }
    public void LoadSceneImmediately(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
    public void LoadScene(string sceneName)
    {
        PoolManager.Instance.ClearAll();
        loadSceneName = sceneName;
        SceneManager.LoadScene("LoadingScene");
    }


}
