/*
 * Refinery version of the expedition section: it finds the scene's RefineryTaskViewer as its
 * viewer and supplies the refinery background resource path.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 정제소 섹션
	/// </summary>
	public class RefinerySection : ExpeditionSection
	{
		protected override ExpeditionTaskViewer GetViewer()
		{
			return UnityEngine.Object.FindObjectOfType<RefineryTaskViewer>();
		}

		public override string GetBackground()
		{
			return "UI/Section/Background_Refinery";
		}
	}
}
