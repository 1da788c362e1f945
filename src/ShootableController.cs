/*
 * Drives a fixed siege weapon through a small state machine. Reset loads monster and action data,
 * stores a camera focus point and enters Ready, which makes the parent Picker usable. OnPicked
 * checks HP, state and the bone balance, then calls StartFire, which picks the nearest hostile in
 * front of the weapon and switches to Aim. Each Update, RotateTo turns the Turn transform toward
 * the target and schedules Fire once it is aligned. In ResetFire it turns back, and Idle then
 * schedules Reload. On death the weapon either explodes through the game manager's Explosive or
 * decays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
  public class ShootableController : MoveController
  {
    /// <summary>
    /// Key into MonsterMgr for level, ability, HP and the name of the action list.
    /// </summary>
    public int monsterIndex = 0;

    /// <summary>
    /// Delay passed to Invoke when aiming finishes, before Fire runs.
    /// </summary>
    protected float fireDelay;
    /// <summary>
    /// Seconds that Idle waits before switching to Reload.
    /// </summary>
    protected float reloadDelay = 5.0f;
    protected Animation ani;
    protected Transform turn;

    public float focusDistance = 5.0f;
    /// <summary>
    /// World point the camera locks to inside the trigger. It is focusDistance units ahead of the
    /// weapon at Reset time, which is 5 units forward by default.
    /// </summary>
    Vector3 focusPoint = Vector3.zero;

    protected State curState = State.None;

    /// <summary>
    /// Child Projectile that CreateAction clones for each shot and that Fire hides afterwards.
    /// </summary>
    protected Projectile projectileDummy;

    Picker picker;

    /// <summary>
    /// Action that supplies the search radius and the spawned attack. It is set from the first
    /// entry of the monster's action list.
    /// </summary>
    protected SDataAction curAction;

    public string aimSound = string.Empty;

    protected enum State
    {
      None,
      Ready,
      Aim,
      Fire,
      ResetFire,
      Idle,
      Reload
    }

    protected override void Init()
    {
      base.Init();

      if (cachedCollider != null)
        cachedCollider.enabled = true;

      turn = Util.FindRecursively(transform, "Turn");
      ani = GetComponentInChildren<Animation>();
      picker = GetComponentInParent<Picker>();
    }

    public override void Reset()
    {
      playerHUD = PlayerHUD.Instance;
      SetSkinMaterial();

      projectileDummy = GetComponentInChildren<Projectile>();
      if (projectileDummy != null)
        projectileDummy.Init(this);

      if (hp != null)
        hp.SetBlinkMaterial(gm.hpBlinkIntensity);

      if (decay != null)
        decay.Init(cachedTransform);

      SetAbility();
      SetActionDatas();

      targetable = false;
      backAttackable = false;

      // Computed only here, so moving the weapon after Reset does not move the focus point.
      focusPoint = cachedTransform.position + cachedTransform.forward*focusDistance;

      Ready();
    }

    protected override void SetAbility()
    {
      base.SetAbility();

      SDataMonster monster = SystemDataMgr.Instance.MonsterMgr.Find(monsterIndex);
      if (monster != null)
      {
        level = monster.Level;
        elementType = monster.ElementType;
        abnormalType = monster.AbnormalType;
        guardLevel = monster.GuardLevel;
        backAttackable = false;

        ability.Init(monster.Ability);
        if (gm != null && gm.LocalPlayer != null)
          ability.AttackPower += ability.AttackPower*(gm.LocalPlayer.Ability.GetSkillValue(SkillType.SiegeWeaponPowerupProp)*0.0001f);

        if (hp != null)
        {
          hp.maxHealth = monster.MaxHP;
          hp.Reset();
        }
      }
    }

    protected override void SetActionDatas()
    {
      base.SetActionDatas();

      SDataMonster monster = SystemDataMgr.Instance.MonsterMgr.Find(monsterIndex);
      if (monster != null)
      {
        string resource_name = monster.Name;
        List<SDataAction> action_datas = SystemDataMgr.Instance.MonsterActionMgr.Find(resource_name);

        if (action_datas != null)
        {
          int length = action_datas.Count;
          for (int i = 0; i < length; ++i)
          {
            SDataAction action_data = action_datas[i];
            // Names already present are skipped, and curAction is taken only when the entry at
            // index 0 is actually added.
            if (actionDatas.ContainsKey(action_data.Name))
              continue;

            action_data.Init(this);
            actionDatas.Add(action_data.Name, action_data);

            if (i == 0)
              curAction = action_data;
          }
        }
      }

      SetAffects();
    }

    public override SDataAffect GetAffect(string name)
    {
      return SystemDataMgr.Instance.MonsterAffectMgr.Find(name);
    }

    protected override void Update()
    {
      base.Update();

      RotateTo();
    }

    protected void RotateTo()
    {
      switch (curState)
      {
      case State.Aim:
        if (targetController != null)
        {
          Vector3 diff = targetController.CachedTransform.position - cachedTransform.position;
          // A delta of 2*deltaTime turns the barrel at most 2 radians per second toward the
          // target.
          Vector3 new_forward = Vector3.RotateTowards(turn.forward, diff, 2.0f*Time.deltaTime, 1.0f);
          turn.forward = new_forward;

          // Within 3 degrees, Fire is scheduled and the state leaves Aim, so the next frame does
          // not schedule it again.
          if (Vector3.Angle(new_forward, diff) < 3.0f)
          {
            Invoke("Fire", fireDelay);
            SetState(State.Fire);
          }
        }
        break;
      case State.ResetFire:
        // Turns back toward the body's forward at 0.5 radians per second and goes Idle once within
        // 1 degree.
        Vector3 initialAngle = cachedTransform.forward;
        Vector3 new_forward_1 = Vector3.RotateTowards(turn.forward, initialAngle, 0.5f*Time.deltaTime, 1.0f);
        turn.forward = new_forward_1;
        if (Vector3.Angle(new_forward_1, initialAngle) < 1.0f)
          Idle();
        break;
      }
    }

    public void InTrigger()
    {
      if (!hp.IsAlive)
        return;

      // Only while alive and Ready does entering the trigger lock the camera and show the icon for
      // item 96006, whose buy price OnPicked checks.
      if (curState != State.Ready)
        return;

      // 사격시 시점 고정
      CameraMan cam = Camera.main.GetComponent<CameraMan>();
      if (cam != null)
        cam.ForceLock(focusPoint);

      // 아이콘 표시
      if (playerHUD != null)
        playerHUD.VisibleBoneIcon(96006);
    }

    public void OutTrigger()
    {
      // 사격시 시점 고정 해제
      CameraMan cam = Camera.main.GetComponent<CameraMan>();
      if (cam != null)
        cam.UnForceLock();
    }

    public void OnPicked()
    {
      if (!hp.IsAlive)
        return;

      if (curState != State.Ready)
        return;

      // When GameCore is initialized, the bone total must reach the buy price of item 96006 and
      // the process must be Play. Without GameCore, firing starts with no checks.
      if (GameCore.IsInitialized)
      {
        // 본 잔량 체크
        if (Player.Instance.Bone >= SystemDataMgr.Instance.ItemMgr.Find(96006, false).BuyPrice)
        {
          // 퀘스트 모드는 사격 허가
          if (gm != null && gm.CurProcess != GameMgr.GameProcess.Play)
            return;

          StartFire();
        }
        else
        {
          if (playerHUD != null)
            playerHUD.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
        }
      }
      else
        StartFire();
    }

    protected virtual void Ready()
    {
      SetState(State.Ready);

      if (picker != null)
      {
        picker.Usable();
      }
    }

    protected virtual void StartFire()
    {
      // Without a target the state stays Ready, the picker stays usable and only a toast appears.
      if (SearchTargetController())
      {
        SetState(State.Aim);

        if (picker != null)
        {
          picker.UnUsable();
        }

        if (aimSound != string.Empty)
          AudioController.Play(aimSound, CachedTransform.position);

        if (gm != null)
          gm.Recorder.OnUseSiegeWeapon();
      }
      else if (playerHUD != null)
      {
        playerHUD.AddToast(Util.LocalizedContentsString("NOTARGET"));
      }
    }

    protected bool SearchTargetController()
    {
      if (!hp.IsAlive)
        return false;

      if (gm == null)
        return false;

      MoveController target = null;
      float dist_temp = float.MaxValue;
      // The search radius comes from curAction.Distance. The mask comes from GetHostileLayers,
      // which is empty unless the weapon is on the breakable layer.
      int layerMask = GetHostileLayers();

      Collider[] hit_cols = Physics.OverlapSphere(cachedTransform.position, curAction.Distance, layerMask);
      int length = hit_cols.Length;
      for (int i = 0; i < length; ++i)
      {
        Collider c = hit_cols[i];
        MoveController controller = c.GetComponent<MoveController>();
        if (controller == null)
          continue;
    
        if (controller.HP == null)
          continue;
    
        if (!controller.HP.IsAlive)
          continue;

        if (!controller.IsTargetable())
          continue;
    
        Vector3 diff = controller.CachedTransform.position - cachedTransform.position;
  
        float angle = Vector3.Angle(cachedTransform.forward, diff);
        // Only controllers less than 90 degrees from the weapon's forward, the front half-space,
        // qualify.
        if (angle >= 90.0f)
          continue;
        
        // Squared distances are compared, so no square root is needed, and the nearest controller
        // wins.
        float sqr_dist = (cachedTransform.position - controller.CachedTransform.position).sqrMagnitude;
        if (sqr_dist < dist_temp)
        {
          dist_temp = sqr_dist;
          target = controller;
        }
      }

      if (target != null)
      {
        SetTargetController(target);
        return true;
      }

      return false;
    }

    protected virtual void Fire()
    {
      ActionBase ar = CreateAction(curAction);

      // CreateAction has already handed the current target to the action, so clearing it here does
      // not affect the shot in flight.
      targetController = null;

      // 미사일이 vfx 형태로 바뀌면서 프로젝타일이 없어졌습니다.
      // 그래서 아래의 루틴이 예외로 에러를 발생시키고 있었습니다.
      if (projectileDummy != null && projectileDummy.GetComponent<Renderer>() != null)
        projectileDummy.GetComponent<Renderer>().enabled = false;

      Util.ShakeCamera(0.1f);
    }

    protected void ResetFire()
    {
      SetState(State.ResetFire);
    }

    protected virtual void Idle()
    {
      SetState(State.Idle);

      // The Reload state is entered reloadDelay seconds later.
      Invoke("Reload", reloadDelay);
    }

    protected virtual void Reload()
    {
      SetState(State.Reload);
    }

    protected virtual void SetState(State state)
    {
      curState = state;
    }

    public override ActionBase CreateAction(SDataAction action_data)
    {
      // Without a projectile dummy, no action is created and null is returned.
      Transform t_template = projectileDummy != null ? projectileDummy.transform : null;
      if (t_template != null)
      {
        Transform t = Instantiate(t_template, t_template.position, t_template.rotation) as Transform;

        if (t != null)
        {
          t.gameObject.SetActive(true);

          MoveController target = targetController;

          ActionBase ar = null;

          switch (action_data.Type)
          {
          case ActionType.Shot:
            t.parent = null;
            // Unparenting and then copying lossyScale keeps the clone's world size equal to the
            // template's.
            t.localScale = t_template.lossyScale;
            ar = t.gameObject.AddComponent<ShotAction>();
            break;
          case ActionType.Throw:
            t.parent = null;
            t.localScale = t_template.lossyScale;
            ar = t.gameObject.AddComponent<ThrowAction>();
            break;
          case ActionType.Homming:
            t.parent = null;
            t.localScale = t_template.lossyScale;
            ar = t.gameObject.AddComponent<HommingAction>();
            break;
          case ActionType.Floor:
            t.parent = null;
            t.localScale = t_template.lossyScale;
            ar = t.gameObject.AddComponent<FloorAction>();
            break;
          // Any other action type destroys the clone and returns null.
          default:
            Destroy(t.gameObject);
            return null;
          }

          if (ar != null)
            ar.Init(this, target, action_data);

          return ar;
        }
      }

      return null;
    }

    public override void OnHit(Affect_Damage affect)
    {
      // Damage dealt by the weapon is credited to the local character's serial number in the
      // recorder.
      if (gm != null && WebController.Instance != null)
        gm.Recorder.AddAttackDamage(WebController.Instance.character_sn, affect.GetPhysicalDamage());
    }

    public override void OnDie(Affect_Damage affect)
    {
      OutTrigger();

      if (picker != null)
      {
        picker.End();
      }

      // Moving to the dead layer also makes GetHostileLayers return an empty mask.
      gameObject.layer = LayerMask.NameToLayer("dead");

      if (gm.Explosive != null)
      {
        gameObject.tag = "Exploder";

        Vector3 pos = cachedTransform.position;
        // The explosion direction is the reverse of the hit direction plus up.
        Vector3 dir = -affect.GetHitDirection() + Vector3.up;
        gm.Explosive.Explode(DestructionType.Blast, pos, dir, OnExplosion);
  
        if (blastEffectPrefab != null)
        {
          Transform effect = CreateParticle(blastEffectPrefab, "Center", false);
          if (effect != null)
            effect.forward = affect.GetHitDirection();
        }

        // OnEnd deactivates the object after the explosive's timeout. Without an Explosive, decay
        // runs instead.
        Invoke("OnEnd", gm.Explosive.DeactivateTimeout);
      }
      else
      {
        StartDecay();
      }
    }

    protected override void OnEnd()
    {
      gameObject.SetActive(false);
    }

    public override int GetHostileLayers()
    {
      // Only the breakable layer has hostile layers; every other layer gets 0.
      string curlayer = LayerMask.LayerToName(gameObject.layer);
      switch (curlayer)
      {
      case "breakable":
        {
          int layerMask = ( 1 << LayerMask.NameToLayer("nightmare") );
          layerMask |= ( 1 << LayerMask.NameToLayer("fallen") );
          layerMask |= ( 1 << LayerMask.NameToLayer("giant") );
          layerMask |= ( 1 << LayerMask.NameToLayer("fairy") );
          return layerMask;
        }
      }
      return 0;
    }
  }
}
