/*
 * Applies a fixed damage affect to each living controller passed to OnEnterZone. It uses a trigger
 * collider, and its ability values come from a monster entry multiplied by the local player's
 * level.
 */
using UnityEngine;

namespace Ire
{
  public class ZoneController : MoveController
  {
    public int monsterIndex = 0;
    protected SDataAffect affectData = new SDataAffect();

    protected override void Init()
    {
      base.Init();

      if (cachedCollider != null)
      {
        // Trigger mode reports entries without blocking movement.
        cachedCollider.isTrigger = true;
        cachedCollider.enabled = true;
      }
    }

    public override void Reset()
    {
      SetAbility();

      if (affectData != null)
      {
        affectData.Type = AffectType.Damage;
        affectData.DestructionType = DestructionType.None;
        affectData.AttackRate = 10000;
        affectData.ElementRate = 10000;
        affectData.AbnormalRate = 10000;
        affectData.DefenseRate = 10000;
        affectData.NormalAttackLevel = 1;
        affectData.GuardAttackLevel = 1;
        affectData.Defensible = false;
        // One application of damage per affect.
        affectData.NumDot = 1;
        affectData.EffectName = string.Empty;
        affectData.EffectDummyName = string.Empty;
      }
    }

    protected override void SetAbility()
    {
      SDataMonster monster = SystemDataMgr.Instance.MonsterMgr.Find(monsterIndex);
      if (monster != null)
      {
        elementType = monster.ElementType;
        abnormalType = monster.AbnormalType;
        guardLevel = 0;

        InitAbilityVariable();

        ability.Init(monster.Ability);
    
        if (Player.Instance != null)
        {
          level = Player.Instance.Level;

          // Powers scale linearly with player level; for example, attack 50 at level 12 becomes
          // 600.
          ability.AttackPower *= level;
          ability.ElementPower *= level;
          ability.AbnormalPower *= level;
        }
      }
    }

    protected override void Update()
    {
    }

    public void OnEnterZone(MoveController target)
    {
      // Each call adds a new affect, so every reported entry applies damage again.
      if (target.HP != null && target.HP.IsAlive)
      {
        Affect affect = CreateAffect(target);
        if (affect != null)
          target.AddAffect(affect);
      }
    }

    protected Affect CreateAffect(MoveController target)
    {
      if (affectData != null)
      {
        Affect affect = new Affect_Damage();
        // Every zone affect uses the Enclose action type, a zero vector and false.
        affect.Init(this
                   ,target
                   ,ActionType.Enclose
                   ,affectData
                   ,Vector3.zero
                   ,false);

        return affect;
      }

      return null;
    }
  }
}
