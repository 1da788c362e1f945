/*
 * Runs a three-step device-link dialog built from side-by-side panels step1, step2 and step3. The
 * panel in use is tweened open to 1080x710 and the rest shrink to 180x710. Import or Export moves
 * from step 1 to step 2, LinkSameDevice or LinkDifferentDevice moves on to step 3, and Link sends
 * a typed code. The fields scale and position hold the tween components of the panel opened last,
 * and each transition plays those before retargeting them, so Init must run first. cur_step
 * records the open step and gates the back methods.
 */
using UnityEngine;

namespace Ire
{
	public class DeviceLink : MonoBehaviour
	{
		public dfPanel step1;
		public dfPanel step2;
		public dfPanel step3;

		public dfTextbox code_input;
		public dfLabel code_output;

		dfTweenVector2 scale;
		dfTweenVector3 position;
		CurStep cur_step;

		#region CurStep

		enum CurStep
		{
			STEP1,
			STEP2,
			STEP3
		}
		#endregion

		#region sub panel size

		private Vector2 CloseScale {
			get{ return new Vector2 (180, 710);	}
		}

		private Vector2 OpenScale {
			get{ return new Vector2 (1080, 710); }
		}
		#endregion

		#region sub panel position

		/// <summary>
		/// X positions for a panel when every panel to its left is collapsed: 25, then 25 + 180 + 5
		/// = 210, then 210 + 180 + 5 = 395.
		/// </summary>
		private Vector3 LeftPivot (CurStep step)	
		{
			switch (step)
			{
			case CurStep.STEP1 : 
					return new Vector3 (25, 0, 0);
			case CurStep.STEP2 : 
					return new Vector3 (210, 0, 0);
			case CurStep.STEP3 : 
					return new Vector3 (395, 0, 0);
			default : 
					return Vector3.zero;
			}
		}

		/// <summary>
		/// X positions for a panel pushed right by an open step before it: step2 sits at 25 + 1080
		/// + 5 = 1110 and step3 at 1110 + 180 + 5 = 1295. Step1 never moves, so both tables give it
		/// 25.
		/// </summary>
		private Vector3 RightPivot (CurStep step)
		{
			switch (step)
			{
			case CurStep.STEP1 : 
					return new Vector3 (25, 0, 0);
			case CurStep.STEP2 : 
					return new Vector3 (1110, 0, 0);
			case CurStep.STEP3 : 
					return new Vector3 (1295, 0, 0);
			default : 
					return Vector3.zero;
			}
		}
		#endregion

		// 초기화
		public void Init ()
		{
			// White marks the open panel; the other two colors are the collapsed colors that the
			// transitions restore.
			step1.BackgroundColor = Color.white;
			step2.BackgroundColor = new Color32 (145, 207, 80, 255);
			step3.BackgroundColor = new Color32 (178, 51, 47, 255);
					
			cur_step = CurStep.STEP1;
			step1.Size = OpenScale;

			step1.RelativePosition = new Vector3 (25, 0, 0);
			step2.Size = CloseScale;
			step2.RelativePosition = RightPivot (CurStep.STEP2);
			step3.Size = CloseScale;
			step3.RelativePosition = RightPivot (CurStep.STEP3);

			// Both tweens must come from step1 here, because OneToTwo plays the existing scale
			// tween to collapse the open panel.
			scale = step1.GetComponent<dfTweenVector2> ();
			position = step1.GetComponent<dfTweenVector3> ();

			ChangeVisible (step1.transform , "Open");
			ChangeVisible (step2.transform , "Close");
			ChangeVisible (step3.transform , "Close");
		}

		// 창을 닫음
		public void Clear ()
		{
		}

		// 첫페이지에서 계정페이지로 이동
		public void Import ()
		{
			// Without an SNS connection nothing happens, not even the transition.
			if (!GameCore.IsSNSConnected ())	{ return; }

			OneToTwo ();

			ChangeVisible (step2.transform, "Import");
		}

		// 첫페이지에서 정보페이지로 이동
		public void Export ()
		{
			if (!GameCore.IsSNSConnected ())	{ return; }

			OneToTwo ();

			// The LinkSame button is relabelled with the localized LINKFORANDROID name string. An
			// "Export" child must exist, or panel is null here.
			dfPanel panel = ChangeVisible (step2.transform, "Export");
			for (int i = 0, imax = panel.Controls.Count; i < imax; i++)
			{
				dfControl ctrl = panel.Controls [i];
				if (ctrl.name.Equals ("LinkSame"))
				{
					dfButton tt = ctrl as dfButton;
					tt.Text = Util.LocalizedNameString ("LINKFORANDROID");
				}
			}
		}

