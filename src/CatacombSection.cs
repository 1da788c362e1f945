using System;
using UnityEngine;

namespace Ire
{
    public class CatacombSection : ExpeditionSection
    {
        protected override ExpeditionTaskViewer GetViewer()
        {
            var viewer = UnityEngine.Object.FindObjectOfType<CatacombTaskViewer>();
            return viewer;
        }

        public override string GetBackground()
        {
            return "UI/Section/Background_Catacomb";
        }
    }
}
