/*
 * Plays the unlock reveal on this stage with DOTween scale tweens. Both chest entry points move
 * the clone onto the stage, hide it and pop the chest in. OpenTheChest then shrinks the chest and
 * grows whichever clone was placed last, either at once or when called later.
 * StartAnimatingCharacter shows the clone straight away and swaps crowns after a second. SetCanvas
 * must have run before any reveal completes, because each one ends in
 * canvasInstance.EnableUnlockingUI.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The unlocking stage. A chest holds the unlocked car or character until it opens; a character
/// shows the crown it had turning into the one just reached. Each reveal ends by handing the
/// buttons back to the canvas (EnableUnlockingUI).
/// </summary>
public class UnlockingController : MonoBehaviour
{
    public GameObject chest;
    // Bronze, silver and gold: the index is the CrownLevel minus 1.
    public List<GameObject> crownList;

    private CanvasController canvasInstance;
    /// <summary>
    /// Set only by PlaceOnStage. OpenTheChest and HideCrown read it, so they need a clone placed
    /// first, or they throw NullReferenceException.
    /// </summary>
    private GameObject unlockedClone;

    public void SetCanvas(CanvasController canvas)
    {
        canvasInstance = canvas;
    }

    public void StartAnimatingChest(bool opensByItself, GameObject clone)
    {
        PutInChest(clone);
        if (opensByItself)
        {
            OpenTheChest(true);
        }
    }

    public void StartUnlockingChestForCharacter(GameObject clone)
    {
        PutInChest(clone);
    }

    void PutInChest(GameObject clone)
    {
        PlaceOnStage(clone);
        clone.SetActive(false);
        chest.SetActive(true);
        chest.transform.localScale = Vector3.zero;
        chest.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
    }

    void PlaceOnStage(GameObject clone)
    {
        unlockedClone = clone;
        // worldPositionStays false, with the zeroed local position, puts the clone at the stage's
        // own origin.
        clone.transform.SetParent(transform, false);
        clone.transform.localPosition = Vector3.zero;
    }

    Tweener Reveal(GameObject clone)
    {
        clone.SetActive(true);
        clone.transform.localScale = Vector3.zero;
        return clone.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
    }

    public void OpenTheChest(bool closeButtonOn)
    {
        Debug.Log("the chest opens: " + unlockedClone.name);
        // The chest waits 0.5 s, shrinks for 0.3 s, and then the clone grows for 0.4 s, so the
        // buttons return about 1.2 s after this call.
        chest.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).SetDelay(0.5f).OnComplete(() =>
        {
            chest.SetActive(false);
            Reveal(unlockedClone).OnComplete(() => canvasInstance.EnableUnlockingUI(closeButtonOn));
        });
    }

    public void StartAnimatingCharacter(GameObject clone, int fromCrown, int toCrown)
    {
        // A fromCrown of -1 means no crown before. Both indices must lie in 0..2 for the three
        // crowns.
        Debug.Log(clone.name + ": " + (fromCrown < 0 ? "no crown" : crownList[fromCrown].name) + " turns into " + crownList[toCrown].name);
        PlaceOnStage(clone);
        Reveal(clone);
        if (fromCrown >= 0)
        {
            crownList[fromCrown].SetActive(true);
        }
        GameObject newCrown = crownList[toCrown];
        newCrown.transform.localScale = Vector3.zero;
        newCrown.SetActive(true);
        // The new crown sits active at zero scale for the one-second delay. The old crown is
        // switched off only as the new one starts to grow.
        newCrown.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack).SetDelay(1f).OnStart(() =>
        {
            if (fromCrown >= 0)
            {
                crownList[fromCrown].SetActive(false);
            }
        }).OnComplete(() => canvasInstance.EnableUnlockingUI(false));
    }

    public void HideCrown()
    {
        foreach (GameObject crown in crownList)
        {
            crown.SetActive(false);
        }
        unlockedClone.SetActive(false);
    }
}
