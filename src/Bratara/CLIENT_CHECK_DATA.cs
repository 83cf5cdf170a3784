using System.Collections.Generic;

namespace Bratara
{
    /// <summary>
    /// 클라이언트 검수 데이터
    /// System에서 Http통신 전송 후 응답 받아 파싱 할때 쓰이는 데이터
    /// </summary>
    [System.Serializable]
    public sealed class CLIENT_CHECK_DATA
    {
        /// <summary>
        /// Built from an HTTP response from the server.
        /// </summary>
        public int                      ESSENTIAL_VERSION   =   0;
        public int                      REVIEW_VERSION      =   0;
		public string					URL					=	null;
        public List<VERSION_DATA>       VERSION             =   null;
        public SERVER_CHECK_DATA        CHECK_SERVER        =   null;
    }
}
