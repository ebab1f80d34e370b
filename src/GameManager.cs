/*
 * Keeps one run's state on a single scene instance. Awake loads coins, best score and the current
 * car's and character's levels and progress from PlayerPrefs, under keys suffixed by their type
 * index, and StartGame opens input. Each tap in Update drops one block above the current bar and
 * closes input until AddScore (the car crossed) moves to the next bar, or until a miss is resolved
 * by retrying the tutorial, paying coins, a finished rewarded video, or skipping. Skipping ends
 * the run, which writes the best score and level progress back to PlayerPrefs. Static members
 * reach the instance set in Awake, so they need an Awake to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Runs one run of the game: the title, block drops on the bars in order, score and multiplier,
/// coins, the continue offer after a miss, and the run's end with its saved progress. Static
/// members work on the one instance.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// World units above the bar's position at which each block is spawned.
    /// </summary>
    private const float DROPHEIGHT = 2f;
    /// <summary>
    /// Every third perfect counted by IncrementBridgeScorePerfect raises the multiplier by one, up
    /// to MAXMULTIPLIER.
    /// </summary>
    private const int PERFECTSPERSTEP = 3;
    private const int MAXMULTIPLIER = 5;

    /// <summary>
    /// Price taken by PayCoinToContinue; being static, its value is not reset when Restart reloads
    /// the scene.
    /// </summary>
    public static int CurrentContinuePayCoin = 50;
    /// <summary>
    /// Set in Awake; the static members dereference it, so calling them before any Awake throws a
    /// NullReferenceException.
    /// </summary>
    private static GameManager instance;

    public CanvasController canvas;
    public CameraController mainCamera;
    public CarClass currentCar;
    public CharacterClass currentCharacter;
    public List<GameObject> carPrefabs;
    public List<GameObject> characterPrefabs;
    public GameObject bridgePrefab;
    // Basic, silver and gold, indexed by CarLevel.
    public List<Material> bridgeMaterials;
    public List<GameObject> bars;
    public float wallThickness;
    public AudioClip perfectSFX;

    private AudioSource audioSource;
    private int coinCollected;
    private int bestScore;
    private int score;
    /// <summary>
    /// AddScore raises it by one per cleared block, and DropBridge, GetBarRotation and
    /// FocusCameraOnMe index bars with it, so bars needs an entry for every level reached.
    /// </summary>
    private int level;
    /// <summary>
    /// Counts blocks dropped this run, missed ones included; each block gets the value before the
    /// increment, so the first gets 0.
    /// </summary>
    private int bridgeIndex;
    private int perfectCount;
    private int scoreMultiplier = 1;
    private bool tutorialMode;
    /// <summary>
    /// Gate for Update: opened by StartGame, AddScore and ResumeAfterMiss, closed when a block
    /// drops or the continue UI shows, so further taps do nothing until then.
    /// </summary>
    private bool canDropBridge;
    /// <summary>
    /// Kept so ResumeAfterMiss can remove the block that missed.
    /// </summary>
    private GameObject missedBridge;

    #region Setups
    void Awake()
    {
        instance = this;
        // The canvas reads the coins in its own Awake, so it is handed this first.
        canvas.SetGameManagerInstance(this);
        audioSource = GetComponent<AudioSource>();

        // Missing keys read as 0, so a first launch starts with no coins, best score 0, the basic
        // edition and no crown.
        coinCollected = PlayerPrefs.GetInt("Coin");
        bestScore = PlayerPrefs.GetInt("BestScore");
        currentCar.carLevel = (CarClass.CarLevel)PlayerPrefs.GetInt(CarKey("CarLevel"));
        // Never saved, the selected edition falls back to the owned edition just read.
        currentCar.selectedCarLevel = (CarClass.CarLevel)PlayerPrefs.GetInt(CarKey("CarSelectedLevel"), (int)currentCar.carLevel);
        currentCar.carScoreProgress = PlayerPrefs.GetInt(CarKey("CarProgress"));
        currentCharacter.crownLevel = (CharacterClass.CrownLevel)PlayerPrefs.GetInt(CharacterKey("CrownLevel"));
        currentCharacter.charScoreProgress = PlayerPrefs.GetInt(CharacterKey("CrownProgress"));
    }

    void Start()
    {
        // Only the first load of a launch plays the entrance with delays.
        if (FlowSingleton.flowInstance.GetPlayOpeningScene())
        {
            canvas.DisplayMainTitle(0.5f);
            canvas.DisplayCarButton(0.9f);
            FlowSingleton.flowInstance.SkipOpeningScene();
        }
        else
        {
            canvas.DisplayMainTitle(0f);
            canvas.DisplayCarButton(0f);
        }
        canvas.UpdateCoinLabel();
    }

    string CarKey(string key)
    {
        // Example: carType carPickup (1) and key "CarLevel" give "CarLevel1", so each car type
        // keeps its own level, selection and progress.
        return key + (int)currentCar.carType;
    }

    string CharacterKey(string key)
    {
        return key + (int)currentCharacter.charType;
    }

    public void StartGame()
    {
        canvas.HideMainMenu();
        canvas.ShowScore();
        canvas.ShowMultiplierScore(0.2f);
        canvas.ShowCoin();
        FlowSingleton.flowInstance.NumberOfGamePlayed++;
        // The very first game ever is the tutorial.
        tutorialMode = !PlayerPrefs.HasKey("TutorialDone");
        canDropBridge = true;
    }

    public void Restart()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    #endregion

    #region Bridge
    void Update()
    {
        // A left click or touch while the gate is open drops a block at that screen position.
        if (canDropBridge && Input.GetMouseButtonDown(0))
        {
            DropBridge(Input.mousePosition);
        }
    }

    float GetBarRotation(int barLevel)
    {
        return bars[barLevel].transform.rotation.eulerAngles.y;
    }

    /// <summary>
    /// The tap's ray along the camera's forward meets the bar's height; the block drops above the
    /// bar at that point along the bar's width axis.
    /// </summary>
    void DropBridge(Vector3 tapPosition)
    {
        GameObject barParent = bars[level];
        GameObject bar = barParent.transform.Find("Bar").gameObject;
        Vector3 rayStart = Camera.main.ScreenToWorldPoint(tapPosition);
        Vector3 forward = Camera.main.transform.forward;
        // Solves rayStart + forward * t for the bar's height: t = (barY - startY) / forward.y.
        // Example: start y 10, bar y 0, forward.y -0.5 give t 20, the point 20 units along
        // forward.
        Vector3 hit = rayStart + forward * ((bar.transform.position.y - rayStart.y) / forward.y);

        Vector3 dropPosition = bar.transform.position + Vector3.up * DROPHEIGHT;
        float barRotation = GetBarRotation(level);
        // A bar turned 0 or 180 degrees runs along x, any other angle along z; only the axis along
        // the bar takes the tap, the other keeps the bar's position.
        if (barRotation == 0 || barRotation == 180)
        {
            dropPosition.x = hit.x;
        }
        else
        {
            dropPosition.z = hit.z;
        }

        GameObject bridge = Instantiate(bridgePrefab);
        bridge.transform.position = dropPosition;
        BridgeController bridgeController = bridge.GetComponent<BridgeController>();
        bridgeController.SetGameInstance(this);
        bridgeController.SetBarInstance(bar);
        bridgeController.SetBarParentInstance(barParent);
        // The block's material follows the selected edition, not the owned one, indexing
        // bridgeMaterials with 0, 1 or 2.
        bridgeController.SetBridgeMaterial(bridgeMaterials[(int)currentCar.selectedCarLevel]);
        bridgeController.BridgeIndex = bridgeIndex++;
        bridgeController.tutorialModeOn = tutorialMode;
        // The gate closes and the check runs only after every setter above, so the block already
        // knows its game, bar, parent and index.
        canDropBridge = false;
        bridgeController.CheckIfBridgeFallOutsideBar();
    }

    // The car crossed a block: the level is cleared and the next bar becomes current.
    public void AddScore()
    {
        canvas.NudgeScore(scoreMultiplier);
        if (tutorialMode)
        {
            tutorialMode = false;
            PlayerPrefs.SetInt("TutorialDone", 1);
        }
        // Both rotations are read after the increment, so the camera moves from bar level - 1 to
        // bar level.
        level++;
        mainCamera.MoveCameraForNextLevel(GetBarRotation(level - 1), GetBarRotation(level), wallThickness);
        canDropBridge = true;
    }

    public static void AddScoreWithScore(int levelScore)
    {
        // Adds the level's points to the run total and writes the total straight into the score
        // text.
        instance.score += levelScore;
        instance.canvas.ScoreTMP.text = instance.score.ToString();
    }

    public void IncrementBridgeScorePerfect()
    {
        // Example: the third perfect at multiplier 2 resets the count to 0 and sets the multiplier
        // to 3, and progress then reads 0/3; at 5 the count still wraps but the multiplier stays.
        perfectCount++;
        if (perfectCount == PERFECTSPERSTEP)
        {
            perfectCount = 0;
            if (scoreMultiplier < MAXMULTIPLIER)
            {
                scoreMultiplier++;
            }
            canvas.SetScoreMultiplier(scoreMultiplier, MAXMULTIPLIER);
        }
        canvas.SetScoreMultiplierProgress((float)perfectCount / PERFECTSPERSTEP);
    }

    public void PlayPerfectSFX()
    {
        audioSource.PlayOneShot(perfectSFX);
    }

    public void ShakeCamera()
    {
        // Moves 0.15 on x and z over 0.05 s; four yoyo loops bring it back to where it began, and
        // the blendable move adds to other moves such as FocusCameraOnMe.
        mainCamera.transform.DOBlendableMoveBy(new Vector3(0.15f, 0, 0.15f), 0.05f).SetLoops(4, LoopType.Yoyo);
    }

    public void FocusCameraOnMe(Vector3 position)
    {
        // Horizontal offset from the current bar to the point; two yoyo loops go there and back,
        // 0.6 s in all.
        Vector3 offset = position - bars[level].transform.position;
        offset.y = 0;
        mainCamera.transform.DOBlendableMoveBy(offset, 0.3f).SetLoops(2, LoopType.Yoyo);
    }

    public void SetActiveMainCamera(bool active)
    {
        mainCamera.gameObject.SetActive(active);
    }

    public int GetCurrentLevel()
    {
        return level;
    }

    public static Vector3 GetScoreMultiplierHUDPosition()
    {
        return instance.canvas.GetScoreMultiplierHUD();
    }
    #endregion

    #region Coin
    public int GetCoinCollected()
    {
        return coinCollected;
    }

    void SaveCoin(int coins)
    {
        // The field and the stored pref move together on every change.
        coinCollected = coins;
        PlayerPrefs.SetInt("Coin", coins);
    }

    // One real coin; the label's counter is set to the total, which NudgeCoinHUD(true) then shows.
    public static void AddCoin()
    {
        instance.SaveCoin(instance.coinCollected + 1);
        instance.canvas.SetLabelCoinForAnimationTo(instance.coinCollected);
    }

    // The label catches up coin by coin as each flying coin calls NudgeCoinHUD(false).
    public void IncrementCoinWithoutUpdatingLabelBy(int coins)
    {
        SaveCoin(coinCollected + coins);
    }

    public void ReduceCoinBy(int coins)
    {
        SaveCoin(coinCollected - coins);
        // The label's target is set before the label itself, so it shows the new balance at once
        // instead of counting.
        canvas.SetLabelCoinForAnimationTo(coinCollected);
        canvas.UpdateCoinLabel();
    }
    #endregion

    #region Gameover
    public static void SetGameOver(GameObject bridge)
    {
        // Closing the gate first keeps taps from dropping another block behind the continue UI.
        instance.canDropBridge = false;
        instance.missedBridge = bridge;
        if (instance.tutorialMode)
        {
            instance.canvas.DisplayContinueUIForTutorial();
        }
        else
        {
            instance.canvas.DisplayContinueUI();
        }
    }

    public void RetryTutorial()
    {
        canvas.HideContinueUIForTutorial();
        ResumeAfterMiss();
    }

    public void PayCoinToContinue()
    {
        ReduceCoinBy(CurrentContinuePayCoin);
        canvas.HideContinue();
        ResumeAfterMiss();
    }

    public void WatchAdsToContinue()
    {
        // The run resumes only through the finished-video callback; a skipped or failed video
        // leaves the continue UI up.
        ShowRewardedVideo(() =>
        {
            canvas.HideContinue();
            ResumeAfterMiss();
        });
    }

    // The reward is given only when the video was watched to the end.
    void ShowRewardedVideo(System.Action onFinished)
    {
        Advertisement.Show("rewardedVideo", new ShowOptions
        {
            resultCallback = result =>
            {
                if (result == ShowResult.Finished)
                {
                    onFinished();
                }
            }
        });
    }

    public void SkipContinue()
    {
        canvas.HideContinue();
        EndRun();
    }

    void ResumeAfterMiss()
    {
        // The warning sign goes through the block before the block is destroyed; level and score
        // are unchanged, so the retry is on the same bar.
        missedBridge.GetComponent<BridgeController>().DestroyWarningSign();
        Destroy(missedBridge);
        canDropBridge = true;
    }

    void EndRun()
    {
        // The banner is handed the live car, character and score before SaveProgress writes, and
        // it shows after; the live objects keep their old levels.
        canvas.DisplayRealGameOver();
        canvas.HideScoreHUD();
        canvas.ActivateSmallScoreHUD(score, Mathf.Max(score, bestScore));
        canvas.SetCharacterAndCarToBanner(currentCharacter, currentCar, score);
        SaveProgress();
        canvas.ShowBanner();
    }

    // The banners read the live car and character, so only the saved values move on.
    void SaveProgress()
    {
        // Example: best 40 and score 55 store 55, while the bestScore field keeps 40, which
        // IsBestScore compares against.
        PlayerPrefs.SetInt("BestScore", Mathf.Max(score, bestScore));
        if (SaveLevelProgress(CarKey("CarLevel"), CarKey("CarProgress"), (int)currentCar.carLevel, (int)CarClass.CarLevel.carGold, currentCar.carScoreProgress, currentCar.nextCarLevelRequirement))
        {
            // A newly reached car edition becomes the selected one: owned level + 1, matching the
            // level just saved.
            PlayerPrefs.SetInt(CarKey("CarSelectedLevel"), (int)currentCar.carLevel + 1);
        }
        SaveLevelProgress(CharacterKey("CrownLevel"), CharacterKey("CrownProgress"), (int)currentCharacter.crownLevel, (int)CharacterClass.CrownLevel.crownGold, currentCharacter.charScoreProgress, currentCharacter.nextCrownRequirement);
    }

    // At the requirement the next level is reached and the progress starts again; the top level stays.
    bool SaveLevelProgress(string levelKey, string progressKey, int level, int topLevel, int progress, int requirement)
    {
        // Example: progress 80, score 30, requirement 100 give 110, so the level rises and
        // progress restarts at 0, dropping the 10 over; at the top level progress keeps growing.
        progress += score;
        bool reached = level != topLevel && progress >= requirement;
        if (reached)
        {
            level++;
            progress = 0;
        }
        PlayerPrefs.SetInt(levelKey, level);
        PlayerPrefs.SetInt(progressKey, progress);
        return reached;
    }

    // This run beat the best score that held when it began.
    public bool IsBestScore()
    {
        return score > bestScore;
    }
    #endregion

    #region Banners
    public int GetNumberOfGamesPlayed()
    {
        return FlowSingleton.flowInstance.NumberOfGamePlayed;
    }

    public bool IsAdvertisementReady()
    {
        return Advertisement.IsReady();
    }

    public void CheckShouldShowInterstitialAds()
    {
        FlowSingleton flow = FlowSingleton.flowInstance;
        // Once the skip count reaches the interval, the next call with an ad ready shows one and
        // resets the count; otherwise the count rises, also when the interval was reached but no
        // ad was ready.
        if (flow.numberOfGameOverSceneSkipped >= flow.intervalOfShowingGameOverScene && Advertisement.IsReady())
        {
            Advertisement.Show();
            flow.numberOfGameOverSceneSkipped = 0;
        }
        else
        {
            flow.numberOfGameOverSceneSkipped++;
        }
    }

    // The earn-coins banner's button.
    public void WatchVideoForCoins()
    {
        ShowRewardedVideo(() =>
        {
            canvas.HideBannerVideoForCoins();
            // A finished video gives a fixed 30 coins.
            canvas.GiveCoins(30);
            canvas.ShowBannerEarnedCoins();
        });
    }
    #endregion

    #region Unlocks
    // The first car and the first character are owned from the start.
    List<GameObject> GetLockedPrefabs()
    {
        List<GameObject> locked = new List<GameObject>();
        // Starting at 1 skips index 0; a prefab stays locked until a pref named "Unlocked" plus
        // its name exists.
        for (int i = 1; i < carPrefabs.Count; i++)
        {
            if (!PlayerPrefs.HasKey("Unlocked" + carPrefabs[i].name)) locked.Add(carPrefabs[i]);
        }
        for (int i = 1; i < characterPrefabs.Count; i++)
        {
            if (!PlayerPrefs.HasKey("Unlocked" + characterPrefabs[i].name)) locked.Add(characterPrefabs[i]);
        }
        return locked;
    }

    public int GetNumberOfUnlockedAvailable()
    {
        return GetLockedPrefabs().Count;
    }

    public GameObject GetRandomiseCarOrCharacter()
    {
        List<GameObject> locked = GetLockedPrefabs();
        // The int overload of Random.Range excludes its maximum, so each locked prefab can be
        // picked; with none locked, locked[0] throws, so this needs GetNumberOfUnlockedAvailable
        // above zero.
        GameObject unlocked = locked[Random.Range(0, locked.Count)];
        // The unlock is saved before the clone is made and returned.
        PlayerPrefs.SetInt("Unlocked" + unlocked.name, 1);
        return Instantiate(unlocked);
    }

    // A clone of the current car at the edition just reached.
    public GameObject GetCloneCar()
    {
        // carPrefabs is indexed by CarType, so its order has to match that enum.
        GameObject clone = Instantiate(carPrefabs[(int)currentCar.carType]);
        CarClass car = clone.GetComponent<CarClass>();
        // Enum arithmetic: basic gives silver and silver gives gold; the clone also shows that
        // edition as selected.
        car.carLevel = currentCar.carLevel + 1;
        car.selectedCarLevel = car.carLevel;
        return clone;
    }

    // A clone of the current character with the crown just reached.
    public GameObject GetCloneCharacter()
    {
        GameObject clone = Instantiate(characterPrefabs[(int)currentCharacter.charType]);
        // characterPrefabs is indexed by CharacterType; noCrown gives crownBronze, and so on up.
        clone.GetComponent<CharacterClass>().crownLevel = currentCharacter.crownLevel + 1;
        return clone;
    }

    public int GetSelectedCar()
    {
        return (int)currentCar.carType;
    }

    public int GetSelectedMaterial()
    {
        return (int)currentCar.selectedCarLevel;
    }
    #endregion
}
