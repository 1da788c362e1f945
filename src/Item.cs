/*
 * Defines the item data records and an item-ability table that is filled from CSV text. SDataItem
 * is one item's record and holds a lookup record (SDataItemLookup) and an ability record
 * (SDataItemAbility); SystemData_ItemAbility and SystemData_ItemLookup hold arrays of those two
 * record types. SystemData_ItemAbilityTable is separate: Load parses CSV text by column position
 * into a list of Row objects, and the GetAt, Find_ and FindAll_ methods then search that list. A
 * table must be loaded before it is queried, because until then it holds no rows.
 */
using UnityEngine;

namespace Ire
{
  //--------------------------------------------------------------------------------
  // 메인 데이터
  [System.Serializable]
  public class SDataItem
  {
    /// <summary>
    /// 인덱스
    /// </summary>
    [SerializeField] public int Index;

    /// <summary>
    /// 카테고리
    /// </summary>
    [SerializeField] public BMNet.ItemCategory Category;

    /// <summary>
    /// 타입
    /// </summary>
    [SerializeField] public BMNet.ItemType Type;
    
    /// <summary>
    /// 소속그룹
    /// </summary>
    [SerializeField] public string Group;

    /// <summary>
    /// 서브그룹
    /// </summary>
    [SerializeField] public string SubGroup;

    /// <summary>
    /// 구매타입
    /// </summary>
    [SerializeField] public BMNet.TradeType BuyType = BMNet.TradeType.None;

    /// <summary>
    /// 판매타입
    /// </summary>
    [SerializeField] public BMNet.TradeType SellType = BMNet.TradeType.None;

    /// <summary>
    /// 등급
    /// </summary>
    [SerializeField] public int Grade;
    
    /// <summary>
    /// 단계
    /// </summary>
    [SerializeField] public int Step;

    /// <summary>
    /// 구매가
    /// </summary>
    [SerializeField] public int BuyPrice;

    /// <summary>
    /// 판매가
    /// </summary>
    [SerializeField] public int SellPrice;

    /// <summary>
    /// 스킬개조 가격
    /// </summary>
    [SerializeField] public int ReforgingSkillPrice;

    /// <summary>
    /// 소켓추가 가격
    /// </summary>
    [SerializeField] public int AddShardSlotPrice;

    /// <summary>
    /// 최대소지수
    /// </summary>
    [SerializeField] public int MaxCount;
    
    /// <summary>
    /// 최대 보석소켓갯수
    /// </summary>
    [SerializeField] public int MaxGemSocket;

    /// <summary>
    /// 강화 경험치
    /// </summary>
    [SerializeField] public int UpgradeExp;

    /// <summary>
    /// 강화 아이템인덱스
    /// </summary>
    [SerializeField] public int UpgradeIndex;

    /// <summary>
    /// 재료결정
    /// </summary>
    [SerializeField] public int Compose;

    /// <summary>
    /// 재료결정
    /// </summary>
    [SerializeField] public int ComposeIndex;

    /// <summary>
    /// 분해너용인덱스 ( 액세서리조각은 무기방어구 )
    /// </summary>
    [SerializeField] public int Disassemble;

    /// <summary>
    /// 분해 가격 (개당)
    /// </summary>
    [SerializeField] public int DisassemblePrice;

    /// <summary>
    /// 분해 아이템인덱스
    /// </summary>
    [SerializeField] public int DisassembleRewardIndex;

    /// <summary>
    /// 분해 아이템 갯수
    /// </summary>
    [SerializeField] public int DisassembleRewardAmount;

    /// <summary>
    /// 최소 스킬갯수
    /// </summary>
    [SerializeField] public int MinSkillCount;

    /// <summary>
    /// 최대 스킬갯수
    /// </summary>
    [SerializeField] public int MaxSkillCount;
    
    /// <summary>
    /// 스킬랜덤인덱스
    /// </summary>
    [SerializeField] public int RandomSkillIndex;

    /// <summary>
    /// 최소 조각슬롯
    /// </summary>
    [SerializeField] public int MinShardSlot;

    /// <summary>
    /// 최대 조각슬롯
    /// </summary>
    [SerializeField] public int MaxShardSlot;

