/*
 * Abstract base for HUD states run by HudMng. Each state keeps its panel, the manager, a numeric
 * id, a name used with SetState, a list of bound controls and an initialization flag. Subclasses
 * implement initialization, enable and disable, per-update processing, destruction and the escape
 * action.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
	public abstract class HUDState : MonoBehaviour
	{
		#region struct

		[System.Serializable]
		[SerializeField]
		public struct StHUDButton
		{
			public dfButton				button;
			public ButtonDataBinding	bind;
		}
		#endregion

		#region fileds
		////////////////////////////////////////////////////////////////////////
		// members

		public dfPanel						m_panel = null;

		protected HudMng						m_hudMng = null;

		protected int							m_state;

		protected string						m_stateName;

		protected List<ButtonDataBinding>		m_listControls = new List<ButtonDataBinding>(); 

		/// <summary>
		/// Checked by subclass Initialize methods so that a second call does nothing.
		/// </summary>
		protected bool							m_bInitialize = false;
		#endregion

		#region properties
		public List<ButtonDataBinding> ListControls { get { return m_listControls; } }

		public string StateName { get { return m_stateName; } }
		#endregion

		#region public interface

		public abstract void				Initialize(HudMng hudMng, int state);
		
		public abstract void				StateEnalbe();

		public abstract void				StateDisable();
		
		public abstract void				UpdateProcessing();

		public abstract void				Destroy();

		public abstract void				ActionEscape();
		#endregion
	}
}
