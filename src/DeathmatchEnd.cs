/*
 * Shows the deathmatch result popup as a timed series of panels. SetData reads team and player
 * scores from the DeathMatchMgr returned by Util.GetGameManager. It writes the win or loss text
 * and the scores, picks three best-play players and fills up to three rows per team. After the
 * clear tween, EndClearTween starts a chain of delayed cross-fades: clear to score after two
 * seconds, score to best-play three seconds after EndScoreTween, best-play to all-play seven
 * seconds later, then a countdown that ends in OnOK.
 */
using System.Collections;
using UnityEngine;

namespace Ire
{

public class DeathmatchEnd : Popup
{
	public dfLabel clear;
	public dfPanel score;
	public dfPanel bestPlay;
	public dfPanel allPlay;
	public dfLabel result;
	public dfLabel coint;
	public dfLabel blueScore;
	public dfLabel redScore;
	public dfPanel mvp;
	public dfPanel bp1;
	public dfPanel bp2;
	public dfLabel timer;

	public dfTweenVector3 clearTween;
	public dfTweenGroup scoreTween;

	/// <summary>
	/// Set in SetData and read by the Set helpers for team colours, so those helpers must run after
	/// it is assigned.
	/// </summary>
	private DeathMatchMgr gm = null;

	/// <summary>
	/// Countdown seconds, replaced by popupData.duration in SetPopupContents and reduced by
	/// CheckTime.
	/// </summary>
	private float sec = 10.0f;

	/// <summary>
	/// Makes the panel fully opaque and interactive at once instead of fading, then plays the clear
	/// tween.
	/// </summary>
	protected override void FadeIn()
	{
		panel.Opacity = 1.0f;
		panel.IsInteractive = true;

		if (PlayerHUD.Instance != null)
			PlayerHUD.Instance.ClearHUD();

		clearTween.Play();

		Util.PlayParticle("Particle/UI/UI_Mission_Clear_01");
	}

	/// <summary>
	/// Only the clear label stays visible; the three result panels are revealed later through
	/// FadeControl.
	/// </summary>
	protected override void SetPopupContents()
	{
		sec = popupData.duration;

		score.IsVisible = false;
		bestPlay.IsVisible = false;
		allPlay.IsVisible = false;
	}

