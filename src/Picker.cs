/*
 * Turns a trigger collider into a pick-up point. While usable, entering sets is_in from
 * PlayerHUD.VisiblePicker, and pressing joystick button 8 or 4 then broadcasts the HitTrigger
 * bindings. Usable, UnUsable and End toggle the usable gate and the mark object, and the HUD
 * prompt is hidden on exit, on UnUsable and on removal.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Ire
{
public class Picker : Trigger
{	
	/// <summary>
	/// True while the HUD accepted this picker; it gates both key input and OnTriggerHit.
	/// </summary>
	bool is_in = false;
	
	public ComponentBinding[] HitTrigger;
	
	public Transform mark_pos;
	
	GameObject prefab;
	GameObject mark;
	
	bool usable = true;
	
	readonly string particle = "Particle/ETC/Mark";
	
	protected override void Awake()
	{
		GetComponent<Collider>().isTrigger = true;
		prefab = ResourcesMgr.LoadResource(particle) as GameObject;
		
		gameObject.layer = LayerMask.NameToLayer("picker");
	}
	
	void Start()
	{	
		if(mark_pos != null)
		{
			mark = GameObject.Instantiate(prefab) as GameObject;
			Util.SetParent(mark_pos, mark.transform);
		}
	}
	
	public void SetMark(Vector3 position, Quaternion rotation)
	{
		if (prefab != null)
		{
			mark = GameObject.Instantiate(prefab, position, rotation) as GameObject;
			if (mark != null)
				mark.transform.parent = transform;
		}
	}

	// 타격에 따른 이벤트 핸들러 체인 강제 추가
	public void AddHitBinding(MonoBehaviour mono, string method)
	{
		// Grows the array by copying it into a list, so each call allocates a new array one
		// element longer.
		ComponentBinding cb = new ComponentBinding();
		cb.component 	= mono;
		cb.method 		= method;
		
		if (HitTrigger != null)
		{
			List<ComponentBinding> list = HitTrigger.ToList<ComponentBinding>();
			list.Add(cb);
			HitTrigger = list.ToArray();
		}
		else
		{
			HitTrigger = new ComponentBinding[1];
			HitTrigger[0] = cb;
		}
	}
		
	void OnEnable()
	{
		if (mark != null)
			mark.SetActive(true);
		
		GetComponent<Collider>().enabled = true;
	}
	
	void OnDisable()
	{
		if (mark != null)
			mark.SetActive(false);
		
		GetComponent<Collider>().enabled = false;
	}

	public void Usable()
	{
		usable = true;
		if (mark != null)
			mark.SetActive(true);
		
		if (is_in)
		{
			BroadCastEvent(InTrigger);
			PlayerHUD.Instance.VisiblePicker(this);
		}
	}

	public void UnUsable()
	{
		usable = false;
		if (mark != null)
			mark.SetActive(false);
		
		PlayerHUD.Instance.HidePicker(this);
	}
	
	void Update()
	{
		if (!usable)
			return;
		
		if (is_in)
		{
			if (Input.GetKeyDown(KeyCode.JoystickButton8) || Input.GetKeyDown(KeyCode.JoystickButton4))
			{
				OnTriggerHit();
			}
		}
	}
	
	protected override bool OnTriggerEnter(Collider collider)
	{
		if (!usable)
			return false;
		
		if (base.OnTriggerEnter(collider))
		{
			// is_in takes the HUD's answer, so a false return leaves the player outside even
			// though the base accepted the collider.
			is_in = PlayerHUD.Instance.VisiblePicker(this);
			return true;
		}
		
		return false;
	}

	protected override void OnTriggerStay(Collider collider)
	{
		if (!usable)
			return;
		
		if (!is_in)
		{
			// Stay retries the base enter check on each call while not yet in, so a player the HUD
			// refused, or one who entered while unusable, is picked up later.
			if (base.OnTriggerEnter(collider))
			{
				is_in = PlayerHUD.Instance.VisiblePicker(this);
			}
		}
	}

	protected override bool OnTriggerExit(Collider collider)
	{
		if (base.OnTriggerExit(collider))
		{
			is_in = false;
			PlayerHUD.Instance.HidePicker(this);
			return true;
		}
		
		return false;
	}

    public void OnTriggerHit()
	{
		if (is_in)
		{
			BroadCastEvent(HitTrigger);
		}
	}
	
	public void RemoveMark()
	{		
		if (mark != null)
			GameObject.Destroy(mark);
		
		PlayerHUD.Instance.HidePicker(this);
	}
		
	public override void End()
	{
		// Clears usable first, so Update and the trigger callbacks stop acting before the mark and
		// collider go away.
		usable = false;
		RemoveMark();
		
		GetComponent<Collider>().enabled = false;

		base.End();
	}
	
	public void ForceIs_In()
	{
		is_in = true;
	}
}
}
