namespace Bratara
{
	/// <summary>
	/// 서버 점검 데이터
	/// </summary>
	[System.Serializable]
	public sealed class SERVER_CHECK_DATA
	{ 
		public	string		FORMAT			=	null;
		/// <summary>
		/// Maintenance start and end times, stored as numbers.
		/// </summary>
		public	long		STDT			=	0;
		public	long		EDDT			=	0;
		public	int			TYPE			=	0;
	}
}
