/*
 * Declares serializable arena settings: SystemData_Arena, derived from SystemData_Base, holds an
 * array of SDataArena records. Each record pairs a BMNet match type with reward amounts, a daily
 * reward limit and ping bounds.
 */
namespace Ire
{
    using UnityEngine;
    using System;
    using System.IO;
    using System.Xml.Serialization;
    using BMNet;
    using MatchType = BMNet.MatchType;
    using Random = UnityEngine.Random;
    
    [System.Serializable]
    public class SystemData_Arena : SystemData_Base
    {
        [SerializeField] public SDataArena[] data;
    }
    [System.Serializable]
    public class SDataArena
    {
        [SerializeField] public MatchType Type;
        [SerializeField] public int RewardIndex;
        [SerializeField] public int WinRewardAmount;
        [SerializeField] public int LoseRewardAmount;
        [SerializeField] public int RewardLimitPerDay;
        [SerializeField] public int PingMin;
        [SerializeField] public int PingMax;
    }
}
