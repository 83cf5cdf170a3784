/*
 * Creates one T per closed generic type on first access through its parameterless constructor,
 * then returns that same instance.
 */
namespace Bratara
{
	public class SingletonObject<T> where T : class, new()
	{
		private static T m_Instance;
		protected SingletonObject(){}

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
