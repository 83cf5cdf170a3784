using System;

namespace Bratara
{
	/// <summary>
	/// 상품 결제 데이터
	/// </summary>
	[Serializable]
	public sealed class PRODUCT_PAYMENT_DATA
	{
		/// <summary>
		/// Item code with its name.
		/// </summary>
		public int ITEM_CODE;
		public string NAME;
	}
}
