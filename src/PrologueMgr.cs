/*
 * Runs the prologue tutorial as a linear state machine over Step. StartNextStep moves curStep
 * forward one member and starts that step's conversation, usually pausing play. EndConversation is
 * the conversation callback and reveals the matching HUD control. The input and game-event hooks
 * then resume play or advance again once the player does what was taught. Update counts down two
 * unscaled timers: waitInput makes the input hooks ignore the first second after a control
 * appears, and waitLock locks the camera shortly after a conversation starts. Once curStep is End,
 * each hook returns early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BMNet;

namespace Ire
{
	public class PrologueMgr : StoryQuestMgr
	{
		/// <summary>
		/// StartNextStep adds one to the current value, so member order is the tutorial script and
		/// reordering changes the sequence. Howto_Targeting, Howto_Fatality, WaitWarp and Warp
		/// start nothing in StartNextStep; they are left only when an external event advances them.
		/// </summary>
		enum Step
		{
			None, 
			Howto_Move, 
			Howto_Attack, 
			Howto_LockTarget, 
			Howto_ChangeTarget, 
			Howto_UnlockTarget, 
			Howto_Targeting, 
            Howto_Fatality, 
			Howto_Skill, 
			WaitDrako, 
			Howto_Guard, 
			WaitWarp, 
			Warp, 
			Howto_Gauge, 
			Howto_Portion, 
			Howto_Evade, 
			Howto_Combo, 
			KillKerr, 
			End
		}
		/// <summary>
		/// Removed in WarpToKerr just before the player is warped.
		/// </summary>
		public Mother drakoKeyMother;
		/// <summary>
		/// Fixed camera pose applied when WaitDrako begins; ResetCameraMan undoes it
		/// drakoCameraDelay seconds later.
		/// </summary>
		public Vector3 drakoCameraPos = new Vector3(0f, 5.5f, -10f);
		public Vector3 drakoCameraEuler = new Vector3(7.5f, 0f, 0f);
		public float drakoCameraDelay = 5f;
		/// <summary>
		/// StartCutScene passes its audio id and priority to PlayBGM before every cut scene.
		/// </summary>
		public BGM_Priority kerrBGM = new BGM_Priority (string.Empty, 100);
		/// <summary>
		/// Number of OnTargeting calls needed in Howto_ChangeTarget before it advances; it is
		/// counted down and clamped at zero.
		/// </summary>
		private int targetingCount = 2;
		private Step curStep;
		/// <summary>
		/// Unscaled seconds during which OnSetCommand and OnTargeting return at once. Each time
		/// EndConversation reveals a control it is set to 1, so input in that first second neither
		/// resumes nor advances the step.
		/// </summary>
		private float waitInput;
		/// <summary>
		/// Unscaled seconds until Update calls CameraMan.Lock. Steps that lock the camera set it to
		/// 0.5; zero means no lock is pending.
		/// </summary>
		private float waitLock;
		private PlayerHUD playerHUD;
		/// <summary>
		/// Stored by OnShowBreakablePart and shown by EndConversation in Howto_Fatality, which then
		/// clears it.
		/// </summary>
		private Picker picker;

		protected override void StartQuest ()
		{
			base.StartQuest ();
			// Cached here because OnStartPlay and every later step call into playerHUD.
			this.playerHUD = PlayerHUD.Instance;
		}

		protected override void OnStartPlay ()
		{
			// Every virtual control starts hidden and appears only when EndConversation reveals
			// it. StartNextStep then moves None to Howto_Move.
			this.playerHUD.HideAllVirtualControls ();
			base.OnStartPlay ();
			this.StartNextStep ();
		}

		protected override void Update ()
		{
            // At End, base.Update is skipped as well as the timers.
            if (curStep == Step.End)
            {
                return;
            }
			if (this.waitInput > 0f) {
				// unscaledDeltaTime keeps both timers counting whatever Time.timeScale is set to.
				this.waitInput -= Time.unscaledDeltaTime;
				if (this.waitInput <= 0f) {
					// Clamped to zero so the greater-than-zero checks elsewhere read false.
					this.waitInput = 0f;
				}
			}
			if (this.waitLock > 0f) {
				this.waitLock -= Time.unscaledDeltaTime;
				if (this.waitLock <= 0f) {
					this.waitLock = 0f;
					// Fires once when the timer runs out, 0.5 s after the conversation that set
					// it.
					this.localPlayer.CameraMan.Lock ();
				}
			}
			base.Update ();
		}
		private void StartNextStep ()
		{
            if (curStep == Step.End)
            {
                return;
            }
			// Moves exactly one member forward. For example, from Howto_UnlockTarget it becomes
			// Howto_Targeting, which has no case below and only waits for OnTutorialTriggerEnter.
			this.curStep = (Step)((int)(this.curStep + 1));
			switch (this.curStep) {
			case Step.Howto_Move:
				// EndConversation reads curStep when it is called back, so curStep must already
				// hold the new step, as it does here.
				this.playerHUD.PlayConversation (186000, new System.Action (this.EndConversation));
				this.Pause ();
				break;
			case Step.Howto_Attack:
				this.playerHUD.PlayConversation (186020, new System.Action (this.EndConversation));
				this.Pause ();
				this.waitLock = 0.5f;
				break;
			case Step.Howto_LockTarget:
				this.playerHUD.PlayConversation (186030, new System.Action (this.EndConversation));
				this.Pause ();
				this.waitLock = 0.5f;
				break;
			case Step.Howto_ChangeTarget:
				this.playerHUD.PlayConversation (186031, new System.Action (this.EndConversation));
				this.Pause ();
				this.waitLock = 0.5f;
                break;
			case Step.Howto_UnlockTarget:
				this.playerHUD.PlayConversation (186032, new System.Action (this.EndConversation));
				this.Pause ();
				this.waitLock = 0.5f;
				break;
			case Step.Howto_Fatality:
				break;
			case Step.Howto_Skill:
				this.playerHUD.PlayConversation (186040, new System.Action (this.EndConversation));
				this.Pause ();
				this.waitLock = 0.5f;
				break;
			case Step.WaitDrako:
				// The player's input is also zeroed in OnSetCommand until the monster action check
				// in OnMonsterCreateAction moves this step on.
				this.StartDrakoCameraMan ();
				break;
			case Step.Howto_Guard:
				this.playerHUD.PlayConversation (186060, new System.Action (this.EndConversation));
				this.Pause ();
				this.waitLock = 0.5f;
				break;
			// WaitWarp and Warp only restrict input in OnSetCommand. OnMonsterCreateAction and
			// WarpToKerr move them on.
			case Step.WaitWarp:
				break;
			case Step.Warp:
				break;
			case Step.Howto_Gauge:
				this.playerHUD.PlayConversation (186072, new System.Action (this.EndConversation));
				this.Pause ();
				break;
			case Step.Howto_Portion:
				this.playerHUD.PlayConversation (186075, new System.Action (this.EndConversation));
				this.Pause ();
				break;
			case Step.Howto_Evade:
				this.playerHUD.PlayConversation (186090, new System.Action (this.EndConversation));
				this.Pause ();
				break;
			case Step.Howto_Combo:
				this.playerHUD.PlayConversation (186105, new System.Action (this.EndConversation));
				this.Pause ();
				break;
			case Step.KillKerr:
				// Play resumes for the boss fight, and the prologue then ends through OnBossEnd.
				this.Resume ();
				break;
			}
		}
        /// <summary>
        /// Runs as the FadeOut callback started in WaitWarp. If warpPoint is null it does nothing
        /// and the tutorial stays at Warp. When the fade-in completes, Warp advances to
        /// Howto_Gauge.
        /// </summary>
        private void WarpToKerr()
        {
            if (warpPoint != null)
            {
                if (drakoKeyMother != null)
                {
                    drakoKeyMother.OnDelete();
                }
                WarpToPoint();
                StartCoroutine(playerHUD.FadeIn(0.0f, 1.5f, Color.white, () => StartNextStep()));
            }
        }
		/// <summary>
		/// Reveals the control taught by the current step and starts the one-second input gate.
		/// Howto_Gauge and Howto_Combo advance straight away instead of waiting for input.
		/// </summary>
		private void EndConversation ()
		{
			switch (this.curStep) {
			case Step.Howto_Move:
				this.playerHUD.VisibleMoveControl (true);
				this.waitInput = 1f;
				break;
			case Step.Howto_Attack:
				this.playerHUD.VisibleAttack1Control (true);
				this.playerHUD.VisibleAttack2Control (true);
				this.waitInput = 1f;
				break;
			case Step.Howto_LockTarget:
			case Step.Howto_ChangeTarget:
			case Step.Howto_UnlockTarget:
				this.playerHUD.VisibleTargetingControl (true);
				this.waitInput = 1f;
				break;
			case Step.Howto_Fatality:
				// With no stored picker nothing is revealed and waitInput is left unchanged.
				// Clearing the picker means a repeat call shows nothing.
				if (this.picker != null) {
					this.playerHUD.VisiblePickerForTutorial (this.picker);
					this.picker.ForceIs_In ();
					this.waitInput = 1f;
					this.picker = null;
				}
				break;
			case Step.Howto_Skill:
				this.playerHUD.VisibleSkillControl (true);
				this.waitInput = 1f;
				break;
			case Step.Howto_Guard:
				this.playerHUD.VisibleGuardControl (true);
				this.waitInput = 1f;
				break;
			case Step.Howto_Gauge:
				// Health is set to half of max (for example, 1000 max gives 500) and stamina is
				// filled before the gauges appear; the step then advances to Howto_Portion.
				this.localPlayer.HP.health = this.localPlayer.HP.maxHealth * 0.5f;
				this.localPlayer.Stamina.stamina = this.localPlayer.Stamina.maxStamina;
				this.playerHUD.VisibleGauge ();
				this.StartNextStep ();
				break;
			case Step.Howto_Portion:
				this.playerHUD.VisiblePotionControl (true);
				this.waitInput = 1f;
				break;
			case Step.Howto_Evade:
				this.localPlayer.CharacterAnimation.Idle ();
				this.playerHUD.VisibleEvadeControl (true);
				this.waitInput = 1f;
				this.playerHUD.SetPrologueCombo (0.7f);
				break;
			case Step.Howto_Combo:
				// Advances to KillKerr, which resumes play.
				this.StartNextStep ();
				break;
			}
		}
		private void EndPrologue ()
		{
            // Setting End first makes every hook return early from here on.
            curStep = Step.End;
            wait_endtime = 0;
            if (GameMgr.game_data != null)
            {
                // Completion is sent only when game data exists and Util.IsClearedQuest reports
                // the quest as not yet cleared.
                if (!Util.IsClearedQuest(GameMgr.game_data.Index, 1))
                {
                    GameCore.Send_PrologueComplete();
                }
            }
            // Marks the quest as waiting to end, then runs the success coroutine.
            curProcess = GameProcess.WaitEnd;
            StartCoroutine(SuccessQuest());
		}

		public override void OnMonsterCreateAction (MoveController from, SDataAction action_data)
		{
            if (curStep == Step.End)
            {
                return;
            }
			// Each step listens for one named monster action and advances when it appears.
			switch (this.curStep) {
			case Step.WaitDrako:
				if (action_data.Name == "Drako_EliteBoss_001_Skill_01_For_Prologue") {
					this.StartNextStep ();
				}
				break;
			case Step.WaitWarp:
				if (action_data.Name == "Drako_EliteBoss_001_Skill_02_For_Prologue") {
					// The warp happens later, in the fade's callback. Advancing to Warp
					// immediately means a repeat Skill_02 action no longer matches.
					StartCoroutine (this.playerHUD.FadeOut (4f, 1f, Color.white, WarpToKerr));
					this.StartNextStep ();
				}
				break;
			case Step.Howto_Portion:
				if (action_data.Name == "Kerr_Boss_002_Attack_02") {
					this.StartNextStep ();
				}
				break;
			}
		}
		/// <summary>
		/// Both parameters are passed by ref, so this method can replace the player's move and
		/// command for the current call. Until waitInput runs out, nothing is changed.
		/// </summary>
		public override void OnSetCommand (ref Vector3 move_input, ref Command cmd)
		{
            if (this.curStep == Step.End)
            {
                return;
            }
			if (this.waitInput > 0f) {
				return;
			}
			Step curStep = this.curStep;
			switch (curStep) {
			case Step.Howto_Move:
				if (move_input != Vector3.zero) {
					this.Resume ();
				}
				break;
			case Step.Howto_Attack:
				switch (cmd) {
				case Command.Attack1:
				case Command.Attack2:
					this.Resume ();
					break;
				}
				break;
			case Step.Howto_Skill:
				switch (cmd) {
				case Command.Skill1:
					// The player's status is reset as the skill use completes the step.
					this.localPlayer.Status.Reset ();
					this.Resume ();
					break;
				}
				break;
			case Step.WaitDrako:
				// Freezes the player while the Drako camera pose is shown.
				cmd = Command.None;
				move_input = Vector3.zero;
				break;
			case Step.Howto_Guard:
				switch (cmd) {
				case Command.Guard:
					this.Resume ();
					break;
				}
				// Guard is forced. For a gun, Guard is sent only when the player is not already
				// guarding and None otherwise; any other weapon gets Guard on every call. Movement
				// is always zeroed.
				if (this.localPlayer.Weapon_Type == ItemType.Gun) {
					if (!this.localPlayer.CharacterAnimation.IsGuarding ()) {
						cmd = Command.Guard;
					} else {
						cmd = Command.None;
					}
				} else {
					cmd = Command.Guard;
				}
				move_input = Vector3.zero;
				break;
			case Step.WaitWarp:
			case Step.Warp:
				// Only a gun user who is already guarding keeps Guard; everyone else gets no
				// command and no movement.
				if (this.localPlayer.Weapon_Type == ItemType.Gun) {
					if (this.localPlayer.CharacterAnimation.IsGuarding ()) {
						cmd = Command.Guard;
					} else {
						cmd = Command.None;
					}
				} else {
					cmd = Command.None;
				}
				move_input = Vector3.zero;
				break;
			case Step.Howto_Portion:
				switch (cmd) {
				case Command.UsePortion:
					this.Resume ();
					break;
				}
				break;
			case Step.Howto_Evade:
				switch (cmd) {
				case Command.Evade:
					this.Resume ();
					// The evade resumes play and also gives one second of invincibility.
					this.localPlayer.HP.Invincible (1f);
					break;
				}
				break;
			}
		}
		/// <summary>
		/// LockTarget advances on the first call and ChangeTarget after targetingCount calls.
		/// Across these three steps, only UnlockTarget calls Resume; it also unlocks the camera and
		/// advances to Howto_Targeting.
		/// </summary>
		public void OnTargeting ()
		{
            if (this.curStep == Step.End)
            {
                return;
            }
			if (this.waitInput > 0f) {
				return;
			}
			Step curStep = this.curStep;
			switch (curStep) {
			case Step.Howto_LockTarget:
				this.StartNextStep ();
				break;
			case Step.Howto_ChangeTarget:
				this.targetingCount--;
				if (this.targetingCount <= 0) {
					this.targetingCount = 0;
					this.StartNextStep ();
				}
				break;
			case Step.Howto_UnlockTarget:
				this.localPlayer.CameraMan.UnLock ();
				this.Resume ();
				this.StartNextStep ();
				break;
			}
		}
		public override void OnTutorialTriggerEnter ()
		{
            if (curStep == Step.End)
            {
                return;
            }
			// Trigger entry advances only the listed steps; in any other step it is ignored.
			switch (this.curStep) {
			case Step.Howto_Move:
				this.StartNextStep ();
				break;
			case Step.Howto_Attack:
				this.StartNextStep ();
				break;
			case Step.Howto_Targeting:
				this.StartNextStep ();
				break;
			case Step.Howto_Fatality:
				this.StartNextStep ();
                break;
			case Step.Howto_Skill:
				this.StartNextStep ();
				break;
			}
			return;
		}
		/// <summary>
		/// Has effect only in Howto_Evade, where it advances to Howto_Combo.
		/// </summary>
		public void OnSuperCombo ()
		{
            if (this.curStep == Step.End)
            {
                return;
            }
			Step curStep = this.curStep;
			if (curStep != Step.Howto_Evade) {
				return;
			}
			this.StartNextStep ();
		}
        /// <summary>
        /// Returns 0 outside Howto_Guard. In Howto_Guard it advances to WaitWarp and returns 4, so
        /// only the first call returns 4.
        /// </summary>
        public override int TryGuard()
		{
            if (this.curStep == Step.End)
            {
                return 0;
            }
			Step curStep = this.curStep;
			if (curStep != Step.Howto_Guard) {
				return 0;
			}
			this.StartNextStep ();
			return 4;
		}
        public override void OnBossDie()
        {
            // The base handling always runs; the black fade runs only before the prologue has
            // ended.
            base.OnBossDie();
            if (curStep == Step.End)
            {
                return;
            }
            StartCoroutine(playerHUD.FadeOut(16.0f, 1.0f, Color.black, null));
        }
        public override void OnBossEnd()
        {
            base.OnBossEnd();
            if (curStep == Step.End)
            {
                return;
            }
            // EndPrologue sets End, so a second call returns early and the prologue ends once.
            EndPrologue();
        }
        public override bool StartCutScene(int index, Action receiver)
        {
            // The BGM is started before the base cut scene runs.
            PlayBGM(this, kerrBGM.audio_id, kerrBGM.priority);
            return base.StartCutScene(index, receiver);
        }
        public void OnPlayerDamage(Affect_Damage affect)
        {
            if(localPlayer != null)
            {
                // Health is floored at 30% of max by adding the shortfall. For example, with max
                // 1000, health 400 and damage 200, afterHP is 200, below the floor of 300, so 100
                // is added.
                float minHP = localPlayer.HP.maxHealth * 0.3f;
                float afterHP = localPlayer.HP.health - affect.GetPhysicalDamage();
                if (afterHP < minHP)
                {
                    localPlayer.HP.AddHP(minHP - afterHP);
                }
            }
        }
        /// <summary>
        /// base.OnEndPlayerDie is not called, so player death runs none of the base handling.
        /// </summary>
        protected override void OnEndPlayerDie()
        {
            
        }
        public override void OnShowBreakablePart(MoveController from, Picker picker)
        {
            // Only in Howto_Fatality: the player is warped to the part's owner and the picker is
            // stored for EndConversation to reveal.
            switch (curStep)
            {
                case Step.Howto_Fatality:
                    localPlayer.Warp(from.CachedTransform);
                    this.picker = picker;
                    playerHUD.PlayConversation(186035, new Action(EndConversation));
                    Pause();
                    waitLock = 0.5f;
                    break;
            }
        }
        public override void OnPart_Hold()
        {
            switch (curStep)
            {
                case Step.Howto_Fatality:
                    // Holding the part resumes play; trigger entry then moves on to Howto_Skill.
                    Resume();
                    break;
            }
        }
        protected override IEnumerator CheckTime()
        {
            yield return null;
            /* PrologueMgr.CheckTime는 비워 둔다. */
        }
        private void StartDrakoCameraMan()
        {
            this.localPlayer.CameraMan.SetTransform(this.drakoCameraPos, Quaternion.Euler(this.drakoCameraEuler));
            // Invoke looks the method up by its name string, so renaming ResetCameraMan breaks the
            // delayed reset without a compile error.
            base.Invoke("ResetCameraMan", this.drakoCameraDelay);
        }
        private void ResetCameraMan()
        {
            // Re-applies the CameraMan's own pos and eulerAngle, replacing the fixed Drako pose.
            Vector3 pos = this.localPlayer.CameraMan.pos;
            Quaternion rotation = Quaternion.Euler(this.localPlayer.CameraMan.eulerAngle);
            this.localPlayer.CameraMan.SetTransform(pos, rotation);
        }
        public bool IsTargetable()
        {
            Step curStep = this.curStep;

            // Targeting is refused only during Howto_LockTarget.
            if (curStep == Step.Howto_LockTarget)
            {
                return false;
            }
             
            return true;
        }
	}
}
