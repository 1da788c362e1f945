/*
 * Maps affect names to ObjectType numbers and builds affect objects by number. Each object is
 * drawn from that type's shared ObjectPool and stamped with its number through SetObjectType.
 * GetType turns a name into an int, Create uses that int as an index into the creator list filled
 * by the constructor, and Destroy empties every pool the creators draw from. The list order must
 * match the enum, so a new type needs an enum member, an Add in the same position, a switch case
 * and a Clear line.
 */
using System.Collections.Generic;


namespace Ire
{
    public class ObjectFactory : SingletonObject<ObjectFactory>
    {
        /// <summary>
        /// Values run from 0 (None) to 14 (Affect_Parry) in declaration order; MAX equals 15, the
        /// number of creators registered in InitCreator.
        /// </summary>
        public enum ObjectType
        {
            None = 0, // none
            Affect_Damage,
            Affect_Invincible, 
            Affect_PowerUp,
            Affect_DefenseUp,
            Affect_SuddenDeath,
            Affect_Stun, 
            Affect_Weak,
            Affect_Poison, 
            Affect_Explosion, 
            Affect_Fall,
            Affect_Groggy, 
            Affect_HPRecover, 
            Affect_KillMySelf,
            Affect_Parry,
			MAX,
        }

        /// <summary>
        /// Parameterless creator signature; every creator returns its object typed as object, so
        /// callers of Create receive it as object.
        /// </summary>
        private delegate object CreateObject();

        /// <summary>
        /// Creators indexed by ObjectType value: entry i builds the type whose enum value is i.
        /// </summary>
        List<CreateObject> m_listCreator;

        public ObjectFactory()
        {
            InitCreator();
        }

        void InitCreator()
        {
            // The Adds run in enum order because Create indexes by value; index 6 (Affect_Stun)
            // reaches CreateAffectStun only because it is the seventh Add, so reordering two lines
            // would hand out the wrong affect type without any error.
            m_listCreator = new List<CreateObject>();
            m_listCreator.Add(new CreateObject(this.CreateNone));
            m_listCreator.Add(new CreateObject(this.CreateAffectDamage));
            m_listCreator.Add(new CreateObject(this.CreateAffectInvincible));
            m_listCreator.Add(new CreateObject(this.CreateAffectPowerUp));
            m_listCreator.Add(new CreateObject(this.CreateAffectDefenseUp));
            m_listCreator.Add(new CreateObject(this.CreateAffectSuddenDeath));
            m_listCreator.Add(new CreateObject(this.CreateAffectStun));
            m_listCreator.Add(new CreateObject(this.CreateAffectWeak));
            m_listCreator.Add(new CreateObject(this.CreateAffectPoison));
            m_listCreator.Add(new CreateObject(this.CreateAffectExplosion));
            m_listCreator.Add(new CreateObject(this.CreateAffectFall));
            m_listCreator.Add(new CreateObject(this.CreateAffectGroggy));
            m_listCreator.Add(new CreateObject(this.CreateAffectHPRecover));
            m_listCreator.Add(new CreateObject(this.CreateAffectKillMySelf));
            m_listCreator.Add(new CreateObject(this.CreateAffectParry));

        }

        /// <summary>
        /// Returns the enum value for an exact, case-sensitive name match; any other string,
        /// including an empty one, yields 0 (None). Example: "Affect_Stun" gives 6, "affect_stun"
        /// gives 0. A null name also ends at 0, since a switch on a null string matches no case
        /// here.
        /// </summary>
        public int GetType(string name) 
        {
            switch(name) 
            {
                case "Affect_Damage":
                    return (int)ObjectType.Affect_Damage;
                case "Affect_Invincible":
                    return (int)ObjectType.Affect_Invincible;
                case "Affect_PowerUp":
                    return (int)ObjectType.Affect_PowerUp;
                case "Affect_DefenseUp":
                    return (int)ObjectType.Affect_DefenseUp;
                case "Affect_SuddenDeath":
                    return (int)ObjectType.Affect_SuddenDeath;
                case "Affect_Stun":
                    return (int)ObjectType.Affect_Stun;
                case "Affect_Weak":
                    return (int)ObjectType.Affect_Weak;
                case "Affect_Poison":
                    return (int)ObjectType.Affect_Poison;
                case "Affect_Explosion":
                    return (int)ObjectType.Affect_Explosion;
                case "Affect_Fall":
                    return (int)ObjectType.Affect_Fall;
                case "Affect_Groggy":
                    return (int)ObjectType.Affect_Groggy;
                case "Affect_HPRecover":
                    return (int)ObjectType.Affect_HPRecover;
                case "Affect_KillMySelf":
                    return (int)ObjectType.Affect_KillMySelf;
                case "Affect_Parry":
                    return (int)ObjectType.Affect_Parry;
            }

            return (int)ObjectType.None;
        }

        /// <summary>
        /// Invokes the creator at index type. Valid values are 0 to 14; a negative value, or 15
        /// (MAX) and above, makes the List indexer throw ArgumentOutOfRangeException. Type 0 yields
        /// a plain object from ObjectPool&lt;object&gt;, which is where an unknown name from
        /// GetType leads.
        /// </summary>
        public object Create(int type)
        {
            return m_listCreator[type]();
        }

