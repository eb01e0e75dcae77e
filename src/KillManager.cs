/*
 * Counts enemy kills for the current stage, shows the count in a TextMeshPro label and passes each
 * kill on to GameDataManager's run record.
 */
using TMPro;
using UnityEngine;
using static UnityEngine.Rendering.DebugUI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class KillManager : SingletonMonoBehaviour<KillManager>
{
    [Header("Kill")]
    [SerializeField]
    private TextMeshProUGUI killText;

    private int killCount = 0;

    private void Start()
    {
        UIUpdate();
    }

    // ステージの始めに撃破数をリセット
    public void Init()
    {
        killCount = 0;
        UIUpdate();
    }

    // 撃破数UIをアップデート
    public void UIUpdate()
    {
        killText.text = killCount.ToString();
        
    }

    // 敵死んだ数を加算
    public void EnemyKill()
    {
        // Init resets this local count, while GameDataManager's count resets with StartStage.
        killCount++;
        SingletonMonoBehaviour<GameDataManager>.Instance.AddKillCount(1);
        UIUpdate();

    }
}
