/*
 * Drives a follow camera around the player. Reset binds the player, removes effects turned off in
 * GameCore, moves the audio listener onto its own object and records initOffset through
 * SetTransform. Update runs a throttled lock-on state machine that picks or drops a target monster
 * by distance, and LateUpdate moves the camera toward a focus point pulled toward that target or a
 * forced point, plus an offset scaled by auto-focus and the zoom state. The lock, zoom and
 * camera-type calls return early while the component is disabled, and nothing moves until Reset
 * has supplied a player.
 */
using UnityEngine;
using DynamicFogAndMist;

namespace Ire
{
  public class CameraMan : MonoBehaviour
  {
    /// <summary>
    /// Idle searches for a target each pass; Lock keeps the target until it dies, deactivates or
    /// leaves unFocusDistance; Unlock is entered by UnLock and goes back to Idle only once no
    /// monster is within unFocusDistance. None is only the starting value.
    /// </summary>
    public enum LockState
    {
      None,
      Idle,
      Lock,
      Unlock
    }

    /// <summary>
    /// Multiplier applied to the pull-back ratio in GetOffset.
    /// </summary>
    public float focusRatio = 1.0f;
    public float fov = 30.0f;
    /// <summary>
    /// Search radius for automatic and manual lock-on, and the distance beyond which GetOffset
    /// starts pulling the camera back.
    /// </summary>
    public float focusDistance = 6.0f;
    /// <summary>
    /// A locked target farther than this is dropped; it also caps the pull-back ratio at
    /// unFocusDistance / focusDistance.
    /// </summary>
    public float unFocusDistance = 6.0f;
    /// <summary>
    /// Fraction of the player-to-target vector added to the focus point; 0.5 aims at the midpoint.
    /// </summary>
    public float distanceRatio = 0.5f;
    protected float farFov = 38.0f;
    /// <summary>
    /// Offset from the player applied in SetTransform; the resulting camera-minus-player vector
    /// becomes initOffset.
    /// </summary>
    public Vector3 pos = new Vector3(0.0f, 8.0f, -10.0f);
    public Vector3 eulerAngle = new Vector3(35.0f, 0.0f, 0.0f);
    public float farCameraDistance = 1.3f;
    public bool forceTopView = false;
    public bool autoFocus = false;
    public Transform rainEffect = null;

    /// <summary>
    /// Field of view that LateUpdate eases the camera toward; chosen from fov or farFov by camera
    /// type.
    /// </summary>
    protected float curFov;
    protected Vector3 cameraVelocity = Vector3.zero;
    /// <summary>
    /// Smooth time, in seconds, passed to Vector3.SmoothDamp.
    /// </summary>
    protected float cameraSmoothing = 0.05f;

    /// <summary>
    /// Current scale on initOffset from auto-focus; it starts at 1 and is only raised above 1 or
    /// eased back toward 1, so it never drops below 1.
    /// </summary>
    protected float curFocusRatio = 1.0f;
    protected Camera mainCamera;
    protected Transform mainCameraTransform;
    /// <summary>
    /// initOffset is the resting offset, destOffset the zoom-in goal and curOffset the value
    /// interpolated between them during a zoom.
    /// </summary>
    protected Vector3 initOffset;
    protected Vector3 destOffset;
    protected Vector3 curOffset;
    /// <summary>
    /// Smoothed focus point kept between frames; GetFocusPoint interpolates away from it.
    /// </summary>
    protected Vector3 curFocusPoint = Vector3.zero;
    protected PlayerController player;
    protected MonsterController monster;
    protected LockState curLockState = LockState.None;
    /// <summary>
    /// Countdown so the lock-on search runs every 0.5 seconds instead of every frame.
    /// </summary>
    protected float delaySearch = 0.5f;

    protected ZoomState zoomState = ZoomState.None;
    protected float zoomInSpeed = 0.0f;
    protected float zoomOutSpeed = 0.0f;
    /// <summary>
    /// When true, zoom In and Hold center on the player's position instead of the computed focus
    /// point.
    /// </summary>
    protected bool zoomFocusPlayer = false;

