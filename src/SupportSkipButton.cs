/*
 * Skips the support effect through SupportManager, unless the all-time and current-stage support
 * counts are both at most 1.
 */
using UnityEngine;

public class SupportSkipButton : MonoBehaviour
{
    public void TapButton()
    {
        if (SingletonMonoBehaviour<GameDataManager>.Instance.allData.totalSupportCount <= 1
            && SingletonMonoBehaviour<GameDataManager>.Instance.currentStage.supportCount <= 1)
        {
            return;
        }

        SingletonMonoBehaviour<SupportManager>.Instance.Skip();
    }
}
