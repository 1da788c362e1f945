// Stand-in for FxPro (FxPro bloom image effect): a camera effect that draws nothing here.
using UnityEngine;

public class FxPro : MonoBehaviour
{
}
