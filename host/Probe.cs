using System.Linq;
using UnityEngine;
namespace Ire.Host
{
	public class Probe : MonoBehaviour
	{
		float next;
		static string Name(int hash)
		{
			var f = typeof(Animator).GetField("s_HashNames", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			var d = (System.Collections.Generic.Dictionary<int, string>)f.GetValue(null);
			string n; return d.TryGetValue(hash, out n) ? n : hash.ToString();
		}
		void Update()
		{
			if (Time.time < next) return;
			next = Time.time + 1f;
			var gm = Util.GetGameManager();
			var ds = (System.Collections.IList)typeof(MecanimEventManager).GetField("dataSources", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
			System.Console.Error.WriteLine("SOURCES " + ds.Count);
			foreach (var qs in FindObjectsOfType<QuestSuccess>()) System.Console.Error.WriteLine(" QS gold=" + qs.gold.Text + " vis=" + qs.gold.IsVisible + " par=" + qs.gold.transform.parent.name + " rank=" + qs.rank.SpriteName);
			foreach (var m in FindObjectsOfType<Mother>()) System.Console.Error.WriteLine(" mother " + m.name + " " + m.CurState);
			foreach (MecanimEventData src in ds) foreach (var en in src.data) System.Console.Error.WriteLine("  entry ctl=" + en.animatorController.GetInstanceID() + " hash=" + en.stateNameHash + " n=" + en.events.Length);
			foreach (var mc in FindObjectsOfType<MoveController>()) System.Console.Error.WriteLine(" med=" + (mc.mecanimEventData != null ? mc.mecanimEventData.gameObject.name + "/" + mc.mecanimEventData.transform.root.name : "null"));
			System.Console.Error.WriteLine("PROBE t=" + Time.time + " proc=" + (gm != null ? gm.CurProcess.ToString() : "-") + " keys=" + (gm != null ? gm.Key_Mothers.Count : -1) + " enemies=" + (gm != null ? gm.Enemies.Count : -1));
			foreach (var mc in FindObjectsOfType<MoveController>())
			{
				var ad = typeof(MoveController).GetField("actionDatas", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
				var ca = mc.GetComponentInChildren<CharacterAnimation>();
				var dd = typeof(CharacterAnimation).GetField("dummyObjects", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				System.Console.Error.WriteLine("   actions=" + (ad != null ? string.Join(",", ((System.Collections.IDictionary)ad.GetValue(mc)).Keys.Cast<string>()) : "?") + " dummies=" + (ca != null ? string.Join(",", ((System.Collections.IDictionary)dd.GetValue(ca)).Keys.Cast<string>()) : "?") + " layer=" + mc.gameObject.layer + " hostile=" + mc.GetHostileLayers());
				var anim = mc.GetComponentInChildren<Animator>();
				var info = anim != null ? anim.GetCurrentAnimatorStateInfo(0) : default(AnimatorStateInfo);
				System.Console.Error.WriteLine("  " + mc.name + " " + mc.GetType().Name + " pos=" + mc.transform.position + " hp=" + (mc.HP != null ? mc.HP.health : -1) + " state=" + Name(info.fullPathHash) + " ctl=" + (anim != null && anim.runtimeAnimatorController != null) + " t=" + info.normalizedTime + " target=" + (mc.TargetController != null ? mc.TargetController.name : "-") + " weapon=" + (mc is PlayerController ? ((PlayerController)mc).Weapon_Type.ToString() : ""));
			}
		}
	}
}