    /// <summary>
    /// Vector3.zero means no forced point, so a forced point exactly at the world origin counts as
    /// none.
    /// </summary>
    protected Vector3 forceTarget = Vector3.zero;
    protected LineCamera lineCamera = null;

    /// <summary>
    /// Separate listener object placed 2 units above targetListener every frame.
    /// </summary>
    protected Transform audioListener = null;
    protected Transform targetListener = null;

    /// <summary>
    /// Yaw follow rate used by UpdateThirdView.
    /// </summary>
    private float damping = 0.6f;

    public MonsterController FocusedMonster { get { return monster; } }
    public LockState CurLockState { get { return curLockState; } }

    /// <summary>
    /// Must run before anything else, since Update and LateUpdate return while player is null; it
    /// can be called again to rebind and reset all zoom and lock state.
    /// </summary>
    public void Reset(PlayerController controller)
    {
      player = controller;

      mainCamera = GetComponent<Camera>();
      mainCamera.fieldOfView = fov;
      mainCameraTransform = mainCamera.transform;

      if (GameCore.UseBloom == false)
      {
        FxPro fxPro = mainCamera.GetComponent<FxPro>();

        if (fxPro != null)
        {
          Destroy(fxPro);
        }
      }

      if (GameCore.UseFog == false)
      {
        DynamicFog fog = mainCamera.GetComponent<DynamicFog>();

        if (fog != null)
        {
          Destroy(fog);
        }
      }

      // The camera's own listener is replaced by a standalone one, created once and reused on
      // later resets, so the listening point can follow the player rather than the camera.
      AudioListener listener = mainCamera.GetComponent<AudioListener>();

      if (listener != null)
      {
        Destroy(listener);
      }

      if (audioListener == null)
      {
        GameObject obj = new GameObject("AudioListener");

        obj.AddComponent<AudioListener>();

        audioListener = obj.transform;
      }

      SetTargetListener(player.CachedTransform);

      // Rain is kept only when weather is on; it is placed 25 units above the player and rotated
      // to face down.
      if (rainEffect != null)
      {
        if (GameCore.UseWeather == true)
        {
          UpdateRainEffect();

          rainEffect.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
        }
        else
        {
          Destroy(rainEffect.gameObject);

          rainEffect = null;
        }
      }

      if (lineCamera != null)
      {
        Destroy(lineCamera);

        lineCamera = null;
      }

      // Any camera type other than these two leaves curFov at its previous value.
      switch(GameCore.cameraType)
      {
        case CameraType.Normal:
          curFov = fov;
          break;
        case CameraType.Far:
          curFov = farFov;
          break;
      }

      mainCamera.fieldOfView = curFov;

      // SetTransform recomputes initOffset, so it has to come before curOffset and destOffset are
      // copied from it below.
      SetTransform(pos, Quaternion.Euler(eulerAngle));

      ClearTargetMonster();

      zoomInSpeed = 0.0f;
      zoomOutSpeed = 0.0f;
      zoomState = ZoomState.None;
      zoomFocusPlayer = false;

      curOffset = initOffset;
      destOffset = initOffset;

      curFocusRatio = 1.0f;

      // Cancels any pending Invoke of OnEndZoom scheduled on this component.
      CancelInvoke("OnEndZoom");

      delaySearch = 0.5f;

      // UnForceLock returns early when disabled, so a Reset on a disabled component keeps any
      // forced point.
      UnForceLock();
    }

    //////////////////////////////////////////////////////////////////////////

    public void SetTargetListener(Transform listener)
    {
      targetListener = listener;

      if (targetListener == null)
      {
        targetListener = mainCameraTransform;
      }

      UpdateListener();
    }

    /// <summary>
    /// Skipped while the listener object is inactive, which OnStartCutScene arranges.
    /// </summary>
    private void UpdateListener()
    {
      if (audioListener != null)
      {
        if (audioListener.gameObject.activeSelf == true)
        {
          if (targetListener != null)
          {
            Vector3 pos = targetListener.position;
            pos.y += 2.0f;

            audioListener.position = pos;
          }
        }
      }
    }

