/*
 * Buffers button IDs pressed within a time window and checks them against every
 * SecretCodeDefinition after each press. The first definition that matches, in list order, gets
 * ExecuteReward, and the buffer is then cleared so the next press starts a new attempt.
 */
using System.Collections.Generic;
using UnityEngine;

public class SecretInputManager : SingletonMonoBehaviour<SecretInputManager>
{
    /// <summary>
    /// 秘密のコード定義
    /// </summary>
    [SerializeField]
    private List<SecretCodeDefinition> codes;

    /// <summary>
    /// 入力時間
    /// </summary>
    [SerializeField]
    private float timeLimit = 3f;        // 最初から最後まで全部の入力

    /// <summary>
    /// 記憶
    /// </summary>
    private List<int> currentInputs = new List<int>();
    private float startTime;
    private bool isActive;

    public void RegisterInput(int buttonId)
    {
        if (!isActive)
        {
            isActive = true;
            startTime = Time.time;
            currentInputs.Clear();
        }

        // 時間オーバー。リセットして改めて開始
        if (Time.time - startTime > timeLimit)
        {
            ResetSequence();
            isActive = true;
            startTime = Time.time;
        }

        currentInputs.Add(buttonId);
        CheckCodes();
    }
    /// <summary>
    /// 記憶したコードと秘密のコード定義に合致しているか判定
    /// </summary>
    void CheckCodes()
    {
        foreach (var code in codes)
        {
            if (code.Match(currentInputs, (Time.time - startTime)))
            {
                code.ExecuteReward();
                ResetSequence();
                return;
            }
        }
    }

    /// <summary>
    /// リセット
    /// </summary>
    void ResetSequence()
    {
        currentInputs.Clear();
        isActive = false;
    }
}
