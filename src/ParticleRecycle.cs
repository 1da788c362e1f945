/*
 * Lets a pooled particle object start each reuse in its first-spawn state. On first initialization
 * it gathers the enabled child MonoBehaviours and ParticleSystems and snapshots each behaviour's
 * non-public instance fields keyed by instance ID. On each later OnSpawned, Load clears the
 * particle systems, writes the snapshot back by reflection and calls Start again. Awake and
 * OnSpawned both check isInitialized so the snapshot is taken once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;


namespace Ire
{
public class ParticleRecycle : MonoBehaviour 
{
	/// <summary>
	/// Maps a behaviour's instance ID to its field name/value pairs. Values are stored as read, so
	/// reference-typed fields are restored to the same object, not a copy.
	/// </summary>
	private Dictionary<int, Dictionary<string, object>> saveFields = new Dictionary<int, Dictionary<string, object>>();
	
	MonoBehaviour[] monoBehaviours;
	ParticleSystem[] particleSystems;
	private bool isInitialized = false;
	
	void Awake()
	{
		if(isInitialized == false)
		{
			Initialize();
		}
	}
	
	void OnSpawned()
	{
		if(isInitialized == false)
		Initialize();
		else
		Load();
	}

    void OnDespawned()
    {
    }

    void Initialize()
    {
        if (isInitialized)
            return;

		// The Particle tag makes Pools route this object to the particle pools on Despawn and
		// IsSpawned.
		if (!gameObject.CompareTag("Particle"))
			gameObject.tag = "Particle";

		// 변수가 아닌 상태로 파티클 프리팹이 저장된 컴포넌트의 경우
		// 풀링 환경에서 오류가 발생하기 때문에 제거함.
		if (GameCore.UseDistortion == false)
		{
			Transform distortion = Util.FindRecursively(transform, "Distortion");
			if (distortion != null)
				Destroy(distortion.gameObject);
		}
		
		MonoBehaviour[] fieldItems = GetComponentsInChildren<MonoBehaviour>(true);
		List<MonoBehaviour> monoItems = new List<MonoBehaviour>();
		foreach (MonoBehaviour field in fieldItems)
		{
			if (field.enabled == false)
				continue;
				
			// Behaviours whose type name is ObjectDestructor are left out, so they are neither
			// snapshotted nor restarted.
			switch (field.GetType().Name)
			{
			case "ObjectDestructor":
				continue;
			default:
				break;			
			}
			
			monoItems.Add(field);
		}
		monoBehaviours = monoItems.ToArray();
	
		particleSystems = GetComponentsInChildren<ParticleSystem>(true);
		
		saveFields.Clear();
		Save();
		
		isInitialized = true;
    }
	
	public void SetParticleOptions(MoveController owner)
	{ 
		// 적용가능조건 Player 이미터가 아닌경우
		if (GameCore.UseLightEffect == false || owner is ComradeController)
		{
			Transform lightEffect = Util.FindRecursively(transform, "Light_Effect");
			if (lightEffect != null)
				Destroy(lightEffect.gameObject);
		}
    }
	
	void Save()
	{
		foreach (MonoBehaviour behaviour in monoBehaviours)
		{
			if (behaviour == this) continue;
			if (!behaviour.enabled) continue;
			
			System.Type type = behaviour.GetType();
			// Only non-public instance fields are read; public fields and private fields declared
			// on base classes are not returned by this lookup, so they are never restored.
			FieldInfo[] fs = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
			
			Dictionary<string, object> fieldValues = new Dictionary<string, object>();
			foreach(FieldInfo f in fs) 
			{
				if (!fieldValues.ContainsKey(f.Name))
					fieldValues.Add(f.Name, f.GetValue(behaviour));
			}
			
			// Add would throw on a repeated instance ID, which Initialize avoids by clearing first
			// and running only once.
			saveFields.Add(behaviour.GetInstanceID(), fieldValues);
		}
	}
	
	void Load()
	{
		foreach (ParticleSystem pt in particleSystems)
		{
			if (pt != null)
				pt.Clear(true);
		}
		
		foreach (MonoBehaviour behaviour in monoBehaviours)
		{		
			if (behaviour == null || behaviour == this)
				continue;
			if (!behaviour.enabled)
				continue;
			
			int key = behaviour.GetInstanceID();
			Dictionary<string, object> value = null;
			if (saveFields.TryGetValue(key, out value))
			{
				System.Type type = behaviour.GetType();
				FieldInfo[] fs = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
	            
	            foreach (FieldInfo f in fs) 
	            {
					object v = null;	            
				    if (value.TryGetValue(f.Name, out v))
				    {
						f.SetValue(behaviour, v);
					}
				}

				// Start() 가 실행되어야 하는 경우가 있음
				MethodInfo mi = type.GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				// Start is run after the fields are restored, so it sees the snapshot values.
				if (mi != null)
					type.InvokeMember("Start" , BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, behaviour, null);
			}
		}
	}
}
}