    /// <summary>
    /// 최대 제한
    /// </summary>
    [SerializeField] public int LimitShardSlot;

    /// <summary>
    /// 초기화 보너스
    /// </summary>
    [SerializeField] public int BonusReset;

    /// <summary>
    /// 초월인덱스
    /// </summary>
    [SerializeField] public int TranscendenceIndex;

    /// <summary>
    /// 초월EXP
    /// </summary>
    [SerializeField] public int TranscendenceEXP;

    /// <summary>
    /// 초월Gold
    /// </summary>
    [SerializeField] public int TranscendenceGold;

    /// <summary>
    /// 상점구입
    /// </summary>                        
    [SerializeField] public int[] ShopBuyIndex;

    /// <summary>
    /// 드랍되는 퀘스트
    /// </summary>
    [SerializeField] public string[] DropQuestIndex;

    /// <summary>
    /// 프리팹이름
    /// </summary>
    [SerializeField] public string Prefab = string.Empty;

    /// <summary>
    /// 택스춰이름
    /// </summary>
    [SerializeField] public string Texture = string.Empty;

    /// <summary>
    /// 노말이름
    /// </summary>
    [SerializeField] public string Normal = string.Empty;

    /// <summary>
    /// 아이콘이름
    /// </summary>
    [SerializeField] public string IconName = string.Empty;

    /// <summary>
    /// Localize has an empty-string initializer, like the name fields above it.
    /// </summary>
    [SerializeField] public string Localize = string.Empty;
    /// <summary>
    /// Rarity has no initializer, unlike the string fields above it, so an item created in code
    /// holds null here until a value is assigned.
    /// </summary>
    [SerializeField] public string Rarity;

    /// <summary>
    /// Lookup has no initializer, so it stays null on an item created in code until a record is
    /// assigned.
    /// </summary>
    [SerializeField] public SDataItemLookup Lookup;
    /// <summary>
    /// Ability has no initializer either, so callers need a null check on items that were not
    /// filled from data.
    /// </summary>
    [SerializeField] public SDataItemAbility Ability;
  }
  
  //--------------------------------------------------------------------------------
  [System.Serializable]
  public class SystemData_ItemAbility : SystemData_Base
  {
    /// <summary>
    /// data holds one entry per ability record, in the order it was filled.
    /// </summary>
    [SerializeField]
    public SDataItemAbility[] data;
  }
  //--------------------------------------------------------------------------------
  [System.Serializable]
  public class SDataItemAbility
  {
    /// <summary>
    /// Index identifies this ability record.
    /// </summary>
    [SerializeField] public int Index;

    [SerializeField] public ElementType ElementType;
    [SerializeField] public AbnormalType AbnormalType;
    [SerializeField] public int GuardLevel;
    /// <summary>
    /// The eleven Tc fields match, in name and order, the float columns 16 to 26 that the CSV table
    /// parses into Row; each starts at 0f.
    /// </summary>
    [SerializeField] public float TcForce = 0f;
    [SerializeField] public float TcAttackPower = 0f;
    [SerializeField] public float TcElementPower = 0f;
    [SerializeField] public float TcAbnormalPower = 0f;
    [SerializeField] public float TcCriticalRate = 0f;
    [SerializeField] public float TcStability = 0f;
    [SerializeField] public float TcDefensePower = 0f;
    [SerializeField] public float TcFireResist = 0f;
    [SerializeField] public float TcWindResist = 0f;
    [SerializeField] public float TcElectronicResist = 0f;
    [SerializeField] public float TcDarknessResist = 0f;

    /// <summary>
    /// Ability is created with the record, so a record built in code never has a null Ability.
    /// </summary>
    [SerializeField] public Ability Ability = new Ability();
  }
  //--------------------------------------------------------------------------------------------------------------
  public class SystemData_ItemAbilityTable
  {
    /// <summary>
    /// isLoaded becomes true only after Load has parsed every data row.
    /// </summary>
    private bool isLoaded = false;
    /// <summary>
    /// rowList is one list created with the table; Load clears and refills this same list instead
    /// of replacing it.
    /// </summary>
    private System.Collections.Generic.List<Row> rowList = new System.Collections.Generic.List<Row>();

