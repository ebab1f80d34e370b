/*
 * Picks and animates the banners shown at the end of a run. ManageBanners first starts the car and
 * character progress bars through BannerProgressController. If neither bar reaches its next level,
 * it then picks reward banners from the coin count, ad readiness and a Coin Frenzy cooldown kept
 * in PlayerPrefs. Show places each banner in one of three stacked tiers, scales it in from zero
 * height and records it in bannerList, where later hide and swap calls look for it. Once
 * SetCoinFrenzyStarted is called, Update runs the frenzy countdown; when it ends, the frenzy
 * banner is swapped for an earned-coins banner and a new cooldown is written.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class BannerController : MonoBehaviour 
{	
	public GameObject bannerCharacterProgress;
	public GameObject bannerCarProgress;
	public GameObject bannerCoinFrenzy;
	public GameObject bannerCoinFrenzyButton;
	public GameObject bannerCoinFrenzyImage;
	public GameObject bannerEarnCoins;
	public GameObject bannerUnlockChest;
	public GameObject bannerCoinFrenzyTimer;
	public GameObject bannerCoinsToGo;
	public GameObject bannerEarnedCoins;
	public Text bannerCoinsToGoText;
	public Text bannerEarnedCoinsText;
	public Text bannerCoinFrenzyText;
	public Text bannerCoinFrenzyTimerText;
	public Button coinFrenzyButton;
	/// <summary>
	/// Seconds left in the running Coin Frenzy: set to a random whole number by
	/// UpdateCoinFrenzyText and reduced every frame in Update while coinFrenzyStarted is true.
	/// </summary>
	private float coinFrenzyRandomTimer;
	private bool coinFrenzyStarted;
	/// <summary>
	/// Makes sure repeated coin-count updates past the 200 threshold start SwapCoinsToGoWithChest
	/// only once; nothing in this class sets it back to false.
	/// </summary>
	private bool coinsToGoSwappedWithChest;
	
	/// <summary>
	/// Local positions of the three banner slots, 110 units apart. HideBannerInPosition finds a
	/// banner by exact equality with one of these.
	/// </summary>
	private Vector3 topTierBannerPosition, midTierBannerPosition, bottomTierBannerPosition;
	private BannerProgressController bannerProgressInstance;
    private CharacterClass character;
    private CarClass car;
    private int score;
    private int coinFrenzyEarned;
	private GameManager gameInstance;
    private CanvasController canvasInstance;
    /// <summary>
    /// Only banners shown with addToList true are kept here; progress bars are shown with false, so
    /// HideAllBanners and the swaps leave them alone.
    /// </summary>
    private List<GameObject> bannerList;
    private ObscuredInt numberOfEarnedCoins;

	void Awake()
	{
        bannerList = new List<GameObject>();
		topTierBannerPosition = new Vector3(0, 110f, 0f);
		midTierBannerPosition = new Vector3(0, 0f, 0f);
		bottomTierBannerPosition = new Vector3(0, -110f, 0f);
		// AnimateProgressBanners calls into this component, so it must sit on the same GameObject.
		bannerProgressInstance = GetComponent<BannerProgressController>();
        coinFrenzyEarned = 0;

        // Seeds the saved count with zero only when the key is missing, so an existing saved value
        // is kept.
        if (!PlayerPrefs.HasKey("NumberOfEarnedCoins"))
        {
            numberOfEarnedCoins = 0;
            PlayerPrefs.SetInt("NumberOfEarnedCoins", numberOfEarnedCoins);
        }
    }
	
	public void SetCoinFrenzyStarted()
	{
		coinFrenzyStarted = true;
	}

    public void HideBannerVideoForCoins()
    {
        bannerEarnCoins.SetActive(false);
        RemoveBannerFromList(bannerEarnCoins);
    }

    /// <summary>
    /// Shrinks the first listed banner sitting exactly at the given tier to zero height after
    /// delay, then deactivates it and drops it from the list when the tween completes; at most one
    /// banner is handled per call.
    /// </summary>
    void HideBannerInPosition(Vector3 myLocalPosition, float delay)
    {
        for (int i = 0; i<bannerList.Count; i++)
        {
            if (bannerList[i].transform.localPosition == myLocalPosition)
            {
                bannerList[i].transform.DOScale(new Vector3(1,0,1), 0.2f).SetDelay(delay).OnComplete(() =>
                {
                    bannerList[i].SetActive(false);
                    bannerList.RemoveAt(i);
                });
                break;
            }
        }
    }

    public void HideAllBanners()
    {
        // Walks backwards so each RemoveAt only shifts entries that have already been visited.
        for (int  i = bannerList.Count - 1; i >= 0; i--)
        {
            bannerList[i].SetActive(false);
            bannerList.RemoveAt(i);
            
        }
    }

    public void AddCoinFrenzy()
    {
        coinFrenzyEarned++;
    }

    void Update()
	{
		if (coinFrenzyStarted)
		{
			coinFrenzyRandomTimer -= Time.deltaTime;
			// The timer starts at 5 to 11, so % 60 leaves it unchanged and flooring gives whole
			// seconds, e.g. 7.4 shows "COIN FRENZY (00:07)" through the zero-padding branch.
			int seconds = Mathf.FloorToInt(coinFrenzyRandomTimer % 60);
			if (seconds > 9)
			{
				bannerCoinFrenzyText.text = "COIN FRENZY (00:" + seconds + ")";
			}
			else
			{
				bannerCoinFrenzyText.text = "COIN FRENZY (00:0" + seconds + ")";
			}
			// Clearing coinFrenzyStarted before starting the coroutine keeps later frames from
			// starting the swap again, and the frenzy button stops responding.
			if (coinFrenzyRandomTimer <= 0.3f)
			{
				coinFrenzyStarted = false;
				coinFrenzyButton.enabled = false;
				StartCoroutine("SwapCoinFrenzyWithEarned");
			}
		}
	}
	
	/// <summary>
	/// The middle tier gets the earned-coins banner and the bottom tier gets coins-to-go below 200
	/// collected coins or the chest banner otherwise; both scale in after 2 s.
	/// </summary>
	public void ShowBannerEarnedCoins(int earnedCoins)
	{
		UpdateCoinsEarnedText(30);
		Show(bannerEarnedCoins, midTierBannerPosition, 2f);
		
		if (gameInstance.GetCoinCollected() < 200)
		{
			UpdateBannerCoinsToGoText();
			Show(bannerCoinsToGo, bottomTierBannerPosition, 2f);
		}
		else
		{
			Show(bannerUnlockChest, bottomTierBannerPosition, 2f);
		}
	}
	
	void UpdateCoinsEarnedText(int coinsEarned)
	{
		// The count is put in front of the localised, upper-cased label, e.g. "30 COINS EARNED".
		bannerEarnedCoinsText.text = coinsEarned + " " + I2.Loc.ScriptLocalization.Get("COINS EARNED").ToUpper();
	}
	
	/// <summary>
	/// Waits the same 0.2 s as the shrink tween so the chest banner appears in the freed bottom
	/// slot with no extra delay.
	/// </summary>
	IEnumerator SwapCoinsToGoWithChest()
	{
		coinsToGoSwappedWithChest = true;
		bannerCoinsToGo.transform.DOScaleY(0f, 0.2f).OnComplete(() =>
		{
			bannerCoinsToGo.SetActive(false);
			RemoveBannerFromList(bannerCoinsToGo);
		});
        yield return new WaitForSeconds(0.2f);
        Show(bannerUnlockChest, bottomTierBannerPosition, 0f);
    }
	
	/// <summary>
	/// The saved frenzy count is raised before SetWaitCoinFrenzyUntilTime reads it, so the new
	/// cooldown depends on how many frenzies have now been played.
	/// </summary>
	IEnumerator SwapCoinFrenzyWithEarned()
	{
		int HowManyFrenzy = PlayerPrefs.GetInt("HowManyFrenzy");
		HowManyFrenzy++;
		Debug.Log("How many gifts is " + HowManyFrenzy);
		PlayerPrefs.SetInt("HowManyFrenzy", HowManyFrenzy);
		SetWaitCoinFrenzyUntilTime();
		bannerCoinFrenzy.transform.DOScaleY(0f, 0.2f).OnComplete(() =>
		{
			bannerCoinFrenzy.SetActive(false);
			RemoveBannerFromList(bannerCoinFrenzy);
		});
		yield return new WaitForSeconds(0.2f);
		// Shows the coins counted by AddCoinFrenzy during this frenzy, then resets the tally for
		// the next one.
		UpdateCoinsEarnedText(coinFrenzyEarned);
		coinFrenzyEarned = 0;
		Show(bannerEarnedCoins, midTierBannerPosition, 0f);
		Show(bannerCoinFrenzyTimer, topTierBannerPosition, 0f);
		UpdateRemainingCoinFrenzyTimerText();

		// From the third frenzy on, any earlier local notifications are cancelled and two are
		// scheduled: one when the cooldown ends and a reminder 7200 s later, e.g. 5 h 0 m 59 s
		// left gives 18059 s and 25259 s.
		if (HowManyFrenzy >= 3)
		{
			TimeSpan RemainingTime = DateTime.FromFileTime(Convert.ToInt64(PlayerPrefs.GetString("WaitUntilTime"))) - UnbiasedTime.Instance.Now();
			yield return new WaitForSeconds(1f);
			int seconds = RemainingTime.Hours * 3600 + RemainingTime.Minutes * 60 + RemainingTime.Seconds;
			int secondsReminder = seconds + 7200;
			UM_NotificationController.Instance.CancelAllLocalNotifications();
			UM_NotificationController.Instance.ScheduleLocalNotification("Coin Frenzy is here", "Coin Frenzy is here. Play it now", seconds);
			UM_NotificationController.Instance.ScheduleLocalNotification("Coin Frenzy is here", "Coin Frenzy is here. Do you not want to play it? :(", secondsReminder);
		}
	}
	
	public void UpdateBannerCoinsToGoText()
	{
		// E.g. 150 coins collected shows "50 COINS TO GO"; at 200 or more the value is zero or
		// below and the chest swap starts once.
		int coinsToGo = 200 - gameInstance.GetCoinCollected();
		bannerCoinsToGoText.text = coinsToGo + " " + I2.Loc.ScriptLocalization.Get("COINS TO GO").ToUpper();
		if (coinsToGo <= 0 && !coinsToGoSwappedWithChest)
		{
			StartCoroutine("SwapCoinsToGoWithChest");
		}
	}
	
	/// <summary>
	/// Cooldown length by frenzy count: 0 gives now (frenzy available at once), 1 gives 5 m 10 s, 2
	/// gives 10 m 10 s, 3 gives 50 m 59 s, more gives 5 h 0 m 59 s. It is stored as a file-time
	/// string that readers parse back with Convert.ToInt64 and DateTime.FromFileTime.
	/// </summary>
	void SetWaitCoinFrenzyUntilTime()
	{
		int HowManyFrenzy = PlayerPrefs.GetInt("HowManyFrenzy");
		DateTime targetTime = UnbiasedTime.Instance.Now();
		DateTime newWaitUntilTime = targetTime;
		if (HowManyFrenzy == 0)
		{
			
		}
		else if (HowManyFrenzy == 1)
		{
			newWaitUntilTime = targetTime.AddMinutes(5);
			newWaitUntilTime = newWaitUntilTime.AddSeconds(10);
		}
		else if (HowManyFrenzy == 2)
		{
			newWaitUntilTime = targetTime.AddMinutes(10);
			newWaitUntilTime = newWaitUntilTime.AddSeconds(10);
		}
		else if (HowManyFrenzy == 3)
		{
			newWaitUntilTime = targetTime.AddMinutes(50);
			newWaitUntilTime = newWaitUntilTime.AddSeconds(59);
		}
		else
		{
			newWaitUntilTime = targetTime.AddHours(5);
			newWaitUntilTime = newWaitUntilTime.AddSeconds(59);
		}

		PlayerPrefs.SetString("WaitUntilTime", newWaitUntilTime.ToFileTime().ToString());
	}
	
	void UpdateRemainingCoinFrenzyTimerText()
	{
		// Creates the deadline on first use so the parse below always finds the key.
		if (!PlayerPrefs.HasKey("WaitUntilTime"))
		{
			SetWaitCoinFrenzyUntilTime();
		}
		
		TimeSpan RemainingTime = DateTime.FromFileTime(Convert.ToInt64(PlayerPrefs.GetString("WaitUntilTime"))) - UnbiasedTime.Instance.Now();
		string text;
		// Hours are dropped when zero: 1 h 5 m shows "01h 05m", 9 m shows "09m"; the single-field
		// format picks the second argument by index.
		if (RemainingTime.Hours == 0)
		{
			text = String.Format("{1:D2}m", RemainingTime.Hours, RemainingTime.Minutes);
		} 
		else
		{
			text = String.Format("{0:D2}h {1:D2}m", RemainingTime.Hours, RemainingTime.Minutes);
		}
		bannerCoinFrenzyTimerText.text = "COIN FRENZY IN " + text;
	}

	void UpdateCoinFrenzyText()
	{
		// The integer overload returns 5 to 11 inclusive, so the value is whole seconds and the
		// padding test matches the one in Update.
		coinFrenzyRandomTimer = UnityEngine.Random.Range(5, 12);
        Debug.Log("seting up frenzy text " + coinFrenzyRandomTimer);
        if (coinFrenzyRandomTimer > 9)
		{
			bannerCoinFrenzyText.text = "COIN FRENZY (00:" + coinFrenzyRandomTimer + ")";
		}
		else
		{
			bannerCoinFrenzyText.text = "COIN FRENZY (00:0" + coinFrenzyRandomTimer + ")";
		}
	}

	public void SetCanvasController(CanvasController canvas)
	{
		canvasInstance = canvas;
	}

	public void SetGameManager(GameManager game)
	{
		gameInstance = game;
	}

    public void SetCharacter(CharacterClass inputCharacter)
    {
        character = inputCharacter;
    }

    public void SetCar(CarClass inputCar)
    {
        car = inputCar;
    }

    public void SetScore(int inputScore)
    {
        score = inputScore;
    }
    
    IEnumerator ManageBanners()
    {
        // Progress bars start animating before the early exit below. When an animated bar will reach its
        // target, the unlock flow in BannerProgressController takes over and no reward banners are
        // shown.
        bool willLoadAnyProgressBanners = AnimateProgressBanners();

        // && binds tighter than ||, so each line is a full test of one item that is not gold and
        // whose progress plus this run's score meets its requirement.
        if (car.carLevel != CarClass.CarLevel.carGold && car.carScoreProgress + score >= car.nextCarLevelRequirement
            || character.crownLevel != CharacterClass.CrownLevel.crownGold && character.charScoreProgress + score >= character.nextCrownRequirement)
        {
            Debug.Log("next crown requirement is " + character.nextCrownRequirement);
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        gameInstance.CheckShouldShowInterstitialAds();

        int numberOfUnlockable = gameInstance.GetNumberOfUnlockedAvailable();
        Debug.Log("number of unlockable sladkfjalskdjflakjsdf " + numberOfUnlockable);
        bool isChestReady = false;
        bool isAdvertisingReady = false;
        bool isCoinFrenzyAvailable = false;
        // The chest needs 200 collected coins and at least one item still left to unlock.
        if (gameInstance.GetCoinCollected() >= 200 && numberOfUnlockable > 0)
        {
            isChestReady = true;
        }
        // The ad banner is offered only on even game counts, and only when an ad is ready.
        if (gameInstance.IsAdvertisementReady() && gameInstance.GetNumberOfGamesPlayed() % 2 == 0)
        {
            isAdvertisingReady = true;
        }
        // With no frenzies played the new deadline is now, so the first check below finds Coin
        // Frenzy available.
        if (!PlayerPrefs.HasKey("WaitUntilTime"))
        {
            SetWaitCoinFrenzyUntilTime();
        }

        TimeSpan RemainingTime = DateTime.FromFileTime(Convert.ToInt64(PlayerPrefs.GetString("WaitUntilTime"))) - UnbiasedTime.Instance.Now();
        if (RemainingTime.TotalSeconds <= 0)
        {
            isCoinFrenzyAvailable = true;
        }

        // Branch order sets priority: a best score shows only the polaroid; then chest with
        // frenzy, chest with ad, chest alone, frenzy with coins-to-go, ad with a random second
        // banner, and last a random choice.
        if (gameInstance.IsBestScore())
        {
            canvasInstance.SetPolaroidTextTo("NEW BEST");
            canvasInstance.ShowPolaroid(true);
        }
        else if (isChestReady && isCoinFrenzyAvailable)
        {
            Show(bannerCoinFrenzy, midTierBannerPosition, 0f);
            UpdateCoinFrenzyText();
            Show(bannerUnlockChest, bottomTierBannerPosition, 0.25f);
        }
        else if (isChestReady && isAdvertisingReady)
        {
            Show(bannerUnlockChest, midTierBannerPosition, 0f);
            Show(bannerEarnCoins, bottomTierBannerPosition, 0.25f);
        }
        else if (isChestReady && !isAdvertisingReady)
        {
            Show(bannerUnlockChest, midTierBannerPosition, 0f);
        }
        else if (isCoinFrenzyAvailable)
        {
            Show(bannerCoinFrenzy, midTierBannerPosition, 0f);
            UpdateCoinFrenzyText();
            Show(bannerCoinsToGo, bottomTierBannerPosition, 0.25f);
            UpdateBannerCoinsToGoText();
        }
        else if (isAdvertisingReady && !isChestReady)
        {
            Show(bannerEarnCoins, midTierBannerPosition, 0f);
            // The integer range gives 0, 1 or 2, so coins-to-go is picked two times in three and
            // the frenzy timer one time in three.
            if (UnityEngine.Random.Range(0, 3) >= 1)
            {
                Show(bannerCoinsToGo, bottomTierBannerPosition, 0.25f);
                UpdateBannerCoinsToGoText();
            }
            else
            {
                Show(bannerCoinFrenzyTimer, bottomTierBannerPosition, 0.25f);
                UpdateRemainingCoinFrenzyTimerText();
            }
        }
        else
        {
            // With a uniform float in 0 to 2.5, about two runs in five get the polaroid.
            if (UnityEngine.Random.Range(0f, 2.5f) <= 1f)
            {
                canvasInstance.ShowPolaroid(true);
            }
            else
            {
                Show(bannerCoinFrenzyTimer, midTierBannerPosition, 0f);
                UpdateRemainingCoinFrenzyTimerText();
                Show(bannerCoinsToGo, bottomTierBannerPosition, 0.25f);
                UpdateBannerCoinsToGoText();
            }
        }
		
		// When a bar is animating, BannerProgressController shows the game-over menu after its
		// label count, so it is shown here only when neither bar animated.
		if (!willLoadAnyProgressBanners)
		{
			canvasInstance.DisplayGameOverMenu();
		}
    }
	
	public Vector2 GetCoinFrenzyPosition()
	{
		// Returns the world position, not the local tier position used by Show.
		return bannerCoinFrenzyImage.transform.position;
	}
	
	public void StartRandomiseBanners()
	{
		StartCoroutine("ManageBanners");
	}

    /// <summary>
    /// Each of car and character that is not gold gets its bar shown in place, without being added
    /// to bannerList, and animated from stored progress to progress plus score. The target is
    /// capped at the requirement, e.g. progress 80, score 50, requirement 100 animates 80 to 100.
    /// Returns true if either bar was started.
    /// </summary>
    bool AnimateProgressBanners()
    {
        bool willLoadAnimation = false;

        if (car.carLevel != CarClass.CarLevel.carGold)
        {
            Show(bannerCarProgress, bannerCarProgress.transform.localPosition, 0f, false);
            bannerProgressInstance.AnimateCarProgress(car, car.carScoreProgress, Mathf.Min(car.nextCarLevelRequirement, car.carScoreProgress + score));
            willLoadAnimation = true;
        }

        if (character.crownLevel != CharacterClass.CrownLevel.crownGold)
        {
            Show(bannerCharacterProgress, bannerCharacterProgress.transform.localPosition, 0f, false);
            bannerProgressInstance.AnimateCharacterProgress(character, character.charScoreProgress, Mathf.Min(character.nextCrownRequirement, character.charScoreProgress + score));
            willLoadAnimation = true;
        }

        return willLoadAnimation;
    }

    void Start ()
    {
		
    }

    /// <summary>
    /// Activates the banner at the tier position with zero height, then tweens it to full scale
    /// over 0.25 s after delay; progress bars pass their own position so they stay where they are.
    /// </summary>
    void Show(GameObject bannerToShow, Vector3 tierPosition, float delay, bool addToList = true)
    {
		Debug.Log("showing " + bannerToShow.name);
		bannerToShow.gameObject.SetActive(true);
		bannerToShow.transform.localPosition = tierPosition;
		bannerToShow.transform.localScale = new Vector3(1, 0, 1);
        bannerToShow.transform.DOScale(Vector3.one, 0.25f).SetDelay(delay);
        if (addToList)
        {
            bannerList.Add(bannerToShow);
        }
    }

    void RemoveBannerFromList(GameObject bannerObject)
    {
        // Removes only the first match, so a banner shown twice still keeps one entry.
        for (int i = 0; i < bannerList.Count; i++)
        {
            if (bannerList[i] == bannerObject)
            {
                bannerList.RemoveAt(i);
                break;
            }
        }
    }
}
