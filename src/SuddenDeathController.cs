/*
 * Creates and removes a single sudden-death hazard built from action data written in code. Reset
 * registers that action and initialises every Dummy child, including inactive ones.
 * StartSuddenDeath clones the SuddenDeathCol child and attaches a SuddenDeathAction, and
 * EndSuddenDeath destroys the clone. Ability setup and Update are empty.
 */
using UnityEngine;

namespace Ire
{
  public class SuddenDeathController : MoveController
  {
    /// <summary>
    /// The live hazard. While it is non-null, StartSuddenDeath does nothing until EndSuddenDeath
    /// clears it.
    /// </summary>
    protected ActionBase suddenDeathAction;

    protected override void Init()
    {
      base.Init();
    }

    public override void Reset()
    {
      SetAbility();
      SetActionDatas();

      Dummy[] dummys = GetComponentsInChildren<Dummy>(true);
      foreach (Dummy dummy in dummys)
        dummy.Init(this);
    }

    protected override void SetAbility()
    {
    }

    protected override void SetActionDatas()
    {
      base.SetActionDatas();

      // Filled in code rather than from tables: 10 seconds of hold time, NumDot 10, and zero
      // angle, distance, speed and stick.
      SDataAction sudden_death = new SDataAction();
      sudden_death.Name = "SuddenDeath";
      sudden_death.ProjectileName = "SuddenDeathCol";
      sudden_death.Target = Target.ToEnemy;
      sudden_death.Type = ActionType.SuddenDeath;
      sudden_death.Angle = 0;
      sudden_death.Distance = 0.0f;
      sudden_death.Speed = 0.0f;
      sudden_death.HoldTime = 10.0f;
      sudden_death.NumDot = 10;
      sudden_death.Aim = false;
      sudden_death.Stick = 0.0f;
      sudden_death.NextAction = string.Empty;
      sudden_death.EffectName = "SuddenDeath_01";
      sudden_death.AffectName = "SuddenDeath";

      if (sudden_death != null)
      {
        sudden_death.Init(this);
        actionDatas.Add(sudden_death.Name, sudden_death);
      }

      SetAffects();
    }

    protected override void Update()
    {

    }

    public void StartSuddenDeath()
    {
      if (suddenDeathAction != null)
        return;

      suddenDeathAction = CreateAction(GetAction("SuddenDeath"));
    }

    public void EndSuddenDeath()
    {
      if (suddenDeathAction != null)
      {
        Destroy(suddenDeathAction.gameObject);
        suddenDeathAction = null;
      }
    }

    public override ActionBase CreateAction(SDataAction action_data)
    {
      if (action_data == null)
        return null;

      // The template is the child named by ProjectileName, found with FindChild on this transform.
      Transform t_template = transform.FindChild(action_data.ProjectileName);
      if (t_template != null)
      {
        Transform t = Instantiate(t_template, t_template.position, t_template.rotation) as Transform;

        if (t != null)
        {
          GameObject go = t.gameObject;
          go.SetActive(true);

          // Type 따라서 타입별 Action 스크립트 붙는다
          ActionBase ar = null;
          switch (action_data.Type)
          {
          case ActionType.SuddenDeath:
            t.parent = null;
            // Copies localScale, not lossyScale, after unparenting.
            t.localScale = t_template.localScale;
            ar = go.AddComponent<SuddenDeathAction>();
            break;
          default:
            Destroy(go);
            return null;
          }

          if (ar != null)
            ar.Init(this, null, action_data);

          return ar;
        }
      }

      return null;
    }

    public override SDataAffect GetAffect(string name)
    {
      // Affects are looked up in the player affect table.
      return SystemDataMgr.Instance.PlayerAffectMgr.Find(name);
    }

    public override int GetHostileLayers()
    {
      string curlayer = LayerMask.LayerToName(gameObject.layer);
      switch (curlayer)
      {
      case "projectile":
        {
          // From the projectile layer, the player layer counts as hostile along with four other
          // layers. Any other layer gets 0.
          int layerMask = 1 << LayerMask.NameToLayer("nightmare");
          layerMask |= 1 << LayerMask.NameToLayer("fallen");
          layerMask |= 1 << LayerMask.NameToLayer("giant");
          layerMask |= 1 << LayerMask.NameToLayer("player");
          layerMask |= 1 << LayerMask.NameToLayer("fairy");

          return layerMask;
        }
      }
      return 0;
    }
  }
}
