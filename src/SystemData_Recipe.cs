/*
 * Declares serializable recipe data. SystemData_Recipe holds an array of SDataRecipe entries, and
 * each entry carries a price, unlock and level requirements, a result, and material index/value
 * pairs.
 */
using UnityEngine;

namespace Ire {
    [System.Serializable]
    public class SystemData_Recipe : SystemData_Base {
        [SerializeField]
        public SDataRecipe[] data;
    }

    [System.Serializable]
    public class SDataRecipe {
        [SerializeField]
        public int Index;
        [SerializeField]
        public int Price;
        [SerializeField]
        public int UnlockPrice;
        [SerializeField]
        public int MakeNeedLevel;
        /// <summary>
        /// Inside SDataRecipe, the name Material resolves to the nested class below, not
        /// UnityEngine.Material.
        /// </summary>
        [SerializeField]
        public Material[] Materials;
        [SerializeField]
        public int ResultIndex;
        [SerializeField]
        public int ResultCount;
        [SerializeField]
        public RecipeType ResultType;
        
        [System.Serializable]
        public class Material {
            public int Index;
            public int Value;
        }
    }
}
