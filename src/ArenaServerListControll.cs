/*
 * Builds the arena server list by instantiating one ArenaServerState panel for each entry in
 * WebController.PVPURL and naming it from its region code. After that, a loop re-sorts the entries
 * by their current ping every 0.1 seconds and rewrites ZOrder to match. This puts the lowest ping
 * first, including any server whose ping is still zero because it has not been measured.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
	public class ArenaServerListControll : MonoBehaviour
	{
		public GameObject				goArenaServerPanel;
		private List<ArenaServerState>	listArenaServer		= new List<ArenaServerState>();

		/// <summary>
		/// Runs as a coroutine whose loop never ends, so the sorting continues for as long as this
		/// component is active.
		/// </summary>
		private IEnumerator				Start()
		{
			// instantiate list item of arena server
			if(goArenaServerPanel != null)
			{
				for(int i = 0; i < WebController.Instance.PVPURL.Length; ++i)
				{
					GameObject					go			= Instantiate(goArenaServerPanel) as GameObject;
					ArenaServerState			state		= go.GetComponent<ArenaServerState>();
					if(state != null)
					{
						// Instantiated objects without an ArenaServerState are neither parented
						// nor tracked.
						state.transform.parent				= this.transform;
						state.panel.ZOrder					= i;
						state.url							= WebController.Instance.PVPURL[i];

						state.labelName.Text				= GetArenaCodeToName(WebController.Instance.PVPURL[i]);
						state.labelPing.Text				= "Ping : ";

						listArenaServer.Add(state);
					}
				}
			}

			while(true)
			{
				yield return new WaitForSeconds(0.1f);

				// order list arena servers by ping value
				listArenaServer.Sort((ArenaServerState a, ArenaServerState b) =>
									  a.ping > b.ping ? 1 : a.ping < b.ping ? -1 : 0);
				for(int i = 0; i < listArenaServer.Count; ++i)
				{
					listArenaServer[i].panel.ZOrder		= i;
				}
			}
		}

		/// <summary>
		/// Maps a region code to a display name. Codes not listed, such as full URLs, fall back to
		/// the localized ARENA name.
		/// </summary>
		private string					GetArenaCodeToName(string code)
		{
			switch(code)
			{
			case "asia":			return "Asia";
			case "au":				return "Australia";
			case "cae":				return "Canada, East";
			case "eu":				return "Europe";
			case "in":				return "India";
			case "jp":				return "Japan";
			case "sa":				return "South America";
			case "kr":				return "Asia";
			case "us":				return "USA, East";
			case "usw":				return "America";

			default:
				break;
			}

			return Util.LocalizedNameString("ARENA");
		}
	}
}
