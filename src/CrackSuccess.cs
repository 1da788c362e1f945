/*
 * Fills and animates the mission-success popup from a BMNet.Res_SuccessCrack response. SetData
 * writes the rank, play time, gold and experience texts. It points the experience bar at the level
 * row holding the pre-mission experience, colours the three sub-quest labels, adds the remaining
 * items to the inventory and builds hidden reward entries. Public entry points then drive the
 * animation: PlayTweenExpValue counts the percent label, LevelUp plays the level-up effect,
 * EndTween or HideLevel opens the item list, and StartReward reveals reward entries one by one.
 */
using System.Collections;
using UnityEngine;

namespace Ire
{

public class CrackSuccess : Popup
{
	public dfSprite rank;

	public dfLabel time;
	public dfLabel gold;
	public dfLabel exp;

	public dfProgressBar expValue;
	public dfLabel expPercent;

	public dfTweenFloat expTween;
	public dfTweenVector3 levelTween;
	
	public dfLabel level;
	public dfLabel clear;
	public dfPanel reward;

	public dfControl sub;

	public dfPanel items;
	public dfPanel itemList;
	public Coverflow coverflow;
	
	public dfLabel levelPackage;

	public dfTweenGroup clearTween;
	public dfTweenGroup rewardTween;
	public dfTweenVector3 listTween;

	/// <summary>
	/// Copied from Player.Instance.IsLevelUp in SetData; LevelUp clears it, so the level-up effect
	/// plays only once per SetData.
	/// </summary>
	private bool is_levelup;
	/// <summary>
	/// Run by EndTween: ViewList when there is no level-up, null on level-up because HideLevel
	/// opens the list instead.
	/// </summary>
	private System.Action end_tween;

	/// <summary>
	/// Reward entries in creation order, drops first and quest items second; ViewReward reveals
	/// them in this order.
	/// </summary>
	private System.Collections.Generic.List<dfControl> rewardItems = new System.Collections.Generic.List<dfControl>();
	/// <summary>
	/// Replaces the base fade with the clear tween and particle; the base fade runs later through
	/// StartFade.
	/// </summary>
	protected override void FadeIn()
	{
		if (PlayerHUD.Instance != null)
			PlayerHUD.Instance.ClearHUD();

		clearTween.Play();
		
		Util.PlayParticle("Particle/UI/UI_Mission_Clear_01");
	}

	public override void SetData<T>(T data)
	{
		GameMgr game_mgr = Util.GetGameManager();
		BMNet.Res_SuccessCrack response = data as BMNet.Res_SuccessCrack;

		// The sprite name is "Rank_" followed by the enum member name of clear_rank.
		rank.SpriteName = Util.AppendString("Rank_", System.Enum.GetName(typeof(BMNet.ClearRankType), response.clear_rank));
		time.Text = Util.ConvertDetailTimeString(game_mgr.PlayTime);
		// Formatted as "+x (+y)", with get_gold first and reward_gold in brackets.
		gold.Text = Util.AppendString('+', Util.ConvertNumberForm(response.get_gold), " (+", Util.ConvertNumberForm(response.reward_gold), ')');

		exp.Text = Util.AppendString('+', Util.ConvertNumberForm(response.get_exp), " (+", Util.ConvertNumberForm(response.reward_exp), ')');
		// Experience before this mission is the current total minus both gains. Example: EXP 1800,
		// get_exp 200 and reward_exp 100 give 1500.
		long calc_exp = Player.Instance.EXP - response.get_exp - response.reward_exp;
		SDataPlayer data_player = SystemDataMgr.Instance.PlayerMgr.FindByExp(calc_exp);

		// The bar spans the whole level row, and End_Exp is inclusive. Start_Exp 1000 and End_Exp
		// 1999 give MaxValue 1000, and 1500 gives Value 500.
		expValue.MinValue = 0;
		expValue.MaxValue = data_player.End_Exp + 1 - data_player.Start_Exp;
		expValue.Value = calc_exp - data_player.Start_Exp;

		expTween.StartValue = calc_exp - data_player.Start_Exp;

		level.Text = Player.Instance.Level.ToString();

		is_levelup = Player.Instance.IsLevelUp;

		// On level-up the tween fills the bar to MaxValue. Otherwise it stops at the new
		// experience (1800 - 1000 = 800 in the example above), and the list opens when the tween
		// ends.
		if (is_levelup)
		{
			levelPackage.IsVisible = (response.shop_index != 0) ? true : false;
			expTween.EndValue = data_player.End_Exp + 1 - data_player.Start_Exp;
			end_tween = null;
		}
		else
		{
			levelPackage.IsVisible = false;
			expTween.EndValue = Player.Instance.EXP - data_player.Start_Exp;
			end_tween = ViewList;
		}

		// The first three children of sub must be dfLabels, one per sub-quest; each turns green
		// when its achievement is complete and red otherwise.
		for (int index = 0; index < 3; ++index)
		{
			dfLabel item = sub.Controls[index] as dfLabel;

			switch (index)
			{
				case 0:
					item.Text = Util.LocalizedNameString(GameMgr.game_data.SubQuest1.ToString());

					if (Player.Instance.AchievementMgr.IsCompleteAchievement(GameMgr.game_data.SubQuest1))
					{
						item.Color = new Color32(145, 207, 80, 255);
					}
					else
					{
						item.Color = new Color32(178, 51, 47, 255);
					}

					break;

				case 1:
					item.Text = Util.LocalizedNameString(GameMgr.game_data.SubQuest2.ToString());

					if (Player.Instance.AchievementMgr.IsCompleteAchievement(GameMgr.game_data.SubQuest2))
					{
						item.Color = new Color32(145, 207, 80, 255);
					}
					else
					{
						item.Color = new Color32(178, 51, 47, 255);
					}

					break;

				case 2:
					item.Text = Util.LocalizedNameString(GameMgr.game_data.SubQuest3.ToString());

					if (Player.Instance.AchievementMgr.IsCompleteAchievement(GameMgr.game_data.SubQuest3))
					{
						item.Color = new Color32(145, 207, 80, 255);
					}
					else
					{
						item.Color = new Color32(178, 51, 47, 255);
					}

					break;
			}
		}

		// The inventory is updated here, before any reward entry is shown.
		Player.Instance.InvenMgr.AddItems(response.total_remain_items);

		GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/RewardItem") as GameObject;
		int count = response.get_items_drop.Count;

		// Drops are added first and quest items second; only quest items get the ClearBonus
		// marker.
		for (int index = 0; index < count; ++index)
		{
			SetRewardItem(prefab, response.get_items_drop[index], false);
		}

		count = response.get_quest_Items.Count;

		for (int index = 0; index < count; ++index)
		{
			SetRewardItem(prefab, response.get_quest_Items[index], true);
		}

		// Reset runs after every entry has been added to itemList; the list panel stays hidden
		// until ViewList.
		coverflow.Reset();

		items.IsVisible = false;
	}

