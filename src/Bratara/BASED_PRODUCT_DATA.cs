using System;
using System.Collections.Generic;

namespace Bratara
{
	/// <summary>
	/// 기본 상품 데이터
	/// </summary>
	[Serializable]
	public class BASED_PRODUCT_DATA
	{
		/// <summary>
		/// Starts as an empty list rather than null.
		/// </summary>
		public	List<BASED_ITEM_DATA>			REWARD						=	new List<BASED_ITEM_DATA>();
		public	int								CODE						=	0;			//상품코드
		public	int								ANDROID_ID					=	0;			//상품 ID / 플레이스토어용
		public	int								APPLE_ID					=	0;			//상품 ID / 앱스토어용
		public	int								TYPE						=	0;			//상품 타입
		public	int								PAY_CODE					=	0;			//구매 항목 코드
		public	int								PRICE						=	0;			//가격
		public	int								PRICE_KR					=	0;			//한국 가격
		/// <summary>
		/// This price is a float while the other prices are ints.
		/// </summary>
		public	float							PRICE_EN					=	0;			//영문 가격
		public	long							STDT						=	0;			//판매 시작기간
		public	long							EDDT						=	0;			//판매 종료기간
		public	int								LIMITED_PURCHASE_QTY		=	0;			//제한된 구매 개수
		public	int								DAILY_LIMITED_PURCHASE_QTY	=	0;			//일간 제한된 구매 개수
		public	int								SORT_ORDER					=	0;			//리스트시 소트 순서
		public	int								ENABLE						=	0;			//유효여부
		public	string							MEMO						=	null;		//메모
	}
}
