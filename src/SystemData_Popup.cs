/*
 * Serializable settings per popup type, each a delay, a duration and a fade value stored as
 * floats, kept in the data array.
 */
using UnityEngine;
using BMNet;
using System;

namespace Ire
{
  [Serializable]
  public class SystemData_Popup : SystemData_Base
  {
    [SerializeField]
    public SDataPopup[] data;
  }

  [Serializable]
  public class SDataPopup
  {
    [SerializeField]
    public PopupType Type;
    [SerializeField]
    public float delay;
    [SerializeField]
    public float duration;
    [SerializeField]
    public float fade;
  }
}
