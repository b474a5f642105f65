/*
 * Keeps one audio object alive across scene loads. A later copy destroys itself in Awake, while
 * the surviving instance subscribes to sceneLoaded and destroys itself once the scene with build
 * index 1 loads, unsubscribing in OnDestroy.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class audioManager : MonoBehaviour
{
    public static audioManager Instance { get; private set; }
    private int destroyInSceneBuildIndex = 1;

    private void Awake()
    {
        if(Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.buildIndex == destroyInSceneBuildIndex)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        
    }


    void Update()
    {
        
    }
}
