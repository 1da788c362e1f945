/*
 * An expedition section that uses the scene's CatacombTaskViewer and the catacomb section
 * background.
 */
using System;
using UnityEngine;

namespace Ire
{
    public class CatacombSection : ExpeditionSection
    {
        protected override ExpeditionTaskViewer GetViewer()
        {
            return UnityEngine.Object.FindObjectOfType<CatacombTaskViewer>();
        }

        public override string GetBackground()
        {
            return "UI/Section/Background_Catacomb";
        }
    }
}