		// 코드를 입력하고 링크!
		public void Link ()
		{
			// Both an entered code and an SNS connection are required; otherwise the call returns
			// silently.
			if (string.IsNullOrEmpty (code_input.Text))	{ return; }
			if (!GameCore.IsSNSConnected ())	{ return; }

			BMNet.DeviceType daviceType = BMNet.DeviceType.ETC;
			string playerID = string.Empty;
			BMNet.SnsType snsType = BMNet.SnsType.EMAIL;
			string playerName = string.Empty;

			daviceType = BMNet.DeviceType.GOOGLE;
			playerID = SA.Common.Pattern.Singleton<GooglePlayManager>.instance.player.playerId;

			snsType = BMNet.SnsType.GOOGLE;
			playerName = SA.Common.Pattern.Singleton<GooglePlayManager>.instance.player.name;

			if (WebController.Instance != null)
			{
				WebController.Instance.SendCertCode (code_input.Text, daviceType, playerID, snsType, playerName, OnAddDevice<object>);
			}
		}

		// 기기를 등록받고... 다시 로비부터 시작해야 한다!
		private void OnAddDevice<T> (T data)
		{
			// The response data is ignored; the black fade coroutine is given OnRestart as its
			// callback, which loads Scene_Update.
			StartCoroutine (CampMgr.Instance.FadeOut (0.0f, 1.0f, Color.black, OnRestart));
		}

		private void OnRestart ()
		{
			SceneMgr.Instance.LoadScene (SCENE_ID.Scene_Update);
		}

		// 다른 기기와 연결 페이지로 이동
		public void LinkSameDevice ()
		{
			TwoToThree ();
			dfPanel panel = ChangeVisible (step3.transform, "LinkSame");
			// Only the Contents and Tooltip labels are filled, from localized LINKFORANDROID
			// strings; other children are left alone.
			for (int i = 0, imax = panel.Controls.Count; i < imax; i++)
			{
				dfControl ctrl = panel.Controls [i];
				switch (ctrl.name)
				{
				case "Contents":
						dfLabel label = ctrl as dfLabel;
						label.Text = Util.LocalizedContentsString ("LINKFORANDROID");
						break;

				case "Tooltip":
						dfLabel tooltip = ctrl as dfLabel;
						tooltip.Text = Util.LocalizedTooltipString ("LINKFORANDROID");
						break;

				}			
			}
		}

		// 다른 기기와 연결을 위해 코드를 가져옴
		public void LinkDifferentDevice ()
		{
			// The move to step 3 and the LinkDiff page happen even without a connection. Only the
			// code request needs SNS, and code_output stays unchanged until OnRecieveCertCode
			// fills it.
			TwoToThree ();
			ChangeVisible (step3.transform, "LinkDiff");

			if (GameCore.IsSNSConnected ())
			{
				WebController.Instance.RequestCertCode (OnRecieveCertCode<object>);
			}
		}

		private void OnRecieveCertCode<T> (T data)
		{
			// A null response leaves code_output as it was.
			if (data != null)
			{
				BMNet.Res_DeviceCertCode code = data as BMNet.Res_DeviceCertCode;
				code_output.Text = code.code;
			}
		}

		// 뒤로가기
		public void BackOne ()
		{		
			if (cur_step == CurStep.STEP2)
			{
				TwoToOne ();
				ChangeVisible (step1.transform, "Open");
				step1.BackgroundColor = Color.white;
				step2.BackgroundColor = new Color32 (145, 207, 80, 255);
			}
			else if (cur_step == CurStep.STEP3)
			{
				ThreeToOne ();
				ChangeVisible (step1.transform, "Open");
				step1.BackgroundColor = Color.white;
				step3.BackgroundColor = new Color32 (178, 51, 47, 255);
			}		
		}

		public void BackTwo ()
		{		
			// Acts only from step 3, and always brings back step 2's "Export" page, even when step
			// 2 was reached through Import.
			if (cur_step == CurStep.STEP3)
			{
				ThreeToTwo ();
				ChangeVisible (step2.transform, "Export");
				step2.BackgroundColor = Color.white;
				step3.BackgroundColor = new Color32 (178, 51, 47, 255);
			}		
		}

		/// <summary>
		/// step1 collapses in place at x 25, since both pivot tables agree for it. Only step2 needs
		/// a position tween, from 1110 to 210.
		/// </summary>
		private void OneToTwo ()
		{
			step1.BackgroundColor = new Color32 (46, 162, 192, 255);
			step2.BackgroundColor = Color.white;

			// 사이즈를 줄이고!
			scale.StartValue = OpenScale;
			scale.EndValue = CloseScale;
			scale.Play ();

			ChangeVisible (step1.transform, "Close");

			// 사이즈를 키우고!
			scale = step2.GetComponent<dfTweenVector2> ();
			scale.StartValue = CloseScale;
			scale.EndValue = OpenScale;

			// 포지션을 맞추고!
			position = step2.GetComponent<dfTweenVector3> ();
			position.StartValue = RightPivot (CurStep.STEP2);
			position.EndValue = LeftPivot (CurStep.STEP2);

			scale.Play ();
			position.Play ();

			cur_step = CurStep.STEP2;
		}

