/*
 * Preview spawner that shows one monster and steps through its animator states. Start calls Init,
 * which loads the prefab by monster_index. Spawn instantiates the prefab at this transform, hides
 * its shadow, reads the layer-0 state list and plays the first state. NextAni and PrevAni cycle
 * through that list with wraparound.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
	public class MonsterDummySpawner : Spawner
	{
		public int monster_index;
		protected GameObject monster_prefab;
		MonsterController controller;

		List<int> states;
		int stateIndex = 0;
		
		public MonsterDummySpawner()
		{
		}

		public void Start()
		{
			Init();
		}
	
		public override void Init()
		{
			// Only a positive index loads a prefab; otherwise monster_prefab stays null.
			if (monster_index > 0)
			{
				SDataMonster sdata = SystemDataMgr.Instance.MonsterMgr.Find(monster_index);
				
				if (sdata != null)
					monster_prefab = ResourcesMgr.LoadResource(Util.AppendString("Monster/", sdata.Resource)) as GameObject;
			}
		}

		public override GameObject Spawn()
		{
			spawned = (Instantiate(monster_prefab, transform.position, transform.rotation) as GameObject);
			spawned.SetActive(true);
			controller = spawned.GetComponent<MonsterController>();
			
			// The event source is set before the animation is reset and the states are read.
			MecanimEventManager.SetEventDataSource(controller.mecanimEventData);
			controller.CharacterAnimation.Reset();
			
			Transform shadow = Util.FindRecursively(spawned.transform, "Shadow");
			if (shadow != null)
				shadow.gameObject.SetActive(false);
			
			controller.MonsterIndex = monster_index;
			controller.LoadAdditionalData();

			MecanimEventEmitter eventEmitter = controller.GetComponentInChildren<MecanimEventEmitter>();
			// The state hashes for layer 0 of the emitter's animator controller give the list that
			// stateIndex walks.
			states = MecanimEventManager.GetStates(eventEmitter.animatorController.GetInstanceID(), 0);

			stateIndex = 0;
			PlayAni();

			return spawned;
		}

		public override void Despawn()
		{
			Destroy(spawned);
		}

		public void NextAni()
		{
			// It wraps forward; with 3 states, index 2 goes to 0.
			stateIndex ++;
			
			if (stateIndex >= states.Count)
				stateIndex = 0;

			PlayAni();
		}

		public void PrevAni()
		{
			// It wraps backward; with 3 states, index 0 goes to 2.
			stateIndex--;
			
			if (stateIndex < 0)
				stateIndex = states.Count-1;
			
			PlayAni();
		}
		
		public void PlayAni()
		{
			Animator ani = controller.CharacterAnimation.animator;
			ani.Play(states[stateIndex], 0);

			string stateName = MecanimStates.GetStateName(states[stateIndex]);

			// The state name decides the extra setup: names containing "Stun" turn stun on, and
			// names containing "Run" give a forward run command; all other states clear both.
			if (stateName.Contains("Stun"))
			{
				controller.CharacterAnimation.Stun();
			}
			else
			{
				controller.CharacterAnimation.ReleaseStun();
			}

			if (stateName.Contains("Run"))
			{
				controller.CharacterAnimation.SetCommand(Vector3.forward, Command.Run);
			}
			else
			{
				controller.CharacterAnimation.SetCommand(Vector3.zero, Command.None);
			}
		}
	}
}
