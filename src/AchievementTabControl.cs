/*
 * Shows the achievements of one category as a scrolling list of reward rows. Wake finds the
 * AchievementSection, and Init decides whether the tutorial applies to this tab. Select and Reset
 * load the category's achievements into an array and rebuild the list. SetScrollData is then
 * called with each row index and fills the row's child controls by name from that array. The
 * reward button hands the achievement to the section's GetReward, and Select also registers this
 * tab with that section.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
public class AchievementTabControl : TabControl
{
	#region Member Variable
	/// <summary>
	/// Chooses which achievements are loaded. AT_SERIES is also the one category that can turn on
	/// the tutorial overlay.
	/// </summary>
	public BMNet.AchievementType	category;

	/// <summary>
	/// Found in Wake if not already assigned. Used to bind reward clicks and to register this tab
	/// in Select.
	/// </summary>
	protected AchievementSection	section;

	/// <summary>
	/// Snapshot taken in SetList. SetScrollData indexes into it, so SetList must run before any
	/// rows are filled.
	/// </summary>
	private Achievement[]		achievements;

	// 튜토리얼 여부
	bool tutorial = false;
	#endregion

	#region Constructor
	#endregion

	#region Delegate
	/// <summary>
	/// Static, so one list is shared by every instance of this class. Both Init and Clear empty it
	/// for all of them.
	/// </summary>
	private static List<dfControl> controls = new List<dfControl>();
	protected override List<dfControl> GetControls()
	{
		return controls;
	}
	#endregion

	#region Virtual Method
	#endregion

	#region Method
	public override void Wake()
	{
		if ( section == null )
		{
			section = GameObject.FindObjectOfType<AchievementSection>();
		}

		base.Wake();
	}
	public override void Init()
	{	
		// Empties the shared control list before base initialisation runs.
		controls.Clear();

		CampMgr campmgr = CampMgr.Instance;

		// The tutorial flag is set only for the series category while the camp is in tutorial
		// mode. It is cleared again after the overlay plays once.
		if ( campmgr.IsTutorial && category == BMNet.AchievementType.AT_SERIES )
		{
			tutorial = true;
		}
		else
		{
			tutorial = false;
		}

		base.Init ();
	}
	protected override GameObject GetListPrefab()
	{
		return ResourcesMgr.LoadResource( "UI/Camp/AchievementList" ) as GameObject;
	}
	/// <summary>
	/// Reloads the category's achievements, rebuilds the scroll list from them, and then scrolls
	/// back to the top.
	/// </summary>
	protected virtual void SetList()
	{
		AchievementMgr achievementMgr = Player.Instance.AchievementMgr;

		achievements = achievementMgr.GetAllAchievements( category ).ToArray();

		SetScrollList();
		panel.ScrollToTop();
	}
	#endregion

	#region delegate
	protected override bool SetScrollData(int i, dfControl list)
	{
		// Returns false for any index past the end of the snapshot and true once a row is filled.
		// An empty category yields false for index 0.
		if ( i >= achievements.Length ) return false;
			
		Achievement achievement = achievements[i];

		// Localized text is looked up under the achievement index with "_1" appended.
		SDataLocalize data = SystemDataMgr.Instance.LocalizeMgr.Find( Util.AppendString( achievement.Index, "_1" ) );

		int n = list.Controls.Count;

		for ( int j = 0; j < n; ++j )
		{
			dfControl control = list.Controls[ j ];
			switch ( control.name )
			{
			case "Name":
			{
				dfLabel label = control as dfLabel;
				
				// Quest-area achievements put a localized quest level name ("QUESTLEVEL" plus
				// grade) into the format. Other achievements use the raw grade number.
				if ( achievement.AchievementSubject == BMNet.AchievementSubject.AS_QUEST_AREA_MAX )
				{
					label.Text = string.Format( data.Name, Util.LocalizedNameString( Util.AppendString( "QUESTLEVEL", achievement.Grade ) ) );
				}
				else
				{
					label.Text = string.Format( data.Name, achievement.Grade );
				}
			}
			break;
			case "Contents":
			{
				dfLabel label = control as dfLabel;
				
				if ( achievement.AchievementSubject == BMNet.AchievementSubject.AS_QUEST_AREA_MAX )
				{
					label.Text = string.Format( data.Contents, Util.LocalizedNameString( Util.AppendString( "QUESTLEVEL", achievement.Grade ) ) );
				}
				else
				{
					label.Text = string.Format( data.Contents, Util.ConvertNumberForm( achievement.SubjectCount ) );
				}
			}
			break;
			case "Progress Bar":
			{
				dfProgressBar pb = control as dfProgressBar;
				pb.MinValue = 0;
				// The bar spans 0 to SubjectCount and is filled with the current count.
				pb.MaxValue = achievement.SubjectCount;
				pb.Value = achievement.GetCurCount();
			}
			break;
			case "Progress":
			{
				dfLabel label = control as dfLabel;
				
				int curCnt = achievement.GetCurCount();

				// A count above the target while still in progress is shown in yellow. Once the
				// achievement is no longer in progress, the shown count is replaced by the target.
				// For example, current 12 of 10 would read as 10 / 10 in white.
				if ( achievement.IsInProgress() == true )
				{
					if ( curCnt > achievement.SubjectCount )
					{
						label.Color = Color.yellow;
					}
					else
					{
						label.Color = Color.white;
					}
				}
				else
				{
					label.Color = Color.white;
					curCnt = achievement.SubjectCount;
				}

				label.Text = Util.AppendString( Util.ConvertNumberForm( curCnt ), " / ", Util.ConvertNumberForm( achievement.SubjectCount ) );
			}
			break;
			case "Reward":
			{
				dfLabel label = control as dfLabel;
				
				SDataAchievement data2 = achievement.AchievementData;
				
				// Items show a grade-coloured name plus a localized count. Runes show a name
				// looked up by reward index. Any other reward type shows an "Icon_" sprite for
				// that type followed by the amount.
				switch ( data2.RewardType )
				{
				case BMNet.RewardType.RT_ITEM:
					{
						SDataItem itemData = SystemDataMgr.Instance.ItemMgr.Find( data2.RewardIndex );
						
						label.Text = Util.AppendString( 
							string.Format( Util.ColorMarkup( Util.GetItemGradeColor( itemData.Grade ) ), Util.LocalizedNameString( itemData.Localize ) ), ' ', // item name
							string.Format( Util.LocalizedContentsString( "COUNT" ), Util.ConvertNumberForm( data2.RewardAmount ) ) ); // count
					}
					break;
				case BMNet.RewardType.RT_RUNE:
					label.Text = Util.AppendString( Util.LocalizedNameString( data2.RewardIndex.ToString() ), ' ', // item name
						string.Format( Util.LocalizedContentsString( "COUNT" ), Util.ConvertNumberForm( data2.RewardAmount ) ) ); // count
					break;
				default:
					label.Text = Util.AppendString( Util.SpriteMarkup( Util.AppendString( "Icon_", data2.RewardType ) ), Util.ConvertNumberForm( data2.RewardAmount ) );
					break;
				}
			}
			break;
			case "Button":
			{
				dfButton button = control as dfButton;

				// A claimable reward gets an active button bound to section.GetReward with this
				// achievement as its data. Claimed rewards hide the button. Any other state shows
				// the button disabled.
				if ( achievement.GetState() == BMNet.AchievementState.AS_NOT_GET_REWARD )
				{
					button.Text = Util.LocalizedNameString( "GETREWARD" );
					ButtonDataBinding dataBinding = button.GetComponent<ButtonDataBinding>();
					dataBinding.data = achievement;
					dataBinding.click_binding = section.GetReward<object>;
					
					button.IsInteractive = true;
					button.IsEnabled = true;
					button.IsVisible = true;

					// The rows are arranged first so the overlay points at the button's laid-out
					// position. Clearing the flag limits the overlay to the first claimable row.
					if ( tutorial == true )
					{
						panel.AutoArrange();

						CampMgr.Instance.PlayTutorialOverlay( control );
						
						tutorial = false;
					}
				}
				else if ( achievement.GetState() == BMNet.AchievementState.AS_REWARD_GOT )
				{
					button.IsVisible = false;
				}
				else
				{
					button.Text = Util.LocalizedNameString( "GETREWARD" );
					
					button.IsInteractive = true;
					button.IsEnabled = false;
					button.IsVisible = true;
				}
			}
			break;
			case "Complete":
			{
				// The completion marker is visible only once the reward has been collected.
				if ( achievement.GetState() == BMNet.AchievementState.AS_REWARD_GOT )
				{
					control.IsVisible = true;
				}
				else
				{
					control.IsVisible = false;
				}
			}
			break;
			}
		}

		return true;
	}
	#endregion

	#region Event Handler
	/// <summary>
	/// Rebuilds the list and then registers this tab with the section.
	/// </summary>
	public override void Select()
	{
		SetList();

		section.SetTabControl( this );
	}
	/// <summary>
	/// Rebuilds the list without registering with the section again.
	/// </summary>
	public override void Reset()
	{
		SetList();
	}
	public override void Clear()
	{
		controls.Clear();

		base.Clear();
	}
	#endregion
}
}
