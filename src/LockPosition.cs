using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 붙어 있는 동안 오브젝트를 붙은 자리에 고정한다. (잡기, 그로기 등)
	/// </summary>
	public class LockPosition : MonoBehaviour
	{
		Transform cachedTransform;
		Vector3 lockedPosition;

		void Awake()
		{
			cachedTransform = transform;
			lockedPosition = cachedTransform.position;
		}

		void LateUpdate()
		{
			cachedTransform.position = lockedPosition;
		}
	}
}