    //////////////////////////////////////////////////////////////////////////

    private void UpdateRainEffect()
    {
      if (rainEffect == null)
        return;

      Vector3 pos = player.CachedTransform.position;
      pos.y += 25.0f;

      rainEffect.position = pos;
    }

    /// <summary>
    /// The listener follows every frame even without a player; a dead player or disabled camera
    /// clears the target with force so the player's own target is cleared too.
    /// </summary>
    void Update()
    {
      UpdateListener();

      if (player == null)
        return;

      UpdateRainEffect();

      if (enabled == false || player.HP.IsAlive == false)
      {
        ClearTargetMonster(true);

        return;
      }

      // Under AI the camera does no searching and only drops the target once the AI's target has
      // died.
      if (player.UseAI == true)
      {
        if (player.TargetController != null && player.TargetController.HP.IsAlive == false)
        {
          ClearTargetMonster(true);
        }

        return;
      }

      delaySearch -= Time.deltaTime;

      // Returning here keeps the timer counting down; the state machine runs once it reaches zero
      // and the timer is set back to 0.5 at the end, so at 60 fps it runs about every 30 frames.
      if(delaySearch > 0.0f)
        return;

      switch (curLockState)
      {
        // Searching only happens when GameCore.UseTargeting is on.
        case LockState.Idle:
          {
            if(GameCore.UseTargeting == true)
            {
              MonsterController target = GetClosestMonsterController(focusDistance);

              if (target != null)
              {
                SetTargetMonster(target);

                curLockState = LockState.Lock;
              }
              else
              {
                ClearTargetMonster();
              }
            }
          }
          break;
        case LockState.Lock:
          {
            // A dead or inactive target is swapped for the nearest other one while staying in
            // Lock; only an empty search or a target beyond unFocusDistance sends the state back
            // to Idle.
            if (monster != null)
            {
              if (monster.HP.IsAlive == false || monster.gameObject.activeSelf == false)
              {
                MonsterController target = GetClosestMonsterController(focusDistance);

                if (target != null)
                {
                  SetTargetMonster(target);
                }
                else
                {
                  ClearTargetMonster();
                }
              }
              else
              {
                float distance = Util.GetDistanceBetweenController(player, monster);

                if (distance > unFocusDistance)
                {
                  ClearTargetMonster();
                }
              }
            }
          }
          break;
        // While unlocked nothing is chosen; the state returns to Idle only once nothing hostile is
        // within unFocusDistance.
        case LockState.Unlock:
          {
            MonsterController target = GetClosestMonsterController(unFocusDistance);

            if (target == null)
            {
              ClearTargetMonster();
            }
          }
          break;
      }

      delaySearch = 0.5f;
    }

    /// <summary>
    /// The player's own target is changed only for a non-AI player or when force is set, while the
    /// camera's monster and HUD aim always follow; the aim is moved only when the target changes.
    /// </summary>
    public void SetTargetMonster(MonsterController target, bool force = false)
    {
      if (target != null)
      {
        if (player.UseAI == false || force == true)
        {
          player.SetTargetController(target);
        }

        if( monster != target)
        {
          PlayerHUD.Instance.SetAim(target.Center);
        }

        monster = target;
      }
      else
      {
        if (player.UseAI == false || force == true)
        {
          player.ClearTargetController();
        }

        PlayerHUD.Instance.CancelAim();

        monster = null;
      }
    }

    /// <summary>
    /// Always returns the state to Idle, including from Unlock.
    /// </summary>
    public void ClearTargetMonster(bool force = false)
    {
      SetTargetMonster(null, force);

      curLockState = LockState.Idle;
    }

    /// <summary>
    /// Both camera types use the normal view; running in LateUpdate places the camera after Update
    /// and the lock-on changes of this frame.
    /// </summary>
    protected virtual void LateUpdate()
    {
      if (enabled == false)
        return;

      if (player == null || player.HP.IsAlive == false)
        return;

      switch (GameCore.cameraType)
      {
        case CameraType.Normal:
          UpdateNormalView();
          break;
        case CameraType.Far:
          UpdateNormalView();
          break;
      }
    }

