/*
 * Drives one player slot in the arena room, switching between an empty panel and a filled panel
 * that shows a player's guild, level, name, ping and role. Init is the entry point: it records
 * team and slot, binds this slot as the data of its buttons, and then either shows the empty panel
 * or fills every widget from the player info. The shared Util.sb builder is cleared after each
 * use, so later formatting starts from an empty buffer. IsEmpty reads the panels' visibility
 * rather than m_player, so it only agrees with m_player after Init or one of the Visable methods
 * has run.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
	public class ArenaPlayerSlot : MonoBehaviour
	{
		[Header("Panels")]
		public dfPanel								panelEmpty;
		public dfPanel								panelFilled;

		[Space(10), Header("Panel Empty")]
		public ButtonDataBinding					buttonMove;

		[Header("Panel Filled")]
		[Space(10)]
		public dfSprite								spriteGuildFlag;
		public dfLabel								labelGuildName;
		public dfLabel								labelLevelAndName;
		public dfSprite								spriteCreator;
		public dfSprite								spriteReady;
		public dfLabel								labelPing;
		public dfSprite								sprPing;

		public HUDState.StHUDButton					buttonCompulsoryLeaving;
		public HUDState.StHUDButton					buttonInfo;

		[HideInInspector]
		public TeamType								m_typeTeam;
		[HideInInspector]
		public string								m_keySlot;
		[HideInInspector]
		public int									m_slotNum;
		[HideInInspector]
		public ArenaNetworkMgr.ArenaPlayerInfo		m_player		= null;

		/// <summary>
		/// Binding happens before the null check, so buttons on an empty slot still carry this slot
		/// as their data.
		/// </summary>
		public void								Init(ArenaNetworkMgr.ArenaPlayerInfo player, TeamType team, int slotNum)
		{
			m_typeTeam			= team;
			m_slotNum			= slotNum;

			switch(team)
			{
			case TeamType.Blue:
				m_keySlot		= Util.AppendString("b", slotNum + 1);
				break;
			case TeamType.Red:
				m_keySlot		= Util.AppendString("r", slotNum + 1);
				break;
			}

			buttonMove.data						= this;

			// Popup Info
			buttonCompulsoryLeaving.bind.data	= this;
			buttonInfo.bind.data				= this;

			m_player							= player;
			if(player == null)
			{
				VisableEmpty();
				return;
			}

			VisableFilled();

			// Guild
			spriteGuildFlag.SpriteName			= player.guildFlag;
			// An empty or null guild name falls back to the localized "not joined" text.
			labelGuildName.Text					= string.IsNullOrEmpty(player.guildName) ? Util.LocalizedNameString("NOTJOINEDAGUILD") : player.guildName;

			// Level
			string format						= "{0} {1}";
			// The level text goes through three formats: the localized LEVEL pattern with the
			// number, a yellow colour markup pattern around that, and "{0} {1}" joining it with
			// the name. The builder must be cleared between them, or each result would include the
			// text before it.
			string txtLevel						= Util.sb.AppendFormat(Util.LocalizedContentsString("LEVEL"), player.level).ToString();
			Util.sb.Remove(0, Util.sb.Length);
			txtLevel							= Util.sb.AppendFormat(Util.ColorMarkup(Color.yellow), txtLevel).ToString();
			Util.sb.Remove(0, Util.sb.Length);
			labelLevelAndName.Text				= Util.sb.AppendFormat(format, txtLevel, player.name).ToString();
			Util.sb.Remove(0, Util.sb.Length);

			// Ping
			string formatPing					= "{0}ms";
			labelPing.Text						= Util.sb.AppendFormat(formatPing, player.ping).ToString();
			Util.sb.Remove(0, Util.sb.Length);

			string formatSprPing				= "Icon_Ping_{0:00}";
			SDataArena arena					= SystemDataMgr.Instance.ArenaMgr.Find(BMNet.MatchType.OneVsOne);
			if(arena != null)
			{
				int pingMin						= arena.PingMin;
				int pingMax						= arena.PingMax;
				// Picks the ping icon: ping at or below PingMin gives 1, strictly between the
				// limits gives 2, and PingMax or above gives 3. With limits 100 and 200, a ping of
				// 150 gives bar 2 and the sprite "Icon_Ping_02". If no one-vs-one arena data is
				// found, the sprite is left as it was.
				int bar							= (player.ping > pingMin ? (player.ping < pingMax ? 2 : 3) : 1);
				sprPing.SpriteName				= Util.sb.AppendFormat(formatSprPing, bar).ToString();
				Util.sb.Remove(0, Util.sb.Length);
			}

			// The room master gets the creator icon and never shows a kick button or ready mark.
			// For other players, the kick button appears only on the master client's view.
			if(player.name == ArenaNetworkMgr.Instance.GetMasterName())
			{
				spriteCreator.IsVisible			= true;
				buttonCompulsoryLeaving.button.IsVisible		
												= false;

				spriteReady.IsVisible			= false;
			}
			else
			{
				spriteCreator.IsVisible			= false;
				buttonCompulsoryLeaving.button.IsVisible	
												= (ArenaNetworkMgr.Instance.IsMasterClient() ? true : false);

				if(player.bReady)
					spriteReady.IsVisible		= true;
				else
					spriteReady.IsVisible		= false;
			}
		}

		/// <summary>
		/// Counts a slot as empty when both panels are hidden, as after DisableView, and otherwise
		/// reports the empty panel's visibility.
		/// </summary>
		public bool								IsEmpty()
		{
			if(panelEmpty.IsVisible == false && panelFilled.IsVisible == false)
				return true;

			return panelEmpty.IsVisible;
		}

		public void								VisableEmpty()
		{
			panelEmpty.IsVisible				= true;
			panelFilled.IsVisible				= false;
		}

		public void								VisableFilled()
		{
			panelFilled.IsVisible				= true;
			panelEmpty.IsVisible				= false;
		}

		public void								DisableView()
		{
			panelFilled.IsVisible				= false;
			panelEmpty.IsVisible				= false;
		}
	}
}
