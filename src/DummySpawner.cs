/*
 * Shows the local player's character in menus. Awake calls Init, Spawn builds a Dummy prefab for
 * the current weapon and dresses it with the equipment ids, and Despawn destroys it so the next
 * Spawn rebuilds it. Spawn also sets the model's shadow and light to match the settings, and
 * PlayCreateAni plays the creation animation on the built model.
 */
using System;
using BMNet;
using UnityEngine;

namespace Ire
{
    /// <summary>
    /// Dummy를 상속받아 생성 시킨다.
    /// PlayerBaseSpawner를 상속받으면서 어떠한 이벤트가 일어날 수 있음을 암시하고 있지만
    /// 그렇지 않으며 단순 유저 정보창 및 제작창, 강화창에서 LocalPlayer의 캐릭터 정보를 읽어와
    /// 보여주는 역할을 한다.
    /// </summary>
    public class DummySpawner : PlayerBaseSpawner
    {
        /// <summary>
        /// When false, Spawn passes only five armour ids and leaves the cape out.
        /// </summary>
        public bool         visible_cape = true;
        
        Animator            anim;

        public bool         IsSpawned
        {
            get { return spawned != null; }
        }

#region MonoBehaviour Functions
        protected override void Awake()
        {
            base.Awake();

            Init();
        }

        #endregion

        public override GameObject  Spawn()
        {
            // Returns the existing model until Despawn clears it.
            if (spawned != null)
                return spawned;

            var weaponItem          = SystemDataMgr.Instance.ItemMgr.Find(weapon);

            GameObject temp         = ResourcesMgr.LoadResource("Player/" + weaponItem.Type + "/Dummy") as GameObject;
            // Instantiated straight at the cached position and rotation, and not parented here.
            GameObject doll         = Instantiate(temp, cachedPosition, cachedRotation) as GameObject;

            if (doll != null)
			{
                if( visible_cape )
                {
                    spawned             = character.Combine(true, false, doll, weapon, new int[] { upper, lower, head, gloves, boots, cape });
                }
                else
                {
                    spawned             = character.Combine(true, false, doll, weapon, new int[] { upper, lower, head, gloves, boots });
                }

				spawned.SetActive(true);

                anim                = spawned.GetComponentInChildren<Animator>();
                // Rebind refreshes the Animator's bindings for the combined model.
                anim.Rebind();

				var temp_controller = spawned.GetComponent<DummyController>();
                MecanimEventManager.SetEventDataSource(temp_controller.mecanimEventData);

                temp_controller.CharacterAnimation.Reset();
                temp_controller.SetWeapon(weaponItem);

                temp_controller.LoadAdditionalData();

                Transform shadow    = Util.FindRecursively(spawned.transform, "Shadow");
                if (shadow != null)
                {
                    // With real shadows in use and supported, the child named Shadow is hidden and
                    // set at height 0.15; otherwise it is shown.
                    if (GameCore.UseShadow && SystemInfo.supportsShadows)
                    {
                        shadow.gameObject.SetActive(false);
                        shadow.localPosition = new Vector3(0.0f, 0.15f, 0.0f);
                    }
                    else
                    {
                        shadow.gameObject.SetActive(true);
                    }
                }


                Light pointLight    = spawned.GetComponentInChildren<Light>();
                // With lighting on, a Light on this spawner is copied to the model's point light
                // and then disabled, so only the model's light stays on; with lighting off, the
                // model's light is disabled instead.
                if (GameCore.UseLight)
                {
                    Light temp2         = GetComponent<Light>();
                    if( temp2 != null )
                    {
                       pointLight.color       = temp2.color;
                        pointLight.intensity   = temp2.intensity;
                        pointLight.range       = temp2.range;

                        pointLight.renderMode  = temp2.renderMode;
                        pointLight.cullingMask = temp2.cullingMask;

                        temp2.enabled = false;
                    }

                    
                }
                else
                {
                    pointLight.enabled  = false;
                }
			}

			temp = null;

			return spawned;
        }

        public override void    Despawn()
        {
            if (spawned != null)
            {
                Destroy(spawned);
                spawned                 = null;
                anim                    = null;
                // Clearing spawned lets the next Spawn build a new model.
                character.Despawn();
            }
        }

        public void             PlayCreateAni()
        {
            if (anim != null)
            {
                // Plays the Create state of the base layer on layer 0; does nothing before Spawn
                // or after Despawn, when anim is null.
                var hash                = Animator.StringToHash("Base Layer.Create");
                anim.Play(hash, 0);
            }
        }
    } // DummySpawner
} // namespace Ire
