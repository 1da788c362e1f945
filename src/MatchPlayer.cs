/*
 * Holds one match participant's spawner, team, current controller, ready flag and ping. Init
 * stores the team and spawner; Spawn clears ready and ping and creates a fresh controller through
 * the spawner. Helmet and level are read according to the spawner type, while emblem and guild
 * come from the controller, so those two depend on Spawn having run first.
 */
using UnityEngine;

namespace Ire
{
	public class MatchPlayer
	{
		protected Spawner spawner;
		protected MoveController controller;
		protected bool ready;
		protected int ping;
		protected TeamType teamType = TeamType.None;
		
		public bool Ready { get { return ready; } set { ready = value; } }
		public int Ping { get { return ping; } set { ping = value; } }
		
		public void Init(TeamType team_type, Spawner spawner)
		{
			this.teamType = team_type;
			this.spawner = spawner;
			this.ready = false;
			this.ping = 0;
		}
		
		public virtual void Reset()
		{
			ready = false;
			ping = 0;
		}
		
		public TeamType GetTeamType()
		{
			return teamType;
		}
		
		/// <summary>
		/// The controller is replaced only when the spawner returns an object; otherwise the
		/// previous controller is kept.
		/// </summary>
		public void Spawn()
		{
			Reset();
			if (spawner != null)
			{
				GameObject _obj = spawner.Spawn();
				if (_obj != null)
				{
					controller = _obj.GetComponent<MoveController>();
				}
			}
		}
		
		public MoveController GetController()
		{
			return controller;
		}
		
		public int GetHelmet()
		{
			if (spawner != null)
			{
				if (spawner is PlayerSpawner)
				{
					PlayerSpawner playerSpawner = spawner as PlayerSpawner;
					return playerSpawner.head;
				}
				else if (spawner is NetPlayerSpawner)
				{
					NetPlayerSpawner netPlayerSpawner = spawner as NetPlayerSpawner;
					return netPlayerSpawner.GetHelmet();
				}
			}
			// Returns 0 when there is no spawner or its type is neither spawner class; GetLevel
			// falls back to 1 in the same cases.
			return 0;
		}
		
		public int GetLevel()
		{
			if (spawner != null)
			{
				if (spawner is PlayerSpawner)
				{
					return Player.Instance.Level;
				}
				else if (spawner is NetPlayerSpawner)
				{
					NetPlayerSpawner netPlayerSpawner = spawner as NetPlayerSpawner;
					return netPlayerSpawner.GetLevel();
				}
			}
			return 1;
		}
		
		public int GetEmblem()
		{
			if (controller != null)
			{
				if (controller is PlayerController)
				{
					return Player.Instance.Emblem;
				}
				else if (controller is NetPlayerController)
				{
					NetPlayerController netPlayer = controller as NetPlayerController;
					return netPlayer.Emblem;
				}
			}
			return 1;
		}
		
		public string GetGuild()
		{
			if (controller != null)
			{
				if (controller is PlayerController)
				{
					return Player.Instance.Guild;
				}
				else if (controller is NetPlayerController)
				{
					NetPlayerController netPlayer = controller as NetPlayerController;
					return netPlayer.GuildName;
				}
			}
			return string.Empty;
		}
	}
}
