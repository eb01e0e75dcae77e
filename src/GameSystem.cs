using System;

/// <summary>
/// Unlock and achievement flags for modes, bosses and cosmetic options, plus the ending count,
/// serialized with the save.
/// </summary>
[Serializable]
public class GameSystem
{
    //사이드 메뉴
    public bool sideMenu;
    //하드모드 
    public bool hardMode;
    //무한 모드 
    public bool endlessMode;
    //OP 캐릭터 사용 
    public bool op;

    // 보조무기변경 난이도 업 
    public bool threeTypeAttack;
    // 강화제 사용 없이 스테이지 7까지 공략 
    public bool NoItemKing;
    //원래 외형 
    public bool colorVariations;

    //킹 등장 여부 
    public bool kingUnlock;
    // 킹 처치 
    public bool kingClear;
    //노댐킹 킬 여부  
    public bool NoDamageKing;


    // 엔딩 본 횟수
    public int endingCount;
    //불가침 효과 캐릭터를 사용해 킹을 처치
    public bool vacation;
    //관통 효과 캐릭터를 사용해 킹을 처치
    public bool killEmpKing;
}
