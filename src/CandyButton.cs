/*
 * Button handler that consumes amountToConsume candies of the chosen type through CandyManager,
 * only while GM is in the Game state.
 */
using UnityEngine;

public class CandyButton : MonoBehaviour
{
    public CandyType candyTypeToConsume;

    public int amountToConsume = 1;

    /// <summary>
    /// ボタンを押したときに飴を消費する
    /// </summary>
    public void OnClickConsume()
    {
        if (GM.Instance.NowState != GM.StateGame.Game)
        {
            return;
        }
        // ★★★ 飴所持数管理クラスのConsumeCandyメソッドを呼び出す ★★★
        CandyManager.Instance.ConsumeCandy(candyTypeToConsume, amountToConsume);
    }
}