    public SystemData_ItemAbilityTable() { }
    public bool IsLoaded() { return this.isLoaded; }
    /// <summary>
    /// Returns the table's own list, not a copy, so adding or removing rows through it changes what
    /// every Find_ method and NumRows see.
    /// </summary>
    public System.Collections.Generic.List<Row> GetRowList() { return this.rowList; }

    /// <summary>
    /// Parses CSV text where the first row is a header and each later row is one ability record,
    /// read by fixed column position from column 0 to column 26.
    /// </summary>
    public void Load(string csv)
    {
      // Clearing first makes a second Load replace the previous rows instead of appending to them.
      this.rowList.Clear();
      // v[row][column] holds the cell text, and row 0 is the header.
      string[][] v = C2TPro.CsvParser.Parse(csv);

      // Starting at 1 skips the header; CSV text that holds only a header leaves the list empty,
      // and isLoaded is still set to true.
      for (int i = 1; i < v.Length; i++)
      {
        // A new Row is made for each line, so no values carry over from one row to the next.
        Row newRow = new Row();
        // An empty cell becomes 0, for example ",Blade,..." gives Index 0, while text that is not
        // an integer makes Convert.ToInt32 throw and stops the load.
        newRow.Index = !string.IsNullOrEmpty(v[i][0]) ? System.Convert.ToInt32(v[i][0]) : 0;
        // The three text columns are copied as they are, with no default for empty cells.
        newRow.Name = v[i][1];
        newRow.ElementType = v[i][2];
        newRow.AbnormalType = v[i][3];
        // Columns 4 to 15 use the same rule: an empty cell gives 0, and any other cell must be
        // integer text.
        newRow.GuardLevel = !string.IsNullOrEmpty(v[i][4]) ? System.Convert.ToInt32(v[i][4]) : 0;
        newRow.Force = !string.IsNullOrEmpty(v[i][5]) ? System.Convert.ToInt32(v[i][5]) : 0;
        newRow.AttackPower = !string.IsNullOrEmpty(v[i][6]) ? System.Convert.ToInt32(v[i][6]) : 0;
        newRow.ElementPower = !string.IsNullOrEmpty(v[i][7]) ? System.Convert.ToInt32(v[i][7]) : 0;
        newRow.AbnormalPower = !string.IsNullOrEmpty(v[i][8]) ? System.Convert.ToInt32(v[i][8]) : 0;
        newRow.CriticalRate = !string.IsNullOrEmpty(v[i][9]) ? System.Convert.ToInt32(v[i][9]) : 0;
        newRow.Stability = !string.IsNullOrEmpty(v[i][10]) ? System.Convert.ToInt32(v[i][10]) : 0;
        newRow.DefensePower = !string.IsNullOrEmpty(v[i][11]) ? System.Convert.ToInt32(v[i][11]) : 0;
        newRow.FireResist = !string.IsNullOrEmpty(v[i][12]) ? System.Convert.ToInt32(v[i][12]) : 0;
        newRow.WindResist = !string.IsNullOrEmpty(v[i][13]) ? System.Convert.ToInt32(v[i][13]) : 0;
        newRow.ElectronicResist = !string.IsNullOrEmpty(v[i][14]) ? System.Convert.ToInt32(v[i][14]) : 0;
        newRow.DarknessResist = !string.IsNullOrEmpty(v[i][15]) ? System.Convert.ToInt32(v[i][15]) : 0;
        // Columns 16 to 26 are parsed with InvariantCulture, so "1.25" gives 1.25f whatever the
        // device locale, and an empty cell gives 0f.
        newRow.TcForce = !string.IsNullOrEmpty(v[i][16]) ? System.Convert.ToSingle(v[i][16], System.Globalization.CultureInfo.InvariantCulture) : 0f;
        newRow.TcAttackPower = !string.IsNullOrEmpty(v[i][17]) ? System.Convert.ToSingle(v[i][17], System.Globalization.CultureInfo.InvariantCulture) : 0f;
        newRow.TcElementPower = !string.IsNullOrEmpty(v[i][18]) ? System.Convert.ToSingle(v[i][18], System.Globalization.CultureInfo.InvariantCulture) : 0f;
        newRow.TcAbnormalPower = !string.IsNullOrEmpty(v[i][19]) ? System.Convert.ToSingle(v[i][19], System.Globalization.CultureInfo.InvariantCulture) : 0f;
        newRow.TcCriticalRate = !string.IsNullOrEmpty(v[i][20]) ? System.Convert.ToSingle(v[i][20], System.Globalization.CultureInfo.InvariantCulture) : 0f;
        newRow.TcStability = !string.IsNullOrEmpty(v[i][21]) ? System.Convert.ToSingle(v[i][21], System.Globalization.CultureInfo.InvariantCulture) : 0f;
        newRow.TcDefensePower = !string.IsNullOrEmpty(v[i][22]) ? System.Convert.ToSingle(v[i][22], System.Globalization.CultureInfo.InvariantCulture) : 0f;
        newRow.TcFireResist = !string.IsNullOrEmpty(v[i][23]) ? System.Convert.ToSingle(v[i][23], System.Globalization.CultureInfo.InvariantCulture) : 0f;
        newRow.TcWindResist = !string.IsNullOrEmpty(v[i][24]) ? System.Convert.ToSingle(v[i][24], System.Globalization.CultureInfo.InvariantCulture) : 0f;
        newRow.TcElectronicResist = !string.IsNullOrEmpty(v[i][25]) ? System.Convert.ToSingle(v[i][25], System.Globalization.CultureInfo.InvariantCulture) : 0f;
        newRow.TcDarknessResist = !string.IsNullOrEmpty(v[i][26]) ? System.Convert.ToSingle(v[i][26], System.Globalization.CultureInfo.InvariantCulture) : 0f;

        // Rows are added in file order, which decides which row a Find_ method returns when
        // several match.
        this.rowList.Add(newRow);
      }
      // If any row throws during parsing, this line is never reached, and rows added before the
      // failure stay in the list.
      this.isLoaded = true;
    }

