/*
 * Monster spawner that appears only by chance. Init passes Probability times 100 to the check, so
 * the default 100 becomes 10000; on failure the spawner leaves its Mother and is destroyed.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
    public class FairySpawner : MonsterSpawner
    {
        public int                      Probability             = 100;

        #region MonoBehaviour Functions
        public override void Init()
        {
            if( Util.CheckProbability( Probability * 100 ) )
            {
                base.Init();
            }
            else
            {
                mother      = GetComponentInParent<Mother>();
                mother.RemoveUnusedSpawner(this);

                Destroy(gameObject);
            }
        }
        #endregion

    } // FairySpawner
} // namespace Ire
