/*
 * Drives the game's menu and HUD layer: it shows and hides the title, character and car pages,
 * settings, continue, game-over and unlocking screens, and animates score, multiplier and coin
 * feedback with DOTween. GameManager hands itself in through SetGameManagerInstance, and most
 * methods read coins, level, selected car or clones from it, so that reference has to exist before
 * Awake and Start run. Coins are tracked twice: GameManager holds the real balance, while
 * labelCoinCollectedForAnimation drives the on-screen label and catches up one coin at a time as
 * flying coin images reach the HUD. The unlocking flow moves between ActivateUnlockingPageFor or
 * ChestButtonActivateUnlockingPage, the UnlockingController and EnableUnlockingUI, with
 * shouldTurnOnNextButton carrying the choice between the Next, Close and Play buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class CanvasController : MonoBehaviour
{
    // screen reference 
    private const float ORIGINALWIDTH = 750f;
    /// <summary>
    /// Used in three ways below: as the fraction of screen height where the game-over panel
    /// settles, as the stagger between the two title rows, and as the half-loop duration of the
    /// score pulse.
    /// </summary>
    private const float BOTTOMOFFSET = 0.1f;
    /// <summary>
    /// Used as the delay before the character scroll view slides back in.
    /// </summary>
    private const float TITLEOFFSET = 0.35f;

    // UI main component
    public GameObject GameOverUI;                        // Game Over Panel
    public GameObject CarButtonUI;                      // Car Page Button
    public GameObject CarButtonImage;                  // Car Page Button
    public GameObject CarPage;                      // Car Page Button
    public GameObject CharacterPage;
    public BannerController bannerManager; // ads panel
    public GameObject ScoreUI;           // Score Panel
    public TextMeshProUGUI ScoreTMP;       // Score Label
    public TextMeshProUGUI BestScoreTMP;
    public GameObject smallScore;
    public GameObject smallBestScore;
    public GameObject CoinHUDUI;        // Coin Panel
    public GameObject CoinHUDImage;         // Coin Image
    public GameObject coinLabel;      // Coin Label
    public Image CoinGiftPrefab;
    public GameObject TitleUI;
    public GameObject TitleFirstRowUI;
    public GameObject TitleSecondRowUI;
    public Button MainPlayButton;
    public GameObject SettingPage;
    public GameObject FullScreenBlurredBackground;
    public GameObject ContinueUIBlurredBackground;
    public GameObject ContinueUI;
    public GameObject ContinueUIForTutorial;
    public GameObject RealGameOverUI;
    public GameObject CharacterProgressUI;
    public GameObject CarProgressUI;
    public GameObject bannerUnlockChestUI;
    public GameObject unlockingChestCoinButton;
    public GameObject polaroid;
    public Text polaroidText;

    // multiplier UI
    public GameObject ScoreMultiplierLabel;
    public GameObject ScoreMultiplierLabelAnimation;
    public GameObject ScoreMultiplierProgress;
    public GameObject ScoreMultiplierProgressBackground;

    
    public TextMeshProUGUI ScoreMultiplierMaxTMP;
    // Continue Button in Continue UI
    public Button CoinPayToContinueButton;
    public Text CoinPayLabel;
    public Image ContinueCoinImage;
    public Text ContinueByCoinLabel;

    public Button WatchAdsToContinueButton;
    public Text WatchAdsToContinueLabel;
    public Image WatchAdsToContinueImage;

    // state machine
    public bool IsAnimationCompleted;

    // Unlocking UI
    public GameObject CharacterCamera;
    public GameObject UnlockingCamera;
    public GameObject unlockingUI;
    public GameObject unlockingPlayButton;
    public GameObject unlockingPlayCarButton;
    public GameObject unlockingNextButton;
    public GameObject unlockingCloseButton;
    public UnlockingController myUnlockingController;


    public GameObject characterScrollView;
    public GameObject carScrollView;

    /// <summary>
    /// Coin count shown on the label, kept apart from the real balance so the label can rise coin
    /// by coin while flying coins land; NudgeCoinHUD(false) bumps it and UpdateCoinLabel prints it.
    /// </summary>
    private int labelCoinCollectedForAnimation;
    private Vector3 LevelScoreOriginalPosition;

    // reference to GameManager
    private GameManager gameManagerInstance;

    // UnlockCar & unlockCharacter
    private CarClass.CarLevel carLevel;
    private CharacterClass.CrownLevel crownLevel;

    // Current Car &current character
    private CarClass carStats;
    private CharacterClass charStats;


    // Indicate whether player has unlock more than one car or one car and crown
    // false: if only 1 unlock for either crown or car
    private bool shouldTurnOnNextButton = false;

    // SFX
    public AudioClip coinReach;

    public AudioClip coinFrenzySFX;
    public AudioClip videoRewardCoinsSFX;
    public AudioClip scoreCountingSFX;
    public AudioClip popScreenshotSFX;
    /// <summary>
    /// Shared by every sound here; StopCountingScoreSFX stops this whole source, so it also cuts
    /// any one-shot still playing.
    /// </summary>
    private AudioSource audioSource;

    public List<AudioClip> tapSFXList;

    #region Setups
    /// <summary>
    /// Relies on gameManagerInstance already being set through SetGameManagerInstance, since the
    /// starting label value is read from it here.
    /// </summary>
    private void Awake()
    {
        
        audioSource = GetComponent<AudioSource>();

        // pass CanvasController(this) to unlockingController
        myUnlockingController.SetCanvas(this);
        
        // get Coin from GameManagerInstance
        labelCoinCollectedForAnimation = gameManagerInstance.GetCoinCollected();

        
    }

    public void ScaleSmallScoreTo(float scale)
    {
        smallScore.transform.DOScale(Vector2.one*scale, 0.2f);

    }

    public void PlayCountingScoreSFX()
    {
        audioSource.PlayOneShot(scoreCountingSFX);
    }

    public void StopCountingScoreSFX()
    {
        audioSource.Stop();
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the index is 0 or 1: tapSFXList
    /// must hold at least two clips and only the first two are ever played.
    /// </summary>
    public void PlayTapSFX(){

        int rndIndex = Random.Range(0,2);
        audioSource.PlayOneShot(tapSFXList[rndIndex]);

    }

    public void SetCarLevel(CarClass.CarLevel level)
    {
        carLevel = level;
    }

    public void SetCrownLevel(CharacterClass.CrownLevel level)
    {
        crownLevel = level;
    }

    // Passing GameManagerInstance to CanvasController
    public void SetGameManagerInstance(GameManager instance)
    {
        gameManagerInstance = instance;
    }

    public void HidePolaroid()
    {
        audioSource.PlayOneShot(popScreenshotSFX);
        // The object is deactivated only after the shrink finishes, so ShowPolaroid's activeSelf
        // check treats it as visible until then.
        polaroid.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() => {
            polaroid.SetActive(false);
        } );
    }

    public void SetPolaroidTextTo(string inputText)
    {
        polaroidText.text = inputText;
    }

    public void ShowPolaroid(bool moveToMiddle)
    {
        // Guarded by activeSelf so a repeated call does not restart the pop-in or replay the sound
        // while the polaroid is up.
        if (!polaroid.activeSelf)
        {
            polaroid.SetActive(true);
            audioSource.PlayOneShot(popScreenshotSFX);
            polaroid.transform.localScale = Vector3.zero;
            polaroid.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
        
            if (moveToMiddle)
            {
                // Moves to the parent's anchor point in 0.3 s alongside the scale, so it pops and
                // centres at the same time.
                polaroid.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, 0.3f, false);
            }
        }
    }

    #endregion

    #region Character & Car Page
    /// <summary>
    /// Hands over from the character list to the car list: the character view leaves upward to y 20
    /// at once, and the car view slides in to y -2.1 after a 0.5 s delay, so the car page activates
    /// only when its list is in place.
    /// </summary>
    public void FinishSelectingCharacter()
    {
        PlayTapSFX();
        characterScrollView.GetComponent<RectTransform>().DOAnchorPosY(20, 0.5f, false);

        carScrollView.GetComponent<RectTransform>().DOAnchorPosY(-2.1f, 0.5f, false).SetDelay(0.5f).OnComplete(SetCarPageActive);
        // Deactivated right away while its scroll view is still moving out, so no input reaches it
        // during the hand-over.
        CharacterPage.SetActive(false);
    }

    public void GoBackToSelectingCharacter()
    {

        carScrollView.GetComponent<RectTransform>().DOAnchorPosY(-20f, 0.5f, false);

        // Mirror of FinishSelectingCharacter: the car view drops to y -20 and the character view
        // returns to y -2.1 after TITLEOFFSET (0.35 s), then the character page is activated.
        characterScrollView.GetComponent<RectTransform>().DOAnchorPosY(-2.1f, 0.5f, false).SetDelay(TITLEOFFSET).OnComplete(SetCharacterPageActive);
        CarPage.SetActive(false);
    }

    private void SetCharacterPageActive()
    {
        CharacterPage.SetActive(true);
        // pass in CanvasController to CharacterPage
        CharacterPage.GetComponent<CharacterPageManager>().setCanvasController(this);
    }

    private void SetCarPageActive()
    {
        CarPage.SetActive(true);
        CarPage.GetComponent<CarPageManager>().setCanvasController(this);
    }

    /// <summary>
    /// Undoes ActivateCarPage: the main camera is turned back on through GameManager and the
    /// character camera off, so exactly one of the two renders the scene.
    /// </summary>
    public void CloseCharacterPage()
    {
        PlayTapSFX();
        gameManagerInstance.SetActiveMainCamera(true);
        CharacterCamera.SetActive(false);
        CharacterPage.SetActive(false);
        CarButtonUI.SetActive(true);
        TitleUI.SetActive(true);
    }

    public void CloseCarPage()
    {
        PlayTapSFX();
        CarPage.SetActive(false);
        gameManagerInstance.SetActiveMainCamera(true);
        CharacterCamera.SetActive(false);
        CarButtonUI.SetActive(true);
        TitleUI.SetActive(true);
    }

    /// <summary>
    /// Despite its name this opens the character page first; the car page appears later through
    /// FinishSelectingCharacter.
    /// </summary>
    public void ActivateCarPage()
    {
        PlayTapSFX();

        TitleUI.SetActive(false);
        CharacterCamera.SetActive(true);
        // The close methods turn this camera back on through
        // gameManagerInstance.SetActiveMainCamera(true).
        Camera.main.gameObject.SetActive(false);
        CharacterPage.GetComponent<CharacterPageManager>().setCanvasController(this);
        CharacterPage.SetActive(true);
        CarButtonUI.SetActive(false);

        // Positions are snapped rather than tweened so every opening starts with the car list
        // parked below at y -20 and the character list shown at y -2.1, whatever state the last
        // visit left.
        carScrollView.GetComponent<RectTransform>().anchoredPosition = new Vector2(carScrollView.GetComponent<RectTransform>().anchoredPosition.x, -20f);
        characterScrollView.GetComponent<RectTransform>().anchoredPosition = new Vector2(characterScrollView.GetComponent<RectTransform>().anchoredPosition.x, -2.1f);


    }
    #endregion

    #region HUD
    /// <summary>
    /// Called once per arriving coin. With true the real balance goes up through GameManager; with
    /// false only the display counter moves, because callers such as GiveCoins and CoinFrenzy have
    /// already added the real coins in one step.
    /// </summary>
    public void NudgeCoinHUD(bool shouldUpdateRealCoin)
    {
        audioSource.PlayOneShot(coinReach);
        
        // update real coin immediately increment by 1
        if (shouldUpdateRealCoin)
        {
            GameManager.AddCoin();
        }
        // not update real core, increment fake by 1
        else
        {
            labelCoinCollectedForAnimation += 1;
        }

        // update corresponding label
        UpdateCoinLabel();

        // Scale is reset and earlier tweens killed first, so rapid nudges each start from 1
        // instead of stacking; the yoyo grows to 1.2 and returns to 1 over 0.3 s in total.
        CoinHUDUI.transform.localScale = Vector3.one;
        CoinHUDUI.transform.DOKill();
        CoinHUDUI.transform.DOScale(new Vector3(1.2f, 1.2f, 1.0f), .15f).SetLoops(2, LoopType.Yoyo);
    }

    public Vector3 GetScoreMultiplierHUD()
    {
        return ScoreMultiplierProgressBackground.transform.position;
    }

    public Vector3 GetScoreHUDPosition()
    {
        return ScoreUI.transform.position;
    }

    public Vector3 GetCoinHUDPosition(float Rotation)
    {
        Vector3 AdjustedPosition = CoinHUDUI.transform.position;

        return AdjustedPosition;
    }

    /// <summary>
    /// Timeline of the big label from the call: it pops in over 0.5 s, tilts to -25 degrees at 0.85
    /// s, swings to +25 and back over two 0.25 s loops from 1.1 s, straightens and flies to the
    /// small label from 1.725 s, and shrinks to 0.625 from 1.6 s. When that shrink ends at 2.1 s
    /// the big label is hidden again and the small label, shrunk to zero at the start, reappears.
    /// </summary>
    public void SetScoreMultiplier(int ScoreMultiplier, int max)
    {

        // The small label gets the new text at once but is scaled to zero below, so the value is
        // only seen when the animated copy arrives.
        ScoreMultiplierLabel.GetComponent<TextMeshProUGUI>().text = "x" + ScoreMultiplier;
        var sequence = DOTween.Sequence();
        ScoreMultiplierLabel.transform.DOScale(Vector2.zero, 0.2f);

        ScoreMultiplierLabelAnimation.GetComponent<TextMeshProUGUI>().text = "x" + ScoreMultiplier;
        ScoreMultiplierLabelAnimation.transform.localScale = Vector2.zero;
        ScoreMultiplierLabelAnimation.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 280f);
        ScoreMultiplierLabelAnimation.transform.DOScale(Vector2.one, 0.5f).SetEase(Ease.OutBounce);
        ScoreMultiplierLabelAnimation.transform.DORotate(new Vector3(0,0,-25), 0.25f, RotateMode.Fast).SetDelay(.85f);
        ScoreMultiplierLabelAnimation.transform.DORotate(new Vector3(0,0,25), 0.25f, RotateMode.Fast).SetLoops(2, LoopType.Yoyo).SetDelay(1.1f);
        ScoreMultiplierLabelAnimation.transform.DORotate(new Vector3(0,0,0), 0.25f, RotateMode.Fast).SetDelay(1.725f);
        ScoreMultiplierLabelAnimation.transform.DOMove(ScoreMultiplierLabel.transform.position,0.5f).SetDelay(1.725f);

        ScoreMultiplierLabelAnimation.transform.DOScale(Vector2.one*0.625f, 0.5f).SetDelay(1.6f).OnComplete(
            ()=> {
                    ScoreMultiplierLabelAnimation.transform.localScale = Vector2.zero;
                    ScoreMultiplierLabelAnimation.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 280f);
                    ScoreMultiplierLabel.transform.localScale = Vector2.one;

                    // add scale effect for maxScaleMultiplier
                    if (ScoreMultiplier == max)
                    {
                        if (!ScoreMultiplierMaxTMP.gameObject.activeSelf)
                        {
                            ScoreMultiplierMaxTMP.transform.localScale = Vector3.zero;
                            ScoreMultiplierMaxTMP.gameObject.SetActive(true);
                        }
                    
                        ScoreMultiplierMaxTMP.transform.DOScale(Vector3.one*1.3f, 0.2f);
                        ScoreMultiplierMaxTMP.transform.DOScale(Vector3.one*1f, 0.2f).SetDelay(1);
                    }

                }
        );
    }

    public void SetScoreMultiplierProgress(float Progress)
    {
        // Tweens the fill over 0.5 s rather than jumping; Progress is used as an Image fill
        // amount, which runs from 0 to 1.
        ScoreMultiplierProgress.GetComponent<Image>().DOFillAmount(Progress, 0.5f);
    }




    #endregion

    /// <summary>
    /// Hides all other overlays and HUD elements and puts the blur behind the settings page;
    /// DeactivateSettingPage restores most of them.
    /// </summary>
    public void ActivateSettingPage()
    {
        PlayTapSFX();
        SettingPage.SetActive(true);
        SettingPage.GetComponent<SettingPageController>().SetCanvasInstance(this);

        CoinHUDUI.SetActive(false);
        HideScore();   
        smallScore.SetActive(false);
        smallBestScore.SetActive(false);
        ScoreMultiplierProgressBackground.SetActive(false);
        

        EnableBlur();
        // Slides the game-over panel off screen instead of switching it off at once; it
        // deactivates itself when the slide ends.
        HideGameOverUI();
        ContinueUI.SetActive(false);
        polaroid.SetActive(false);
        bannerManager.gameObject.SetActive(false);
        bannerUnlockChestUI.SetActive(false);

    }

    public void DeactivateSettingPage()
    {
        PlayTapSFX();
        SettingPage.SetActive(false);
        
        // The blur is removed only below level 2; at higher levels it stays up behind the screens
        // that follow.
        if (gameManagerInstance.GetCurrentLevel() < 2)
        {
            DisableBlur();
        }
        
        ShowCoin();
        ShowScore();
        smallScore.SetActive(true);
        smallBestScore.SetActive(true);
        bannerManager.gameObject.SetActive(true);


        // Returns early on its own when the unlocking UI or the game-over panel is already
        // showing, so it can be called here unconditionally.
        DisplayGameOverMenu();
        
    }

    private void Start()
    {
        UpdateCarButton();

    }

    /// <summary>
    /// Picks the car button sprite from the basic, silver or gold list by material index 0, 1 or 2;
    /// any other index leaves the sprite unchanged. The bounds check is made against the basic list
    /// only, so the silver and gold lists need at least as many entries.
    /// </summary>
    private void UpdateCarButton()
    {
        int materialIndex = gameManagerInstance.GetSelectedMaterial();

        
        if (CarPage.GetComponent<CarPageManager>().player.CarBasicUIList.Count > gameManagerInstance.GetSelectedCar())
        {
            switch (materialIndex)
            {
                case 0:
                    CarButtonImage.GetComponent<Image>().sprite = CarPage.GetComponent<CarPageManager>().player.CarBasicUIList[gameManagerInstance.GetSelectedCar()];
                    break;

                case 1:
                    CarButtonImage.GetComponent<Image>().sprite = CarPage.GetComponent<CarPageManager>().player.CarSilverUIList[gameManagerInstance.GetSelectedCar()];
                    break;

                case 2:
                    CarButtonImage.GetComponent<Image>().sprite = CarPage.GetComponent<CarPageManager>().player.CarGoldUIList[gameManagerInstance.GetSelectedCar()];
                    break;
            }

        }
    }

    #region UnLocking Page

    /* called during Gameover screen when no unlocking activated been made */
    public void HideUnlockingPage()
    {
        DisplayGameOverMenu();

        ScoreUI.SetActive(true);

        smallBestScore.SetActive(true);
        smallScore.SetActive(true);
        UnlockingCamera.SetActive(false);

        unlockingUI.SetActive(false);
    }

    /* detect unlockingChestCoinButton */
    public void UnlockChestCoinButton()
    {
        // Takes a flat 200 coins before opening the chest; no balance check is made here, so the
        // button is expected to be offered only when the player can pay.
        PlayTapSFX();
        gameManagerInstance.ReduceCoinBy(200);
        myUnlockingController.OpenTheChest(true);
        unlockingChestCoinButton.SetActive(false);
    }

    /// <summary>
    /// Picks which button follows an unlock animation. A pending Next takes priority and clears the
    /// flag, so the following call falls through to Close plus Play-car or to Play. Example: crown
    /// and car unlocked together → Next first, then after the car animation the Close or Play
    /// choice.
    /// </summary>
    public void EnableUnlockingUI(bool closeButtonOn)
    {
        // if more than 1 thing was unlocked: show NextButton FIRST
        if (shouldTurnOnNextButton)
        {
            unlockingNextButton.SetActive(true);

            // set into false: so that Play button will be enabled after Click NextButton
            shouldTurnOnNextButton = false;
        }
        // no more thing can be unlocked: now looking at Close
        else if (closeButtonOn)
        {
            unlockingCloseButton.SetActive(true);

            unlockingPlayCarButton.SetActive(true);

        }
        else
        {
            // nothing more than 1 car or crown can be unlock
            unlockingPlayButton.SetActive(true);
        }
    }

    /* detect open chest button: trigger by chest */
    public void ChestButtonActivateUnlockingPage()
    {
        PlayTapSFX();

        // hide banner and polaroid
        bannerManager.gameObject.SetActive(false);
        polaroid.SetActive(false);

        GameOverUI.SetActive(false);

        ScoreUI.SetActive(false);
        smallBestScore.SetActive(false);
        smallScore.SetActive(false);

        CarProgressUI.SetActive(false);
        CharacterProgressUI.SetActive(false);
        UnlockingCamera.SetActive(true);
        // Camera.main is read before deactivation, so this must happen while the main camera is
        // still active.
        Camera.main.gameObject.SetActive(false);

        unlockingUI.SetActive(true);


        // The clone decides the branch: a CharacterClass component starts the character chest, a
        // CarClass component the car chest, and a clone with neither leaves the unlocking UI open
        // without any animation.
        GameObject unlockingClone = gameManagerInstance.GetRandomiseCarOrCharacter();

        if (unlockingClone.GetComponent<CharacterClass>() != null)
        {
            myUnlockingController.StartUnlockingChestForCharacter(unlockingClone);
        }
        else if (unlockingClone.GetComponent<CarClass>() != null)
        {
            myUnlockingController.StartAnimatingChest(false, unlockingClone);
        }
    }

    /* detect next button to call next page */
    public void NextButtonStartNextCarUnlocking()
    {
        PlayTapSFX();
        // hide previous crown
        myUnlockingController.HideCrown();
        myUnlockingController.StartAnimatingChest(true, gameManagerInstance.GetCloneCar());

        // toggle between Next and Close button
        unlockingNextButton.SetActive(false);


        ScoreMultiplierProgressBackground.SetActive(false);
        unlockingCloseButton.SetActive(false);
    }

    /// <summary>
    /// Stores whether a car unlock follows, so EnableUnlockingUI shows Next before Close or Play.
    /// The crown animation is given two indices one apart, derived from crownLevel: for an enum
    /// value of 3 it receives 1 and 2.
    /// </summary>
    private void ShowUnlockingCrown(bool inputShouldTurnOnNextButton)
    {
        shouldTurnOnNextButton = inputShouldTurnOnNextButton;


        GameObject unlockingClone = gameManagerInstance.GetCloneCharacter();

        CharacterClass myCharacter = unlockingClone.GetComponent<CharacterClass>();

        ScoreMultiplierMaxTMP.gameObject.SetActive(true);
        ScoreMultiplierProgress.GetComponent<Image>().DOFillAmount(0.75f, 0.25f);
        myUnlockingController.StartAnimatingCharacter(unlockingClone, (int)myCharacter.crownLevel - 2, (int)myCharacter.crownLevel - 1);
    }

    /* click close button activate unlocking controller to return to title screen */
    public void CloseButtonDeactivateUnlockingPage()
    {
        PlayTapSFX();
        gameManagerInstance.Restart();
    }
    #endregion

    /* should  call this method BEFORE get the clone from gameManagerReturnRandomiseCarOrCrown */
    public void ActivateUnlockingPageFor(bool crownUnlock, bool carUnlock)
    {
        ScoreUI.SetActive(false);
        smallBestScore.SetActive(false);
        smallScore.SetActive(false);
        GameOverUI.SetActive(false);
        polaroid.SetActive(false);
        bannerManager.gameObject.SetActive(false);
        UnlockingCamera.SetActive(true);
        // The main camera is turned off through GameManager rather than Camera.main, so this
        // method can be called whether or not it is currently active.
        gameManagerInstance.SetActiveMainCamera(false);
        unlockingUI.SetActive(true);
        CoinHUDUI.SetActive(false);
        unlockingChestCoinButton.SetActive(false);
        bannerUnlockChestUI.SetActive(false);

        if (carUnlock && crownUnlock)
        {
            // not showing open chest button, but startAnimating Chest and Crown
            unlockingPlayButton.SetActive(false);
            ShowUnlockingCrown(true);
        }
        else if (carUnlock)
        {
            myUnlockingController.StartAnimatingChest(true, gameManagerInstance.GetCloneCar());
            HideUnlockChestUI();
        }

        // crownUnlock without Car
        else if (crownUnlock)
        {
            ShowUnlockingCrown(false);
        }

    }

    public void HideContinue()
    {
        
        // Collapses vertically over 0.2 s; the panel and its blurred background are deactivated
        // together only after the tween ends, so DisplayContinueUI's activeSelf check still sees
        // it during the collapse.
        ContinueUI.transform.DOScale(new Vector3(1f, 0f, 1f), .2f).OnComplete(
            () =>
            {
                ContinueUI.gameObject.SetActive(false);
                ContinueUIBlurredBackground.SetActive(false);
            }
        );
    }

    #region BannerVideo
    private void DisplayUnlockChestUI()
    {
        bannerUnlockChestUI.SetActive(true);
    }

    private void HideUnlockChestUI()
    {
        bannerUnlockChestUI.SetActive(false);
    }

    // update banner with character and car
    public void SetCharacterAndCarToBanner(CharacterClass character, CarClass car, int score)
    {
        bannerManager.SetCharacter(character);
        bannerManager.SetCar(car);
        bannerManager.SetScore(score);
        bannerManager.SetGameManager(gameManagerInstance);
        bannerManager.SetCanvasController(this);
    }

    //Hide Multiplier and show small Score after game overs
    public void ActivateSmallScoreHUD(int score, int bestScore)
    {
        ScoreMultiplierProgressBackground.transform.DOScale(Vector3.zero, 0.2f);
        smallScore.SetActive(true);
        smallScore.GetComponent<TextMeshProUGUI>().text = score.ToString();
        smallBestScore.SetActive(true);
        smallBestScore.GetComponent<TextMeshProUGUI>().text = "BEST: " + bestScore.ToString();
        

    }

    public void HideScoreHUD()
    {
        // Only the text alpha is faded; ScoreUI stays active and needs its alpha restored before
        // it can be seen again.
        ScoreTMP.DOFade(0,0.2f);
        BestScoreTMP.DOFade(0,0.2f);

    }

    public void HideBannerVideoForCoins()
    {
        bannerManager.HideBannerVideoForCoins();
    }

    public void ShowBannerEarnedCoins()
    {
        // The banner is told 30 coins were earned; GiveCoins, not this method, adds coins to the
        // balance.
        bannerManager.ShowBannerEarnedCoins(30);
    }

    public void ShowBanner()
    {
        bannerManager.gameObject.SetActive(true);
        bannerManager.StartRandomiseBanners();
    }
    #endregion

    #region Gameover

    public void EnableBlur()
    {
        FullScreenBlurredBackground.SetActive(true);
    }

    void DisableBlur()
    {
        FullScreenBlurredBackground.SetActive(false);
    }

    /// <summary>
    /// Stretches the panel in over 0.25 s, holds, and starts collapsing at 1.25 s, so it is fully
    /// open for about one second before it switches itself off.
    /// </summary>
    public void DisplayRealGameOver()
    {
        RealGameOverUI.transform.localScale = new Vector3(1f, 0f, 1f);
        RealGameOverUI.gameObject.SetActive(true);
        RealGameOverUI.transform.DOScale(Vector3.one, .25f);
        RealGameOverUI.transform.DOScale(new Vector3(1f, 0f, 1f), .25f).SetDelay(1.25f).OnComplete(
            () =>
            {
                RealGameOverUI.SetActive(false);
            }
        );

        // Fills the continue price label here too, so the cost is correct before the continue
        // panel opens.
        CoinPayLabel.text = GameManager.CurrentContinuePayCoin.ToString() + "x";
    }

    /// <summary>
    /// These four helpers switch the component, not the GameObject: a disabled button stays visible
    /// but dimmed to alpha 0.3 and ignores clicks; enabling restores full alpha.
    /// </summary>
    void EnablePayByCoinButton()
    {
        CoinPayToContinueButton.enabled = true;
        CoinPayLabel.color = new Color(1, 1, 1, 1);
        ContinueByCoinLabel.color = new Color(1, 1, 1, 1);
        ContinueCoinImage.color = new Color(1, 1, 1, 1);
    }
    void DisablePayByCoinButton()
    {
        CoinPayToContinueButton.enabled = false;
        CoinPayLabel.color = new Color(1, 1, 1, 0.3f);
        ContinueByCoinLabel.color = new Color(1, 1, 1, 0.3f);
        ContinueCoinImage.color = new Color(1, 1, 1, 0.3f);
    }

    void EnableWatchAdsToContinueButton()
    {
        WatchAdsToContinueButton.enabled = true;
        WatchAdsToContinueImage.color = new Color(1, 1, 1, 1);
        WatchAdsToContinueLabel.color = new Color(1, 1, 1, 1);
    }

    void DisableWatchAdsToContinueButton()
    {
        WatchAdsToContinueButton.enabled = false;
        WatchAdsToContinueImage.color = new Color(1, 1, 1, 0.3f);
        WatchAdsToContinueLabel.color = new Color(1, 1, 1, 0.3f);
    }

    public void HideContinueUIForTutorial()
    {

        ContinueUIForTutorial.transform.DOScale(new Vector3(1f, 0f, 1f), .2f).OnComplete(
            () =>
            {
                ContinueUIForTutorial.gameObject.SetActive(false);
            }
        );
    }

    public void DisplayContinueUIForTutorial()
    {
        ContinueUIForTutorial.transform.localScale = new Vector3(1f, 0f, 1f);

        ContinueUIForTutorial.gameObject.SetActive(true);

        ContinueUIForTutorial.transform.DOScale(Vector3.one, .25f);
    }

    public void DisplayContinueUI()
    {

        Debug.Log("called display continue UI");

        // These two lines run even when the panel is already showing, so a repeat call still
        // resets the watch-ads button tint and enabled state before returning early.
        WatchAdsToContinueButton.enabled = true;
        WatchAdsToContinueButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.098f);

        if (ContinueUI.activeSelf)
        {
            return;
        }
        // Starts flattened to zero height so the 0.25 s tween unfolds it vertically.
        ContinueUI.transform.localScale = new Vector3(1f, 0f, 1f);

        ContinueUI.gameObject.SetActive(true);
        ContinueUIBlurredBackground.SetActive(true);

        ContinueUI.transform.DOScale(Vector3.one, .25f);

        CoinPayLabel.text = GameManager.CurrentContinuePayCoin.ToString() + "x";
        // if coin < CurrentContinuePayCoins: forbid pay by coin
        if (GameManager.CurrentContinuePayCoin > gameManagerInstance.GetCoinCollected())
        {
            DisablePayByCoinButton();
        }
        else
        {
            EnablePayByCoinButton();
        }

        if (!gameManagerInstance.IsAdvertisementReady())
        {
            DisableWatchAdsToContinueButton();
        }
        else
        {
            EnableWatchAdsToContinueButton();
        }

        ShowCoin();





    }
    #endregion

    private IEnumerator WaitFor(float seconds)
    {
        yield return new WaitForSeconds(seconds);
    }

    /// <summary>
    /// Used to resync the display counter with the real balance, for example after coins are spent.
    /// </summary>
    public void SetLabelCoinForAnimationTo(int coins)
    {
        labelCoinCollectedForAnimation = coins;
    }

    // set a label to show the animation Coin until finish the animation
    public void UpdateCoinLabel()
    {
        coinLabel.GetComponent<TextMeshProUGUI>().text = labelCoinCollectedForAnimation.ToString();
    }

    private void DisplaySettingMenu()
    {
        
    }

    #region Main UI
    /// <summary>
    /// Kills running tweens first so delayed scale-ups from DisplayCarButton or DisplayMainTitle
    /// cannot regrow the menu after it has been shrunk. IsAnimationCompleted is cleared here and
    /// not set back to true anywhere in this class.
    /// </summary>
    public void HideMainMenu()
    {
        IsAnimationCompleted = false;
        CarButtonUI.transform.DOKill();
        TitleFirstRowUI.transform.DOKill();
        TitleSecondRowUI.transform.DOKill();
        TitleUI.transform.DOKill();
        CarButtonUI.transform.DOScale(Vector3.zero, .2f);
        TitleUI.transform.DOScale(Vector3.zero, .25f);

    }

    public void UnSelectButton()
    {
        GameObject eventSystem = GameObject.Find("EventSystem");
        eventSystem.GetComponent<EventSystem>().SetSelectedGameObject(null);
    }

    /// <summary>
    /// Scale is set to zero before the delayed tween so the button does not show at full size while
    /// waiting.
    /// </summary>
    public void DisplayCarButton(float delay)
    {
        CarButtonUI.SetActive(true);
        CarButtonUI.transform.localScale = Vector3.zero;
        CarButtonUI.transform.DOScale(Vector3.one, .2f).SetDelay(delay);

    }

    public void DisplayMainTitle(float delay)
    {
        TitleFirstRowUI.transform.localScale = Vector3.zero;
        TitleSecondRowUI.transform.localScale = Vector3.zero;

        TitleFirstRowUI.transform.DOScale(Vector3.one, .25f).SetDelay(delay);
        // The second row follows the first by BOTTOMOFFSET (0.1 s): with delay 0.5 the rows start
        // at 0.5 s and 0.6 s.
        TitleSecondRowUI.transform.DOScale(Vector3.one, .25f).SetDelay(delay + BOTTOMOFFSET);
        TitleUI.SetActive(true);

    }

    public void ShowMultiplierScore(float delay){
            ScoreMultiplierProgressBackground.SetActive(true);
    
            // Only scale is tweened; if an earlier game over shrank the background to zero through
            // ActivateSmallScoreHUD, this is what restores it.
            ScoreMultiplierProgressBackground.transform.DOScale(Vector3.one, 0.2f).SetDelay(delay);
            Debug.Log("multiplier score label is "+ScoreMultiplierLabel.GetComponent<TextMeshProUGUI>().text);
                    
            Debug.Log(" multiplier score label is active "+ScoreMultiplierProgress.activeSelf);
    }
    
    public void HideMultiplierScore()
    {
        ScoreMultiplierProgressBackground.SetActive(false);
    }

    public void ShowScore()
    {
        ScoreUI.SetActive(true);
    }

    public void HideScore()
    {
        ScoreUI.SetActive(false);
    }
    #endregion

    #region HUD
    /// <summary>
    /// Also brings back the panel's scale in case an earlier tween left it shrunk.
    /// </summary>
    public void ShowCoin()
    {
        CoinHUDUI.SetActive(true);
        
        CoinHUDUI.transform.DOScale(Vector3.one, 0.2f);
    }

    /// <summary>
    /// Spawns one coin for a frenzy tick. The real balance rises by 1 at once; the coin then pops
    /// out at the banner, rises 100 units, flies to the coin HUD between 0.7 s and 1.2 s and bumps
    /// the display counter, while it shrinks from 0.85 s and is destroyed at about 1.35 s.
    /// </summary>
    public void CoinFrenzy()
    {
        // set coinFrenzyCalledDuringPlay is used to show/hide banner
        bannerManager.SetCoinFrenzyStarted();
        bannerManager.AddCoinFrenzy();
        // increment player's coin by 1
        gameManagerInstance.IncrementCoinWithoutUpdatingLabelBy(1);

        // if left 200 coins or less to reveal the Trunk Truck: then label should be updated
        if (gameManagerInstance.GetCoinCollected() <= 200)
        {
            bannerManager.UpdateBannerCoinsToGoText();
        }

        audioSource.PlayOneShot(coinFrenzySFX);

        Image coinImage;

        coinImage = Instantiate(CoinGiftPrefab);

        coinImage.transform.position = bannerManager.GetCoinFrenzyPosition();
        // worldPositionStays is true so the coin keeps the banner position it was just given when
        // it becomes a child of this canvas.
        coinImage.transform.SetParent(transform, true);

        coinImage.transform.localScale = Vector2.zero;
        coinImage.transform.DOScale(Vector2.one, .2f);

        coinImage.transform.DOBlendableLocalMoveBy(Vector2.up * 100, 0.2f);
        coinImage.transform.DOMove(CoinHUDUI.transform.position, 0.5f).SetDelay(0.7f).OnComplete(() =>
        {
            NudgeCoinHUD(false);
        });
        coinImage.transform.DOLocalRotate(new Vector3(0, 0, -360f), 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
        coinImage.transform.DOScale(Vector2.zero, .5f).SetDelay(0.85f).OnComplete(() =>
        {
            Destroy(coinImage.gameObject);
        });
    }
    /// <summary>
    /// Adds all coins to the real balance first, then animates numberOfCoins images whose arrivals
    /// raise the label one by one. The delays grow with both the index and the count: for 10 coins,
    /// coin 3 pops in at 0.03 s, starts flying at 0.56 s, starts shrinking at 0.61 s and lands at
    /// 1.06 s.
    /// </summary>
    public void GiveCoins(int numberOfCoins)
    {
        float durationFactor = 0.01f;
        
        gameManagerInstance.IncrementCoinWithoutUpdatingLabelBy(numberOfCoins);

        audioSource.PlayOneShot(videoRewardCoinsSFX);

        

        for (int i = 0; i < numberOfCoins; i++)
        {

            Image coinImage;

            coinImage = Instantiate(CoinGiftPrefab);

            // randomise starting position
            coinImage.transform.position = new Vector2(Random.Range(-300f, 300f), Random.Range(-300f, 300.0f));
            coinImage.transform.SetParent(transform, false);

            coinImage.transform.localScale = Vector2.zero;
            coinImage.transform.DOScale(Vector2.one, .2f).SetDelay(durationFactor*i).SetEase(Ease.OutBounce);

            coinImage.transform.DOMove(CoinHUDUI.transform.position, 0.5f).SetDelay(durationFactor * i * 2 + durationFactor * numberOfCoins * 5).OnComplete(() =>
            {
                NudgeCoinHUD(false);
            });

            // The spin loops with no end; it stops when the shrink tween's callback destroys the
            // coin.
            coinImage.transform.DOLocalRotate(new Vector3(0, 0, -360f), 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
            coinImage.transform.DOScale(Vector2.zero, .5f).SetDelay(durationFactor* i * 2 + durationFactor * numberOfCoins * 5.5f).OnComplete(() =>
            {
                Destroy(coinImage.gameObject);
            });
        }
    }

    /// <summary>
    /// Adds LevelScore through the static GameManager, then pulses the score panel; BOTTOMOFFSET
    /// here is the 0.1 s half-loop duration.
    /// </summary>
    public void NudgeScore(int LevelScore)
    {
        // increment each time by 1
        GameManager.AddScoreWithScore(LevelScore);
        // DOBlendableScaleBy adds to the current scale, so this grows it by 0.1 on x and y and
        // the yoyo then returns it.
        ScoreUI.transform.DOBlendableScaleBy(new Vector3(0.1f, 0.1f, 0f), BOTTOMOFFSET).SetLoops(2, LoopType.Yoyo);
    }

    private void HideGameOverUI()
    {
        // Slides to half a screen height below the bottom edge, the same spot DisplayGameOverMenu
        // starts from, and deactivates when out of view.
        GameOverUI.transform.DOMoveY(Screen.height * -0.5f, .5f).OnComplete(() =>
        {
            GameOverUI.SetActive(false);
        });
    }

    public void DisplayGameOverMenu()
    {

        // Skips when an unlock is on screen or the panel is already up, so repeated calls do not
        // restart the slide.
        if ((unlockingUI.activeSelf) || (GameOverUI.activeSelf))
        {
            return;
        }

        GameOverUI.SetActive(true);

        // Starts centred horizontally half a screen below the bottom and rises to 10% of screen
        // height; for a 1334-pixel-high screen it moves from y -667 to y 133.4 in 0.5 s.
        GameOverUI.transform.position = new Vector3(Screen.width / 2, Screen.height * -0.5f, 0);
        GameOverUI.transform.DOMoveY(Screen.height * BOTTOMOFFSET, .5f);
    }
    #endregion
}
