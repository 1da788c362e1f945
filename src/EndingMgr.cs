/*
 * Drives the scripted ending quest as a step machine that moves from None through Move, WaitDrako,
 * KillDrako, Warp and KillKerr to End. Trigger, monster-action, boss and revive callbacks each
 * advance the step only when curStep is the one they expect. Camera holds, white and black fades
 * and a warp link the Drako fight to the Kerr fight. Reaching End starts SuccessQuest with no wait
 * time. The quest has no time limit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	public class EndingMgr : StoryQuestMgr
	{
		private enum Step : int { None = 0, Move = 1, WaitDrako, KillDrako, Warp, KillKerr, End}

		public Mother drakoKeyMother;
		public Vector3 drakoCameraPos = new Vector3 (0f, 5.5f, -10f);
		public Vector3 drakoCameraEuler = new Vector3 (7.5f, 0f, 0f);
		public float drakoCameraDelay = 5f;
		public BGM_Priority kerrBGM = new BGM_Priority (string.Empty, 100);
		private Step curStep = Step.None;
		private PlayerHUD playerHUD;

		protected override void StartQuest ()
		{
			base.StartQuest ();

			playerHUD = PlayerHUD.Instance;
		}

		protected override void OnStartPlay ()
		{
			base.OnStartPlay ();

			StartNextStep ();
		}

		private void StartNextStep ()
		{
			if (curStep == Step.End) {
				return;
			}

			// Advances one step at a time. Only WaitDrako and End start anything themselves; the
			// other steps just wait for their callback.
			curStep++;
			switch (curStep) {
			case Step.WaitDrako:
				StartDrakoCameraMan ();
				break;
			case Step.End:
				EndEndingQuest ();
				break;
			}
		}

		private void EndEndingQuest ()
		{
			wait_endtime = 0;
			curProcess = GameProcess.WaitEnd;
			StartCoroutine (SuccessQuest ());
		}

		/// <summary>
		/// Yields once and stops, so this quest never counts time.
		/// </summary>
		protected override IEnumerator CheckTime ()
		{
			yield return null;
		}

		public override void OnMonsterCreateAction (MoveController from, SDataAction action_data)
		{
			if (curStep == Step.End) {
				return;
			}

			switch (curStep) {
			case Step.KillDrako:
				// During KillDrako, the named skill starts a 4-second white fade that warps to
				// Kerr when it ends, and moves the step to Warp.
				if (action_data.Name == "Drako_EliteBoss_001_Skill_02_For_Prologue") {
					StartCoroutine (playerHUD.FadeOut (4f, 1f, Color.white, WarpToKerr));
					StartNextStep ();
				}
				break;
			}
		}

		public override void OnSetCommand (ref Vector3 move_input, ref Command cmd)
		{
			if (curStep == Step.End) {
				return;
			}

			switch (curStep) {
			case Step.WaitDrako:
				// While the Drako camera is held, all player commands and movement are zeroed.
				cmd = Command.None;
				move_input = Vector3.zero;
				break;
			}
		}

		private void WarpToKerr ()
		{
			if (warpPoint != null) {
				// With no warpPoint the step stays at Warp and the fade-in never runs.
				curStep = Step.Warp;
				if (drakoKeyMother != null) {
					drakoKeyMother.OnDelete ();
				}
				WarpToPoint ();
				StartCoroutine (playerHUD.FadeIn (0f, 1.5f, Color.white, StartNextStep));
			}
		}

		public override void OnBossDie ()
		{
			base.OnBossDie ();

			if (curStep == Step.End) {
				return;
			}
			
			switch (curStep) {
			case Step.KillKerr:
				StartCoroutine (playerHUD.FadeOut (16f, 1f, Color.black));
				break;
			}
		}

		public override void OnBossEnd ()
		{
			base.OnBossEnd ();

			if (curStep == Step.End) {
				return;
			}

			switch (curStep) {
			case Step.KillKerr:
				StartNextStep ();
				break;
			}
		}

		public override bool StartCutScene (int index, System.Action receiver)
		{
			// Every cutscene first requests kerrBGM at its priority.
			PlayBGM (this, kerrBGM.audio_id, kerrBGM.priority);
			return base.StartCutScene (index, receiver);
		}

		public override void OnTutorialTriggerEnter ()
		{
			if (curStep == Step.End) {
				return;
			}

			switch (curStep) {
			case Step.Move:
				StartNextStep ();
				break;
			}
		}

		protected override void RevivePlayer (bool is_revive)
		{
			base.RevivePlayer (is_revive);

			switch (curStep) {
			// Reviving during the Drako fight or the warp skips straight to Kerr: the key mother
			// is deleted, the player is warped and the step jumps to KillKerr.
			case Step.KillDrako:
			case Step.Warp:
				if (warpPoint != null) {
					if (drakoKeyMother != null) {
						drakoKeyMother.OnDelete ();
					}
					WarpToPoint ();
					curStep = Step.KillKerr;
				}
				break;
			}
		}

		private void StartDrakoCameraMan ()
		{
			localPlayer.CameraMan.SetTransform (drakoCameraPos, Quaternion.Euler (drakoCameraEuler));
			// After drakoCameraDelay seconds ResetCameraMan restores the camera's own pose and
			// advances to KillDrako.
			Invoke ("ResetCameraMan", drakoCameraDelay);
		}

		private void ResetCameraMan ()
		{
			Vector3 pos = localPlayer.CameraMan.pos;
			Quaternion rot = Quaternion.Euler (localPlayer.CameraMan.eulerAngle);
			localPlayer.CameraMan.SetTransform (pos, rot);

			StartNextStep ();
		}
	}
}
