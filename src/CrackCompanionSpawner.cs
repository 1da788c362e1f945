/*
 * Companion spawner that spawns on its own in Start and, after each life, moves its respawn point
 * to the ground or navigation mesh near where it ended. Online, Init and Start both do nothing
 * when no companion is assigned.
 */
using UnityEngine;

namespace Ire
{
    public class CrackCompanionSpawner : CompanionSpawner
    {
        public override void Init()
        {
            if (GameCore.IsInitialized && companion_sn <= 0)
                return;

            base.Init();
        }

        void Start()
        {
            if (GameCore.IsInitialized && companion_sn <= 0)
                return;

            Spawn();
        }

        /// <summary>
        /// Left empty, so a death here does not end a parent Picker.
        /// </summary>
        public override void OnDie()
        {
        }

        public override void OnSpawnedEnd()
        {
            // The ray starts 5 units above the body and reaches 20 down the ground layer, so a
            // body at y 3 is tested from 8 down to -12.
            Vector3 pos = cachedSpawnedTransform.position;
            pos.y += 5;

            RaycastHit hit;

            int layerMask           = 1 << LayerMask.NameToLayer( "ground" );
            if (Physics.Raycast(pos, -Vector3.up, out hit, 20, layerMask))
            {
                Vector3 d           = hit.point;
                d.y                 += 0.1f;

                cachedPosition      = d;
            }
            else
            {
                PlayerController p = spawned.GetComponent<PlayerController>();
                if (p != null)
                {
                    pos = p.StartFallingPoint;
                }

                // A y of float.MaxValue counts as no falling point, and the current x and z at
                // height 0 are searched instead.
                if (pos.y == float.MaxValue)
                {
                    pos = cachedSpawnedTransform.position;
                    pos.y = 0;
                }

                Vector3 end         = Util.GetClosestPointOnNavMesh(pos, 100.0f);

                // If the mesh search returns the same point, the old cachedPosition is kept.
                if ( end != pos )
                {
                    end.y           += 0.1f;

                    cachedPosition  = end;
                }
            }

            cachedRotation          = cachedTransform.rotation;

            // The base then sets End and despawns, after the new position and rotation are stored.
            base.OnSpawnedEnd();
        }
    } // CrackCompanionSpawner
} // namespace Ire