	/// <summary>
	/// Instantiates one reward prefab under itemList, hidden and without signal events until
	/// ViewReward. Its children are filled by name from the item table row for item_index; children
	/// with other names keep their prefab values.
	/// </summary>
	private void SetRewardItem(GameObject itemPrefab, BMNet.ItemData item, bool is_bonus)
	{
		dfControl reward_item = itemList.AddPrefab(itemPrefab);
		reward_item.AllowSignalEvents = false;
		reward_item.IsVisible = false;

		rewardItems.Add(reward_item);

		SDataItem data_item = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
		Color32 grade_color = Util.GetItemGradeColor(data_item.Grade);

		int count = reward_item.Controls.Count;

		for (int index = 0; index < count; ++index)
		{
			dfControl control = reward_item.Controls[index];
			string name = control.name;

			if (name == null)
				continue;

			switch (name)
			{
				case "Name":
					{
						dfLabel label = control as dfLabel;
						label.Text = Util.LocalizedNameString(data_item.Localize);
						label.Color = grade_color;

						break;
					}
				// The count shows only for stackable items, those with MaxCount above 1.
				case "Count":
					if (data_item.MaxCount > 1)
					{
						dfLabel label = control as dfLabel;
						label.Text = Util.AppendString('x', item.item_count);
					}
					else
						control.IsVisible = false;
					break;
				case "Icon":
					{
						dfSprite sprite = control as dfSprite;
						sprite.SpriteName = data_item.IconName;

						break;
					}
				case "IconBack":
					{
						dfSprite sprite = control as dfSprite;
						sprite.SpriteName = Util.GetItemRarityFrame(data_item.Rarity);

						break;
					}
				case "Grade":
					{
						dfLabel label = control as dfLabel;
						label.Text = Util.GetItemGradeString(data_item.Grade);
						label.Color = grade_color;

						break;
					}
				// Step shows only for armour and weapons and is hidden for every other category.
				case "Step":
					if ((data_item.Category == BMNet.ItemCategory.ARMOR) || (data_item.Category == BMNet.ItemCategory.WEAPON))
					{
						control.IsVisible = true;

						dfLabel label = control as dfLabel;
						label.Text = Util.GetItemGradeStep(data_item.Step);
					}
					else
					{
						control.IsVisible = false;
					}
					break;

				case "ClearBonus":
					control.IsVisible = is_bonus;
					break;
			}
		}
	}

	protected override void SetPopupContents()
	{
		clear.IsVisible = false;
		reward.IsVisible = false;
	}

