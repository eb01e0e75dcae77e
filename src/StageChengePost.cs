/*
 * Applies stage visuals at startup through StartManager: a post-processing profile unless postNum
 * is -1, a skybox unless skyBox is its zero value, and distortion when the flag is set.
 */
using UnityEngine;
public class StageChengePost : MonoBehaviour
{
    [Header("Postの番号 -1なら変えない")]
    [SerializeField]
    private int postNum;

    [Header("スカイボックスを変える時")]
    [SerializeField]
    private SkyBox skyBox;

    [Header("歪ませる時")]
    [SerializeField]
    private bool distortion;

    void Start()
    {
        if(postNum != -1)
            SingletonMonoBehaviour<StartManager>.Instance.SetProfile(postNum);

        if (skyBox != 0)
            SingletonMonoBehaviour<StartManager>.Instance.ChangeSkyBox(skyBox);

        if (distortion)
            SingletonMonoBehaviour<StartManager>.Instance.SetDistortion();
    }
}
