using UnityEngine;
using static Ire.Host.Prefabs;

namespace Ire.Host
{
	/// <summary>
	/// What the settings section's device link (DeviceLink) holds in the scene: three step panels, each with the
	/// sub panels DeviceLink.ChangeVisible shows by name and the tweens it plays, and the buttons bound to its steps.
	/// </summary>
	static class DeviceLinkPanels
	{
		public static void Build(DeviceLink link)
		{
			if (link == null || link.step1 == null || link.step1.transform.Find("Open") != null)
				return;

			Step(link.step1);
			dfPanel open = Panel(link.step1, "Open");
			Panel(link.step1, "Close");
			Button(open, "Import", link, "Import");
			Button(open, "Export", link, "Export");

			Step(link.step2);
			Panel(link.step2, "Close");
			dfPanel import = Panel(link.step2, "Import");
			dfPanel export = Panel(link.step2, "Export");
			link.code_input.transform.SetParent(import.transform, false);
			Button(import, "Link", link, "Link");
			Button(import, "Back", link, "BackOne");
			Button(export, "LinkSame", link, "LinkSameDevice");
			Button(export, "LinkDiff", link, "LinkDifferentDevice");
			Button(export, "Back", link, "BackOne");

			Step(link.step3);
			Panel(link.step3, "Close");
			dfPanel same = Panel(link.step3, "LinkSame");
			dfPanel diff = Panel(link.step3, "LinkDiff");
			Child<dfLabel>(same, "Contents");
			Child<dfLabel>(same, "Tooltip");
			Button(same, "Back", link, "BackTwo");
			link.code_output.transform.SetParent(diff.transform, false);
			Button(diff, "Back", link, "BackTwo");
		}

		// A step panel grows, shrinks and slides by its tweens.
		static void Step(dfPanel step)
		{
			step.gameObject.AddComponent<dfTweenVector2>();
			step.gameObject.AddComponent<dfTweenVector3>();
		}

		static dfPanel Panel(dfPanel step, string name)
		{
			return Child<dfPanel>(step, name);
		}

		// A button whose Click calls the device link's method, as the scene's event binding does.
		static void Button(dfPanel panel, string name, DeviceLink link, string method)
		{
			dfButton button = Child<dfButton>(panel, name);
			dfEventBinding binding = button.gameObject.AddComponent<dfEventBinding>();
			binding.DataSource = new dfComponentMemberInfo { Component = button, MemberName = "Click" };
			binding.DataTarget = new dfComponentMemberInfo { Component = link, MemberName = method };
			binding.Bind();
		}
	}
}
