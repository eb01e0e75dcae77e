/*
 * Tracks which NPC CharacterData entries are unlocked in activeNpc. Start registers the first four
 * npc entries, then after one frame hides every NPC object and lets CheckInit reveal two of them
 * based on progress. TalkButton forwards to the NPC chosen through InCharaNum, and maidoCat is
 * only saved and loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static DataEnum;

public class NPCManager : SingletonMonoBehaviour<NPCManager> {
    [Header("NPC")]
    public List<CharacterData> npc = new List<CharacterData>();

    [Header("NPCのオブジェクト")]
    [SerializeField] private GameObject[] npcObj;

    [Header("全てのNPC")]
    [SerializeField] private NPC[] nPCs;

    private List<CharacterData> activeNpc = new List<CharacterData>();

    private int inCharaNum = -1;

    private bool maidoCat = false;

    public SaveData NPCManagerToSaveData() {
        var d = new SaveData() {
            maidoCat = this.maidoCat
        };
        return d;
    }

    public void NPCManagerLoadFrom(SaveData data) {
        maidoCat = data.maidoCat;
    }

    void Start()
    {
        // The count is checked after each registration, so the loop stops once four entries
        // (indices 0 to 3) are registered.
        int backCount = 0;
        foreach (var n in npc) {
            RegisterChara(n);
            backCount++;
            if (backCount > 3) {
                break;
            }
        }
        StartCoroutine(Wait());
    }

    /// <summary>
    /// Waits one frame, then hides every NPC object before CheckInit turns the earned ones back on.
    /// </summary>
    IEnumerator Wait() {
        yield return null;
        foreach(var no in npcObj) {
            no.SetActive(false);
        }
        CheckInit();
	}

    public void RegisterChara(CharacterData n) {
        if(!activeNpc.Contains(n)) {
            activeNpc.Add(n);
        }
    }

    public bool GetUnlockNPC(CharacterData n) {
        if (activeNpc.Contains(n)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Needs at least six npc entries and two npcObj entries. Object 0 and npc[4] unlock after
    /// clearing story stage 1 at least once, and object 1 and npc[5] after 40 total level-ups.
    /// Calling it again adds no duplicates because RegisterChara skips known entries.
    /// </summary>
    public void CheckInit(bool maidoChance = false) {
        var ins = SingletonMonoBehaviour<GameDataManager>.Instance;
        if(ins.GetStageClearCount(StageEdition.Story, 1) > 0) {
            npcObj[0].SetActive(true);
            RegisterChara(npc[4]);
        }
        if(ins.allData.totalLevelUPCount >= 40) {
            npcObj[1].SetActive(true);
            RegisterChara(npc[5]);
        }
    }

    public void TalkButton() {
        // -1 means no NPC is selected, so the press is ignored.
        if(inCharaNum == -1) {
            return;
        }

        nPCs[inCharaNum].TalkButton();
    }

    public void InCharaNum(int num) {
        inCharaNum = num;
    }
}
