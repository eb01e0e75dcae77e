/*
 * Cycles each configured renderer through its own list of materials, advancing every entry one
 * step every changeTime seconds for the object's lifetime. ChangeNeonObj pairs a renderer with its
 * materials and the index currently shown.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ChangeNeonObj
{
    public MeshRenderer meshRenderer;
    public Material[] materials;
    [HideInInspector] public int currentIndex;
}

public class StageChangeNeon : MonoBehaviour
{
    [SerializeField] 
    private ChangeNeonObj[] changeNeonObjs;

    [SerializeField]
    private float changeTime = 2f;

    private void Start()
    {
        StartCoroutine(ToggleMaterialsLoop());
    }

    private IEnumerator ToggleMaterialsLoop()
    {
        while (true)
        {
            foreach (var obj in changeNeonObjs)
            {
                // Entries with no renderer or no materials are skipped, which also keeps the
                // modulo below from dividing by zero.
                if (obj.meshRenderer == null || obj.materials.Length == 0)
                    continue;

                // マテリアルを次に切り替え
                obj.currentIndex = (obj.currentIndex + 1) % obj.materials.Length;
                // currentIndex starts at 0 and is advanced before use, so with three materials the
                // order shown is 1, 2, 0, 1 and so on.
                obj.meshRenderer.material = obj.materials[obj.currentIndex];
            }

            // 一定時間待つ（ここでは2秒ごとに切り替え）
            yield return new WaitForSeconds(changeTime);
        }
    }
}
