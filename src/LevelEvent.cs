/*
 * Declares the data shapes for a level-event table. SystemData_LevelEvent holds an array of
 * SDataLevelEvent records, and each record pairs a level with a reward type, an amount and five
 * reward index slots.
 */
using System;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using BMNet;

namespace Ire
{
    /// <summary>
    /// Marked Serializable so Unity's serializer can fill the data array.
    /// </summary>
    [Serializable]
    public class SystemData_LevelEvent : SystemData_Base
    {
        [SerializeField]
        public SDataLevelEvent[] data;
    }
    [Serializable]
    public class SDataLevelEvent 
    {
        [SerializeField]
        public int Index;      
        [SerializeField]
        public int level;
        [SerializeField]
        public RewardType RewardType;
        [SerializeField]
        public int RewardAmount;
        [SerializeField]
        public int RewardIndex1;
        [SerializeField]
        public int RewardIndex2;
        [SerializeField]
        public int RewardIndex3;
        [SerializeField]
        public int RewardIndex4;
        [SerializeField]
        public int RewardIndex5;
    }
}
