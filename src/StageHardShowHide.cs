/*
 * At startup deactivates both object groups, then reactivates the normal-only group in Normal mode
 * and the hard-only group in every other mode.
 */
using UnityEngine;
public class StageHardShowHide : MonoBehaviour
{
    [Header("ノーマルオンリー")]
    [SerializeField]
    private GameObject[] normalObj;
    [Header("ハードオンリー")]
    [SerializeField]
    private GameObject[] hardObj;

    void Start()
    {
        foreach (GameObject obj in normalObj)
        {
            obj.SetActive(false);
        }
        foreach (GameObject obj in hardObj)
        {
            obj.SetActive(false);
        }
        // An object listed in both arrays ends up active, since activation runs after all
        // deactivation.
        if(SingletonMonoBehaviour<GameDataManager>.Instance.GetGameMode() == GameMode.Normal)
        {
            foreach (GameObject obj in normalObj)
            {
                obj.SetActive(true);
            }
        }
        else
        {
            foreach (GameObject obj in hardObj)
            {
                obj.SetActive(true);
            }
        }
    }
}
