/*
 * Shows a combined character for preview and plays the states of its animator one by one. Spawn
 * builds it once, removes weapon trails and the shadow, and reads the state list from layer 0.
 * NextAni and PrevAni step through the list with wrap-around, and PlayAni plays the current state.
 * Init runs from Awake, so no outside call is needed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using BMNet;

namespace Ire
{
	public class PreviewDummySpawner : DummySpawner
	{
		private ComradeController controller;
		private List<int> states;
		private int stateIndex;

		protected override void Awake()
		{
			base.Awake();

			Init();
		}

		public override GameObject Spawn()
		{
			// Repeated calls return the existing preview without rebuilding it.
			if(spawned != null)
				return spawned;

			SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(weapon);

			GameObject dummyResource = ResourcesMgr.LoadResource(Util.AppendString("Player/", item.Type, "/Comrade")) as GameObject;
			GameObject go = Instantiate(dummyResource, cachedPosition, cachedRotation) as GameObject;
			if(go != null)
			{
				spawned = character.Combine(true, false, go, weapon, new int[]{upper, lower, head, gloves, boots, cape});
				spawned.SetActive(true);
				
				RemoveWeaponTrail(spawned.transform);
				
				controller = spawned.GetComponent<ComradeController>();
				MecanimEventManager.SetEventDataSource(controller.mecanimEventData);
				controller.CharacterAnimation.Reset();
				
				Transform shadow = Util.FindRecursively(spawned.transform, "Shadow");
				if(shadow != null)
				{
					shadow.gameObject.SetActive(false);
				}
				
				controller.LoadAdditionalData();

				MecanimEventEmitter fet = controller.GetComponentInChildren<MecanimEventEmitter>();
				// States come from layer 0 of the emitter's animator controller, and stateIndex
				// restarts at 0 on each build.
				states = MecanimEventManager.GetStates(fet.animatorController.GetInstanceID(), 0);

				stateIndex = 0;

				PlayAni();
			}
			
			go = null;

			return spawned;
		}
		
		void RemoveWeaponTrail(Transform dummy)
		{
			Transform weaponL = Util.FindRecursively(dummy, "Weapon_R");
			if(weaponL != null)
			{
				MeleeWeaponTrail trail = weaponL.GetComponentInChildren<MeleeWeaponTrail>();
				if(trail != null)
					Destroy(trail.gameObject);
			}
			
			Transform weaponR = Util.FindRecursively(dummy, "Weapon_L");
			if(weaponR != null)
			{
				MeleeWeaponTrail trail = weaponR.GetComponentInChildren<MeleeWeaponTrail>();
				if(trail != null)
					Destroy(trail.gameObject);
			}
		}

		public override void Despawn()
		{
			if(spawned != null)
			{
				// Unlike the pooling base, the preview is destroyed and the combined character
				// released, so the next Spawn rebuilds it.
				Destroy(spawned);
				spawned = null;
				character.Despawn();
			}
		}
		
		public void NextAni()
		{
			stateIndex++;
			if(stateIndex >= states.Count)
			{
				stateIndex = 0;
			}

			PlayAni();
		}
		
		public void PrevAni()
		{
			stateIndex--;
			if(stateIndex < 0)
			{
				stateIndex = states.Count - 1;
			}

			PlayAni();
		}
		
		public void PlayAni()
		{
			Animator animator = controller.CharacterAnimation.animator;
			string stateName = MecanimStates.GetStateName(states[stateIndex]);

			animator.Play(states[stateIndex], 0);

			// State names containing "Stun" or "Run" also switch on stun or a forward run command.
			// Other states release stun and clear the command.
			if(stateName.Contains("Stun"))
				controller.CharacterAnimation.Stun();
			else
				controller.CharacterAnimation.ReleaseStun();
				
			if(stateName.Contains("Run"))
				controller.CharacterAnimation.SetCommand(Vector3.forward, Command.Run);
			else
				controller.CharacterAnimation.SetCommand(Vector3.zero, Command.None);
		}
	}
}
