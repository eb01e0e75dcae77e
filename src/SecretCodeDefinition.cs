/*
 * Defines one secret button code as an asset. Match compares a complete input list and its elapsed
 * time against the configured sequence and limit. ExecuteReward grants the configured coin, color
 * or king reward, and is skipped for any codeName that GameDataManager.IsSecret reports.
 * SecretInputManager holds a list of these, calls Match after each press and calls ExecuteReward
 * on the first one that matches. Each granted reward goes through Success, which records codeName,
 * plays a sound and saves.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Secret/SecretCodeDefinition")]
public class SecretCodeDefinition : ScriptableObject
{
    /// <summary>
    /// ID
    /// </summary>
    [Header("ID")]
    [SerializeField]
    private string codeName;

    /// <summary>
    /// 判定する時間(秒)を入力
    /// </summary>
    [Header("この時間以内ならOK")]
    [SerializeField]
    private float requiredTime = 3f;      // この時間以内ならOK

    /// <summary>
    /// コードを入力
    /// </summary>
    [Header("例: 2,3,2,3,3")]
    [SerializeField]
    private List<int> sequence;          // 例: 2,3,2,3,3

    /// <summary>
    /// リワードの種類
    /// </summary>
    [Header("リワードの種類")]
    [SerializeField]
    private SecretReward secretReward;   

    /// <summary>
    /// リワードがコインの場合、コイン数
    /// </summary>
    [SerializeField]
    private int rewardCoins;

    /// <summary>
    /// 表示メッセージ
    /// </summary>
    [Header("表示メッセージ")]
    [Multiline]
    [SerializeField]
    private string jpText;

    /// <summary>
    /// 表示メッセージ
    /// </summary>
    [Multiline]
    [SerializeField]
    private string engText;

    /// <summary>
    /// Reads GM's language flag on every access, so the text follows a language switch made after
    /// load.
    /// </summary>
    public string GetText 
    {
        get
        {
            if(SingletonMonoBehaviour<GM>.Instance.systemData.langJP)
            {
                return (jpText);
            }
            else
            {
                return (engText);
            }
        }
    }

    /// <summary>
    /// Succeeds only when the whole buffer equals the sequence element by element and elapsedTime
    /// does not exceed requiredTime. For example, with sequence 2,3,2,3,3 and requiredTime 3, the
    /// same five inputs match at 3.0 seconds but not at 3.1. An extra or missing input fails on the
    /// count check before any indexing.
    /// </summary>
    public bool Match(List<int> inputs, float elapsedTime)
    {
        if (elapsedTime > requiredTime) return false;
        if (inputs.Count != sequence.Count) return false;

        for (int i = 0; i < sequence.Count; i++)
        {
            if (inputs[i] != sequence[i]) return false;
        }
        return true;
    }

    public void ExecuteReward()
    {
        GameDataManager dManager = SingletonMonoBehaviour<GameDataManager>.Instance;

        // Nothing is granted, not even coins, until story stage 2 has at least one clear.
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetStageClearCount(StageEdition.Story, 2) == 0)
        {
            return;
        }
        
        if (dManager.IsSecret(codeName))
        {
            return;
        }

        if(secretReward == SecretReward.Coin)
        {
            SingletonMonoBehaviour<CoinManager>.Instance.AddCoinOther(rewardCoins);

            string text;
                
            if(SingletonMonoBehaviour<GM>.Instance.systemData.langJP)
            {
                text = ($"シークレットコード! + {rewardCoins} コインゲット！");
            }
            else
            {
                text = ($"Secret code success! + {rewardCoins} coins");
            }

            SingletonMonoBehaviour<MessageManager>.Instance.SetMessage(text);

            Success();
        }



        // This gate comes after the coin branch, so coin rewards need only stage 2. Color and king
        // rewards also need a story clear of stage 11, and king further needs a hard clear of
        // stage 11.
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetStageClearCount(StageEdition.Story, 11) == 0)
        {
            return;
        }

        if (secretReward == SecretReward.Color)
        {
            SingletonMonoBehaviour<MessageManager>.Instance.SetMessage(GetText);

            dManager.SetColorVariations();

            Success();

        }

        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetHardStageClearCount(StageEdition.Story, 11) > 0 &&
            secretReward == SecretReward.King)
        {
            SingletonMonoBehaviour<MessageManager>.Instance.SetMessage(GetText);

            dManager.SetKingUnlock();

            Success();
        }

        // Reached whenever the stage 11 gate passes, whether or not this call granted anything.
        SingletonMonoBehaviour<NPCManager>.Instance.CheckInit(false);
        SingletonMonoBehaviour<TalkUI>.Instance.TalkCheck();
    }

    void Success()
    {
        SingletonMonoBehaviour<GameDataManager>.Instance.SetSecret(codeName);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("パパッ");
        
        SingletonMonoBehaviour<SaveLoadManager>.Instance.SaveAll();
    }
}
