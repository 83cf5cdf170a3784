namespace Bratara
{
	/// <summary>
	/// 버전 데이터
	/// </summary>
	public sealed class VERSION_DATA
	{
		/// <summary>
		/// Pairs an app version code with a bundle version.
		/// </summary>
		public int    VERSION_CODE     =   0;
		public int    BUNDLE_VERSION   =   0;
	}
}