    /// <summary>
    /// Counts data rows only, because the header row is never added.
    /// </summary>
    public int NumRows() { return this.rowList.Count; }

    /// <summary>
    /// Returns the row at position i in file order, which is not the row whose Index field equals
    /// i.
    /// </summary>
    public Row GetAt(int i)
    {
      // Any i at or beyond the row count returns null instead of throwing; a negative i still
      // reaches the list indexer, which throws.
      if (this.rowList.Count <= i)
        return null;
      return this.rowList[i];
    }

    /// <summary>
    /// Each Find_ method scans the list from the start and returns the first row whose field equals
    /// the value, or null when none match.
    /// </summary>
    public Row Find_Index(int find) { return this.rowList.Find(x => x.Index == find); }
    /// <summary>
    /// Each FindAll_ method returns a new list of every matching row in file order, or an empty
    /// list when none match.
    /// </summary>
    public System.Collections.Generic.List<Row> FindAll_Index(int find) { return this.rowList.FindAll(x => x.Index == find); }

    /// <summary>
    /// String fields are compared with ==, which is an exact, case-sensitive comparison, so "blade"
    /// does not find "Blade".
    /// </summary>
    public Row Find_Name(string find) { return this.rowList.Find(x => x.Name == find); }
    public System.Collections.Generic.List<Row> FindAll_Name(string find) { return this.rowList.FindAll(x => x.Name == find); }

    public Row Find_ElementType(string find) { return this.rowList.Find(x => x.ElementType == find); }
    public System.Collections.Generic.List<Row> FindAll_ElementType(string find) { return this.rowList.FindAll(x => x.ElementType == find); }

    public Row Find_AbnormalType(string find) { return this.rowList.Find(x => x.AbnormalType == find); }
    public System.Collections.Generic.List<Row> FindAll_AbnormalType(string find) { return this.rowList.FindAll(x => x.AbnormalType == find); }

    /// <summary>
    /// Integer lookups compare exact values, so searching GuardLevel 0 also returns rows whose cell
    /// was left empty.
    /// </summary>
    public Row Find_GuardLevel(int find) { return this.rowList.Find(x => x.GuardLevel == find); }
    public System.Collections.Generic.List<Row> FindAll_GuardLevel(int find) { return this.rowList.FindAll(x => x.GuardLevel == find); }

    public Row Find_Force(int find) { return this.rowList.Find(x => x.Force == find); }
    public System.Collections.Generic.List<Row> FindAll_Force(int find) { return this.rowList.FindAll(x => x.Force == find); }

