/*
 * Builds a companion character from the equipment item indices and rim-light values, then keeps it
 * hidden as a child of the spawner until Spawn shows it in the world. Init sets the colour values
 * first, fills the item list when the game core is not yet initialized, and then calls Pooling,
 * which loads the weapon-type body, assembles it, attaches a ComradeController and registers two
 * effect particles. Spawn detaches the object, places it at the cached pose, starts combat with a
 * short invincibility and moves the state to Attack. Despawn plays the despawn effect before
 * handing over to the base.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	public class GhostSpawner : CompanionSpawner
	{
		/// <summary>
		/// Loaded in Pooling and added to the comrade's particle pool there; Spawn plays it only
		/// when the load succeeded.
		/// </summary>
		GameObject spawnEffectPrefab;
		GameObject despawnEffectPrefab;
		
		public GhostSpawner()
		{
		}
		
		public override void Init()
		{
			base.Init();
			
			// These must be set before Pooling runs, because Pooling passes them straight to
			// SetRimMaterial.
			mainColor = new Color32(17, 25, 26, 255);
			rimColor = new Color32(108, 38, 255, 255);
			rimPower = 3.125f;
			rimIntensity = 4.446f;
			intensity = 1.0f;
			
			// When GameCore is not initialized, one InventoryData is added for each of the six
			// fixed slots, plus the cape only when it is non-zero, so cape 0 gives six entries.
			if (GameCore.IsInitialized)
				Pooling();
			else
			{
				InventoryData data;
				data = new InventoryData();
				data.item_index = weapon;
				items.Add(data);
			
				data = new InventoryData();
				data.item_index = head;
				items.Add(data);
			
				data = new InventoryData();
				data.item_index = upper;
				items.Add(data);
			
				data = new InventoryData();
				data.item_index = lower;
				items.Add(data);
			
				data = new InventoryData();
				data.item_index = gloves;
				items.Add(data);
			
				data = new InventoryData();
				data.item_index = boots;
				items.Add(data);
			
				if (cape != 0)
				{
					data = new InventoryData();
					data.item_index = cape;
					items.Add(data);
				}
				
				Pooling();
			}

			// None keeps the assembled, inactive object hidden until Spawn is called.
			SetState( State.None );
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			spawnEffectPrefab = null;
			despawnEffectPrefab = null;
		}
		
		/// <summary>
		/// Also updates the cached pose, because Spawn reapplies cachedPosition and cachedRotation
		/// and would otherwise undo this move. Pooling must have run first so that
		/// cachedSpawnedTransform exists.
		/// </summary>
		public void SetTransform(Vector3 pos, Quaternion rot)
		{
			cachedSpawnedTransform.position = pos;
			cachedSpawnedTransform.rotation = rot;
			cachedPosition = pos;
			cachedRotation = rot;
		}

		public override GameObject Spawn()
		{
			spawned.SetActive(true);
			// Pooling parented the object to the spawner, so it is detached before the world pose
			// is set.
			cachedSpawnedTransform.parent = null;
			cachedSpawnedTransform.position = cachedPosition;
			cachedSpawnedTransform.rotation = cachedRotation;
			
			if (controller != null)
			{
				// Pooling assigns a ComradeController to controller, which is why this cast is
				// expected to succeed.
				ComradeController comrade = controller as ComradeController;
				comrade.Spawner = this;
				
				comrade.OnSpawned();
				if (spawnEffectPrefab != null)
					comrade.CreateParticle(spawnEffectPrefab.transform, "Center", false);
					
				comrade.StartCombat();
				// Gives the comrade five seconds of invincibility right after it appears.
				comrade.HP.Invincible(5.0f);
			}
			
			SetState( State.Attack );

			return spawned;
		}

		public override void OnDie()
		{
		}

		public override void OnSpawnedEnd()
		{
			SetState( State.End );
		}

		public override void Despawn()
		{
			if (controller != null)
			{
				// The effect is created while the controller is still live, before OnDespawned and
				// base.Despawn.
				if (despawnEffectPrefab != null)
					controller.CreateParticle(despawnEffectPrefab.transform, "Center", false);
				
				controller.OnDespawned();
			}
			
			base.Despawn();
		}

		protected override void Pooling()
		{
			// The weapon's item Type selects the body resource, giving a path of the form
			// "Player/<Type>/Comrade".
			SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(weapon);
			GameObject origin = ResourcesMgr.LoadResource(Util.AppendString("Player/", item.Type, "/Comrade")) as GameObject;
			GameObject prefab = Instantiate(origin, Vector3.zero, Quaternion.identity) as GameObject;
			
			if (prefab != null)
			{
				spawned = character.Combine(false, true, prefab, weapon, upper, lower, head, gloves, boots, cape);
				spawned.SetActive(true);
				cachedSpawnedTransform = spawned.transform;
				// The object sits at the spawner's local origin while it waits to be spawned.
				cachedSpawnedTransform.parent = cachedTransform;
				cachedSpawnedTransform.localPosition = Vector3.zero;
				cachedSpawnedTransform.localRotation = Quaternion.identity;

				ComradeController comrade = spawned.GetComponent<ComradeController>();

				if (comrade != null)
				{
					controller = comrade;
					comrade.SetRimMaterial(mainColor, rimColor, rimPower, rimIntensity, intensity);
					comrade.SetCharacterInfo(companion_sn, companion_name, 1, guild_emblem, guild_name, items);
					comrade.LoadAdditionalData();
					comrade.TeamType = Ire.TeamType.Blue;

					string path = Util.AppendString("Particle/ETC/GhostSpawnEffect");
					spawnEffectPrefab = ResourcesMgr.LoadResource(path) as GameObject;
					if (spawnEffectPrefab != null)
					    Pools.AddToParticlePool(comrade, spawnEffectPrefab);

					path = Util.AppendString("Particle/ETC/GhostDespawnEffect");
					despawnEffectPrefab = ResourcesMgr.LoadResource(path) as GameObject;
					if (despawnEffectPrefab != null)
					    Pools.AddToParticlePool(comrade, despawnEffectPrefab);
				}

				// It is deactivated only after all setup, because the controller calls above run
				// while it is active.
				spawned.SetActive(false);
			}
			
			origin = null;
		}
	}
}
