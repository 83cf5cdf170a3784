namespace Bratara
{
	/// <summary>
	/// 문자열 데이터
	/// </summary>
	[System.Serializable]
	public sealed class STRING_DATA
	{
		/// <summary>
		/// A string with its index.
		/// </summary>
		public	int		INDEX;
		public	string	STRING;
	}
}
