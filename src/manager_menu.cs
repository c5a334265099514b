/*
 * Drives the HUD and the menus for both the race and non-race scenes. In a race it toggles pause
 * with a debounced button, shows the pause panel once per change, moves an on-screen cursor while
 * paused and clears messages when their time runs out. Outside a race the cursor always moves. A
 * black fader fades out once isFade is set. menu_item reads cur and timerInput to detect hovers
 * and to block repeated presses.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class manager_menu : MonoBehaviour
{
    public bool isInit, isPaused, isRace, isFade;
    public float timerInput, timerInputMax;

    public string msgTxt;
    public float msgLife;

    public GameObject[] menu;
    public Text[] hudMsg, hudTimer, hudSpeed;
    public GameObject menuPause;
    public int menuActive;

    public RectTransform cur;
    public Vector3 curPos;

    public Image fader;
    public float fade;

    public manager_game gameManager;

    void OnEnable ()
    {
        // The system cursor is hidden and locked, and cur, driven by the MX and MY axes, takes its
        // place.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        curPos = new Vector3(0.5f, 0.8f, 0f);
    }

    void Update ()
    {
        if(isRace)
        {
            // input as keycode to pause
            if (timerInput == 0f)
            {
                // The button fires on release and is ignored until manager_game sets
                // isRaceStarted.
                if (Input.GetButtonUp("Pause") && gameManager.isRaceStarted)
                {
                    isPaused = !isPaused;
                    gameManager.PauseGame(isPaused);

                    isInit = false;
                    timerInput = timerInputMax;

                    Cursor.visible = false;
                    Cursor.lockState = CursorLockMode.Locked;

                    curPos = new Vector3(0.5f, 0.8f, 0f);
                }
            }

            if (!isPaused)
            {
                if (!isInit)
                {
                    menuPause.SetActive(false);

                    isInit = true;
                }
            }
            else
            {
                if (!isInit)
                {
                    menuPause.SetActive(true);

                    isInit = true;
                }

                MoveCursor();
            }

            // Message life counts in scaled time, so a message stays up while paused.
            if (msgLife > 0f)
            {
                msgLife -= Time.deltaTime;

                if (msgLife <= 0f)
                {
                    msgTxt = "";
                    hudMsg[0].text = msgTxt;
                }
            }
        }
        else
        {
            MoveCursor();
        }

        if (fader != null)
        {
            // The fade loses 1 per second, so starting from 1 the screen clears in one second. It
            // can end slightly below 0.
            if (fade > 0f && isFade) fade -= 1f * Time.deltaTime;
            fader.color = new Color(0,0,0,fade);
        }

        // Unscaled time keeps the debounce running during pause.
        if(timerInput > 0f) timerInput = Mathf.Clamp(timerInput -= Time.unscaledDeltaTime,0f,999f);
    }

    public void MoveCursor()
    {
        // curPos is a 0 to 1 screen fraction, with vertical movement 1.6 times faster. It maps
        // onto a 1920 by 1080 area centered on 0, so 0.5 and 0.8 land at 0 and 324.
        curPos += new Vector3(Input.GetAxis("MX"), Input.GetAxis("MY") * 1.6f, 0f) * Time.unscaledDeltaTime * 1.6f;
        curPos = new Vector3(Mathf.Clamp01(curPos.x),Mathf.Clamp01(curPos.y),0f);
        cur.anchoredPosition3D = new Vector3(Mathf.Lerp(-960f,960f,curPos.x), Mathf.Lerp(-540f,540f,curPos.y), 0f);
    }
    
    // control buttons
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
        isInit = false;
    }

    // viz
    public void NewMessage(string txt, float tm)
    {
        msgTxt = txt;
        msgLife = tm;
        hudMsg[0].text = msgTxt;
    }

    public void VizTimers(float tmRace, float tmLap, int lap, int lapMax)
    {
        hudTimer[0].text = "TIME: " + ConvertTime(tmRace);
        hudTimer[1].text = "LAP: " + ConvertTime(tmLap);
    }

    public void VizSpeed(float spd, float tm)
    {
        // Speed is multiplied by 2.6 for the MPH figure. The second line shows statSpeedMax as a
        // time.
        hudSpeed[0].text = Mathf.Round(spd * 2.6f) + " MPH";
        hudSpeed[1].text = "MAX: " + ConvertTime(tm);
    }

    public string ConvertTime(float tm)
    {
        // Gives minutes:seconds:hundredths; for example 75.456 gives "01:15:45".
        float min = Mathf.Floor(tm / 60f);
        float sec = Mathf.Floor(tm - min * 60f);
        float hundredths = tm - (min * 60f + sec);

        hundredths = Mathf.Floor(hundredths * 100f);

        string minTx = min.ToString();
        // Each part gets a leading zero below 10, and minutes of 100 or more print in full.
        if (min < 10f) minTx = "0" + min.ToString();

        string secTx = sec.ToString();
        if (sec < 10f) secTx = "0" + sec.ToString();

        string hundredthsTx = hundredths.ToString();
        if (hundredths < 10f) hundredthsTx = "0" + hundredths.ToString();

        return minTx + ":" + secTx + ":" + hundredthsTx;
    }
}
