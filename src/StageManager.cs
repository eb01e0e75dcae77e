/*
 * Handles stage display and setup: shows or hides the loop counter, looks up cut-ins by effect ID,
 * and spawns a stage prefab as its own child, keeping it in insObj so StageInit can destroy it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class StageManager : SingletonMonoBehaviour<StageManager>
{
    private GameObject insObj;

    [Header("Waveの表示")] 
    public TMP_Text valueTex;
    public TMP_Text maxValueTex;

    [Header("Loopの表示")] 
    public GameObject loopObj;

    public TMP_Text loopText;

    [Header("カットイン")] 
    public List<StageCutINData> cutInData;
    public CutInData missCutIN;

    [Header("スライム同士の距離")] 
    public float spacing = 1.5f;


    [Header("Z軸への距離")] 
    public float verticalSpacing = 1.2f;

    [Header("サイドメニュー")] 
    public SideObjectEntry[] sideTable;
    [Header("現在のプログラムからセットする")]
    public WaveManager waveManager;

    [Serializable]
    public class SideObjectEntry
    {
        public GameObject prefab;
        public float weight;
    }

    
    //EffectIDからカットインを返す
    public CutInData GetCutIN(EffectID eID)
    {
        // Returns the cutInData of the first entry whose effectID equals eID.
        var set = cutInData.FirstOrDefault(x => x.effectID == eID).cutInData;
        return set;
    }

    public void SetLoop()
    {
        loopObj.SetActive(true);
        // Shows ItemManager's current loopCount; the text is not refreshed until SetLoop is called
        // again.
        loopText.text = ItemManager.Instance.loopCount.ToString();
    }
    
    public void HideLoop()
    {
        loopObj.SetActive(false);
        loopText.text = "0";
    }

    public void StageIns(GameObject prefab)
    {
        // An earlier stage is not removed here, so StageInit must run first or the old instance
        // stays while insObj drops it.
        GameObject newOb = Instantiate(prefab,this.transform);
        insObj = newOb;
        if (newOb.TryGetComponent<WaveManager>(out var wave))
        {
            wave.StageInit();
        }
    }

    public void StageInit()
    {
        if (insObj != null)
        {
            Destroy(insObj);
        }
    }
}
