using System;
using UnityEngine;

namespace Ire.Host
{
	/// <summary>
	/// What the camp scene wires for the expedition buildings: the upgrade confirm's gold and gem buttons, its time
	/// shield button, the four shields of the shield confirm, and the temple's ad button, as the scene's bindings do.
	/// </summary>
	public static class ExpeditionScene
	{
		public static void Build(CampMgr camp)
		{
			foreach (ExpeditionSection section in UnityEngine.Object.FindObjectsOfType<ExpeditionSection>())
			{
				ExpeditionConfirm confirm = section.expedition;
				Wire(confirm.gold_binding, confirm.gold, confirm, "UpgradeExpeditionByGold");
				Wire(confirm.gem_binding, confirm.gem, confirm, "UpgradeExpeditionByGem");
				Bind(confirm.shield, confirm, "SelectShield");

				ExpeditionShieldConfirm shields = section.shieldConfirm;
				for (int i = 1; i <= 4; i++)
					Bind(Child<dfButton>(shields.panel.gameObject, "Shield" + i), shields, "Shield" + i);
			}
			Bind(camp.templeTask.templeAd, camp.templeTask, "ViewAds");
		}

		// A binding of the scene: the control's Click calls the target's method.
		static void Wire(dfEventBinding binding, dfControl source, Component target, string method)
		{
			binding.DataSource = new dfComponentMemberInfo { Component = source, MemberName = "Click" };
			binding.DataTarget = new dfComponentMemberInfo { Component = target, MemberName = method };
			binding.Bind();
		}

		static void Bind(dfControl source, Component target, string method)
		{
			Wire(source.gameObject.AddComponent<dfEventBinding>(), source, target, method);
		}

		static T Child<T>(GameObject parent, string name) where T : Component
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child.AddComponent<T>();
		}
	}
}
