/*
 * Defines the Unity-serializable shape of quest data. Each SDataQuest carries one quest's numbers,
 * flags, enum-typed quest type and buffs, integer arrays and text fields, and SystemData_Quest
 * holds them as an array. No logic runs here; these classes only carry data.
 */
namespace Ire {
[System.Serializable]
public class SDataQuest {
    [UnityEngine.SerializeField]
    public int Index;
    [UnityEngine.SerializeField]
    public int Act;
    [UnityEngine.SerializeField]
    public int QuestLevel;
    [UnityEngine.SerializeField]
    public BMNet.QuestType QuestType;
    [UnityEngine.SerializeField]
    public int PlayLevel;
    [UnityEngine.SerializeField]
    public int PrevIndex;
    [UnityEngine.SerializeField]
    public int PrevLevel;
    [UnityEngine.SerializeField]
    public int LimitTime;
    [UnityEngine.SerializeField]
    public int EXP;
    [UnityEngine.SerializeField]
    public int Gold;
    [UnityEngine.SerializeField]
    public int Boss;
    [UnityEngine.SerializeField]
    public int[] Monsters;
    [UnityEngine.SerializeField]
    public int[] DropItems;
    [UnityEngine.SerializeField]
    public int RecommendLevel;
    [UnityEngine.SerializeField]
    public string[] RecommendAttack;
    [UnityEngine.SerializeField]
    public string[] RecommendDefense;
    /// <summary>
    /// CorruptBuff, CompanionBuff and QuestType are enums. Unity stores enum fields by their
    /// numeric value, so renumbering members in those enums changes what existing serialized data
    /// decodes to.
    /// </summary>
    [UnityEngine.SerializeField]
    public BMNet.SkillType CorruptBuff;
    [UnityEngine.SerializeField]
    public BMNet.SkillType CompanionBuff;
    [UnityEngine.SerializeField]
    public int FirstClearReward;
    [UnityEngine.SerializeField]
    public bool EnableAutoFight;
    [UnityEngine.SerializeField]
    public int RevivePotion;
    [UnityEngine.SerializeField]
    public int RecoveryPotion;
    [UnityEngine.SerializeField]
    public int ReviveLimit;
    [UnityEngine.SerializeField]
    public int EarnGuildFame;
    [UnityEngine.SerializeField]
    public int EventFlow;
    [UnityEngine.SerializeField]
    public int SubQuest1;
    [UnityEngine.SerializeField]
    public int SubQuest2;
    [UnityEngine.SerializeField]
    public int SubQuest3;
    [UnityEngine.SerializeField]
    public string Scene;
}
[System.Serializable]
public class SystemData_Quest : SystemData_Base {
    /// <summary>
    /// Entries keep their serialized order; nothing here indexes or searches them.
    /// </summary>
    [UnityEngine.SerializeField]
    public SDataQuest[] data;
}
}