		/// <summary>
		/// Creator for None: a bare object from the object pool, with no type number set on it.
		/// </summary>
		object CreateNone()
        {
            return ObjectPool<object>.Instance.Get();
        }

        /// <summary>
        /// Each affect creator follows this pattern: reuse or allocate through the type's pool,
        /// then record its enum value with SetObjectType, which is set again on every reuse.
        /// </summary>
        object CreateAffectDamage()
        {
            Affect_Damage affect = ObjectPool<Affect_Damage>.Instance.Get();
            affect.SetObjectType((int)ObjectType.Affect_Damage);
			
			return affect;
        }
		
		object CreateAffectInvincible()
        {
            Affect_Invincible affect = ObjectPool<Affect_Invincible>.Instance.Get();
            affect.SetObjectType((int)ObjectType.Affect_Invincible);
			
			return affect;
        }
		
		object CreateAffectPowerUp()
        {
            Affect_PowerUp affect = ObjectPool<Affect_PowerUp>.Instance.Get();
            affect.SetObjectType((int)ObjectType.Affect_PowerUp);
			
			return affect;
        }
		
		object CreateAffectDefenseUp()
        {
            Affect_DefenseUp affect = ObjectPool<Affect_DefenseUp>.Instance.Get();
            affect.SetObjectType((int)ObjectType.Affect_DefenseUp);
			
			return affect;
        }
		
		object CreateAffectSuddenDeath()
        {
            Affect_SuddenDeath affect = ObjectPool<Affect_SuddenDeath>.Instance.Get();
            affect.SetObjectType((int)ObjectType.Affect_SuddenDeath);
			
			return affect;
        }

        object CreateAffectStun()
        {
            Affect_Stun affect = ObjectPool<Affect_Stun>.Instance.Get();
            affect.SetObjectType((int)ObjectType.Affect_Stun);
			
			return affect;
        }

        object CreateAffectWeak()
        {
            Affect_Weak affect = ObjectPool<Affect_Weak>.Instance.Get();
            affect.SetObjectType((int)ObjectType.Affect_Weak);
            
            return affect;
        }

        object CreateAffectPoison()
        {
            Affect_Poison affect = ObjectPool<Affect_Poison>.Instance.Get();
            affect.SetObjectType((int)ObjectType.Affect_Poison);
            
            return affect;
        }

        object CreateAffectExplosion()
        {
            Affect_Explosion affect = ObjectPool<Affect_Explosion>.Instance.Get();
            affect.SetObjectType((int)ObjectType.Affect_Explosion);
            
            return affect;
        }

        object CreateAffectFall()
        {
            Affect_Fall affect = ObjectPool<Affect_Fall>.Instance.Get();
            affect.SetObjectType((int)ObjectType.Affect_Fall);
            
            return affect;
        }

        object CreateAffectGroggy()
        {
            Affect_Groggy affect = ObjectPool<Affect_Groggy>.Instance.Get();
            affect.SetObjectType((int)ObjectType.Affect_Groggy);
            
            return affect;
        }

        object CreateAffectHPRecover()
        {
            Affect_HPRecover affect = ObjectPool<Affect_HPRecover>.Instance.Get();
            affect.SetObjectType((int)ObjectType.Affect_HPRecover);
            
            return affect;
        }

        object CreateAffectKillMySelf()
        {
            Affect_KillMySelf affect = ObjectPool<Affect_KillMySelf>.Instance.Get();
            affect.SetObjectType((int)ObjectType.Affect_KillMySelf);
            
            return affect;
        }

        object CreateAffectParry()
        {
            Affect_Parry affect = ObjectPool<Affect_Parry>.Instance.Get();
            affect.SetObjectType((int)ObjectType.Affect_Parry);
            
            return affect;
        }


		/// <summary>
		/// Empties the stored spares of each pool the creators use; objects already handed out are
		/// unaffected, and later Create calls allocate fresh ones until items are freed back.
		/// </summary>
		public void Destroy()
        {
			ObjectPool<object>.Instance.Clear();
			ObjectPool<object>.Instance.Clear();
            ObjectPool<Affect_Damage>.Instance.Clear();
            ObjectPool<Affect_Invincible>.Instance.Clear();
            ObjectPool<Affect_PowerUp>.Instance.Clear();
            ObjectPool<Affect_DefenseUp>.Instance.Clear();
            ObjectPool<Affect_SuddenDeath>.Instance.Clear();
            ObjectPool<Affect_Stun>.Instance.Clear();
            ObjectPool<Affect_Weak>.Instance.Clear();
            ObjectPool<Affect_Poison>.Instance.Clear();
            ObjectPool<Affect_Explosion>.Instance.Clear();
            ObjectPool<Affect_Fall>.Instance.Clear();
            ObjectPool<Affect_Groggy>.Instance.Clear();
            ObjectPool<Affect_HPRecover>.Instance.Clear();
            ObjectPool<Affect_KillMySelf>.Instance.Clear();
            ObjectPool<Affect_Parry>.Instance.Clear();
		}
    }
}
