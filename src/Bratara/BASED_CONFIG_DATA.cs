namespace Bratara
{
	/// <summary>
	/// 기본 게임 환경 파일
	/// </summary>
	public class BASED_CONFIG_DATA
	{
		/// <summary>
		/// Defaults: every sound, vibration and push setting starts on.
		/// </summary>
		public	string	LANGUAGE	=	null;
		public	bool	AUTO_LOGIN	=	false;
		public	int		LOGIN_TYPE	=	0;
		public	bool	VIBRATE		=	true;
		public	bool	BGM_SOUND	=	true;
		public	bool	EFFECT_SOUND	=	true;
		public	bool	PUSH		=	true;
	}
}
