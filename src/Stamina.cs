/*
 * Spends stamina on use and regenerates it after a delay, scaled each frame by the animation's
 * relax factor. Resume spends stamina and schedules StartRecover after recoverDelay. Each new
 * spend cancels that timer, so regeneration starts only after recoverDelay passes with no
 * spending.
 */
using UnityEngine;

namespace Ire
{
	public class Stamina : MonoBehaviour {
		public float maxStamina = 1000f;
		public float stamina;
		public float maxRecoverPerSec = 1000f;
		float recoverPerSec;
		public float recoverDelay;
		
		MoveController owner;
		
		public float NormalizedST { get { if (stamina <= 0f) return 0f; return stamina / maxStamina; } }
		
		void Awake()
		{
			owner = GetComponent<MoveController>();
		}
		
		void Update()
		{
			if (null == owner.CharacterAnimation)
				return;

			float relax = owner.CharacterAnimation.GetRelax();

			if (stamina < maxStamina)
			{
				stamina += recoverPerSec * relax * Time.deltaTime;
				// 자연 회복으로는 Max를 넘지 못함.
				if (stamina >= maxStamina)
				{
					stamina = maxStamina;
					StopRecover();
				}
			}
		}
		
		public void Reset()
		{
			stamina = maxStamina;
			StopRecover();
		}
		
		public bool IsEnough(float need = 0f)
		{
			// Requires strictly more than need, so 100 stamina fails a check for 100, and a
			// failure notifies the owner.
			if (stamina > need)
				return true;
			
			owner.NotEnoughStamina();
			return false;
		}
		
		public bool Resume(float resume)
		{
			// A cost larger than the remainder is still taken, leaving stamina below zero, which
			// NormalizedST reports as 0.
			if (stamina <= 0)
				return false;
			
			stamina -= resume;
			
			StopRecover();
			Invoke("StartRecover", recoverDelay);
			
			return true;
		}
		
		void StopRecover()
		{
			if (IsInvoking("StartRecover"))
			{
				CancelInvoke("StartRecover");
			}
			
			recoverPerSec = 0f;
		}
		
		void StartRecover()
		{
			if (stamina >= maxStamina)
			{
				recoverPerSec = 0f;
				return;
			}
			recoverPerSec = maxRecoverPerSec;
		}
	}
}
