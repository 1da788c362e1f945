/*
 * Turns a stationary monster into physics debris when it dies. Reset builds a hull from the child
 * mesh, and OnDie cuts that hull with three random planes, spawns one rigidbody piece per
 * non-empty fragment and then schedules decay. Init must run before Reset, because Reset reads gm
 * and hp, and the split uses the transform, mesh filter, collider and renderer cached there. Data
 * moves from world-space planes to local points and normals, then to hull splits, new meshes and
 * finally new GameObjects parented under the first child. Update is overridden to do nothing per
 * frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ShatterToolkit;

namespace Ire
{
  public class SealStoneController : MonsterController
  {
    /// <summary>
    /// Built from the child mesh in Reset. Split returns at once while it is null or empty, so a
    /// death before Reset leaves the stone uncut.
    /// </summary>
    private IHull hull;

    protected UvMapper uvMapper;
    protected ColorMapper colorMapper;

    protected MeshFilter meshFilter; 
    protected MeshCollider meshCollider;
    protected NavMeshObstacle nav_obstacle;
    protected Renderer child_renderer;

    /// <summary>
    /// Total mass shared among fragments in proportion to their bounding-box volumes.
    /// </summary>
    public float mass = 100;
    /// <summary>
    /// Length of the impulse given to each fragment before its vertical part is removed.
    /// </summary>
    public float force = 100;
    /// <summary>
    /// Seconds between OnDie and the invoked StartDecay call.
    /// </summary>
    public float holdTime = 3.0f;
    /// <summary>
    /// Mesh bounds center rotated by -90 degrees around X. It is added to the world position to
    /// give the point that every cut plane passes through.
    /// </summary>
    Vector3 meshOffset = Vector3.zero;

    protected override void Awake()
    {
      // Init runs from Awake so the cached components exist before any Reset call.
      GenerateGUID();

      Init();
    }

    protected override void Init()
    {
      cachedTransform = transform;
      cachedCollider = GetComponent<Collider>();

      hp = GetComponent<HP>();
      characterAnimation = GetComponentInChildren<CharacterAnimation>();
      if (characterAnimation != null)
        characterAnimation.Init(this);
      decay = GetComponent<Decay>();

      gm = Util.GetGameManager();

      if (cachedCollider != null)
        cachedCollider.enabled = true;

      uvMapper = GetComponent<UvMapper>();
      colorMapper = GetComponent<ColorMapper>();

      nav_obstacle = GetComponent<NavMeshObstacle>();
      // Carving stays on while the stone stands. BreakAll turns it off and disables the obstacle
      // so the navmesh reopens.
      if (nav_obstacle != null)
        nav_obstacle.carving = true;

      meshFilter = GetComponentInChildren<MeshFilter>();
      meshCollider = GetComponentInChildren<MeshCollider>();
      child_renderer = GetComponentInChildren<Renderer>();

      if (center == null)
        center = Util.FindRecursively(cachedTransform, "Center");
    }

    public override void Reset()
    {
      gameObject.tag = "Monster";

      playerHUD = PlayerHUD.Instance;

      SetAbility();

      if (hp != null)
        hp.SetBlinkMaterial(gm.hpBlinkIntensity);

      Targetable();
      backAttackable = false;

      // 몬스터 활성화
      if (gm != null)
        gm.RegisterEnemy(this);

      if (blastEffectPrefab != null)
        Pools.AddToParticlePool(this, blastEffectPrefab.gameObject);

      if (characterAnimation != null)
        characterAnimation.Reset();
    
      // Takes the shared mesh of the first MeshFilter found in the children, the same one
      // CreateNewGameObjects later clears.
      Mesh mesh = GetComponentInChildren<MeshFilter>().sharedMesh;
      hull = new FastHull(mesh);
      meshOffset = Quaternion.Euler(-90, 0, 0) * mesh.bounds.center;
    }

    protected override void OnDestroy()
    {
      holdingAffects.Clear();
      aniActions.Clear();
      mecanimEventData = null;
      audioPrefab = null;
      blastEffectPrefab = null;
      actionDatas.Clear();

      // 몬스터 비활성화
      if (gm != null)
        gm.RemoveEnemy(this);

      // 어빌리티 반환
      AbilityCalculator.RefundAbilityVariable(ability);
    }

    public override bool IsTargetable()
    {
      if (!targetable)
        return false;


      if (!hp.IsAlive)
        return false;

      return true;
    }

    protected override void Update()
    {
    }

    public override void OnDamage(Affect_Damage affect)
    {
      if (hp != null)
        hp.OnDamage(affect, false);

      // 체력 감소 ( 미니맵 에이전트 HP 표시 )
      if (!hp.IsAlive)
        return;

      // The HUD bar refreshes only when the stone survives the hit and the hit carried physical
      // damage.
      if (playerHUD != null && 0 < affect.GetPhysicalDamage())
        playerHUD.UpdateHP(this, affect, Ability);
    }

    public override void OnDie(Affect_Damage affect)
    {
      if (blastEffectPrefab != null)
        CreateParticle(blastEffectPrefab, "Center", false);

      if (playerHUD != null)
        playerHUD.RemoveHP(this);

      // The stone breaks before the spawner is told, and decay starts holdTime seconds later.
      BreakAll();

      if (spawner != null)
        spawner.OnSpawnedDie();

      Invoke("StartDecay", holdTime);
    }

    private void BreakAll()
    {
      if (nav_obstacle != null)
      {
        nav_obstacle.carving = false;
        nav_obstacle.enabled = false;
      }

      // Makes the original body kinematic so physics stops moving it once the pieces appear.
      if (GetComponent<Rigidbody>() != null)
        GetComponent<Rigidbody>().isKinematic = true;

      // Three planes with random normals all pass through the same point, so the hull ends up in
      // at most eight pieces.
      Plane[] planes = new Plane[3];

      for (int i = 0; i < planes.Length; i++)
        planes[i] = new Plane(Random.onUnitSphere, cachedTransform.position + meshOffset);

      Split(planes);

      if (decay != null)
        decay.Init(cachedTransform);
    }

    private void Split(Plane[] planes)
    {
      if (planes == null || planes.Length <= 0 || hull == null || hull.IsEmpty)
        return;
    
      Vector3[] points;
      Vector3[] normals;
      ConvertPlanesToLocalspace(planes, out points, out normals);
    
      List<IHull> newHulls;
      CreateNewHulls(uvMapper, colorMapper, points, normals, out newHulls);
    
      GameObject[] newGameObjects;
      CreateNewGameObjects(newHulls, out newGameObjects);
    }

    /// <summary>
    /// Unity's Plane keeps normal n and distance d with n·p + d = 0, so n * -d is a point on the
    /// plane. Both that point and the normal are moved into local space, and the normal is scaled
    /// by localScale and renormalised.
    /// </summary>
    private void ConvertPlanesToLocalspace(Plane[] planes, out Vector3[] points, out Vector3[] normals)
    {
      points = new Vector3[planes.Length];
      normals = new Vector3[planes.Length];
    
      for (int i = 0; i < planes.Length; ++i)
      {
        Plane plane = planes[i];
        Vector3 point = cachedTransform.InverseTransformPoint(plane.normal * -plane.distance);
        Vector3 normal = cachedTransform.InverseTransformDirection(plane.normal);
        normal.Scale(cachedTransform.localScale);
        normal.Normalize();
    
        points[i] = point;
        normals[i] = normal;
      }
    }

    private void CreateNewHulls(UvMapper uvMapper, ColorMapper colorMapper, Vector3[] points, Vector3[] normals, out List<IHull> newHulls)
    {
      newHulls = new List<IHull>();
      newHulls.Add(this.hull);
    
      for (int i = 0; i < points.Length; ++i)
      {
        // j fixes the hull count before each pass. Each step takes the front hull, removes it and
        // appends its non-empty halves at the back, so after j steps only this pass's results
        // remain. With three planes the count grows from 1 to at most 2, 4 and 8.
        for (int j = newHulls.Count, k = 0; k < j; ++k)
        {
          IHull hull = newHulls[0];
          IHull negativeResult, positiveResult;
    
          hull.Split(points[i], normals[i], true, uvMapper, colorMapper, out negativeResult, out positiveResult);
    
          newHulls.Remove(hull);
    
          if (!negativeResult.IsEmpty)
            newHulls.Add(negativeResult);
    
          if (!positiveResult.IsEmpty)
            newHulls.Add(positiveResult);
        }
      }
    }

    private void CreateNewGameObjects(IList<IHull> newHulls, out GameObject[] newGameObjects)
    {
      int length = newHulls.Count;
      Mesh[] newMeshes = new Mesh[length];
      float[] volumes = new float[length];
      float totalVolume = 0.0f;
    
      for (int i = 0; i < length; ++i) 
      { 
        Mesh newMesh = newHulls[i].GetMesh();
        Bounds bounds = newMesh.bounds;
        Vector3 size = bounds.size;
        // Volume is the axis-aligned bounds volume, not the true mesh volume. It is used only as a
        // mass share: with mass 100 and volumes 2 and 6, the pieces get 25 and 75.
        float volume = size.x*size.y*size.z;

        newMeshes[i] = newMesh;
        volumes[i] = volume;
        totalVolume += volume;
      }

      // Clears the original mesh so only the fragments remain. The original renderer and collider
      // are disabled after the loop.
      meshFilter.sharedMesh = null; 
      if (meshCollider != null)
        meshCollider.sharedMesh = null;
    
      newGameObjects = new GameObject[length];
      for (int i = 0; i < length; ++i) 
      { 
        Mesh newMesh = newMeshes[i];
        float volume = volumes[i];
        // A skipped mesh leaves its slot in newGameObjects null.
        if (newMesh.vertexCount <= 0)
          continue;

        GameObject newGameObject = new GameObject();
        if (newGameObject != null)
        { 
          newGameObject.layer = LayerMask.NameToLayer("debris");

          MeshFilter mf = newGameObject.AddComponent<MeshFilter>();
          if (mf != null)
            mf.sharedMesh = newMesh;

          if (child_renderer != null)
          {
            MeshRenderer mr = newGameObject.AddComponent<MeshRenderer>();
            if (mr != null)
            {
              mr.sharedMaterial = child_renderer.sharedMaterial;
              mr.useLightProbes = true;
            }
          }

          MeshCollider mc = newGameObject.AddComponent<MeshCollider>();
          if (mc != null)
          {
            mc.sharedMesh = newMesh;
            // The collider is made convex because a non-kinematic Rigidbody needs a convex
            // MeshCollider.
            mc.convex = true;
          }

          Rigidbody rb = newGameObject.AddComponent<Rigidbody>();
          if (rb != null)
          {
            rb.mass = mass * (volume/totalVolume);

            if (!rb.isKinematic)
            {
              Vector3 randomForce = Random.onUnitSphere * force;
              // Zeroing y keeps the push horizontal, so its length is at most force.
              randomForce.y = 0.0f; 
              rb.AddForce(randomForce, ForceMode.Impulse);
            }
          }

          Transform ntr = newGameObject.transform;
          // Each piece is parented to the first child with zero local offset and unit scale, so
          // its vertices are placed in that child's space.
          Transform center_parent = cachedTransform.GetChild(0);
          ntr.rotation = center_parent.rotation;
          ntr.parent = center_parent;
          ntr.localPosition = Vector3.zero;
          ntr.localScale = Vector3.one;

          newGameObjects[i] = newGameObject;
        }
      }

      if (child_renderer != null)
        child_renderer.enabled = false;
      if (cachedCollider != null)
        cachedCollider.enabled = false;
    }

    /// <summary>
    /// Tells the spawner that this spawned object has ended.
    /// </summary>
    protected override void OnEnd()
    {
      if (spawner != null)
        spawner.OnSpawnedEnd();
    }
  }
}