	/// <summary>
	/// Shows the reward panel, restarts its tween from the beginning and clears the base Fade
	/// delegate.
	/// </summary>
	protected override void StartPopup()
	{
		reward.IsVisible = true;

		rewardTween.Reset();
		rewardTween.Play();

		Fade = null;
	}

	public void StartFade()
	{
		base.FadeIn();
	}

	public void StartReward()
	{
		StartCoroutine(ViewReward());
	}

	/// <summary>
	/// Reveals one entry every 0.2 seconds, recentring the coverflow on it and sending it "Play";
	/// with five entries the last appears about 0.8 seconds after the first. Input stays off for
	/// the list until every entry is shown, then is turned on for each entry, the list and the
	/// panel.
	/// </summary>
	private IEnumerator ViewReward()
	{
		itemList.IsInteractive = false;
		itemList.AllowSignalEvents = false;

		int count = rewardItems.Count;

		for (int index = 0; index < count; ++index)
		{
			dfControl control = rewardItems[index];
			control.AllowSignalEvents = false;
			control.IsInteractive = false;
			control.IsVisible = true;

			coverflow.ForceRecenter(index);

			control.SendMessage("Play");

			Util.PlayParticle("Particle/UI/UI_Mission_Reward_01", itemList.CachedTransform);
					
			yield return new WaitForSeconds(0.2f);
		}

		for (int index = 0; index < count; ++index)
		{
			dfControl control = rewardItems[index];
			control.IsInteractive = true;
		}

		dfGUIManager.RefreshAll(true);

		itemList.IsInteractive = true;
		itemList.AllowSignalEvents = true;
		panel.IsInteractive = true;
	}

	public void EndTween()
	{
		if (end_tween != null)
			end_tween();
	}

	/// <summary>
	/// On the first call after a level-up, hides the reward panel, plays the level tween and
	/// schedules HideLevel two seconds later. Every call then rescales the bar to 0..1 from
	/// NormalizedEXP; for example, 0.376 shows 37%.
	/// </summary>
	public void LevelUp()
	{
		if (is_levelup)
		{
			is_levelup = false;

			Util.PlayParticle("Particle/UI/UI_Levelup_01");

			reward.IsVisible = false;
			levelTween.Play();

			Invoke("HideLevel", 2.0f);
		}

		float value = Player.Instance.NormalizedEXP;

		expValue.MinValue = 0;
		expValue.MaxValue = 1;
		expValue.Value = value;
		expPercent.Text = Util.AppendString(Mathf.FloorToInt(value * 100.0f), '%');
	}

	private void ViewList()
	{
		items.IsVisible = true;
		listTween.Play();
	}

	public void PlayRankParticle()
	{
		Util.PlayParticle("Particle/UI/UI_Mission_Grade_01", rank.CachedTransform);
	}

	/// <summary>
	/// Reuses levelTween to shrink from full scale to zero width and depth, then opens the item
	/// list, taking EndTween's place on level-up.
	/// </summary>
	private void HideLevel()
	{
		reward.IsVisible = true;

		levelTween.StartValue = Vector3.one;
		levelTween.EndValue = new Vector3(0.0f, 1.0f, 0.0f);
		levelTween.Reset();
		levelTween.Play();
		
		ViewList();
	}

	/// <summary>
	/// Counts the percent label over 0.5 seconds, from the tween's start value to its end value as
	/// shares of MaxValue. With 500 and 800 over 1000, it runs from 50% to 80%; on level-up the end
	/// is 100%.
	/// </summary>
	public void PlayTweenExpValue()
	{
		StartCoroutine(IncreaseNumber(expPercent, expTween.StartValue / expValue.MaxValue * 100, expTween.EndValue / expValue.MaxValue * 100, 0.5f));
	}

	/// <summary>
	/// Each frame adds gap times deltaTime/duration, so the count reaches end in about duration
	/// seconds, and end is then written exactly. If start is not below end, the loop is skipped and
	/// only end is shown.
	/// </summary>
	private IEnumerator IncreaseNumber(dfLabel label, float start, float end, float duration)
	{
		float gap = (end - start);

		while (start < end)
		{
			label.Text = Util.AppendString(Mathf.FloorToInt(start), '%');

			yield return new WaitForEndOfFrame();

			start += gap * (Time.deltaTime / duration);
		}

		label.Text = Util.AppendString(Mathf.FloorToInt(end), '%');
	}

	/// <summary>
	/// Empty, so OK does nothing here; within this class base.OnOK runs only through OnRetryQuest.
	/// </summary>
	public override void OnOK()
	{
	}

	/// <summary>
	/// Stores the new quest response in GameMgr.response before the base OK handling runs.
	/// </summary>
	private void OnRetryQuest<T>(T data)
	{
		GameMgr.response = data as BMNet.Res_CreateQuest;
		base.OnOK();
	}

}



}
