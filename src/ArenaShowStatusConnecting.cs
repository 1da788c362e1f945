/*
 * Shows the Photon connection state on a connecting panel until the client reaches a lobby or
 * room, then disables itself. Disabling hides the panel and clears the error flag. After
 * SetErrorStatus, Update stops overwriting the status text, so the error code stays visible.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	public class ArenaShowStatusConnecting : MonoBehaviour
	{
		public dfPanel			panelConnect;
		public dfLabel			labelConnect;
		public dfLabel			labelStatus;
		public dfLabel			labelDescription;

		private bool			bError				= false;

		#region base events
		private void			Update()
		{
			if(bError == false)
			{
				if(labelConnect.IsVisible == false)
				{
					labelConnect.IsVisible	= true;
				}
				if(labelStatus.IsVisible == false)
				{
					labelStatus.IsVisible	= true;
				}

				labelStatus.Text			= Util.AppendString("Status: ", PhotonNetwork.connectionStateDetailed);
			}

			if(PhotonNetwork.insideLobby == true || PhotonNetwork.inRoom == true)
				this.enabled			= false;
		}

		private void			OnEnable()
		{
			if(panelConnect != null)
				panelConnect.IsVisible		= true;
		}

		private void			OnDisable()
		{
			if(panelConnect != null)
				panelConnect.IsVisible		= false;

			bError							= false;
		}
		#endregion


		public void				SetErrorStatus(int error)
		{
			bError							= true;

			labelConnect.IsVisible			= false;
			labelStatus.Text				= string.Format("CODE : {0}", error);
			labelDescription.Text			= Util.LocalizedContentsString("CANNOTPLAYARENANOW");
		}

		private string			GetConnectingDots()
		{
			string dots						= string.Empty;

			// Produces zero to three " ." pieces cycling three steps per second, e.g. 1.2 seconds
			// gives floor(3.6) = 3 dots.
			for(int i = Mathf.FloorToInt(Time.timeSinceLevelLoad * 3.0f % 4.0f); i > 0; --i)
			{
				dots						+= " .";
			}

			return dots;
		}
	}
}
