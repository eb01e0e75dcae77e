/*
 * Holds the current floor index and the stage's floor count, and writes both to two labels. Init
 * resets the index to 0 with a new maximum, FloorUpdate sets the index directly, and FloorNext
 * steps it by one; each one redraws immediately.
 */
using TMPro;
using UnityEngine;

public class FloorManager : SingletonMonoBehaviour<FloorManager>
{
    [SerializeField] private TextMeshProUGUI floorText;
    [SerializeField] private TextMeshProUGUI floorMaxText;

    private int floorNum;
    private int floorMax;

    public void Init(int max)
    {
        floorNum = 0;
        floorMax = max;
        UIUpdate();
    }

    public void FloorUpdate(int num)
    {

        floorNum = num;
        UIUpdate();
    }

    public void FloorNext()
    {
        floorNum++;
        UIUpdate();
    }

    private void UIUpdate()
    {
        // 画面上での階層表示用
        floorText.text = (floorNum + 1).ToString(); // 表示上の「何階層にいるか」

        // The index is zero-based but shown one-based, and at or past floorMax it reads "Boss!".
        // With max 3, indices 0, 1 and 2 show 1, 2 and 3, and index 3 shows "Boss!".
        if (floorNum >= floorMax)
        {
            floorText.text = "Boss!";
        }

        floorMaxText.text = floorMax.ToString();
    }
}
