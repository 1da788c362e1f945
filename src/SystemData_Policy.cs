/*
 * Serializable list of records, each holding one index and one DateTime, kept in the data array.
 */
using UnityEngine;
using BMNet;
using System;

namespace Ire
{
  [Serializable]
  public class SystemData_Policy : SystemData_Base
  {
    [SerializeField]
    public SDataPolicy[] data;
  }

  [Serializable]
  public class SDataPolicy
  {
    [SerializeField]
    public int Index;
    [SerializeField]
    public DateTime Date;
  }
}
