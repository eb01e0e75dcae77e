using System;

/// <summary>
/// Usage, clear and kill records kept per playable character, serialized with the save.
/// </summary>
[Serializable]
public class CharacterPlayData
{ 
    //타입별 캐릭터 사용수 .Type =캐릭터 넘버 
    public int useCount;

    //타입별 플레이 시간 
    public int totalPlayTime;

    //타입별 클리어횟수 
    public int clearCount;

    //타입별 최대 충전레벨
    public int maxChargeLv;

    // 타입별 처치 수 
    public int totalKillEnemy;

    //타입별 스토리 보스처치 여부
    public bool storyBoss;
 }
