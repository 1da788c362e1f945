/*
 * Expedition section that uses the scene's GateOfEcoTaskViewer and returns an empty background
 * path.
 */
using UnityEngine;

namespace Ire
{
    public class GateOfEcoSection : ExpeditionSection
    {
        protected override ExpeditionTaskViewer GetViewer()
        {
            return Object.FindObjectOfType<GateOfEcoTaskViewer>();
        }

        public override string GetBackground()
        {
            return string.Empty;
        }
    }
}