    /// <summary>
    /// The camera eases toward focus point plus offset; the zoom state machine decides whether the
    /// offset comes from auto-focus or the zoom.
    /// </summary>
    private void UpdateNormalView()
    {
      curFocusPoint = GetFocusPoint();

      Vector3 focusPoint = curFocusPoint;
      Vector3 offset = GetOffset();

      switch (zoomState)
      {
        // With no zoom, curOffset eases back to initOffset at rate 5 and snaps once within 0.1
        // units (squared 0.01), overriding the auto-focus offset until then.
        case ZoomState.None:
          {
            zoomInSpeed = 0.0f;
            zoomOutSpeed = 0.0f;
            zoomFocusPlayer = false;

            if(curOffset != initOffset)
            {
              curOffset = Vector3.Lerp(curOffset, initOffset, Time.deltaTime * 5.0f);

              offset = curOffset;

              if((curOffset - initOffset).sqrMagnitude < 0.01f)
              {
                curOffset = initOffset;
              }
            }
          }
          break;
        case ZoomState.In:
          {
            if(zoomFocusPlayer == true)
            {
              focusPoint = player.CachedTransform.position;
            }

            // The focus is raised 0.5 units during zoom In and Hold.
            focusPoint.y += 0.5f;

            curOffset = Vector3.Lerp(curOffset, destOffset, Time.deltaTime * zoomInSpeed);

            offset = curOffset;

            float dist = (curOffset - destOffset).sqrMagnitude;

            // Once curOffset is within 0.1 units of destOffset the zoom holds there until ZoomOut.
            if (dist < 0.01f)
            {
              zoomState = ZoomState.Hold;
            }
          }
          break;
        case ZoomState.Hold:
          {
            if (zoomFocusPlayer == true)
            {
              focusPoint = player.CachedTransform.position;
            }

            focusPoint.y += 0.5f;

            offset = destOffset;
          }
          break;
        case ZoomState.Out:
          {
            curOffset = Vector3.Lerp(curOffset, initOffset, Time.deltaTime * zoomOutSpeed);

            offset = curOffset;

            float dist = (curOffset - initOffset).sqrMagnitude;

            if (dist < 0.01f)
            {
              zoomState = ZoomState.None;
            }
          }
          break;
      }

      Vector3 dest = focusPoint + offset;

      // SmoothDamp keeps cameraVelocity between frames, so this field must persist across calls.
      mainCameraTransform.position = Vector3.SmoothDamp(mainCameraTransform.position, dest, ref cameraVelocity, cameraSmoothing);

      // The field of view eases at rate 3 and snaps once within 0.01 degrees.
      if (mainCamera.fieldOfView != curFov)
      {
        // slowly bring the field of view into the required position                
        mainCamera.fieldOfView = Mathf.Lerp(mainCamera.fieldOfView, curFov, Time.deltaTime * 3.0f);

        if (Mathf.Abs(mainCamera.fieldOfView - curFov) < 0.01f)
        {
          mainCamera.fieldOfView = curFov;
        }
      }
    }

    /// <summary>
    /// Places the camera at the player plus the offset rotated by a yaw easing toward the player's
    /// yaw, looking at a point 1.9 units above the focus.
    /// </summary>
    private void UpdateThirdView()
    {
      curFocusPoint = GetFocusPoint();

      Vector3 focusPoint = curFocusPoint;
      Vector3 offset = GetOffset();

      float wantedRotationAngle = mainCameraTransform.eulerAngles.y;
      float playerAngle = player.CachedTransform.eulerAngles.y;

      float currentRotationAngle = Mathf.LerpAngle(wantedRotationAngle, playerAngle, Time.deltaTime * damping);

      Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

      mainCameraTransform.position = player.CachedTransform.position;
      mainCameraTransform.position += currentRotation * offset;

      Vector3 sightPosition = focusPoint + (Vector3.up * 1.9f);
      mainCameraTransform.LookAt(sightPosition);

      if (mainCamera.fieldOfView != curFov)
      {
        // slowly bring the field of view into the required position                
        mainCamera.fieldOfView = Mathf.Lerp(mainCamera.fieldOfView, curFov, Time.deltaTime * 3.0f);

        if(Mathf.Abs(mainCamera.fieldOfView - curFov) < 0.01f)
        {
          mainCamera.fieldOfView = curFov;
        }
      }
    }

