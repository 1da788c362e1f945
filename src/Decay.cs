/*
 * Dissolves a dead body after a delay and reports when it is done. StartDecay starts the DecayBody
 * coroutine, which waits decayDelay seconds. It then adds or reuses a Dissolve on each enabled
 * mesh or skinned mesh renderer under root, waits until every one reports IsDone, and sends
 * EndDecay to the body object. End stops the coroutine and restores every dissolved renderer, and
 * Init calls End so the object starts from a clean state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 죽은 캐릭터의 시체 처리. decayDelay 뒤에 몸의 렌더러들을 디졸브로 녹이고,
	/// 다 녹으면 주인(MoveController)의 EndDecay 를 불러 끝낸다.
	/// </summary>
	public class Decay : MonoBehaviour
	{
		public float decayDelay = 2f;

		public Shader dissolveShader;
		public Texture dissolvePattern;
		public Color dissolveEmissionColor = Color.white;
		public float dissolveSpeed = 0.5f;
		public float dissolveThickness = 0.1f;

		Transform root;
		List<Dissolve> dissolves = new List<Dissolve>();
		bool isDecaying;

		public void Init(Transform root)
		{
			this.root = root;

			End();
		}

		public void StartDecay()
		{
			// isDecaying stops a second coroutine from starting while one runs; it is cleared when
			// the dissolve finishes or when End is called.
			if (isDecaying)
				return;

			isDecaying = true;
			StartCoroutine(DecayBody());
		}

		IEnumerator DecayBody()
		{
			yield return new WaitForSeconds(decayDelay);

			// Without a root from Init, the component's own transform is treated as the body.
			Transform body = (root != null) ? root : transform;

			Renderer[] renderers = body.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; ++i)
			{
				Renderer rend = renderers[i];
				if (rend.enabled == false)
					continue;

				// Other renderer kinds, such as particle renderers, are skipped.
				if ((rend is MeshRenderer || rend is SkinnedMeshRenderer) == false)
					continue;

				// Reusing an existing Dissolve keeps the original material it saved during an
				// earlier decay.
				Dissolve dissolve = rend.gameObject.GetComponent<Dissolve>();
				if (dissolve == null)
				{
					dissolve = rend.gameObject.AddComponent<Dissolve>();
				}

				dissolve.dissolveShader = dissolveShader;
				dissolve.dissolvePattern = dissolvePattern;
				dissolve.dissolveEmissionColor = dissolveEmissionColor;
				dissolve.dissolveSpeed = dissolveSpeed;
				dissolve.dissolveThickness = dissolveThickness;
				dissolve.DissolveIt();

				dissolves.Add(dissolve);
			}

			// 모두 녹을 때까지
			while (dissolves.Exists(d => d != null && d.IsDone == false))
			{
				yield return null;
			}

			isDecaying = false;

			// DontRequireReceiver means no error is raised if nothing on the body handles
			// EndDecay.
			body.gameObject.SendMessage("EndDecay", SendMessageOptions.DontRequireReceiver);
		}

		// 시체 처리를 멈추고 녹인 렌더러를 되돌립니다.
		public void End()
		{
			StopAllCoroutines();
			isDecaying = false;

			// The list is cleared afterwards, so the next StartDecay collects a fresh set.
			for (int i = 0; i < dissolves.Count; ++i)
			{
				if (dissolves[i] != null)
				{
					dissolves[i].Restore();
				}
			}
			dissolves.Clear();
		}
	}
}
