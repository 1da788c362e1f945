/*
 * Spawns a Blue-team actor whose monster id is picked from actor_index by the current quest level.
 * Init turns that id into monster data and a prefab, or unregisters this spawner from its Mother
 * and destroys it; otherwise Pooling builds one hidden instance under the spawner. OnPicked calls
 * Spawn, which shows that instance on the ground and starts its combat. ImportMapInfo ignores map
 * data.
 */
using BMNet;
using UnityEngine;

namespace Ire
{
    public class ActorSpawner : MonsterBaseSpawner
    {
        protected GameObject    actor_prefab;
        private int level;

        /// <summary>
        /// One monster id per quest level, read at QuestLevel - 1, so QuestLevel 1 uses element 0
        /// and only levels 1 to 5 fit; an entry of 0 means no actor.
        /// </summary>
        public int[] actor_index = new int[5];

        private string  npc_name = string.Empty;

        #region Monobehaviour Functions
        public override void Init()
        {
            mother = GetComponentInParent<Mother>();

            int index = actor_index[GM.QuestLevel - 1];

            SDataMonster monster = null;
            if (index != 0)
            {
                monster = SystemDataMgr.Instance.MonsterMgr.Find(index);
                if (monster != null)
                {
                    npc_name = Util.LocalizedNameString(index.ToString());

                    level = monster.Level;

                    actor_prefab = ResourcesMgr.LoadResource("Monster/" + monster.Resource) as GameObject;
                }
            }

            //NPC 데이터가 없거나, 기본 프리팹이 없으면.
            if (actor_prefab == null)
            {
                mother                  = GetComponentInParent<Mother>();
                // A zero id, an unknown monster or a missing resource all leave actor_prefab null,
                // so the spawner unregisters and is destroyed before anything is pooled.
                mother.RemoveUnusedSpawner(this);

                Destroy(gameObject);

                return;
            }

            // Runs before Pooling, which parents the pooled instance under cachedTransform.
            SetCachedTransform();

            Pooling();

            SetState(State.None);
        }

        protected override void OnDestroy()
        {
            actor_prefab = null;

            base.OnDestroy();
        }

        public override GameObject Spawn()
        {
            spawned.SetActive(true);

            cachedSpawnedTransform.parent   = null;
            // A non-zero targetPosition overrides the spawner's cached position; either one is
            // snapped to the ground.
            cachedSpawnedTransform.position = Util.GetGroundContact(targetPosition != Vector3.zero ? targetPosition : cachedPosition);
            cachedSpawnedTransform.rotation = cachedRotation;

            if(controller != null)
            {
                ActorController tempController = controller as ActorController;
                tempController.Spawner = this;

                // The id is read again for the current quest level rather than stored from Init.
                tempController.MonsterIndex = actor_index[GM.QuestLevel - 1];

                tempController.OnSpawned();
                tempController.StartCombat();
            }

            return spawned;
        }
        #endregion
        protected override void Pooling()
        {
            spawned                         = Instantiate(actor_prefab) as GameObject;
            spawned.SetActive(true);

            // The prefab reference is cleared once its single instance exists, so Spawn reuses
            // that instance.
            actor_prefab                    = null;

            ActorController temp            = spawned.GetComponent<ActorController>();

            if(temp != null)
            {
                controller                  = temp;

                temp.SetCharacterInfo(npc_name, level);

                temp.LoadAdditionalData();

                temp.TeamType               = TeamType.Blue;
            }

            cachedSpawnedTransform          = spawned.transform;
            cachedSpawnedTransform.parent   = cachedTransform;
            cachedSpawnedTransform.localPosition = Vector3.zero;
            cachedSpawnedTransform.localRotation = Quaternion.identity;

            // Setup runs with the instance active; it stays hidden until Spawn activates and
            // unparents it.
            spawned.SetActive(false);
        }

        public void OnPicked()
        {
            Spawn();

            SetState(State.Encounter);
        }

        public override void ImportMapInfo<T>(T data)
        {

        }
    }


} // namespace Ire