		private void TwoToThree ()
		{
			// Same pattern as OneToTwo, one step later: step2 collapses where it stands at 210,
			// while step3 grows and slides from 1295 to 395.
			step2.BackgroundColor = new Color32 (145, 207, 80, 255);
			step3.BackgroundColor = Color.white;

			// 사이즈를 줄이고!
			scale.StartValue = OpenScale;
			scale.EndValue = CloseScale;
			scale.Play ();

			ChangeVisible (step2.transform, "Close");

			// 사이즈를 키우고!
			scale = step3.GetComponent<dfTweenVector2> ();
			scale.StartValue = CloseScale;
			scale.EndValue = OpenScale;

			// 포지션을 맞추고!
			position = step3.GetComponent<dfTweenVector3> ();
			position.StartValue = RightPivot (CurStep.STEP3);
			position.EndValue = LeftPivot (CurStep.STEP3);

			scale.Play ();
			position.Play ();

			cur_step = CurStep.STEP3;
		}

		private void TwoToOne ()
		{
			step1.BackgroundColor = Color.white;
			step2.BackgroundColor = new Color32 (145, 207, 80, 255);

			// scale and position are still step2's tweens from OneToTwo, so step2 shrinks and
			// slides back from 210 to 1110.
			scale.StartValue = OpenScale;
			scale.EndValue = CloseScale;
			position.StartValue = LeftPivot (CurStep.STEP2);
			position.EndValue = RightPivot (CurStep.STEP2);
			scale.Play ();
			position.Play ();

			ChangeVisible (step2.transform, "Close");

			// step1 grows in place. position is pointed back at step2's tween without being played
			// again.
			scale = step1.GetComponent<dfTweenVector2> ();
			scale.StartValue = CloseScale;
			scale.EndValue = OpenScale;

			position = step2.GetComponent<dfTweenVector3> ();
			scale.Play ();

			cur_step = CurStep.STEP1;
		}

		private void ThreeToOne ()
		{
			step1.BackgroundColor = Color.white;
			step3.BackgroundColor = new Color32 (178, 51, 47, 255);

			// These are step3's tweens, so step3 shrinks and slides from 395 to 1295.
			scale.StartValue = OpenScale;
			scale.EndValue = CloseScale;
			position.StartValue = LeftPivot (CurStep.STEP3);
			position.EndValue = RightPivot (CurStep.STEP3);
			scale.Play ();
			position.Play ();

			ChangeVisible (step3.transform, "Close");

			// step2 must also return from 210 to 1110, because it was left at its left pivot when
			// step3 opened.
			position = step2.GetComponent<dfTweenVector3> ();
			position.StartValue = LeftPivot (CurStep.STEP2);
			position.EndValue = RightPivot (CurStep.STEP2);
			position.Play ();

			scale = step1.GetComponent<dfTweenVector2> ();
			scale.StartValue = CloseScale;
			scale.EndValue = OpenScale;

			position = step2.GetComponent<dfTweenVector3> ();

			scale.Play ();
			position.Play ();

			cur_step = CurStep.STEP1;
		}

		private void ThreeToTwo ()
		{
			step2.BackgroundColor = new Color32 (145, 207, 80, 255);
			step3.BackgroundColor = Color.white;

			scale.StartValue = OpenScale;
			scale.EndValue = CloseScale;
			position.StartValue = LeftPivot (CurStep.STEP3);
			position.EndValue = RightPivot (CurStep.STEP3);
			scale.Play ();
			position.Play ();

			ChangeVisible (step3.transform, "Close");

			scale = step2.GetComponent<dfTweenVector2> ();
			scale.StartValue = CloseScale;
			scale.EndValue = OpenScale;

			position = step2.GetComponent<dfTweenVector3> ();

			scale.Play ();

			cur_step = CurStep.STEP2;
		}

		// 해당 panel이 있는 패널만 활성화
		private dfPanel ChangeVisible (Transform tr, string panelName)
		{
			// Every direct child of tr must carry a dfPanel. The one named panelName is returned;
			// null is returned when no child matches.
			dfPanel resPanel = null;
			foreach (Transform child in tr)
			{
				dfPanel panel = child.GetComponent<dfPanel> ();
				if (child.name.Equals (panelName))
				{
					resPanel = panel;
					panel.IsVisible = true;
					continue;
				}

				panel.IsVisible = false;
			}

			return resPanel;
		}
	}
}
