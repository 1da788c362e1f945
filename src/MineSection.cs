/*
 * Expedition section that uses the scene's MineTaskViewer and shows the mine background.
 */
using UnityEngine;

namespace Ire
{
    public class MineSection : ExpeditionSection
    {
        protected override ExpeditionTaskViewer GetViewer()
        {
            return Object.FindObjectOfType<MineTaskViewer>();
        }

        public override string GetBackground()
        {
            return "UI/Section/Background_Mine";
        }
    }
}