	private void SetData()
	{
		gm = Util.GetGameManager() as DeathMatchMgr;

		// TeamScore index 0 is the blue team and index 1 the red team.
		int blue_score = gm.TeamScore[0];
		int red_score = gm.TeamScore[1];

		// Scores are shown with the local team first, so blueScore always holds the local team's
		// score. A tie counts as a loss for either team, because a win needs a strictly higher own
		// score.
		if (gm.IsMyTeam(TeamType.Blue))
		{
			if (blue_score > red_score)
			{
				result.Text = Util.LocalizedNameString("MATCHWIN");
			}
			else
			{
				result.Text = Util.LocalizedNameString("MATCHLOSE");
			}

			blueScore.Text = blue_score.ToString();
			redScore.Text = red_score.ToString();
		}
		else
		{
			if (blue_score >= red_score)
			{
				result.Text = Util.LocalizedNameString("MATCHLOSE");
			}
			else
			{
				result.Text = Util.LocalizedNameString("MATCHWIN");
			}

			blueScore.Text = red_score.ToString();
			redScore.Text = blue_score.ToString();
		}

		DeathMatchMgr.PlayerScore mvp_player = null;
		DeathMatchMgr.PlayerScore mvp_assist = null;
		DeathMatchMgr.PlayerScore mvp_immortal = null;

		// Each score passes through the three selectors, so every pick is the best seen so far.
		// The same pass splits players into the local team (all_win) and the other team
		// (all_lose).
		System.Collections.Generic.List<DeathMatchMgr.PlayerScore> scores = GlobalParser.ToList<PhotonPlayer, DeathMatchMgr.PlayerScore>(gm.PlayerScores);

		System.Collections.Generic.List<DeathMatchMgr.PlayerScore> all_win = new System.Collections.Generic.List<DeathMatchMgr.PlayerScore>();
		System.Collections.Generic.List<DeathMatchMgr.PlayerScore> all_lose = new System.Collections.Generic.List<DeathMatchMgr.PlayerScore>();

		for (int index = 0; index < scores.Count; ++index)
		{
			DeathMatchMgr.PlayerScore current = scores[index];

			mvp_player = SelectMVP(mvp_player, current);
			mvp_assist = SelectAssist(mvp_assist, current);
			mvp_immortal = SelectImmotal(mvp_immortal, current);

			if (gm.IsMyTeam(current.teamType))
				all_win.Add(current);
			else
				all_lose.Add(current);
		}

		SetMVP(mvp_player);
		SetAssist(mvp_assist);
		SetImmotal(mvp_immortal);

		// Child 0 of allPlay's first control is skipped. Children 1 to 3 are local-team rows and
		// children 4 to 6 are other-team rows. Only the first three players of each team are
		// shown, and unused rows are hidden.
		for (int index = 0; index < 3; ++index)
		{
			dfControl control = allPlay.Controls[0].Controls[index + 1];

			if (all_win.Count > index)
			{
				DeathMatchMgr.PlayerScore current_score = all_win[index];

				SetScore(control, current_score);
			}
			else
			{
				SetScore(control, null);
			}
		}

		for (int index = 0; index < 3; ++index)
		{
			dfControl control = allPlay.Controls[0].Controls[index + 4];

			if (all_lose.Count > index)
			{
				DeathMatchMgr.PlayerScore current_score = all_lose[index];

				SetScore(control, current_score);
			}
			else
			{
				SetScore(control, null);
			}
		}
	}

	/// <summary>
	/// Keeps the higher score and ignores zero scores. A tie goes to more kills, then to A, the
	/// earlier pick. Example: A with score 12 and 3 kills against B with score 12 and 5 kills
	/// returns B. The result stays null while nobody has scored.
	/// </summary>
	private DeathMatchMgr.PlayerScore SelectMVP(DeathMatchMgr.PlayerScore A, DeathMatchMgr.PlayerScore B)
	{
		if (A == null && B == null)
			return null;

		if (A == null || A.score == 0)
		{
			if (B.score > 0)
			{
				return B;
			}
			else
			{
				return null;
			}
		}

		if (B == null || B.score == 0)
		{
			return A;
		}

		if (A.score > B.score)
		{
			return A;
		}
		else if (A.score < B.score)
		{
			return B;
		}
		else if (A.kill > B.kill)
		{
			return A;
		}
		else if (A.kill < B.kill)
		{
			return B;
		}

		return A;
	}

	/// <summary>
	/// Works like SelectMVP but on assists, with score as the tie-breaker; players with zero
	/// assists are never picked, so the result stays null if nobody assisted.
	/// </summary>
	private DeathMatchMgr.PlayerScore SelectAssist(DeathMatchMgr.PlayerScore A, DeathMatchMgr.PlayerScore B)
	{
		if (A == null && B == null)
			return null;

		if (A == null || A.assist == 0)
		{
			if (B.assist > 0)
			{
				return B;
			}
			else
			{
				return null;
			}
		}

		if (B == null || B.assist == 0)
		{
			if (A.assist > 0)
			{
				return A;
			}
			else
			{
				return null;
			}
		}

		if (A.assist > B.assist)
		{
			return A;
		}
		else if (A.assist < B.assist)
		{
			return B;
		}
		else if (A.score > B.score)
		{
			return A;
		}
		else if (A.score < B.score)
		{
			return B;
		}

		return A;
	}