    /// <summary>
    /// Returns the next smoothed focus point: toward the forced point if set, else toward the
    /// target if one is kept, else toward the player.
    /// </summary>
    protected Vector3 GetFocusPoint()
    {
      Vector3 focusPoint = player.CachedTransform.position;

      if (player.HP.IsAlive == false)
        return focusPoint;

      switch (GameCore.cameraType)
      {
        case CameraType.Normal:
        case CameraType.Far:
          {
            if (forceTarget == Vector3.zero)
            {
              if (monster != null)
              {
                // For example, with the player at (0,0,0), a monster at (4,0,0) and distanceRatio
                // 0.5, the goal is (2,0,0), approached from curFocusPoint at rate 2.
                if (player.UseAI == false || Util.GetDistanceBetweenController(player, monster) < unFocusDistance)
                {
                  Vector3 diff = (monster.CachedTransform.position - player.CachedTransform.position) * distanceRatio;

                  focusPoint += diff;

                  return Vector3.Slerp(curFocusPoint, focusPoint, Time.deltaTime * 2.0f);
                }
              }

              // Within 0.8 units the focus snaps straight to the player; beyond it the rate is
              // Clamp(100 - dist, 4, 100) * 0.1, so at dist 2 it is 9.8.
              float dist = Vector3.Distance(curFocusPoint, focusPoint);

              if (dist > 0.8f)
              {
                return Vector3.Slerp(curFocusPoint, focusPoint, Time.deltaTime * Mathf.Clamp((100.0f - dist), 4.0f, 100.0f) * 0.1f);
              }
            }
            else
            {
              Vector3 diff = (forceTarget - player.CachedTransform.position) * distanceRatio;

              focusPoint += diff;

              return Vector3.Slerp(curFocusPoint, focusPoint, Time.deltaTime * 2.0f);
            }
          }
          break;
      }

      return focusPoint;
    }

    /// <summary>
    /// Scales initOffset by curFocusRatio, pulling the camera back as the target or forced point
    /// gets farther than focusDistance; with auto-focus off or a dead player it is just initOffset.
    /// </summary>
    protected Vector3 GetOffset()
    {
      Vector3 offset = initOffset;

      if (player.HP.IsAlive == false || autoFocus == false)
      {
        curFocusRatio = 1.0f;

        return offset;
      }

      // With no target and no forced point, dist equals focusDistance, which takes the easing
      // branch back toward 1.
      float dist = focusDistance;

      if (forceTarget == Vector3.zero)
      {
        if (monster != null)
        {
          dist = Vector3.Distance(monster.CachedTransform.position, player.CachedTransform.position);
        }
      }
      else
      {
        dist = Vector3.Distance(forceTarget, player.CachedTransform.position);
      }

      if (dist > focusDistance)
      {
        // For example, focusDistance 6, unFocusDistance 9, dist 8 and focusRatio 1 give Min(1.33,
        // 1.5) = 1.33; with both distances at their default 6 the ratio is capped at 1.
        float ratio = Mathf.Min((dist / focusDistance), (unFocusDistance / focusDistance)) * focusRatio;

        // A ratio of 1 or less leaves curFocusRatio unchanged rather than resetting it.
        if (ratio > 1.0f)
        {
          curFocusRatio = ratio;
        }
      }
      else
      {
        curFocusRatio = Mathf.Lerp(curFocusRatio, 1.0f, Time.deltaTime * 2.0f);
      }

      return (offset * curFocusRatio);
    }