    public Row Find_AttackPower(int find) { return this.rowList.Find(x => x.AttackPower == find); }
    public System.Collections.Generic.List<Row> FindAll_AttackPower(int find) { return this.rowList.FindAll(x => x.AttackPower == find); }

    public Row Find_ElementPower(int find) { return this.rowList.Find(x => x.ElementPower == find); }
    public System.Collections.Generic.List<Row> FindAll_ElementPower(int find) { return this.rowList.FindAll(x => x.ElementPower == find); }

    public Row Find_AbnormalPower(int find) { return this.rowList.Find(x => x.AbnormalPower == find); }
    public System.Collections.Generic.List<Row> FindAll_AbnormalPower(int find) { return this.rowList.FindAll(x => x.AbnormalPower == find); }

    public Row Find_CriticalRate(int find) { return this.rowList.Find(x => x.CriticalRate == find); }
    public System.Collections.Generic.List<Row> FindAll_CriticalRate(int find) { return this.rowList.FindAll(x => x.CriticalRate == find); }

    public Row Find_Stability(int find) { return this.rowList.Find(x => x.Stability == find); }
    public System.Collections.Generic.List<Row> FindAll_Stability(int find) { return this.rowList.FindAll(x => x.Stability == find); }

    public Row Find_DefensePower(int find) { return this.rowList.Find(x => x.DefensePower == find); }
    public System.Collections.Generic.List<Row> FindAll_DefensePower(int find) { return this.rowList.FindAll(x => x.DefensePower == find); }

    public Row Find_FireResist(int find) { return this.rowList.Find(x => x.FireResist == find); }
    public System.Collections.Generic.List<Row> FindAll_FireResist(int find) { return this.rowList.FindAll(x => x.FireResist == find); }

    public Row Find_WindResist(int find) { return this.rowList.Find(x => x.WindResist == find); }
    public System.Collections.Generic.List<Row> FindAll_WindResist(int find) { return this.rowList.FindAll(x => x.WindResist == find); }

    public Row Find_ElectronicResist(int find) { return this.rowList.Find(x => x.ElectronicResist == find); }
    public System.Collections.Generic.List<Row> FindAll_ElectronicResist(int find) { return this.rowList.FindAll(x => x.ElectronicResist == find); }

    public Row Find_DarknessResist(int find) { return this.rowList.Find(x => x.DarknessResist == find); }
    public System.Collections.Generic.List<Row> FindAll_DarknessResist(int find) { return this.rowList.FindAll(x => x.DarknessResist == find); }

    /// <summary>
    /// Float lookups use exact equality, so a search value must have the same float bits as the
    /// parsed cell: 0.5f finds a "0.5" cell, but a value computed as 0.1f * 5 might not.
    /// </summary>
    public Row Find_TcForce(float find) { return this.rowList.Find(x => x.TcForce == find); }
    public System.Collections.Generic.List<Row> FindAll_TcForce(float find) { return this.rowList.FindAll(x => x.TcForce == find); }

    public Row Find_TcAttackPower(float find) { return this.rowList.Find(x => x.TcAttackPower == find); }
    public System.Collections.Generic.List<Row> FindAll_TcAttackPower(float find) { return this.rowList.FindAll(x => x.TcAttackPower == find); }

    public Row Find_TcElementPower(float find) { return this.rowList.Find(x => x.TcElementPower == find); }
    public System.Collections.Generic.List<Row> FindAll_TcElementPower(float find) { return this.rowList.FindAll(x => x.TcElementPower == find); }

    public Row Find_TcAbnormalPower(float find) { return this.rowList.Find(x => x.TcAbnormalPower == find); }
    public System.Collections.Generic.List<Row> FindAll_TcAbnormalPower(float find) { return this.rowList.FindAll(x => x.TcAbnormalPower == find); }

    public Row Find_TcCriticalRate(float find) { return this.rowList.Find(x => x.TcCriticalRate == find); }
    public System.Collections.Generic.List<Row> FindAll_TcCriticalRate(float find) { return this.rowList.FindAll(x => x.TcCriticalRate == find); }

