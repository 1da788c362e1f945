// Stand-in for Sunshine (Sunshine shadow plug-in): the scene's shadow renderer, which draws nothing here.
using UnityEngine;

public class Sunshine : MonoBehaviour
{
}
