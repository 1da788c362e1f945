/*
 * Holds one action record's serialized settings and lazily loads its optional particle effect
 * prefab from the ActionEffect resource folder. Init loads and caches the prefab, then registers
 * it with the spawner's particle pool. GetEffectPrefab hands out the cached prefab, and Clear
 * drops it so the next Init loads it again.
 */
namespace Ire
{
    using UnityEngine;

    [System.Serializable]
    public class SDataAction
    {
        [SerializeField] public string Key;
        [SerializeField] public string Name;
        [SerializeField] public string ProjectileName;
        public Target Target;
        [SerializeField] public ActionType Type;
        [SerializeField] public int Angle;
        [SerializeField] public float Distance;
        [SerializeField] public float Speed;
        [SerializeField] public float HoldTime;
        [SerializeField] public int NumDot;
        [SerializeField] public bool Aim;
        [SerializeField] public float Stick;
        [SerializeField] public string NextAction;
        [SerializeField] public string EffectName;
        [SerializeField] public string AffectName;

        private GameObject particlePrefab;

        public SDataAction() { }

        public void Init(MoveController spawner)
        {
            // Only an exactly empty EffectName skips loading. Because the prefab is cached,
            // repeated Init calls load it once but register it with the pool each time.
            if (EffectName != string.Empty) {
                if (particlePrefab == null) {
                    string path = Util.AppendString(new object[] { "ActionEffect/"+this.EffectName });
                    particlePrefab = ResourcesMgr.LoadResource(path) as GameObject;
                }
                if (particlePrefab != null) {
                    Pools.AddToParticlePool(spawner, particlePrefab);
                }
            }
        }
        public void Clear()
        {
            particlePrefab = null;
        }
        public GameObject GetEffectPrefab()
        {
            return particlePrefab;
        }
    }
}
