/*
 * Declares serializable affect data: SystemData_Affect, derived from SystemData_Base, carries an
 * array of SDataAffect records. Each SDataAffect holds one affect's settings. Through Init it
 * loads its optional particle prefab from the AffectEffect resource folder, caches it and
 * registers it with the spawner's particle pool. Clear drops the cached prefab so the next Init
 * reloads it.
 */
namespace Ire
{
    using UnityEngine;
    using System;

    [System.Serializable]
    public class SystemData_Affect : SystemData_Base
    {
        [SerializeField] public SDataAffect[] data;
    }
    [System.Serializable]
    public class SDataAffect
    {
        [SerializeField] public string Name;
        [SerializeField] public AffectType Type;
        [SerializeField] public DestructionType DestructionType;
        [SerializeField] public bool Fatal;
        [SerializeField] public int AttackRate;
        [SerializeField] public int ElementRate;
        [SerializeField] public int AbnormalRate;
        [SerializeField] public int DefenseRate;
        [SerializeField] public int NormalAttackLevel;
        [SerializeField] public int GuardAttackLevel;
        [SerializeField] public int Force;
        [SerializeField] public int Hitanistep;
        [SerializeField] public int PoisonRate;
        [SerializeField] public int WeakRate;
        [SerializeField] public int ExplosionRate;
        [SerializeField] public bool Defensible;
        [SerializeField] public bool Parryable;
        [SerializeField] public float HoldTime;
        [SerializeField] public int NumDot;
        [SerializeField] public float OptimalDistance;
        [SerializeField] public string EffectName;
        [SerializeField] public string EffectDummyName;
        
        /// <summary>
        /// Not serialized. It stays null until Init loads a GameObject, and again after Clear, and
        /// in those states GetEffectPrefab returns null.
        /// </summary>
        private GameObject particlePrefab;

        public SDataAffect() {}

        public void Init(MoveController spawner)
        {
            // The load is skipped only for an exactly empty EffectName. A failed load or a
            // non-GameObject asset leaves the prefab null, and then nothing is pooled.
            if (EffectName != string.Empty) {
                if (particlePrefab == null) {
                    string	path = Util.AppendString(new object[] { "AffectEffect/" + this.EffectName });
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
