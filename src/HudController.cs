/*
 * Toggles pause with Escape through manager_game and shows or hides the first pause panel. Its
 * buttons start a race, quit to the first scene or resume. timerInput blocks repeat toggles for
 * timerInputMax seconds, and it counts in unscaled time because pausing sets timeScale to 0.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class HudController : MonoBehaviour
{
    public bool isInit;
    public bool isPaused;
    public float timerInput, timerInputMax;
    public GameObject[] hudScreen;
    public GameObject[] menuPause;
    public int menuActive;

    public manager_game gameManager;

    void Start ()
    {

    }
    
    void Update ()
    {
        // input as keycode to pause
        if (timerInput == 0f)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                // Holding Escape would toggle on every frame, and the timerInput delay below is
                // what prevents that.
                isPaused = !isPaused;
                gameManager.PauseGame(isPaused);

                // Clearing isInit makes the block below set the panel's visibility once for the
                // new state.
                isInit = false;
                timerInput = timerInputMax;
            }
        }

        if (!isPaused)
        {
            if (!isInit)
            {
                menuPause[0].SetActive(false);

                isInit = true;
            }
        }
        else
        {
            if (!isInit)
            {
                menuPause[0].SetActive(true);

                isInit = true;
            }
        }

        if(timerInput > 0f) timerInput = Mathf.Clamp(timerInput -= Time.unscaledDeltaTime,0f,999f);
    }

    public void RaceStart()
    {
        SceneManager.LoadScene(1);
    }

    public void RaceQuit()
    {
        gameManager.PauseGame(false);
        SceneManager.LoadScene(0);
    }

    public void RaceResume()
    {
        gameManager.PauseGame(false);

        isPaused = false;
        // The next Update then hides the pause panel.
        isInit = false;
    }
}