	/// <summary>
	/// Picks the fewest deaths, then the higher score, then A. Unlike the other selectors it has no
	/// zero filter, so any non-null player can be picked, including one with zero score.
	/// </summary>
	private DeathMatchMgr.PlayerScore SelectImmotal(DeathMatchMgr.PlayerScore A, DeathMatchMgr.PlayerScore B)
	{
		if (A == null && B == null)
			return null;

		if (A == null)
			return B;

		if (B == null)
			return A;

		if (A.death < B.death)
		{
			return A;
		}
		else if (A.death > B.death)
		{
			return B;
		}
		else if (A.score > B.score)
		{
			return A;
		}
		else if (A.score < B.score)
		{
			return B;
		}

		return A;
	}

	/// <summary>
	/// The background is red for a player on the other team and blue for the local team. Children
	/// are matched by name: Guild shows the emblem sprite markup before the guild name only when
	/// emblem is above 0, Icon shows the helmet item's icon and Point shows the score. With no MVP,
	/// the four named children are hidden on a blue background.
	/// </summary>
	private void SetMVP(DeathMatchMgr.PlayerScore score)
	{
		if (score != null)
		{
			mvp.BackgroundSprite = !gm.IsMyTeam(score.teamType) ? "Background_Highlight_Red" : "Background_Highlight_Blue";

			int count = mvp.Controls.Count;

			for (int index = 0; index < count; ++index)
			{
				dfControl control = mvp.Controls[index];
				string name = control.name;

				if (name == null)
					continue;

				switch (name)
				{
					case "Guild":
						if (score.emblem > 0)
						{
							dfLabel label = control as dfLabel;
							label.Text = Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(score.emblem)), score.guild);
						}
						else
						{
							control.IsVisible = false;
						}
						break;
					case "Name":
						{
							dfLabel label = control as dfLabel;
							label.Text = score.nickname;

							break;
						}
					case "Icon":
						{
							dfSprite sprite = control as dfSprite;
							sprite.SpriteName = SystemDataMgr.Instance.ItemMgr.Find(score.helmet).IconName;

							break;
						}
					case "Point":
						{
							dfLabel label = control as dfLabel;
							label.Text = score.score.ToString();

							break;
						}
				}
			}
		}
		else
		{
			mvp.BackgroundSprite = "Background_Highlight_Blue";

			int count = mvp.Controls.Count;

			for (int index = 0; index < count; ++index)
			{
				dfControl control = mvp.Controls[index];
				string name = control.name;

				if (name == null)
					continue;

				switch (name)
				{
					case "Guild":
						control.IsVisible = false;
						break;
					case "Name":
						control.IsVisible = false;
						break;
					case "Icon":
						control.IsVisible = false;
						break;
					case "Point":
						control.IsVisible = false;
						break;
				}
			}
		}
	}

	/// <summary>
	/// Same layout as SetMVP but on bp1, with Point showing assists.
	/// </summary>
	private void SetAssist(DeathMatchMgr.PlayerScore score)
	{
		if (score != null)
		{
			bp1.BackgroundSprite = !gm.IsMyTeam(score.teamType) ? "Background_Highlight_Red" : "Background_Highlight_Blue";

			int count = bp1.Controls.Count;

			for (int index = 0; index < count; ++index)
			{
				dfControl control = bp1.Controls[index];
				string name = control.name;

				if (name == null)
					continue;

				switch (name)
				{
					case "Guild":
						if (score.emblem > 0)
						{
							dfLabel label = control as dfLabel;
							label.Text = Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(score.emblem)), score.guild);
						}
						else
						{
							control.IsVisible = false;
						}
						break;
					case "Name":
						{
							dfLabel label = control as dfLabel;
							label.Text = score.nickname;

							break;
						}
					case "Icon":
						{
							dfSprite sprite = control as dfSprite;
							sprite.SpriteName = SystemDataMgr.Instance.ItemMgr.Find(score.helmet).IconName;

							break;
						}
					case "Point":
						{
							dfLabel label = control as dfLabel;
							label.Text = score.assist.ToString();

							break;
						}
				}
			}
		}
		else
		{
			bp1.BackgroundSprite = "Background_Highlight_Blue";

			int count = bp1.Controls.Count;

			for (int index = 0; index < count; ++index)
			{
				dfControl control = bp1.Controls[index];
				string name = control.name;

				if (name == null)
					continue;

				switch (name)
				{
					case "Guild":
						control.IsVisible = false;
						break;
					case "Name":
						control.IsVisible = false;
						break;
					case "Icon":
						control.IsVisible = false;
						break;
					case "Point":
						control.IsVisible = false;
						break;
				}
			}
		}
	}

	/// <summary>
	/// Same layout as SetMVP but on bp2, with Point showing deaths.
	/// </summary>
	private void SetImmotal(DeathMatchMgr.PlayerScore score)
	{
		if (score != null)
		{
			bp2.BackgroundSprite = !gm.IsMyTeam(score.teamType) ? "Background_Highlight_Red" : "Background_Highlight_Blue";

			int count = bp2.Controls.Count;

			for (int index = 0; index < count; ++index)
			{
				dfControl control = bp2.Controls[index];
				string name = control.name;

				if (name == null)
					continue;

				switch (name)
				{
					case "Guild":
						if (score.emblem > 0)
						{
							dfLabel label = control as dfLabel;
							label.Text = Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(score.emblem)), score.guild);
						}
						else
						{
							control.IsVisible = false;
						}
						break;
					case "Name":
						{
							dfLabel label = control as dfLabel;
							label.Text = score.nickname;

							break;
						}
					case "Icon":
						{
							dfSprite sprite = control as dfSprite;
							sprite.SpriteName = SystemDataMgr.Instance.ItemMgr.Find(score.helmet).IconName;

							break;
						}
					case "Point":
						{
							dfLabel label = control as dfLabel;
							label.Text = score.death.ToString();

							break;
						}
				}
			}
		}
		else
		{
			bp2.BackgroundSprite = "Background_Highlight_Blue";

			int count = bp2.Controls.Count;

			for (int index = 0; index < count; ++index)
			{
				dfControl control = bp2.Controls[index];
				string name = control.name;

				if (name == null)
					continue;

				switch (name)
				{
					case "Guild":
						control.IsVisible = false;
						break;
					case "Name":
						control.IsVisible = false;
						break;
					case "Icon":
						control.IsVisible = false;
						break;
					case "Point":
						control.IsVisible = false;
						break;
				}
			}
		}
	}

	/// <summary>
	/// Fills one scoreboard row by child name with the helmet icon, level, nickname, kills, deaths,
	/// assists and score; a null score hides every child of the row.
	/// </summary>
	private void SetScore(dfControl control, DeathMatchMgr.PlayerScore score)
	{
		if (score != null)
		{
			int count = control.Controls.Count;

			for (int index = 0; index < count; ++index)
			{
				dfControl childction = control.Controls[index];
				string name = childction.name;

				if (name == null)
					continue;

				switch (name)
				{
					case "Icon":
						{
							dfSprite sprite = childction as dfSprite;
							sprite.SpriteName = SystemDataMgr.Instance.ItemMgr.Find(score.helmet).IconName;

							break;
						}
					case "Level":
						{
							dfLabel label = childction as dfLabel;
							label.Text = score.level.ToString();

							break;
						}
					case "Nickname":
						{
							dfLabel label = childction as dfLabel;
							label.Text = score.nickname;

							break;
						}
					case "Kill":
						{
							dfLabel label = childction as dfLabel;
							label.Text = score.kill.ToString();

							break;
						}
					case "Death":
						{
							dfLabel label = childction as dfLabel;
							label.Text = score.death.ToString();

							break;
						}
					case "Assist":
						{
							dfLabel label = childction as dfLabel;
							label.Text = score.assist.ToString();

							break;
						}
					case "Point":
						{
							dfLabel label = childction as dfLabel;
							label.Text = score.score.ToString();

							break;
						}
				}
			}
		}
		else
		{
			int count = control.Controls.Count;

			for (int index = 0; index < count; ++index)
			{
				dfControl childction = control.Controls[index];
				childction.IsVisible = false;
			}
		}
	}

	/// <summary>
	/// Writes the arena coin reward count into the localized format, then runs the shared SetData.
	/// </summary>
	public override void SetData<T>(T data)
	{
		BMNet.Res_ArenaEnd response = data as BMNet.Res_ArenaEnd;
		coint.Text = string.Format(Util.LocalizedContentsString("ARENACOINREWARD"), response.get_item.get_item_count);

		SetData();
	}

	/// <summary>
	/// The strings are ignored; only the team and player data from the game manager are shown.
	/// </summary>
	public override void SetData(params string[] data)
	{
		SetData();
	}

	/// <summary>
	/// Clears the base Fade delegate, so Update stops calling it.
	/// </summary>
	protected override void StartPopup()
	{
		Fade = null;
		panel.IsInteractive = true;
	}

	/// <summary>
	/// Shows sec, waits one second and subtracts one until sec is no longer above zero, then runs
	/// OnOK. With sec 10 the label counts 10 down to 1, and OnOK comes about ten seconds after the
	/// start; a fractional 2.5 shows 2.5, 1.5 and 0.5.
	/// </summary>
	private IEnumerator CheckTime()
	{
		string format = Util.LocalizedContentsString("EndGameTimer");
		
		while (sec > 0.0f)
		{
			timer.Text = string.Format(format, sec);

			yield return new WaitForSeconds(1.0f);

			sec -= 1.0f;
		}

		OnOK();
	}

	/// <summary>
	/// Empty override, so KeyUpdate handles no keys in this popup.
	/// </summary>
	protected override void KeyUpdate()
	{
	}

	/// <summary>
	/// Does not call base.Update; only the Fade delegate runs each frame while it is set.
	/// </summary>
	protected override void Update()
	{
		if (Fade != null)
		{
			Fade();
		}
	}

	/// <summary>
	/// Starts the reveal chain; each step below schedules or starts the next one.
	/// </summary>
	public void EndClearTween()
	{
		Invoke("ViewScore", 2.0f);
	}

	private void ViewScore()
	{
		StartCoroutine(FadeControl(clear, score, OnViewScore));
	}

	private void OnViewScore()
	{
		scoreTween.Play();
	}

	public void EndScoreTween()
	{
		Invoke("ViewBestPlay", 3.0f);
	}

	private void ViewBestPlay()
	{
		StartCoroutine(FadeControl(score, bestPlay, OnViewBestPlay));
	}

	private void OnViewBestPlay()
	{
		Invoke("ViewAllPlay", 7.0f);
	}

	private void ViewAllPlay()
	{
		StartCoroutine(FadeControl(bestPlay, allPlay, OnViewAllPlay));
	}

	private void OnViewAllPlay()
	{
		StartCoroutine(CheckTime());
	}

	/// <summary>
	/// Fades before out, then after in, at 5 opacity per second (about 0.2 seconds each way), one
	/// step per frame. A single opacity variable is shared, so the fade-in starts from the slightly
	/// negative value the fade-out ended on. Final opacities are set exactly, and receiver runs
	/// last.
	/// </summary>
	private IEnumerator FadeControl(dfControl before, dfControl after, System.Action receiver)
	{
		float opacity = 1.0f;

		before.IsVisible = true;
		before.Opacity = 1.0f;

		while (opacity > 0)
		{
			before.Opacity = opacity;
			opacity -= Time.deltaTime * 5.0f;

			yield return new WaitForEndOfFrame();
		}

		before.Opacity = 0;
		before.IsVisible = false;

		after.IsVisible = true;
		after.Opacity = 0;

		while (opacity < 1.0f)
		{
			after.Opacity = opacity;
			opacity += Time.deltaTime * 5.0f;

			yield return new WaitForEndOfFrame();
		}

		after.Opacity = 1;
		before.IsVisible = false;

		if (receiver != null)
			receiver();
	}
}

}
