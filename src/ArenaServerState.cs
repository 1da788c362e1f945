/*
 * Represents one selectable arena server entry and keeps its ping value for the list to sort on.
 * Entries whose url contains "http" are measured by resolving the host and pinging its first IPv4
 * address. Other entries read a ping cached in PlayerPrefs under "ArenaPing_" plus the url. Update
 * repeats the measurement every delayTime seconds while the panel is visible, and GotoArena hands
 * the url to the network manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace Ire
{
	public class ArenaServerState : MonoBehaviour
	{
		public dfPanel				panel;
		public dfLabel				labelName;
		public dfButton				buttonSelect;
		public dfLabel				labelPing;

		[HideInInspector]
		public string				url;

		public float				delayTime			= 10.0f;
		private float				deltaTime;
		private int					nPing;

		[HideInInspector]
		public int					ping
		{
			get { return nPing; }
		}

		/// <summary>
		/// Does nothing when no CampMgr exists. Otherwise the server url must be set before
		/// ClickArena starts the arena flow.
		/// </summary>
		public void					GotoArena()
		{
			if(CampMgr.Instance == null)
				return;

			ArenaNetworkMgr.Instance.SetServerUrl(url);
			CampMgr.Instance.CloseArenaServerList();
			CampMgr.Instance.ClickArena();
		}

		private void				Start()
		{
			if(url.Contains("http") == true)
				StartCoroutine(CheckServerConnection());
			else
				GetPingAvailableRegion();
		}

		private void				Update()
		{
			if(panel.IsVisible == false)
				return;

			deltaTime += Time.deltaTime;
			// Measures again every delayTime seconds, which is 10 by default, while the ping label
			// updates every frame.
			if(deltaTime > delayTime)
			{
				deltaTime = 0.0f;

				if(url.Contains("http") == true)
					StartCoroutine(CheckServerConnection());
				else
					GetPingAvailableRegion();
			}

			labelPing.Text			= string.Format("Ping : {0}ms", nPing);
		}

		// Internet
		private IEnumerator			CheckServerConnection()
		{
			string					_url				= url.Replace("http://", string.Empty);
			IPHostEntry				ipEntry				= Dns.GetHostEntry(_url);
			IPAddress[]				addr				= ipEntry.AddressList;
			Ping					pingMasterServer	= null;

			for(int i = 0; i < addr.Length; ++i)
			{
				string				_s					= string.Format("IP Address {0}: {1} ", i, addr[i].ToString());
				// Counts the dots by comparing lengths with and without them. Exactly three dots
				// selects the first IPv4 address, and the loop stops there.
				int					dotcount			= (addr[i].ToString().Length - addr[i].ToString().Replace(".", string.Empty).Length);
				if(dotcount == 3)
				{
					pingMasterServer					= new Ping(addr[i].ToString());
					break;
				}
			}

			if(pingMasterServer != null)
			{
				float startTime							= Time.time;

				// Polls every 0.1 seconds for up to 5 seconds. Resetting deltaTime keeps Update
				// from starting another check while this one waits. On a timeout, nPing keeps its
				// previous value.
				while(!pingMasterServer.isDone && Time.time < startTime + 5.0f)
				{
					deltaTime							= 0.0f;
					yield return new WaitForSeconds(0.1f);
				}

				if(pingMasterServer.isDone == true)
				{
					nPing									= pingMasterServer.time;
				}
			}
			
			yield return null;
		}

		private	void				GetPingAvailableRegion()
		{
			// If no cached value exists, nPing is left unchanged.
			string					key			= string.Format("ArenaPing_{0}", url);
			if(PlayerPrefs.HasKey(key) == true)
			{
				nPing					= PlayerPrefs.GetInt(key);
			}
		}
	}
}
