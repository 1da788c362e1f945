using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 리소스 관리자
	/// 에셋번들: 서버가 알려준 URL에서 받아(캐시) 이름별로 들고 있다가 Unload할 때 놓는다.
	/// Resources: 경로별로 한번 읽은 것을 들고 있다.
	/// </summary>
	public static class ResourcesMgr
	{
		// 번들 버전 (GameCore.bundleversion 에서 '.'을 뺀 숫자)
		public static string version = "0";

		// 번들을 받을 주소 (Req_CheckVersion 응답의 file_url)
		public static string URL = string.Empty;

		// 로드된 에셋번들
		private static Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

		// 로드된 리소스
		private static Dictionary<string, Object> resources = new Dictionary<string, Object>();

		/// <summary>
		/// 번들 받기 전 준비: 이전에 들고 있던 번들을 놓는다
		/// </summary>
		public static IEnumerator Initialize()
		{
			foreach (var bundle in bundles.Values)
			{
				if (bundle != null)
					bundle.Unload(false);
			}
			bundles.Clear();

			yield return null;
		}

		/// <summary>
		/// 에셋번들 로드 (캐시에 있으면 캐시에서, 없으면 URL에서 받는다)
		/// </summary>
		public static IEnumerator LoadAssetBundle(string name)
		{
			if (bundles.ContainsKey(name))
				yield break;

			string url = URL;
			if (string.IsNullOrEmpty(url) == false && url.EndsWith("/") == false)
				url = Util.AppendString(url, '/');

			WWW www = WWW.LoadFromCacheOrDownload(Util.AppendString(url, name), BundleVersion);
			yield return www;

			if (string.IsNullOrEmpty(www.error) && www.assetBundle != null)
			{
				bundles[name] = www.assetBundle;
			}
			else
			{
				Debug.LogError(Util.AppendString("ResourcesMgr: failed to load asset bundle ", name, " ", www.error));
			}
		}

		/// <summary>
		/// 로드된 번들의 에셋
		/// </summary>
		public static Object GetAssetBundle(string bundle_name, string asset_name)
		{
			AssetBundle bundle = null;
			if (bundles.TryGetValue(bundle_name, out bundle) == false || bundle == null)
				return null;

			return bundle.LoadAsset(asset_name);
		}

		/// <summary>
		/// 번들을 놓는다 (꺼낸 에셋은 그대로 쓸 수 있다)
		/// </summary>
		public static void UnloadAssetBundle(string bundle_name)
		{
			AssetBundle bundle = null;
			if (bundles.TryGetValue(bundle_name, out bundle))
			{
				if (bundle != null)
					bundle.Unload(false);
				bundles.Remove(bundle_name);
			}
		}

		/// <summary>
		/// Resources 에서 로드 (한번 읽은 것은 다시 읽지 않는다)
		/// </summary>
		public static Object LoadResource(string path)
		{
			Object resource = null;
			if (resources.TryGetValue(path, out resource) && resource != null)
				return resource;

			resource = Resources.Load(path);
			if (resource != null)
				resources[path] = resource;
			else
				Debug.LogWarning(Util.AppendString("ResourcesMgr: not found resource ", path));
			return resource;
		}

		/// <summary>
		/// 리소스를 놓는다
		/// </summary>
		public static void UnLoadResource(string path)
		{
			Object resource = null;
			if (resources.TryGetValue(path, out resource))
			{
				resources.Remove(path);

				// 프리팹(GameObject)은 개별로 내릴 수 없다
				if (resource != null && (resource is GameObject) == false && (resource is Component) == false)
					Resources.UnloadAsset(resource);
			}
		}

		/// <summary>
		/// 모든 리소스를 놓는다
		/// </summary>
		public static void UnLoadAll()
		{
			resources.Clear();
			Resources.UnloadUnusedAssets();
		}

		private static int BundleVersion
		{
			get
			{
				int value = 0;
				int.TryParse(version, out value);
				return value;
			}
		}
	}
}
