using UnityEngine;
using DG.Tweening;

/// <summary>
/// Sits on a bar's parent. Its child named "Bar" is what blocks land on, and the parent's
/// localScale.x is the bar's width.
/// </summary>
public class BarController : MonoBehaviour
{
    public GameObject coinPrefab;
    public CanvasController canvas;

    /// <summary>
    /// A perfect drop's coin flies from the block to the coin HUD, where it adds one real coin.
    /// </summary>
    public void IssueCoin(Vector3 position, int bridgeIndex)
    {
        Debug.Log("coin issued by bridge " + bridgeIndex);
        GameObject coin = Instantiate(coinPrefab);
        coin.transform.position = position;
        coin.SetActive(true);

        Vector3 coinHUD = Camera.main.ScreenToWorldPoint(canvas.GetCoinHUDPosition(transform.rotation.eulerAngles.y));
        coin.transform.DOMove(coinHUD, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            canvas.NudgeCoinHUD(true);
            Destroy(coin);
        });
    }
}
