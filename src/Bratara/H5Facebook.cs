/*
 * Opens Facebook web dialogs and a profile page in the system browser by building query strings
 * from the stored app id and the caller's arguments. Initialization must run first, because Share
 * and Post read the app id and OpenURL reads the Facebook id. Before that, both are null and are
 * appended as empty text. Each optional argument is URL-escaped through UtilManager and added only
 * when it is not empty.
 */
using System.Text;
using UnityEngine;

namespace Bratara
{
	/// <summary>
	/// Facebook 관련
	/// </summary>
	public sealed class H5Facebook : SingletonObject<H5Facebook>
	{
		private const string kFACEBOOK_URL			=	"http://www.facebook.com";
		private const string kFACEBOOK_FEED_URL		=	"http://www.facebook.com/dialog/feed";
		private const string kFACEBOOK_SHARE_URL	=	"http://www.facebook.com/dialog/share";
		/// <summary>
		/// Only the profile URL uses https, and OpenURL appends the stored id to it without
		/// escaping.
		/// </summary>
		private const string kFACEBOOK_PROFILE_URL	=	"https://www.facebook.com/profile.php?id=";

		private string			m_sFacebookID;
		private	string			m_sAppID;

		/// <summary>
		/// 초기화
		/// </summary>
		/// <param name="_facebookId"></param>
		/// <param name="_appId"></param>
		public void Initialization(string _facebookId, string _appId)
		{
			// Both values are stored as given, with no check for null or empty.
			m_sFacebookID	=	_facebookId;
			m_sAppID		=	_appId;
		}

		/// <summary>
		/// 공유하기
		/// </summary>
		/// <param name="_href"></param>
		/// <param name="_hashtag"></param>
		/// <param name="_quote"></param>
		/// <param name="_mobile_iframe"></param>
		public void Share(string _href, string _hashtag, string _quote, bool _mobile_iframe = false)
		{
			// For example, app id "123" with only an href gives
			// .../dialog/share?app_id=123&href=<escaped href>&mobile_iframe=False.
			var m_Builder	=	new StringBuilder();
			m_Builder.Append(kFACEBOOK_SHARE_URL);
			m_Builder.Append("?app_id=");
			m_Builder.Append(m_sAppID);

			if(string.IsNullOrEmpty(_href) == false)
			{
				m_Builder.Append( "&href=" );
				m_Builder.Append( UtilManager.Instance.EscapeURL(_href) );
			}

			if(string.IsNullOrEmpty(_hashtag) == false)
			{
				m_Builder.Append( "&hashtag=" );
				m_Builder.Append( UtilManager.Instance.EscapeURL(_hashtag) );
			}

			if(string.IsNullOrEmpty(_quote) == false)
			{
				m_Builder.Append( "&quote=" );
				m_Builder.Append( UtilManager.Instance.EscapeURL(_quote) );
			}

			m_Builder.Append("&mobile_iframe=");
			// Appending a bool writes "True" or "False", with the capital letter that
			// bool.ToString gives.
			m_Builder.Append(_mobile_iframe);

			// The full URL, with every argument, is written to the Unity log before it is opened.
			Debug.Log("FB = " + m_Builder.ToString());
			Application.OpenURL(m_Builder.ToString());
		}

		/// <summary>
		/// 페이스북 포스팅 하는 URL 실행
		/// </summary>
		/// <param name="_link"></param>
		/// <param name="_name"></param>
		/// <param name="_caption"></param>
		/// <param name="_content"></param>
		/// <param name="_pictureUrl"></param>
		/// <param name="_redirectUrl"></param>
		public	void	Post(string _link, string _name, string _caption, string _content, string _pictureUrl, string _redirectUrl)
		{
			var m_Builder = new StringBuilder();
			m_Builder.Append( kFACEBOOK_FEED_URL );
			m_Builder.Append( "?app_id=" );
			m_Builder.Append( m_sAppID );

			if( string.IsNullOrEmpty( _link ) == false )
			{
				m_Builder.Append( "&link=" );
				m_Builder.Append( UtilManager.Instance.EscapeURL( _link ) );
			}

			if( string.IsNullOrEmpty( _name ) == false )
			{
				m_Builder.Append( "&name=" );
				m_Builder.Append( UtilManager.Instance.EscapeURL( _name) );
			}

			if( string.IsNullOrEmpty( _caption ) == false )
			{
				m_Builder.Append( "&caption=" );
				m_Builder.Append( UtilManager.Instance.EscapeURL( _caption ) );
			}

			if( string.IsNullOrEmpty( _content ) == false )
			{
				// The content argument is sent under the description parameter name.
				m_Builder.Append( "&description=" );
				m_Builder.Append( UtilManager.Instance.EscapeURL( _content ) );
			}

			if( string.IsNullOrEmpty( _pictureUrl ) == false )
			{
				m_Builder.Append( "&picture=" );
				m_Builder.Append( UtilManager.Instance.EscapeURL( _pictureUrl ) );
			}

			// redirect_uri is always sent, and when the caller gives none it falls back to the
			// escaped Facebook home URL.
			m_Builder.Append("&redirect_uri=");
			if( string.IsNullOrEmpty( _redirectUrl ) == false )
			{
				m_Builder.Append( UtilManager.Instance.EscapeURL( _redirectUrl ) );
			}
			else
			{
				m_Builder.Append( UtilManager.Instance.EscapeURL( kFACEBOOK_URL ) );
			}

			Debug.Log("FB = " + m_Builder.ToString());
			Application.OpenURL(m_Builder.ToString());
		}

		/// <summary>
		/// 페이스 북 오픈
		/// </summary>
		public	void	OpenURL() { Application.OpenURL( kFACEBOOK_PROFILE_URL + m_sFacebookID); }
	}
}
