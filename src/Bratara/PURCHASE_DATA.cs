/*
 * Plain holder for a product id, a DT value, a receipt text and a transaction id.
 */
using UnityEngine;

namespace Bratara
{
	/// <summary>
	/// 구매 데이터 정보
	/// </summary>
	[SerializeField]
	public class PURCHASE_DATA
	{
		public	string				PRODUCT_ID			=	null;
		public	long				DT					=	0;
		public	string				RECEIPT				=	null;
		public	string				TRANSACTION_ID		=	null;
	}
}
