/*
 * Turns a destructible object into physics debris when its health runs out. Reset builds a hull
 * from the object's shared mesh and caps health at one. On death, BreakAll cuts that hull with
 * three random planes through the mesh centre, and CreateNewHulls splits every piece by each plane
 * in turn. CreateNewGameObjects then gives each piece its own child object with a mesh, collider
 * and rigidbody whose mass is a volume share of mass. The original renderer and collider are
 * hidden, and decay starts after holdTime. Reset must run before a break, since Split does nothing
 * while hull is null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ShatterToolkit;

namespace Ire {

    [RequireComponent(typeof(TargetUvMapper))]
    [RequireComponent(typeof(Decay))]
    [RequireComponent(typeof(DummyAnimation))]
    [RequireComponent(typeof(HP))]
    public class BreakableController : MoveController {
        /// <summary>
        /// Whole-object hull built in Reset from the shared mesh; it is the starting piece that the
        /// cut planes subdivide.
        /// </summary>
        protected IHull hull;

        protected UvMapper uvMapper;
        protected ColorMapper colorMapper;

        protected NavMeshObstacle nav_obstacle;

        /// <summary>
        /// Debris objects kept between breaks and reused by index in CreateNewGameObjects, so a
        /// later break only creates objects for slots that are still null.
        /// </summary>
        protected GameObject[] newGameObjects;

        /// <summary>
        /// Total mass shared among the debris by volume; force is the largest horizontal impulse
        /// given to each piece.
        /// </summary>
        public float mass = 100f;
        public float force = 100f;

        /// <summary>
        /// Seconds between OnDie and the StartDecay call.
        /// </summary>
        public float holdTime = 3f;

        /// <summary>
        /// Offset from the transform position to the mesh centre, used as the point that every cut
        /// plane passes through.
        /// </summary>
        protected Vector3 meshOffset = Vector3.zero;

        protected override void Init() {
            base.Init();

            if (cachedCollider != null)
                cachedCollider.enabled = true;
            uvMapper = GetComponent<UvMapper>();
            colorMapper = GetComponent<ColorMapper>();
            nav_obstacle = GetComponent<NavMeshObstacle>();
            // Carving is on while the object is intact so navigation routes around it; BreakAll
            // turns it off.
            if (nav_obstacle != null)
                nav_obstacle.carving = true;
        }

        public override void Reset() {
            if (blastEffectPrefab != null)
                Pools.AddToParticlePool(this, blastEffectPrefab.gameObject);

            if (characterAnimation != null)
                characterAnimation.Reset();

            if (hp != null) {
                hp.maxHealth = 1;
                hp.Reset();
                hp.SetBlinkMaterial(gm.hpBlinkIntensity);
            }

            // The hull and centre offset are rebuilt from the shared mesh on every Reset; the
            // bounds centre is rotated -90 degrees about X before use.
            Mesh m = GetComponent<MeshFilter>().sharedMesh;
            hull = new FastHull(m);
            meshOffset = Quaternion.Euler(-90f, 0f, 0f) * m.bounds.center;
        }

        public override void OnDamage(Affect_Damage affect) {
            if (hp != null)
                hp.OnDamage(affect);
            if (!hp.IsAlive)
                return;
        }

        public override void OnDie(Affect_Damage affect) {
            if (blastEffectPrefab != null)
                CreateParticle(blastEffectPrefab, "Center");
            BreakAll();
            if (gm.Recorder != null)
                gm.Recorder.OnObjectBreak();
            // StartDecay is invoked by name, so renaming that method silently removes the delayed
            // call.
            Invoke("StartDecay", holdTime);
        }

        private void BreakAll() {
            if (nav_obstacle != null){
                nav_obstacle.carving = false;
                nav_obstacle.enabled = false;
            }
            // The parent body is made kinematic so it holds still while the debris under it moves
            // on its own rigidbodies.
            if (GetComponent<Rigidbody> () != null)
                GetComponent<Rigidbody>().isKinematic = true;
            // Three planes with random normals all pass through the mesh centre, so the object
            // splits into at most eight pieces.
            Plane[] planes = new Plane[3];
            Vector3 center = cachedTransform.position + meshOffset;
            for (int p = 0; p < planes.Length; p++) {
                ref Plane plane = ref planes[p];
                plane = new Plane(Random.onUnitSphere, center);
            }
            Split(planes);
            if (decay != null)
                decay.Init(cachedTransform);

        }

        private void Split(Plane[] planes) {
            if (planes == null || planes.Length == 0)
                return;
            if (hull == null || hull.IsEmpty)
                return;

            Vector3[] points;
            Vector3[] normals;
            ConvertPlanesToLocalspace(planes, out points, out normals);


            List<IHull> newHulls;
            CreateNewHulls(uvMapper, colorMapper, points, normals, out newHulls);


            CreateNewGameObjects(newHulls);
        }


        /// <summary>
        /// Unity planes satisfy dot(n, x) + distance = 0, so normal * -distance is a point on the
        /// plane; that point and the normal are moved into this transform's local space, where the
        /// hull's vertices live.
        /// </summary>
        private void ConvertPlanesToLocalspace(Plane[] planes, out Vector3[] points, out Vector3[] normals) {
            points = new Vector3[planes.Length];
            normals = new Vector3[planes.Length];

            for (int p = 0; p < planes.Length; p++) {
                Plane plane = planes[p];
                Vector3 point = cachedTransform.InverseTransformPoint(plane.normal * (-plane.distance));

                Vector3 normal = cachedTransform.InverseTransformDirection(plane.normal);
                // The local normal is scaled component-wise by localScale and then renormalised to
                // unit length; under uniform scale this only renormalises.
                normal.Scale(cachedTransform.localScale);
                normal.Normalize();

                points[p] = point;
                normals[p] = normal;
            }
        }

        /// <summary>
        /// Breadth-first split: for each plane, exactly the hulls present before that plane are
        /// taken from the front of the list, split, removed, and their non-empty halves appended at
        /// the back. With three planes the count goes 1, at most 2, at most 4, at most 8; a plane
        /// that misses a piece yields an empty half, which is dropped.
        /// </summary>
        private void CreateNewHulls(UvMapper uvMapper, ColorMapper colorMapper, Vector3[] points, Vector3[] normals, out List<IHull> newHulls) {
            newHulls = new List<IHull>();

            // prime wrapper
            newHulls.Add(this.hull);

            // split n times
            for (int s = 0; s < points.Length; s++) {
                // Counted before the loop so that halves appended during this pass are not split
                // again by the same plane.
                int hullsCount = newHulls.Count;
                for (int h = 0; h < hullsCount; h++) {
                    IHull hull = newHulls[0];

                    IHull leftHull;
                    IHull rightHull;
                    hull.Split(points[s], normals[s], true,
                               uvMapper, colorMapper,
                               out leftHull, out rightHull);
                    newHulls.Remove(hull);

                    if (!leftHull.IsEmpty)
                        newHulls.Add(leftHull);
                    if (!rightHull.IsEmpty)
                        newHulls.Add(rightHull);
                }
            }
        }

        private void CreateNewGameObjects(IList<IHull> newHulls) {
            int size = newHulls.Count;
            // create all of the meshes and determine their volumes
            Mesh[] meshes = new Mesh[size];
            float[] volumes = new float[size];
            float totalVolume = 0.0f;
            for (int h = 0; h < size; h++) {
                IHull hull = newHulls[h];

                Mesh mesh = hull.GetMesh();
                Vector3 meshSize = mesh.bounds.size;

                //NOTE: This is an approximation of the true volume, but should be more than adequate for determining mass
                float volume = (meshSize.x * meshSize.y * meshSize.z);

                meshes[h] = mesh;
                volumes[h] = volume;

                totalVolume += volume;
            }

            // Create the GameObjects necessary to render the meshes properly
            if (newGameObjects != null) {
                // The array grows to fit a larger split while keeping old objects; of the old
                // ones, the first size are re-enabled and the rest disabled.
                int lastSize = newGameObjects.Length;
                if (size > lastSize) {
                    GameObject[] nextAccums = new GameObject[size];
                    newGameObjects.CopyTo(nextAccums, 0);
                    newGameObjects = nextAccums;
                }

                for (int g = 0; g < lastSize; ++g) {
                    GameObject obj = newGameObjects[g];
                    if (size > g) {
                        obj.SetActive(true);
                    } else {
                        obj.SetActive(false);
                    }
                }

                lastSize = size;
            } else {
                newGameObjects = new GameObject[size];
            }
            // apply the meshes to the gameobjects
            for (int m = 0; m < size; m++) {
                Mesh mesh = meshes[m];
                float volume = volumes[m];

                // Empty meshes are skipped, leaving that slot's object as it was.
                if (mesh.vertexCount <= 0)
                    continue;

                GameObject obj = newGameObjects[m];

                if (obj == null) {
                    // create object
                    obj = new GameObject("NewGameObject", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(Rigidbody));

                    // New debris is put on the layer named debris.
                    obj.layer = LayerMask.NameToLayer("debris");
                    newGameObjects[m] = obj;
                }

                // mesh filter
                MeshFilter meshFilter = obj.GetComponent<MeshFilter>();
                if (meshFilter != null) {
                    meshFilter.sharedMesh = mesh;
                }

                // mesh renderer
                MeshRenderer meshRenderer = obj.GetComponent<MeshRenderer>();
                if (meshRenderer != null) {
                    meshRenderer.sharedMaterial = GetComponent<Renderer>().sharedMaterial;
                    meshRenderer.useLightProbes = true;
                }

                // mesh collider
                MeshCollider meshCollider = obj.GetComponent<MeshCollider>();
                if (meshCollider != null) {
                    // The mesh is assigned while non-convex and the collider is then made convex,
                    // which Unity requires for a mesh collider on a non-kinematic rigidbody.
                    meshCollider.convex = false;
                    meshCollider.sharedMesh = mesh;
                    meshCollider.convex = true;
                }

                // rigidbody
                Rigidbody rb = obj.GetComponent<Rigidbody>();
                if (rb != null) {
                    rb.velocity = Vector3.zero;
                    // Example: mass 100 with piece volumes 2 and 6 (total 8) gives masses 25 and
                    // 75.
                    rb.mass = (mass * (volume / totalVolume));
                    if (!rb.isKinematic) {
                        // The impulse has a random direction with its vertical part removed, so
                        // pieces are pushed sideways by at most force.
                        Vector3 extraForce = Random.onUnitSphere * force;
                        extraForce.y = 0;
                        rb.AddForce(extraForce, ForceMode.Impulse);
                    }
                }

                // reset local transform
                Transform objTransform = obj.transform;
                Transform parentTransform = cachedTransform;
                // Parenting with an identity local transform lines the piece up with the original,
                // since its mesh is in the original's local space.
                objTransform.parent = parentTransform;
                objTransform.localPosition = Vector3.zero;
                objTransform.localRotation = Quaternion.identity;
                objTransform.localScale = Vector3.one;
            }

            // disable rendering on the parent
            if (GetComponent<Renderer>() != null)
                GetComponent<Renderer>().enabled = false;

            if (cachedCollider != null)
                cachedCollider.enabled = false;
        }

        /// <summary>
        /// Destroying the object also destroys the debris parented to it.
        /// </summary>
        protected override void OnEnd() {
            Destroy(gameObject);
        }
    }
}
