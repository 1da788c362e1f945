/*
 * Shows the mission-fail popup with a countdown that cancels the popup when it runs out, and a
 * retry button that goes through the base OK handling unless the inventory is full.
 */
using System.Collections;
using UnityEngine;

namespace Ire
{

public class DespairFail : Popup
{
	private float remainTime;

	public dfLabel timer;
	public dfButton retry;

	public dfLabel fail;

	public dfTweenGroup failTween;

	private string format = string.Empty;

	protected override void FadeIn()
	{
		if (PlayerHUD.Instance != null)
			PlayerHUD.Instance.ClearHUD();

		failTween.Play();

		Util.PlayParticle("Particle/UI/UI_Mission_Fail_01");
	}

	protected override void SetPopupContents()
	{
		remainTime = popupData.duration;

		format = Util.LocalizedContentsString("EndGameTimer");
		timer.Text = string.Format(format, Mathf.RoundToInt(remainTime));

		fail.IsVisible = false;
	}

	/// <summary>
	/// Decrements before each display. With duration 5 the timer shows 5 from SetPopupContents,
	/// then 4, 3, 2 and 1 a second apart, and OnCancel runs on the fifth pass, about four seconds
	/// after the start.
	/// </summary>
	private IEnumerator CheckTime()
	{
		while (true)
		{
			--remainTime;

			if (remainTime > 0)
				timer.Text = string.Format(format, Mathf.RoundToInt(remainTime));
			else
			{
				timer.Text = Util.LocalizedNameString("EndGameTimer");

				OnCancel();
				break;
			}
			
			yield return new WaitForSeconds(1.0f);
		}
	}

	public void StartFade()
	{
		base.FadeIn();
	}

	protected override void StartPopup()
	{
		StartCoroutine(CheckTime());

		panel.IsInteractive = true;
		Fade = null;
	}

	/// <summary>
	/// A full inventory only shows a toast; otherwise retry is made non-interactive before the base
	/// OK runs.
	/// </summary>
	public override void OnOK()
	{
		if (Player.Instance.InvenMgr.IsMax)
		{
			PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
		}
		else
		{
			retry.IsInteractive = false;

			base.OnOK();
		}
	}

}

}
