using System;

namespace Bratara
{
	/// <summary>
	/// 기본 아이템 데이터
	/// </summary>
	[Serializable]
	public class BASED_ITEM_DATA
	{
		/// <summary>
		/// Item code with a quantity.
		/// </summary>
		public int ITEM_CODE;				//아이템 코드
		public int QTY;						//보유 중량
	}
}
