/*
 * Tracks a gauge for one ailment type on a MoveController. Incoming damage drains curValue, and
 * once it drops below zero an Affect of the matching kind is created, attached to the owner and
 * the gauge refilled. Init must run before Activate, Reset or DeActivate, since they dereference
 * owner. Only one Affect is held in curAffect, and a new activation removes the previous one from
 * the owner first.
 */
using UnityEngine;
using BMNet;
namespace Ire {

public class Abnormal {
	public	float		maxValue = 1000;	// 최대 수치
	protected float		curValue = 1000;	// 현재 수치
	protected	AbnormalType	type = AbnormalType.None;	// 타입

	private SDataAffect affectData = null;
	protected MoveController owner = null;
	private Affect curAffect = null;

    public Abnormal() { }
    public float CurValue { get { return curValue; } }
	/// <summary>
	/// Reports only whether curAffect is set; it does not query the owner's affect list.
	/// </summary>
	public bool IsActivate {
		get {
			if (curAffect != null) {
				return true;
			} 
			return false;
		}
	}
	public void Init(MoveController owner, AbnormalType type, float max) {
		this.owner = owner;
		this.type = type;
		maxValue = max;
	}
	public void Reset() {
		DeActivate();
		curValue = maxValue;
	}
	public void SetAffectData(SDataAffect affect_data) {
		affectData = affect_data;

		if (affectData != null) {
			affectData.Init(owner);
		}
	}
	public SDataAffect GetAffectData() {
		return affectData;
	}
	/// <summary>
	/// Does nothing for a dead owner or when CreateAffect returns null (no affect data or an
	/// unhandled type), so the gauge stays below zero and the next hit retries.
	/// </summary>
	public void Activate(MoveController creator) {
		if (owner.HP.IsAlive == false) {
			return;
		}
		Affect a = CreateAffect(creator, affectData);
		if (a != null) {
			if (curAffect != null) {
				owner.RemoveAffect(curAffect);
			}
			curValue = maxValue;
			curAffect = a;
			owner.AddAffect(curAffect);

			// Only player owners get a toast, and only for Weak and Poison; other types just
			// update the HP gauge.
			if (owner is PlayerController) {
				switch (type) {
					case AbnormalType.Weak: 
					case AbnormalType.Poison: {
						PlayerHUD.Instance.AddToast(Util.LocalizedContentsString(type.ToString()) );
						break;
					}
				}
			}

			owner.SetAbnormalHPGauge(type);
		}
	}
	public void DeActivate() {
		curAffect = null;
		owner.SetAbnormalHPGauge(AbnormalType.None);
	}

	// Abnormal 생성함수
	private Affect CreateAffect(MoveController creator, SDataAffect affect_data) {
		if (affect_data != null) {
			Affect affect = null;
			switch (type) {
				case AbnormalType.Stun: {	// 스턴 
					affect = new Affect_Stun();
					affect.Init(owner, owner, ActionType.None, affect_data, Vector3.zero, false);
					break;
				}
				case AbnormalType.Weak: {	// 약화
					affect = new Affect_Weak();
					affect.Init(owner, owner, ActionType.None, affect_data, Vector3.zero, false);
					break;
				}
				case AbnormalType.Poison: {	// 중독
					affect = new Affect_Poison();
					affect.Init(creator, owner, ActionType.None, affect_data, Vector3.zero, false);
					break;
				}
				case AbnormalType.Explosion: {	// 폭발
					affect = new Affect_Explosion();
					affect.Init(creator, owner, ActionType.None, affect_data, Vector3.zero, false);
					break;
				}
				default: {
					return null;
				}
			}
			return affect;
		}
		return null;
	}
	public void OnDamage(Affect_Damage affect) {
		// A zero or negative maxValue disables the gauge. With maxValue 1000 and hits of 600, the
		// first hit leaves 400 and the second leaves -200, which triggers Activate and resets
		// curValue to 1000; a hit landing exactly on 0 does not trigger.
		if (maxValue > 0) {
			curValue -= affect.GetAbnormalDamage(type);
			if (curValue < 0) {
				Activate(affect.Creator);
			}
		}
	}
	public void OnDie() {
		DeActivate();
	}
}

} // namespace Ire
