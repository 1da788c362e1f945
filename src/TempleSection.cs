/*
 * Expedition section that uses the scene's TempleTaskViewer and the temple background resource.
 */
using UnityEngine;

namespace Ire
{
    public class TempleSection : ExpeditionSection {
        protected override ExpeditionTaskViewer GetViewer()
        {
            return FindObjectOfType<TempleTaskViewer>();
        }

        public override string GetBackground()
        {
            return "UI/Section/Background_Temple";
        }
    }
}