    public Row Find_TcStability(float find) { return this.rowList.Find(x => x.TcStability == find); }
    public System.Collections.Generic.List<Row> FindAll_TcStability(float find) { return this.rowList.FindAll(x => x.TcStability == find); }

    public Row Find_TcDefensePower(float find) { return this.rowList.Find(x => x.TcDefensePower == find); }
    public System.Collections.Generic.List<Row> FindAll_TcDefensePower(float find) { return this.rowList.FindAll(x => x.TcDefensePower == find); }

    public Row Find_TcFireResist(float find) { return this.rowList.Find(x => x.TcFireResist == find); }
    public System.Collections.Generic.List<Row> FindAll_TcFireResist(float find) { return this.rowList.FindAll(x => x.TcFireResist == find); }

    public Row Find_TcWindResist(float find) { return this.rowList.Find(x => x.TcWindResist == find); }
    public System.Collections.Generic.List<Row> FindAll_TcWindResist(float find) { return this.rowList.FindAll(x => x.TcWindResist == find); }

    public Row Find_TcElectronicResist(float find) { return this.rowList.Find(x => x.TcElectronicResist == find); }
    public System.Collections.Generic.List<Row> FindAll_TcElectronicResist(float find) { return this.rowList.FindAll(x => x.TcElectronicResist == find); }

    public Row Find_TcDarknessResist(float find) { return this.rowList.Find(x => x.TcDarknessResist == find); }
    public System.Collections.Generic.List<Row> FindAll_TcDarknessResist(float find) { return this.rowList.FindAll(x => x.TcDarknessResist == find); }

    /// <summary>
    /// Row is one parsed CSV line; its public fields can be changed by any holder of the row.
    /// </summary>
    public class Row
    {
      /// <summary>
      /// Index comes from column 0, Name from 1, ElementType from 2 and AbnormalType from 3.
      /// </summary>
      public int Index;
      public string Name;
      public string ElementType;
      public string AbnormalType;
      /// <summary>
      /// GuardLevel and the integer stat fields through DarknessResist come from columns 4 to 15,
      /// in this order.
      /// </summary>
      public int GuardLevel;
      public int Force;
      public int AttackPower;
      public int ElementPower;
      public int AbnormalPower;
      public int CriticalRate;
      public int Stability;
      public int DefensePower;
      public int FireResist;
      public int WindResist;
      public int ElectronicResist;
      public int DarknessResist;
      /// <summary>
      /// The Tc float fields come from columns 16 to 26, in this order.
      /// </summary>
      public float TcForce;
      public float TcAttackPower;
      public float TcElementPower;
      public float TcAbnormalPower;
      public float TcCriticalRate;
      public float TcStability;
      public float TcDefensePower;
      public float TcFireResist;
      public float TcWindResist;
      public float TcElectronicResist;
      public float TcDarknessResist;
    }
  }
  //--------------------------------------------------------------------------------
  [System.Serializable]
  public class SystemData_ItemLookup : SystemData_Base
  {
    /// <summary>
    /// data holds one entry per lookup record, in the order it was filled.
    /// </summary>
    [SerializeField]
    public SDataItemLookup[] data;
  }
  //--------------------------------------------------------------------------------
  [System.Serializable]
  public class SDataItemLookup
  {
    /// <summary>
    /// 인덱스
    /// </summary>
    [SerializeField] public int Index;

    /// <summary>
    /// 어택보너스
    /// </summary>
    [SerializeField] public int BonusAttackPower;

    /// <summary>
    /// 엘리멘탈보너스
    /// </summary>
    [SerializeField] public int BonusElementPower;

    /// <summary>
    /// 어브노말보너스
    /// </summary>
    [SerializeField] public int BonusAbnormalPower;

    //스킬포인트 보유
    [SerializeField] public SkillPoint[] SkillPoints = new SkillPoint[3];

    /// <summary>
    /// SkillPoint pairs a skill type with a value; a new one has Value 0 and Type Undefined.
    /// </summary>
    [System.Serializable]
    public class SkillPoint
    {
      [SerializeField] public int Value;
      /// <summary>
      /// Undefined is the default, so an entry that was never set still has a type that can be
      /// checked.
      /// </summary>
      [SerializeField] public BMNet.SkillType Type = BMNet.SkillType.Undefined;
    }
  }
}
