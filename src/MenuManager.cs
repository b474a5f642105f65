/*
 * Drives the pause menu and scene changes. Update polls Escape every frame to toggle
 * Time.timeScale between 0 and 1 along with pauseMenuUI, but only in a scene named "Game" while
 * the player is playable. The public methods load scenes by build index for UI buttons.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    public bool gameScene;
    public bool gamePaused;

    public GameObject pauseMenuUI;
    public GameObject player;

    public playerController playerScript;

    private void Awake()
    {
        // Time.timeScale persists across scene loads, so entering the game scene resets it to 1
        // after a pause or loss left it at 0.
        if (SceneManager.GetActiveScene().name == "Game")
        {
            gameScene = true;
            Time.timeScale = 1;
        }
    }

    private void Start() 
    {
        playerScript = player.GetComponent<playerController>();    
    }

    void PauseMenu()
    {
        // Once playerController clears playable after a win or loss, Escape is ignored, so it
        // cannot unfreeze the lose screen.
        if (playerScript.playable)
        {
            //when pressing "Escape" on keyboard
            if ( Input.GetKeyDown(KeyCode.Escape) && gameScene && !gamePaused)
            {
                Time.timeScale = 0f; //pause game
                pauseMenuUI.SetActive(true);
                gamePaused = true;
            }
            else if (Input.GetKeyDown(KeyCode.Escape) && gameScene && gamePaused)
            {
                pauseMenuUI.SetActive(false);
                Time.timeScale = 1f; //play game
                gamePaused = false;
            }
        }
       
    }

    // Update is called once per frame
    void Update()
    {
        PauseMenu();
    }

    public void UnPause()
    {
        pauseMenuUI.SetActive(false);
        Time.timeScale = 1f; //play game
        gamePaused = false;
    }

    public void LoadGameScene()
    {
        SceneManager.LoadScene(1);

    }

    public void LoadCreditScene()
    {
        SceneManager.LoadScene(2);

    }

    public void LoadTitleScene()
    {
        SceneManager.LoadScene(0);

    }

     public void LoadInstructScene()
    {
        SceneManager.LoadScene(3);

    }

    public void Quit()
    {
        Application.Quit();
    }



    public void Restart()
    {
        Time.timeScale = 1f; //play game
        SceneManager.LoadScene(1);
    }


}
