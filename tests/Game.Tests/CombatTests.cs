using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Ire;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	// Combat: the damage rules of Affect_Damage as MoveController joins them to HP and Status,
	// and the AI's behaviour-tree branches choosing their children.
	[Collection("Engine")]
	public class CombatTests
	{
		// A character with the parts a monster has (HP, Status, an animation), that hits with its own force
		// and guards attacks from in front while told to, as MonsterController does.
		class Fighter : MoveController
		{
			public bool guarding;
			public int guardLevelWhileGuarding = 3;

			public override int TryGuard(Vector3 attack_dir)
			{
				// The fighter guards only while guarding is set and the hit has a direction. The
				// angle must also exceed guardAngle: SetUpFight's hit comes along (0,0,1) against
				// the target's forward (0,0,-1), which is 180°.
				if (guarding && attack_dir != Vector3.zero && Vector3.Angle(attack_dir, cachedTransform.forward) > guardAngle)
					return guardLevelWhileGuarding;
				return 0;
			}

			public override float GetForce()
			{
				return ability.Force;
			}
		}

		// A leaf task that counts its runs and ends with the status it is given.
		class Probe : Action, ITask
		{
			/// <summary>
			/// Runs are counted so a test can see which children the tree actually ran.
			/// </summary>
			public int runs;
			public TaskStatus result = TaskStatus.Success;
			Task parent;

			public override TaskStatus OnUpdate()
			{
				runs++;
				return result;
			}

			/// <summary>
			/// The parent is kept so that a test can check what AddChild set it to.
			/// </summary>
			public Task GetParent() { return parent; }
			public void SetParent(Task parent) { this.parent = parent; }
		}

		Fighter attacker;
		Fighter target;

		public CombatTests()
		{
			// xUnit builds a new instance for each test, so every test starts from a reset engine.
			Engine.Reset();
		}

		static Fighter MakeFighter(string name, Vector3 position, Vector3 forward)
		{
			GameObject go = new GameObject(name);
			// The object is kept inactive while its components are added, so their Awake runs once
			// all are attached.
			go.SetActive(false);
			go.transform.position = position;
			go.transform.forward = forward;
			go.AddComponent<SphereCollider>();
			go.AddComponent<HP>();
			Status status = go.AddComponent<Status>();
			AbnormalType[] types = { AbnormalType.Stun, AbnormalType.Weak, AbnormalType.Poison, AbnormalType.Explosion };
			for (int i = 0; i < types.Length; i++)
				status.abnormalStatus[i] = new Status.AbnormalStatus() { Type = types[i], maxValue = 1000f };
			go.AddComponent<DummyAnimation>();
			Fighter fighter = go.AddComponent<Fighter>();
			go.SetActive(true);
			return fighter;
		}

		void SetUpFight()
		{
			GameObject manager = new GameObject("GameMgr");
			manager.AddComponent<CharacterViewerMgr>().CurProcess = GameMgr.GameProcess.Play;

			// face to face, 1.5 m apart
			attacker = MakeFighter("Attacker", Vector3.zero, Vector3.forward);
			target = MakeFighter("Target", new Vector3(0f, 0f, 1.5f), Vector3.back);
			Engine.Tick();

			attacker.Ability.AttackPower = 100f;
			attacker.Ability.Force = 100;
			attacker.HP.maxHealth = 1000f;
			// Reset comes after maxHealth so health starts full at 1000, which the 950 and 875
			// below rely on.
			attacker.HP.Reset();
			target.Ability.DefensePower = 100f;
			target.HP.maxHealth = 1000f;
			target.HP.Reset();
			target.Status.MaxStability = 50f;
		}

		static SDataAffect Slash()
		{
			SDataAffect data = new SDataAffect();
			data.Name = "Slash";
			data.Type = AffectType.Damage;
			data.DestructionType = DestructionType.Normal;
			// With these rates attack and defense stay at their 100, as the plain hit's 50
			// expects.
			data.AttackRate = 10000;
			data.DefenseRate = 10000;
			data.Force = 10000;
			data.Hitanistep = 2;
			data.NormalAttackLevel = 1;
			data.GuardAttackLevel = 1;
			data.Defensible = true;
			data.NumDot = 1;
			data.EffectName = string.Empty;
			data.EffectDummyName = string.Empty;
			return data;
		}

		Affect_Damage Hit()
		{
			// This is (0,0,1.5) normalized to (0,0,1); GetHitDirection reports it from the
			// target's side as Vector3.back.
			Vector3 attack_dir = (target.CachedTransform.position - attacker.CachedTransform.position).normalized;
			Affect_Damage affect = new Affect_Damage();
			affect.Init(attacker, target, ActionType.Body, Slash(), attack_dir, false);
			target.AddAffect(affect);
			return affect;
		}

		[Fact]
		public void PlainAndCriticalHitsTakeHpAndBreakStability()
		{
			SetUpFight();

			// attack 100 against defense 100: 100 * 100 / (100 + 100)
			Affect_Damage plain = Hit();
			Assert.False(plain.IsCritical() || plain.IsGuarded() || plain.IsEvaded());
			Assert.Equal(50f, plain.GetPhysicalDamage(), 3);
			Assert.Equal(950f, target.HP.health, 3);
			// force 100 over a stability of 50 breaks it at hit step 2, which leaves a fifth
			Assert.Equal(10f, target.Status.stability, 3);
			Assert.Equal(Vector3.back, plain.GetHitDirection());

			attacker.Ability.CriticalRate = 10000;
			Affect_Damage critical = Hit();
			Assert.True(critical.IsCritical());
			Assert.True(critical.IsBigDamage());
			// A critical deals 1.5 times the 50. Health goes from 950 to 875.
			Assert.Equal(75f, critical.GetPhysicalDamage(), 3);
			Assert.Equal(875f, target.HP.health, 3);
		}

		[Fact]
		public void GuardedAndEvadedHitsDoNoDamage()
		{
			SetUpFight();
			attacker.Ability.CriticalRate = 10000;

			// guard level 3 holds against a guard-break level of 1, and is never a critical
			target.guarding = true;
			Affect_Damage guarded = Hit();
			Assert.True(guarded.IsGuarded());
			Assert.False(guarded.IsCritical());
			// A guard level of 3 against a guard-attack level of 1 leaves 2.
			Assert.Equal(2, guarded.GetGuardLevel());
			Assert.Equal(0f, guarded.GetPhysicalDamage());
			Assert.Equal(0f, guarded.GetStabilityDamage());
			Assert.Equal(1000f, target.HP.health);
			// a level-2 guard fills the super combo gauge by 7 of 100
			Assert.Equal(0.07f, target.Status.NormalizeSuperCombo, 3);

			// a guard that is too weak lets half through
			target.guardLevelWhileGuarding = 1;
			Affect_Damage broken = Hit();
			Assert.True(broken.IsGuarded());
			// A guard of 1 against 1 leaves 0, and the hit lands at half: 25 of 50.
			Assert.Equal(0, broken.GetGuardLevel());
			Assert.Equal(25f, broken.GetPhysicalDamage(), 3);

			// while invincible (evading) nothing lands
			target.guarding = false;
			float health = target.HP.health;
			// One second of invincibility covers this hit.
			target.HP.Invincible(1f);
			Affect_Damage evaded = Hit();
			Assert.True(evaded.IsEvaded());
			Assert.Equal(0f, evaded.GetPhysicalDamage());
			Assert.Equal(health, target.HP.health);
		}

		[Fact]
		public void RandomSelectorRunsOneChildAndInterruptRunsThemInOrder()
		{
			GameObject ai = new GameObject("AI");
			BehaviorTree tree = ai.AddComponent<BehaviorTree>();

			BM_Interrupt sequence = new BM_Interrupt();
			BM_RandomSelector selector = new BM_RandomSelector();
			Probe left = new Probe() { result = TaskStatus.Failure };
			Probe right = new Probe() { result = TaskStatus.Failure };
			Probe last = new Probe();
			selector.AddChild(left, 0);
			selector.AddChild(right, 1);
			sequence.AddChild(selector, 0);
			sequence.AddChild(last, 1);

			tree.RootTask = sequence;
			tree.EnableBehavior();
			// One tick runs the whole tree once.
			Engine.Tick();

			// the selector picks one of its children; the sequence goes on to the next child whatever it returned
			Assert.Equal(1, left.runs + right.runs);
			Assert.Equal(1, last.runs);
			Assert.Same(sequence, last.GetParent());
		}
	}
}
