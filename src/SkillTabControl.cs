/*
 * Fills the reusable rows of a skill tab, one row per entry of `skills`, with the skill's icon,
 * localized name and description. Each row is tinted grey when AbilityCalculator returns no
 * ability for the skill's current point count. A map from skill type to its row lets a click on a
 * row show that row's "Frame" child and hide the frame of the row picked before. Subclasses fill
 * `skills` and `skills_point`, and TabControl calls SetScrollData once for each row index while it
 * lays out and recycles rows.
 */
using UnityEngine;
using System.Collections.Generic;

using BMNet;

namespace Ire
{
	// 스킬창 공용
	public abstract class SkillTabControl : TabControl
	{
		/// <summary>
		/// Skill whose row frame is shown at present. It stays null until the first click, and
		/// SelectSkill uses it to hide the earlier frame.
		/// </summary>
		protected SDataSkill select_skill;
		/// <summary>
		/// Holds the row most recently bound to each type. Rows are reused while scrolling, so one
		/// row can still be mapped from an earlier type as well.
		/// </summary>
		protected Dictionary<SkillType, dfControl> typeToControl = new Dictionary<SkillType, dfControl>();
		/// <summary>
		/// Points per skill type. A type that is not in the map reads as 0 through TryGetValue.
		/// </summary>
		protected Dictionary<SkillType, int> skills_point = new Dictionary<SkillType, int>();
		protected SkillType[] skills;

		protected override GameObject GetListPrefab()
		{
			return ( ResourcesMgr.LoadResource( "UI/Camp/Skill" ) as GameObject );
		}
		
		protected override bool SetScrollData( int i, dfControl list )
		{
			// Returning false tells TabControl that index i is past the data, and it then hides
			// the row or stops recycling.
			if( i >= skills.Length ) return false;
			SkillType type = skills[i];
			// Binding a type again replaces its earlier row, so UnSelectSkill and SelectSkill
			// reach the row that shows the type now.
			if( typeToControl.ContainsKey( type ) ) {
				typeToControl[type] = list;
			}
			else {
				typeToControl.Add( type, list );
			}

			SDataSkill data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill( type );

			int point = 0;
			skills_point.TryGetValue( type, out point );
			
			// A null ability drives both the grey tint and the "Deactivate" description further
			// down.
			Ability ability = AbilityCalculator.GetSkillAbility( data, point );
			Color32 color;
			if( ability == null ) {
				color = new Color32(120,120,120,255);
			}
			else {
				color = new Color32(255,255,255,255);
			}

			int size = list.Controls.Count;
			for( int j = 0; j < size; j++ ) {
				dfControl control = list.Controls[j];

				switch( control.name )
				{
				case "Sprite":
					{
						dfSprite sprite = control as dfSprite;
						sprite.SpriteName = data.IconName;
						sprite.Color = color;
					}
					break;
				case "SkillName":
					{
						dfLabel label = control as dfLabel;
						label.Text = Util.LocalizedNameString( type.ToString() );
					}
					break;
				case "SkillDescription":
					{
						dfLabel label = control as dfLabel;
						
						if( ability != null ) {
							// HP recovery per second passes 3 to ReviseFloatError, and every other
							// skill passes 2.
							if( type == SkillType.HP_RECOVERY_PERCENT_PER_SEC ) {
								label.Text = string.Format( Util.LocalizedContentsString( type.ToString() ), Util.ReviseFloatError( ability.GetSkillValue(type), 3) );
							}
							else {
								label.Text = string.Format( Util.LocalizedContentsString( type.ToString() ), Util.ReviseFloatError( ability.GetSkillValue(type), 2) );
							}
						}
						else {
							// Inactive skills read a separate localized text, keyed by the type
							// name with "Deactivate" appended.
							label.Text = Util.LocalizedContentsString( Util.AppendString( type.ToString(), "Deactivate" ) );
						}
					}
					break;
				case "Frame":
					// The frame is hidden on every bind, so a recycled row does not keep another
					// skill's highlight.
					control.IsVisible = false;
					break;
				}
			}

			ButtonDataBinding binding = list.GetComponent<ButtonDataBinding>();
			binding.data = data;
			// A click on the row passes its SDataSkill back into SelectSkill.
			binding.click_binding = SelectSkill;
			
			// The ability is handed back after use, including when it is null.
			AbilityCalculator.RefundAbilityVariable( ability );
			return true;
		}

		/// <summary>
		/// Throws KeyNotFoundException for a type that has never been bound to a row.
		/// </summary>
		public void UnSelectSkill( SkillType type )
		{
			dfControl control = typeToControl[type];
			for( int i = 0; i < control.Controls.Count; i++ ) {
				dfControl element = control.Controls[i];
				if( string.Equals( element.name, "Frame" ) ) {
					element.IsVisible = false;
				}
			}
		}

		public void SelectSkill<T>( T data )
		{
			// The frame of the earlier choice is hidden before the new one is shown.
			if( select_skill != null )
				UnSelectSkill( select_skill.Type );

			// Data that is not an SDataSkill becomes null here and fails when skill.Type is read.
			SDataSkill skill = data as SDataSkill;
			select_skill = skill;
			
			dfControl control = typeToControl[skill.Type];
			for( int i = 0; i < control.Controls.Count; i++ ) {
				dfControl element = control.Controls[i];
				if( string.Equals( element.name, "Frame" ) ) {
					element.IsVisible = true;
				}
			}
		}

		/// <summary>
		/// Replaces the base Clear without calling it, so only the type-to-row map is emptied, and
		/// select_skill keeps its value.
		/// </summary>
		public override void Clear()
		{
			typeToControl.Clear();
		}
	}
}
