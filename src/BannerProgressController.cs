/*
 * Draws and animates the car and character progress bars shown after a run, then decides what
 * screen comes next. AnimateCarProgress and AnimateCharacterProgress each first call their Setup
 * method to draw the bar at the starting score, then tween the fill and the icon toward the new
 * score. When the icon tween starts, a coroutine counts the "until" label down and then calls
 * CheckIfReached. That check reads the final carProgress and crownProgress ratios and opens the
 * unlocking page for whichever reached 1, or shows the game-over menu; hasBeenChecked lets only
 * the first caller act.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BannerProgressController : MonoBehaviour
{
    public Image carProgressLayer;
    public Image carImage;
	public Image carTargetImage;
	public Text carProgressLabel;
    /// <summary>
    /// Ratio of score to the next car requirement. Setup sets it to the starting ratio and
    /// AnimateCarProgress overwrites it with the target ratio right away, so CheckIfReached reads
    /// the target.
    /// </summary>
    private float carProgress;

    public PlayerController player;
    public CanvasController canvasInstance;

    public Image crownProgressLayer;
    public Image characterImage;
    public Image crownImage;
	public Text crownProgressLabel;
    /// <summary>
    /// Public and never set back to false in this class, so only the first CheckIfReached call
    /// after it is cleared has any effect.
    /// </summary>
    public bool hasBeenChecked;
    public List<Sprite> crownList;
    /// <summary>
    /// Same ratio for the crown, kept by SetupCharacterProgressUI and AnimateCharacterProgress.
    /// </summary>
    private float crownProgress;

    void CheckIfReached()
    {
        Debug.Log("car progress is " + carProgress);
        Debug.Log("crown progress is " + crownProgress);
        if (hasBeenChecked)
        {
            return;
        }

        // BannerController caps the target at the requirement, so reaching it gives exactly
        // requirement/requirement = 1. The first flag passed is for the crown and the second for
        // the car.
        if (carProgress == 1 && crownProgress == 1)
        {
            canvasInstance.ActivateUnlockingPageFor(true, true);
        }
        else if (carProgress == 1)
        {
            canvasInstance.ActivateUnlockingPageFor(false, true);
        }
        else if (crownProgress == 1)
        {
            canvasInstance.ActivateUnlockingPageFor(true, false);
        }
        else
        {
            canvasInstance.DisplayGameOverMenu();
        }

        hasBeenChecked = true;
    }

    public void SetupCarProgressUI(CarClass car, int fromScore)
    {
        Debug.Log("Car current class level is " + car.carLevel);
        Debug.Log("Car current selected class level is " + car.selectedCarLevel);
        // The icon's x is the ratio times the bar width, e.g. 30 of 100 on a 400-wide bar puts it
        // at 120; its y is kept.
        float maxBarWidth = carProgressLayer.GetComponent<RectTransform>().rect.width;

        carProgress = (float)fromScore / (float)car.nextCarLevelRequirement;
        carProgressLayer.fillAmount = carProgress;
        float carPosition = carProgress * maxBarWidth;
        Vector2 currentCarPosition = carImage.GetComponent<RectTransform>().anchoredPosition;
        carImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(carPosition, currentCarPosition.y);

        // The icon uses the selected level's sprite and the target uses the next level above
        // carLevel, both indexed by car type; gold has no target case, since BannerController only
        // animates cars that are not gold.
        switch (car.selectedCarLevel)
        {
            case CarClass.CarLevel.carBasic:
                carImage.sprite = player.CarBasicUIList[(int) car.carType];
                break;
            case CarClass.CarLevel.carSilver:
                carImage.sprite = player.CarSilverUIList[(int)car.carType];
                break;
            case CarClass.CarLevel.carGold:
                carImage.sprite = player.CarGoldUIList[(int)car.carType];
                break;
        }

        switch (car.carLevel)
        {
            case CarClass.CarLevel.carBasic:
                carTargetImage.sprite = player.CarSilverUIList[(int) car.carType];
                carProgressLabel.text = (car.nextCarLevelRequirement - fromScore) + " UNTIL SILVER EDITION";
                break;
            case CarClass.CarLevel.carSilver:
                carTargetImage.sprite = player.CarGoldUIList[(int)car.carType];
                carProgressLabel.text = (car.nextCarLevelRequirement - fromScore) + " UNTIL GOLD EDITION";
                break;
        }
    }
    
    /// <summary>
    /// Gains under 20 points take 0.45 s and larger ones 0.8 s; both the bar tween and the label
    /// count use this value.
    /// </summary>
    float GetAnimationDuration(int distance)
    {
        if (distance < 20)
        {
            return 0.45f;
        }

        return 0.8f;
    }

    public void AnimateCarProgress(CarClass car, int fromScore, int toScore)
    {
        SetupCarProgressUI(car, fromScore);

        // Holds the bar still for 1 s before the fill and icon tweens start.
        float delay = 1f;
        int distanceToAnimate = toScore - fromScore;
        float maxBarWidth = carProgressLayer.GetComponent<RectTransform>().rect.width;

        carProgress = (float)toScore / (float)car.nextCarLevelRequirement;

        float animationDuration = GetAnimationDuration(distanceToAnimate);

        carProgressLayer.DOFillAmount(carProgress, animationDuration).SetDelay(delay);
        float carPosition = carProgress * maxBarWidth;
        // Six yoyo loops of 0.125 s give three hops, 0.75 s in all.
        carImage.GetComponent<RectTransform>().DOAnchorPosY(40, 0.125f).SetDelay(delay).SetLoops(6, LoopType.Yoyo);
        // OnStart makes the label count begin with the icon's movement, after the delay. It passes
        // the points remaining before and after, e.g. requirement 100 going from 80 to 100 counts
        // down from 20 to 0.
        carImage.GetComponent<RectTransform>().DOAnchorPosX(carPosition, animationDuration).SetDelay(delay).OnStart(() =>
        {
            string CarNextClass = "SILVER";
            if (car.carLevel == CarClass.CarLevel.carSilver)
            {
                CarNextClass = "GOLD";
            }
            StartCoroutine(UpdateCarLabel(CarNextClass, car.nextCarLevelRequirement - fromScore, car.nextCarLevelRequirement - toScore));
        });
    }

    public void AnimateCharacterProgress(CharacterClass character, int fromScore, int toScore)
    {
        SetupCharacterProgressUI(character, fromScore);

        float delay = 1f;
        int distanceToAnimate = toScore - fromScore;
        float maxBarWidth = crownProgressLayer.GetComponent<RectTransform>().rect.width;

        crownProgress = (float) toScore / (float) character.nextCrownRequirement;

        float animationDuration = GetAnimationDuration(distanceToAnimate);
        
        crownProgressLayer.DOFillAmount(crownProgress, animationDuration).SetDelay(delay);
        float characterPosition = crownProgress * maxBarWidth;
        characterImage.GetComponent<RectTransform>().DOAnchorPosY(40, 0.125f).SetDelay(delay).SetLoops(6, LoopType.Yoyo);
        // Unlike the car icon, this icon moves with linear easing.
        characterImage.GetComponent<RectTransform>().DOAnchorPosX(characterPosition, animationDuration).SetEase(Ease.Linear).SetDelay(delay).OnStart(() =>
        {
			StartCoroutine(UpdateCharacterLabel((character.nextCrownRequirement - toScore).ToString() + " UNTIL CROWN", character.nextCrownRequirement - fromScore, character.nextCrownRequirement - toScore));
		});
    }
	
	/// <summary>
	/// After 0.25 s it switches between gray and white every 0.1 s and never ends on its own.
	/// </summary>
	IEnumerator BlinkingProgressLabel(Text progressLabelToBlink)
	{
		yield return new WaitForSeconds(0.25f);
		while(true)
		{
			progressLabelToBlink.color = Color.gray;
			yield return new WaitForSeconds(0.1f);
			progressLabelToBlink.color = Color.white;
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	/// <summary>
	/// Counts down in about 20 steps: the decrement is distance/20, at least 1, with a wait of the
	/// duration/20 per step. E.g. 60 to 0 over 0.8 s steps by 3 every 0.04 s. Reaching zero shows
	/// "CROWN REACHED", starts the blinking and waits 1 s before CheckIfReached. When there is no
	/// change, the label is set once and the wait is only 0.15 s.
	/// </summary>
	IEnumerator UpdateCharacterLabel(string labelToUpdate, int fromScore, int toScore)
	{
        Debug.Log("update char from score to score " + fromScore + " " + toScore);
        int interval = 20;
		int distanceToAnimate = fromScore - toScore;
		
		float animationDuration = GetAnimationDuration(distanceToAnimate);
		float delayInterval = animationDuration / interval;
        float delayBeforeShowingGameOver = 0f;
        if (toScore == 0)
        {
            delayBeforeShowingGameOver = 1f;
        }
        if (fromScore == toScore)
        {
            delayInterval = 0;
            delayBeforeShowingGameOver = 0.15f;
        }

        crownProgressLabel.transform.DOScale(Vector3.one * 1.2f, 0.2f);
		canvasInstance.ScaleSmallScoreTo(1.2f);
		canvasInstance.PlayCountingScoreSFX();
		int i = fromScore;
		
		float decrement = Mathf.Max((float)distanceToAnimate / (float)interval, 1f);

		while (i >= toScore)
		{
			crownProgressLabel.text = i + " UNTIL CROWN";
			i = (int) (i - decrement);
			yield return new WaitForSeconds(delayInterval);
            if (i <= 0 && toScore == 0)
            {
                crownProgressLabel.text = "CROWN REACHED";
			    StartCoroutine("BlinkingProgressLabel", crownProgressLabel);
                break;
            }
			
        }
		
		canvasInstance.StopCountingScoreSFX();
		canvasInstance.ScaleSmallScoreTo(1f);
		// The label is scaled back only when the crown wasn't reached, so a reached label stays
		// enlarged while it blinks.
		if (toScore > 0)
		{
			crownProgressLabel.transform.DOScale(Vector3.one, 0.2f);
		}
		yield return new WaitForSeconds(delayBeforeShowingGameOver);
		CheckIfReached();
	}
	
	/// <summary>
	/// Same countdown as UpdateCharacterLabel, but the text uses the passed level name, e.g. "20
	/// UNTIL SILVER EDITION" ending in "SILVER EDITION UNLOCKED".
	/// </summary>
	IEnumerator UpdateCarLabel(string labelToUpdate, int fromScore, int toScore)
	{
        Debug.Log("got into Car Label from score to score " + fromScore + " " + toScore);
        int interval = 20;
		int distanceToAnimate = fromScore - toScore;
		
		float animationDuration = GetAnimationDuration(distanceToAnimate);
		float delayInterval = animationDuration / interval;
		float delayBeforeShowingGameOver = 0f;
        if (toScore == 0)
        {
            delayBeforeShowingGameOver = 1f;
        }
        if (fromScore == toScore)
        {
            delayInterval = 0;
            delayBeforeShowingGameOver = 0.15f;
        }

        carProgressLabel.transform.DOScale(Vector3.one * 1.2f, 0.2f);
		canvasInstance.ScaleSmallScoreTo(1.2f);
		canvasInstance.PlayCountingScoreSFX();
		int i = fromScore;
		
		float decrement = Mathf.Max((float)distanceToAnimate / (float)interval, 1f);
		
		while (i >= toScore)
		{
            carProgressLabel.text = i + " UNTIL " + labelToUpdate + " EDITION";
			i = (int) (i - decrement);
			yield return new WaitForSeconds(delayInterval);
            if (i <= 0 && toScore == 0)
            {
                carProgressLabel.text = labelToUpdate + " EDITION UNLOCKED";
                StartCoroutine("BlinkingProgressLabel", carProgressLabel);
                break;
            }
        }
		
		canvasInstance.StopCountingScoreSFX();
		canvasInstance.ScaleSmallScoreTo(1f);
		if (toScore > 0)
		{
			carProgressLabel.transform.DOScale(Vector3.one, 0.2f);
		}
        yield return new WaitForSeconds(delayBeforeShowingGameOver);
        CheckIfReached();
        
    }
	
	/// <summary>
	/// Puts the icon and fill at the starting ratio the same way as the car bar, and picks the
	/// character sprite by charType and the crown sprite by crownLevel.
	/// </summary>
	public void SetupCharacterProgressUI(CharacterClass character, int fromScore)
    {
        float maxBarWidth = crownProgressLayer.GetComponent<RectTransform>().rect.width;

        crownProgress = (float)fromScore / (float)character.nextCrownRequirement;
        crownProgressLayer.fillAmount = crownProgress;
        float characterPosition = crownProgress*maxBarWidth;
        Vector2 currentCharacterPosition = characterImage.GetComponent<RectTransform>().anchoredPosition;
        characterImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(characterPosition, currentCharacterPosition.y);
		
		crownProgressLabel.text = (character.nextCrownRequirement - fromScore) + " UNTIL CROWN";
        characterImage.sprite = player.CharacterColorUIList[(int)character.charType];
        Debug.Log("character crown Level is " + character.crownLevel);
        crownImage.sprite = crownList[(int)character.crownLevel];
    }

    void AnimateCharacter()
    {
    }
}
