/*
 * Burns a renderer away with a dissolve material. DissolveIt saves the shared material once,
 * builds a copy with the dissolve shader and parameters, and starts the slice at 0. Update raises
 * _SliceAmount by dissolveSpeed per second until it reaches 1, then disables the renderer, and
 * IsDone becomes true. Restore puts the original material back and re-enables the renderer.
 */
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 렌더러를 디졸브 셰이더로 바꾸고 dissolveSpeed 로 녹여 없앤다. 다 녹으면 렌더러를 끈다.
	/// </summary>
	public class Dissolve : MonoBehaviour
	{
		public Shader dissolveShader;
		public Texture dissolvePattern;
		public Color dissolveEmissionColor = Color.white;
		public float dissolveSpeed = 1f;
		public float dissolveThickness = 0.1f;

		Renderer cachedRenderer;
		Material originalMaterial;
		Material dissolveMaterial;

		float amount;
		bool isDissolving;

		public bool IsDone
		{
			get { return isDissolving == false && amount >= 1f; }
		}

		public void DissolveIt()
		{
			cachedRenderer = GetComponent<Renderer>();
			if (cachedRenderer == null)
				return;

			// Only the first call saves the original material; later calls keep it, because by
			// then sharedMaterial would already be the dissolve material.
			if (dissolveMaterial == null)
			{
				originalMaterial = cachedRenderer.sharedMaterial;
			}

			if (dissolveMaterial == null && originalMaterial != null)
			{
				// Copying the original keeps its textures and properties before the shader is
				// swapped.
				dissolveMaterial = new Material(originalMaterial);
				if (dissolveShader != null)
				{
					dissolveMaterial.shader = dissolveShader;
				}

				dissolveMaterial.SetTexture("_DissolveTex", dissolvePattern);
				dissolveMaterial.SetColor("_EmissionColor", dissolveEmissionColor);
				dissolveMaterial.SetFloat("_EmissionThickness", dissolveThickness);
			}

			// Example: at dissolveSpeed 0.5 the slice goes from 0 to 1 in two seconds.
			amount = 0f;
			if (dissolveMaterial != null)
			{
				dissolveMaterial.SetFloat("_SliceAmount", amount);
				cachedRenderer.material = dissolveMaterial;
			}
			// The renderer is re-enabled in case an earlier dissolve switched it off.
			cachedRenderer.enabled = true;

			isDissolving = true;
		}

		void Update()
		{
			if (isDissolving == false)
				return;

			amount = Mathf.Clamp01(amount + dissolveSpeed * Time.deltaTime);
			if (dissolveMaterial != null)
			{
				dissolveMaterial.SetFloat("_SliceAmount", amount);
			}

			if (amount >= 1f)
			{
				isDissolving = false;
				// isDissolving is false and amount is 1 at this point, which is exactly what
				// IsDone checks.
				cachedRenderer.enabled = false;
			}
		}

		// 원래 재질로 되돌립니다. (다시 스폰될 때)
		public void Restore()
		{
			isDissolving = false;
			// Setting amount to 0 makes IsDone false again after a restore.
			amount = 0f;

			if (cachedRenderer != null)
			{
				if (originalMaterial != null)
				{
					cachedRenderer.material = originalMaterial;
				}
				cachedRenderer.enabled = true;
			}
		}
	}
}