    /// <summary>
    /// Nearest targetable, non-friendly monster within radius by squared distance, or null if none
    /// qualifies.
    /// </summary>
    private MonsterController GetClosestMonsterController(float radius)
    {
      if (player == null || player.HP.IsAlive == false)
        return null;

      Collider[] candidates = GetCandidates(radius);

      float minDist = float.MaxValue;
      MonsterController closestController = null;

      int num = candidates.Length;
      for (int i = 0; i < num; i++ )
      {
        Collider c = candidates[i];

        MonsterController controller = c.GetComponent<MonsterController>();

        // Skipping the current target means this never returns the monster already locked, which
        // lets the Lock state swap a dead target for another.
        if (controller == monster)
          continue;

        if (controller == null || controller.IsTargetable() == false)
          continue;

        if (controller.TeamType == TeamType.Friendly)
        {
          continue;
        }

        Vector3 dir = player.CachedTransform.position - controller.CachedTransform.position;
        float sqrdDist = dir.sqrMagnitude;

        if (sqrdDist < minDist)
        {
          minDist = sqrdDist;
          closestController = controller;
        }
      }

      return closestController;
    }

    /// <summary>
    /// Picks the candidate whose direction from the player needs the smallest yaw, in the 0–360
    /// range, from the current target's direction, so repeated calls step around in one rotational
    /// direction; it reads monster without a null check.
    /// </summary>
    private MonsterController GetNextMonsterController(float radius)
    {
      if (player == null || player.HP.IsAlive == false)
        return null;
      
      Collider[] candidates = GetCandidates(radius);

      Vector3 curDir = monster.CachedTransform.position - player.CachedTransform.position;

      float minAngle = float.MaxValue;
      MonsterController closestController = null;

      int num = candidates.Length;
      for (int i = 0; i < num; i++ )
      {
        Collider c = candidates[i];

        MonsterController controller = c.GetComponent<MonsterController>();

        if (controller == monster)
          continue;

        if (controller == null || controller.IsTargetable() == false)
          continue;

        if (controller.TeamType == TeamType.Friendly)
        {
          continue;
        }

        Vector3 dir = controller.CachedTransform.position - player.CachedTransform.position;

        Quaternion q = Quaternion.FromToRotation(curDir, dir);

        float angle = q.eulerAngles.y;

        if (angle < minAngle)
        {
          minAngle = angle;
          closestController = controller;
        }
      }

      return closestController;
    }

    /// <summary>
    /// Overlap sphere around the player limited to the player's hostile layers.
    /// </summary>
    private Collider[] GetCandidates(float radius)
    {
      int layerMask = player.GetHostileLayers();

      return Physics.OverlapSphere(player.CachedTransform.position, radius, layerMask);
    }

    //////////////////////////////////////////////////////////////////////////

    public void Lock()
    {
      if (enabled == false)
        return;

      if(lineCamera != null)
      {
        lineCamera.ChangeTarget();
      }
      else
      {
        MonsterController target = null;

        if(monster == null)
        {
          target = GetClosestMonsterController(focusDistance);
        }
        else
        {
          target = GetNextMonsterController(focusDistance);
        }

        if (target != null)
        {
          SetTargetMonster(target, true);

          curLockState = LockState.Lock;
        }
      }
    }

    /// <summary>
    /// Ignored for AI players; entering Unlock stops automatic acquisition until nothing is within
    /// unFocusDistance.
    /// </summary>
    public void UnLock()
    {
      if (enabled == false)
        return;

      if (player.UseAI == true)
        return;

      SetTargetMonster(null, true);

      curLockState = LockState.Unlock;
    }

    /// <summary>
    /// While set, GetFocusPoint and GetOffset use this point instead of the target monster.
    /// </summary>
    public void ForceLock(Vector3 force_target)
    {
      if (enabled == false)
        return;

      forceTarget = force_target;
    }

    public void UnForceLock()
    {
      if (enabled == false)
        return;

      forceTarget = Vector3.zero;
    }

    //////////////////////////////////////////////////////////////////////////

