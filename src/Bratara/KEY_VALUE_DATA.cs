namespace Bratara
{
	/// <summary>
	/// 키값 데이터
	/// </summary>
	[System.Serializable]
	public sealed class KEY_VALUE_DATA
	{
		/// <summary>
		/// A single key/value string pair.
		/// </summary>
		public  string KEY      =   null;
		public  string VALUE    =   null;
	}
}
