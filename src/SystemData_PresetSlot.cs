/*
 * Unity-serializable holder for preset slot data: an array of entries, each pairing Num with
 * GoldPrice.
 */
namespace Ire {
[System.Serializable]
public class SDataPresetSlot {
    [UnityEngine.SerializeField]
    public int Num;
    [UnityEngine.SerializeField]
    public int GoldPrice;
}
[System.Serializable]
public class SystemData_PresetSlot : SystemData_Base {
    [UnityEngine.SerializeField]
    public SDataPresetSlot[] data;
}
}
