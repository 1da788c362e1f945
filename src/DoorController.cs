/*
 * Door that blocks by enabling its collider when closed and disabling it when open. Start applies
 * start_state, and None leaves the collider as it is. OnOpen and OnClose ignore a repeat of the
 * current state and stop the other particle before switching. Only Close plays a particle itself,
 * so the open particle plays through OnOpen alone.
 */
using UnityEngine;

namespace Ire
{
	public class DoorController : MonoBehaviour 
	{
		public enum State
		{
			None = 0,
			Open,
			Close
		}
		
		public State start_state = State.None;
		public ParticleSystem open_particle;
		public ParticleSystem close_particle;
		
		State cur_state = State.None;
		
		void Start()
		{
			if(start_state == State.Open)
			{
				Open ();
			}
			else if(start_state == State.Close)
			{
				Close ();
			}
		}
		
		void Open()
		{
			this.GetComponent<Collider>().enabled = false;
			
			cur_state = State.Open;
		}
		
		void Close()
		{
			this.GetComponent<Collider>().enabled = true;
			
			cur_state = State.Close;
			
			if(null != close_particle )
			{
				close_particle.Play(true);
			}
		}
		
		public void OnClose()
		{
			if(cur_state == State.Close)
			{
				return;
			}
			
			if(null != open_particle)
			{
				open_particle.Stop(true);
			}
			
			Close ();
		}	
		
		public void OnOpen()
		{
			if(cur_state == State.Open)
			{
				return;
			}
			
			if(null != close_particle)
			{
				close_particle.Stop(true);
			}
			
			if(null != open_particle)
			{
				open_particle.Play(true);
			}
			
			Open();
		}	

		void OnEnable()
		{
			// Forced onto the wall layer each time the object is enabled.
			gameObject.layer = LayerMask.NameToLayer("wall");
		}
	}
}
