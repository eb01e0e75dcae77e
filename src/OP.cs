/*
 * Drives the opening sequence. Animation events play sound effects by index and switch to the
 * Okiru state. When the fall ends, the OP talk runs with EndStory as its callback, which notifies
 * GameDataManager and GM, selects Story stage 0, starts the game with stageObj and destroys this
 * object 0.4 seconds later.
 */
using UnityEngine;

public class OP : MonoBehaviour
{
    [Header("インベントリのUI管理")]
    [SerializeField]
    private string[] seName;
    [SerializeField]
    private Animator anime;
    [Header("最初のステージ")]
    [SerializeField]
    private GameObject stageObj;

    void Start()
    {
        
    }

    public void ShotSound(int num)
    {
        // An empty name in a slot means no sound for that event; an index outside seName throws.
        if (seName[num] == "")
            return;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(seName[num]);
    }

    public void FallEnd()
    {
        SingletonMonoBehaviour<TalkUI>.Instance.SetTalk("OP", EndStory, true);
    }

    public void EndStory()
    {
        SingletonMonoBehaviour<GameDataManager>.Instance.SetOP();
        SingletonMonoBehaviour<GM>.Instance.OPEnd();
        SingletonMonoBehaviour<GameDataManager>.Instance.SetCurrentStage(StageEdition.Story, 0);
        SingletonMonoBehaviour<StartManager>.Instance.GameStart(stageObj);
        Destroy(this.gameObject, 0.4f);
    }

    public void ChangeAnime()
    {
        anime.Play("Okiru");
    }
}
