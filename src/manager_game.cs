/*
 * Runs the race as a string-keyed state machine. Update calls the current state's method, which
 * does its setup once behind isInit and may arm timerState with gameStateNext. When that timer
 * reaches 0, isInit is cleared and the next state begins. Startup, intro and lineup chain on
 * timers into race. Race moves to finished once the lap count passes statLapMax, and PauseGame
 * swaps in paused while saving what it replaces. CheckPoint, called by the car, sets isLap, and
 * stRace uses it up to reset the lap timer and count laps.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class manager_game : MonoBehaviour
{
    public string gameState;
    /// <summary>
    /// isRace chooses counted laps; otherwise laps are only timed, as in a time trial.
    /// </summary>
    public bool isInit, isInitLast, isRace, isRaceStarted, isLap;
    public float timerState, timerStateLast;
    public string gameStateNext, gameStateLast;

    public float statTimeRace, statTimeLap, statSpeedMax;
    public int statLap, statLapMax, statCheckpoint, statCheckpointMax;

    public GameObject playerCar;
    public GameObject[] cams;
    public int camActive;

    public GameObject carPrefab;

    public manager_menu menuManager;

    void Start ()
    {

    }
    
    void Update ()
    {
        // gameflow
        switch(gameState)
        {
            case "startup": stStartup(); break;
            case "intro": stIntro(); break;
            case "lineup": stLineup(); break;
            case "race": stRace(); break;
            case "paused": stPaused(); break;
            case "finished": stFinished(); break;
        }

        if(timerState > 0f)
        {
            // The timer uses scaled time, so it stands still while paused.
            timerState = Mathf.Clamp(timerState -= Time.deltaTime,0f,9999f);

            // A state whose timerState is 0 never advances by itself, which is how paused and
            // finished stay put.
            if(timerState == 0f)
            {
                isInit = false;
                gameState = gameStateNext;
            }
        }
    }

    public void stStartup()
    {
        if(!isInit)
        {
            playerCar = Instantiate(carPrefab);
            playerCar.name = "car_player";
            
            CarController carPlayer = playerCar.GetComponent<CarController>();
            
            // set camera up
            cams[2].transform.position = carPlayer.cameraMount.transform.position;
            cams[2].transform.rotation = carPlayer.cameraMount.transform.rotation;
            cams[2].transform.parent = carPlayer.cameraMount;
            carPlayer.followCamera = cams[2].GetComponent<Camera>();

            carPlayer.gameManager = this;
            // The car stays locked through intro and lineup until stRace frees it.
            carPlayer.isLocked = true;

            timerState = 0.5f;
            gameStateNext = "intro";

            isInit = true;
        }
    }

    public void stIntro()
    {
        if(!isInit)
        {
            CamSwitch();

            timerState = 1f;
            gameStateNext = "lineup";
            
            menuManager.NewMessage("OFFSHORE",timerState);
            // Setting isFade starts the screen fade in manager_menu.
            menuManager.isFade = true;
            isInit = true;
        }
    }

    public void stLineup()
    {
        if(!isInit)
        {
            CamSwitch();

            timerState = 1f;
            gameStateNext = "race";
            menuManager.NewMessage("READY",timerState);
            isInit = true;
        }
    }

    public void stRace()
    {
        if(!isInit)
        {
            menuManager.NewMessage("GO!",1f);
            // Unlocking the car and setting isRaceStarted also lets manager_menu accept the pause
            // button.
            playerCar.GetComponent<CarController>().isLocked = false;

            isRaceStarted = true;
            isInit = true;
        }

        // timers
        statTimeRace += Time.deltaTime;
        statTimeLap += Time.deltaTime;
        menuManager.VizTimers(statTimeRace,statTimeLap,statLap,statLapMax);

        if(isLap)
        {
            // A lap resets the lap timer in either mode, but only race mode counts laps.
            statTimeLap = 0f;

            if(isRace)
            {
                statLap++;

                if(statLap > statLapMax)
                {
                    gameState = "finished";
                    isInit = false;
                }
            }
            
            isLap = false;
        }
    }

    public void stPaused()
    {
        if(!isInit)
        {
            // Clearing the timer here means any running countdown stays saved in timerStateLast.
            timerState = 0f;
            isInit = true;
        }
    }

    public void stFinished()
    {
        if(!isInit)
        {
            menuManager.NewMessage("FINISHED!",1f);
            timerState = 0f;

            isInit = true;
        }
    }

    public void CamSwitch()
    {
        // The camera index goes up by one with no wrap-around. If camActive starts at 0, intro
        // shows cams[1] and lineup cams[2], the camera attached to the car.
        cams[camActive].SetActive(false);
        camActive++;
        cams[camActive].SetActive(true);
    }

    public void PauseGame(bool isPause)
    {
        if(isPause)
        {
            // Setting timeScale to 0 freezes deltaTime-based timers and physics; the previous
            // state, its timer and whether it was set up are kept so resuming can restore them.
            Time.timeScale = 0f;
            // The saved copies hold only one level, so a second pause call would overwrite them
            // with the paused state.
            gameStateLast = gameState;
            isInitLast = isInit;
            timerStateLast = timerState;
            gameState = "paused";
            isInit = false;

            playerCar.GetComponent<CarController>().isPaused = true;
        }
        else
        {
            Time.timeScale = 1f;
            gameState = gameStateLast;
            isInit = isInitLast;
            timerState = timerStateLast;

            playerCar.GetComponent<CarController>().isPaused = false;
        }
    }

    public void CheckPoint(int id)
    {
        // Since && binds tighter than ||, this accepts the next id in order, or id 0 only once the
        // last checkpoint is reached; other ids are ignored. For example, with statCheckpointMax
        // 3, ids 1, 2, 3 then 0 push the count to 4 and close a lap.
        if (id == statCheckpoint + 1 || statCheckpoint == statCheckpointMax && id == 0)
        {
            statCheckpoint++;
            if (statCheckpoint > statCheckpointMax && id == 0)
            {
                statCheckpoint = 0;

                if (isRace)
                {
                    // The lap number shown is read before stRace increments statLap.
                    if (statLap + 1 < statLapMax) menuManager.NewMessage("LAP " + (statLap + 1), 2f);
                    else menuManager.NewMessage("FINAL LAP", 2f);
                }
                else
                {
                    // In timed mode, statTimeLap still holds the finished lap's time here, because
                    // stRace resets it only on its next run.
                    menuManager.NewMessage("LAP " + menuManager.ConvertTime(statTimeLap), 2f);
                }

                isLap = true;
            }
        }
    }

    public void CheckSpeed(float spd, float spdMax)
    {
        // statSpeedMax adds up the seconds spent within 1 of the threshold rather than storing a
        // top speed.
        if (spd >= spdMax - 1f) statSpeedMax += Time.deltaTime;
        menuManager.VizSpeed(spd, statSpeedMax);
    }
}
