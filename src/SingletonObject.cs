namespace Ire
{
	/// <summary>
	/// Generic base class for singleton objects that are not MonoBehaviours.
	/// The instance is made the first time it is asked for.
	/// </summary>
	/// <typeparam name="T">The type of the derived class.</typeparam>
	public class SingletonObject<T> where T : class, new()
	{
		private static T m_Instance = null;

		public static T Instance
		{
			get
			{
				if (m_Instance == null)
					m_Instance = new T();

				return m_Instance;
			}
		}
	}
}
