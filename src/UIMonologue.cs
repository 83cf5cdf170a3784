using System;
using System.Text;
using UnityEngine;
using Bratara;

/// <summary>
/// UIMonologue.
/// </summary>
public sealed class UIMonologue : H5Layer
{
#region member methods	

	// ===========================================================
	// Continue Field Methods
	// ===========================================================

	/// <summary>
	/// Updates the UI.
	/// </summary>
	/// <param name="_talk">Talk.</param>
	public void UpdateUI(string _talk)
	{
		// Starting the timer at the full delay makes the first character appear on the next frame
		// instead of after one delay.
		m_fTypingTime	= kTYPING_DELAY;
		m_nTypingPos	= 0;

		m_LabelTalk.text	= string.Empty;
		m_arrStringChar		= _talk.ToCharArray();
	}
	/// <summary>
	/// bbCode열기심볼을검사
	///</summary>
	private int CheckBBCodeOpenSymbol()
	{
		int nCharCount	= m_arrStringChar.Length;
		// Looks for an NGUI colour tag such as "[ff8800]". The six characters after '[' must be
		// hex digits.
		int nStartIndex	= m_nTypingPos + 1;
		int nEndIndex	= nStartIndex + 6;

		for(int n=nStartIndex; n<nEndIndex; ++n){
			if(n >= nCharCount){
				// Returning the current position means no tag was found.
				return m_nTypingPos;
			}
			
			char eChar	= m_arrStringChar[n];
			var eValue	= (int)eChar;
			
			if(0x30 <= eValue && eValue <= 0x39){
				continue;
			}
			
			if(0x41 <= eValue && eValue <= 0x46){
				continue;
			}
			
			if(0x61 <= eValue && eValue <= 0x66){
				continue;
			}
			
			return m_nTypingPos;
		}
		
		// A match gives the index of the tag's last character. For "[ff8800]" starting at 0 the
		// method returns 7.
		return nEndIndex;
	}
	/// <summary>
	/// bbCode닫기심볼을검사
	///</summary>
	private int CheckBBCodeCloseSymbol()
	{
		// Looks for the closing tag "[-]". The current position is never advanced when no match is
		// found.
		int nCharCount	= m_arrStringChar.Length;
		int n			= m_nTypingPos;
		if((++n) >= nCharCount){
			return m_nTypingPos;
		}
		
		if(m_arrStringChar[n].Equals('-') == false){
			return m_nTypingPos;
		}
		
		if((++n) < nCharCount
		&& m_arrStringChar[n].Equals(']') == false){
			return m_nTypingPos;
		}
		
		return n;
	}
	/// <summary>
	/// 해당위치로포커스를이동
	///</summary>
	private void MoveToIndex(int _checkIndex)
	{
		if(m_nTypingPos == _checkIndex){
			return;
		}
		
		StringBuilder eBuilder	= new StringBuilder();
		// Appends the whole tag in one frame so the label never shows a half-written tag. The loop
		// is clamped to the array length.
		for(int n=m_nTypingPos; n<=_checkIndex && n<m_arrStringChar.Length; ++n){
			eBuilder.Append(m_arrStringChar[n]);
			m_nTypingPos	= n;
		}
		m_LabelTalk.text += eBuilder;
	}
#endregion
#region member variables

	[SerializeField]
	private float							kTYPING_DELAY	= 0.25f;

	[SerializeField]
	private UILabel							m_LabelTalk		= null;

	private float							m_fTypingTime;
	private char[]							m_arrStringChar;
	private int								m_nTypingPos;
#endregion
#region framework
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	public override void DisposeObject()
	{
	}
	
	/// <summary>
	/// Initialization H5Layer.
	/// </summary>
	public override void Initialization()
	{
		base.Initialization();
		TopCheckable = false;
	}
	
	
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// A null array means nothing is being typed. A finished string is nulled after its last
		// character.
		if(m_arrStringChar == null || m_arrStringChar.Length == m_nTypingPos){
			return;
		}
		
		m_fTypingTime	+= Time.deltaTime;
		
		if(m_fTypingTime <= kTYPING_DELAY){
			return;
		}
		// Subtracting the delay instead of resetting to zero carries leftover time into the next
		// character.
		m_fTypingTime	-= kTYPING_DELAY;
		
		char eChar	= m_arrStringChar[m_nTypingPos];
		if(eChar.Equals('[') == true){
			int nCheckIdx	= CheckBBCodeOpenSymbol();
			if(nCheckIdx != m_nTypingPos){
				MoveToIndex(nCheckIdx);
			}
			else{
				nCheckIdx	= CheckBBCodeCloseSymbol();
				if(nCheckIdx != m_nTypingPos){
					MoveToIndex(CheckBBCodeCloseSymbol());
				}
				else{
					m_LabelTalk.text	+= eChar;
				}
			}
		}
		else{
			m_LabelTalk.text	+= eChar;
		}
		
		// Takes the position past the last appended character. Once the end is reached, the array
		// is released.
		if(++m_nTypingPos == m_arrStringChar.Length){
			m_arrStringChar	= null;
		}
	}
#endregion
}