    public void ZoomIn(float in_speed, float distance, bool focus_player)
    {
      if (enabled == false)
        return;

      zoomInSpeed = in_speed;
      zoomFocusPlayer = focus_player;

      // Starting from None resets curOffset to initOffset; from In, Hold or Out the zoom continues
      // from the current curOffset.
      switch(zoomState)
      {
        case ZoomState.None:
          curOffset = initOffset;
          break;
        case ZoomState.In:
          break;
        case ZoomState.Hold:
          break;
      }

      destOffset = initOffset.normalized * distance;

      zoomState = ZoomState.In;
    }

    /// <summary>
    /// Only acts during In or Hold, and jumps curOffset to destOffset first, so a zoom-out during
    /// In starts from the full zoom-in position.
    /// </summary>
    public void ZoomOut(float out_speed)
    {
      if (enabled == false)
        return;

      if (zoomState != ZoomState.None && zoomState != ZoomState.Out)
      {
        zoomOutSpeed = out_speed;

        curOffset = destOffset;

        zoomState = ZoomState.Out;
      }
    }

    //////////////////////////////////////////////////////////////////////////

    public void ToggleCameraType()
    {
      if (enabled == false)
        return;

      int curType = (int)GameCore.cameraType;

      ++curType;

      if (curType >= System.Enum.GetNames(typeof(CameraType)).Length)
      {
        curType = 0;
      }

      GameCore.CameraType = (CameraType)curType;

      SaveDataMgr.SaveApplicationData();

      switch(GameCore.cameraType)
      {
        case CameraType.Normal:
          curFov = fov;
          break;
        case CameraType.Far:
          curFov = farFov;
          break;
      }
    }

    /// <summary>
    /// These switch type without calling SaveDataMgr, unlike ToggleCameraType.
    /// </summary>
    public void ZoomInCamera()
    {
      if (enabled == false)
        return;

      if (GameCore.cameraType == CameraType.Far)
      {
        GameCore.CameraType = CameraType.Normal;

        curFov = fov;
      }
    }

    public void ZoomOutCamera()
    {
      if (enabled == false)
        return;

      if (GameCore.cameraType == CameraType.Normal)
      {
        GameCore.CameraType = CameraType.Far;

        curFov = farFov;
      }
    }

    //////////////////////////////////////////////////////////////////////////

    public void OnStartCutScene()
    {
      mainCamera.enabled = false;

      enabled = false;

      audioListener.gameObject.SetActive(false);
    }

    public void OnEndCutScene()
    {
      mainCamera.enabled = true;

      enabled = true;

      audioListener.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears the target without force and attaches a LineCamera between the two points; while it
    /// exists, Lock calls its ChangeTarget.
    /// </summary>
    public void OnEndPlayerDie(Vector3 start, Vector3 end)
    {
      SetTargetMonster(null);

      lineCamera = gameObject.AddComponent<LineCamera>();

      if(lineCamera != null)
      {
        lineCamera.Init(this, start, end);
      }
    }

    /// <summary>
    /// Removes the line camera and points the listener back at the player.
    /// </summary>
    public void OnPlayerRevive()
    {
      if(lineCamera != null)
      {
        Destroy(lineCamera);

        lineCamera = null;
      }

      SetTargetListener(player.CachedTransform);
    }

    //////////////////////////////////////////////////////////////////////////

    public virtual void SetTransform(Vector3 pos, Quaternion rot)
    {
      switch(GameCore.cameraType)
      {
        case CameraType.Normal:

          if(forceTopView == true)
          {
            mainCameraTransform.position = new Vector3(0, pos.y, 0) + player.CachedTransform.position;
            mainCameraTransform.rotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
          }
          else
          {
            mainCameraTransform.position = pos + player.CachedTransform.position;
            mainCameraTransform.rotation = rot;
          }
              
          break;
        case CameraType.Far:
          {
            mainCameraTransform.position = pos + player.CachedTransform.position;
            mainCameraTransform.rotation = rot;
          }
          break;
      }
      
      initOffset = mainCameraTransform.position - player.CachedTransform.position;
      curFocusPoint = player.CachedTransform.position;

      player.SetScreenMovement();
    }

    //////////////////////////////////////////////////////////////////////////

    protected enum ZoomState
    {
      None,
      In,
      Hold,
      Out
    }
  }
}
