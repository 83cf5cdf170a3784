using System.Collections.Generic;

namespace Bratara
{
	/// <summary>
	/// 우편물 정보
	/// </summary>
	public class BASED_MAIL_DATA
	{
		public	string					MAIL_ID			=	null;						//우편물 고유번호
		public	string					TITLE			=	null;						//타이틀
		public	string					MESSAGE			=	null;						//메세지
		/// <summary>
		/// Times are stored as long values.
		/// </summary>
		public	long					STDT			=	0;							//시작일
		public	long					EDDT			=	0;							//만료일
		public	long					OPEN_DT			=	0;							//우편물을 연일
		public	long					OBTAIN_DT		=	0;							//보상 처리를 받은일
		public	List<ITEM_DATA>			REWARD			=	null;						//보상물
		public	int						TYPE			=	0;							//우편물 타입
		public	string					PAYLOAD			=	null;						//우편물 페이로드


		public	string					TRANSACTION_ID	=	null;						//트랜잭션 아이디
	}
}
