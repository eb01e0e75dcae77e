/*
 * Switches the wind direction on a timer while the game is in its Game state. Each change shows
 * only the UI object at the current index, plays "Right" on every animator for even indexes and
 * "Left" for odd ones, and shows the matching cloud particle object. Normal mode alternates
 * between indexes 0 and 1, while other modes cycle through every UI object.
 */
using ZALLEVEX;
using UnityEngine;

public class StageWind : MonoBehaviour
{
    [SerializeField] float changeTime = 35;
    [Header("インベントリのUI管理")]
    [SerializeField] GameObject[] gameObjects;
    [Header("風のアニメ")]
    [SerializeField] Animator[] animes;
    [Header("メッセージ")]
    [SerializeField] SideMessageData sideMessageData;
    [Header("雲のパーティクル")]
    [SerializeField] GameObject[] cloudPar;

    int windNum;
    float currentTime;
    void Start()
    {
        windNum = 0;
        Change();
    }

    private void Change()
    {
        if(SingletonMonoBehaviour<GameDataManager>.Instance.GetGameMode() == GameMode.Normal)
        {
            // The integer Range gives -5 to 9 here and -5 to -1 below. With 35 s, the wind holds
            // for 30 to 44 s in Normal mode and 30 to 34 s otherwise.
            currentTime = changeTime + Random.Range(-5, 10);
        }
        else
        {
            currentTime = changeTime + Random.Range(-5, 0);
        }

        foreach (GameObject item in gameObjects)
        {
            item.SetActive(false);
        }

        gameObjects[windNum].SetActive(true);

        foreach (Animator item in animes)
        {
            if (item != null)
            {
                item.Play(windNum % 2 == 0 ? "Right" : "Left");
            }
        }
        
        if (cloudPar.Length == 0)
        {
            return;
        }

        foreach (GameObject item in cloudPar)
        {
            item.SetActive(false);
        }

        // cloudPar needs an entry for every index windNum can reach.
        cloudPar[windNum].SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
        {
            return;
        }

        currentTime -= Time.deltaTime;
        if (currentTime <= 0f)
        {
            windNum++;
            if (SingletonMonoBehaviour<GameDataManager>.Instance.GetGameMode() == GameMode.Normal)
            {
                if (windNum > 1)
                {
                    windNum = 0;
                }
            }

            if (windNum > gameObjects.Length-1)
            {
                windNum = 0;
            }
            

            Change();

            // The message appears on each timed change but not on the first setup in Start.
            SingletonMonoBehaviour<SideMessageUI>.Instance.Show(sideMessageData);
        }
    }
}
