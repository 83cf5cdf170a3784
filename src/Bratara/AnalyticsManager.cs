/*
 * Sends gameplay and purchase events to Firebase Analytics. Most events carry the current episode
 * name, script index, select code and ROUND_OF_EPISODE, read from the ScriptManager and
 * DataManager singletons. SetActiveAnalytics sets a flag that only SetUserID and the two generic
 * LogEvent overloads check. The game-event and purchase methods call FirebaseAnalytics directly
 * whatever the flag holds. Event names come from the ToString of enum members, so renaming a
 * member renames the logged event.
 */
namespace Bratara
{
	using Firebase.Analytics;
	using System;


	public class AnalyticsManager : SingletonObject<AnalyticsManager>
	{
		/// <summary>
		/// Off by default, so SetUserID and the generic LogEvent calls are dropped until
		/// SetActiveAnalytics(true) runs.
		/// </summary>
		private bool m_bUseAnalytics = false;


		#region Control
		public void SetActiveAnalytics(bool _active)
		{
			this.m_bUseAnalytics = _active;
		}

		public void SetUserID(string _userId)
		{
			if (!this.m_bUseAnalytics)
				return;

			FirebaseAnalytics.SetUserId(_userId);
		}

		/// <summary>
		/// The event name is the enum member's name, e.g. kTRACKING_NAME.Episode_Start is logged as
		/// "Episode_Start".
		/// </summary>
		public void LogEvent(Enum _name)
		{
			if (!this.m_bUseAnalytics)
				return;
			
			FirebaseAnalytics.LogEvent(_name.ToString());
		}

		/// <summary>
		/// Logs a single integer parameter under the given property name alongside the event.
		/// </summary>
		public void LogEvent(Enum _name, string _property, int _value)
		{
			if (!this.m_bUseAnalytics)
				return;

			FirebaseAnalytics.LogEvent(_name.ToString(), _property, _value);
		}
		#endregion

		#region Game Event
		/// <summary>
		/// During play the event carries NAME, INDEX, ROUND and PID. Outside play it carries only
		/// ROUND and PID, and ScriptManager's episode and index getters are not read.
		/// </summary>
		public void LogEventFirstPurchase(int _productId)
		{
			if (SingletonGameObject<ScriptManager>.Instance.IsPlay())
			{
				string _episodeName = SingletonGameObject<ScriptManager>.Instance.GetCurrentEpisodeName();
				int _scriptIndex = SingletonGameObject<ScriptManager>.Instance.GetCurrentScriptIndex();
				int _round = SingletonObject<DataManager>.Instance.GetGameData().ROUND_OF_EPISODE;

				FirebaseAnalytics.LogEvent(
					kTRACKING_NAME.First_Purchase.ToString(),
					new Parameter("NAME", _episodeName),
					new Parameter("INDEX", _scriptIndex),
					new Parameter("ROUND", _round),
					new Parameter("PID", _productId));
			}
			else
			{
				int _round = SingletonObject<DataManager>.Instance.GetGameData().ROUND_OF_EPISODE;

				FirebaseAnalytics.LogEvent(
					kTRACKING_NAME.First_Purchase.ToString(),
					new Parameter("ROUND", _round),
					new Parameter("PID", _productId));
			}
		}

		public void LogEventEpisodeStart()
		{
			string _episodeName = SingletonGameObject<ScriptManager>.Instance.GetCurrentEpisodeName();
			int _round = SingletonObject<DataManager>.Instance.GetGameData().ROUND_OF_EPISODE;

			FirebaseAnalytics.LogEvent(
				kTRACKING_NAME.Episode_Start.ToString(),
				new Parameter("NAME", _episodeName),
				new Parameter("ROUND", _round));
		}

		public void LogEventEpisodeEscape()
		{
			string _episodeName = SingletonGameObject<ScriptManager>.Instance.GetCurrentEpisodeName();
			int _scriptIndex = SingletonGameObject<ScriptManager>.Instance.GetCurrentScriptIndex();
			int _round = SingletonObject<DataManager>.Instance.GetGameData().ROUND_OF_EPISODE;

			FirebaseAnalytics.LogEvent(
				kTRACKING_NAME.Episode_Escape.ToString(),
				new Parameter("NAME", _episodeName),
				new Parameter("INDEX", _scriptIndex),
				new Parameter("ROUND", _round));
		}

		public void LogEventEpisodeEnd()
		{
			string _episodeName = SingletonGameObject<ScriptManager>.Instance.GetCurrentEpisodeName();
			int _round = SingletonObject<DataManager>.Instance.GetGameData().ROUND_OF_EPISODE;

			FirebaseAnalytics.LogEvent(
				kTRACKING_NAME.Episode_End.ToString(),
				new Parameter("NAME", _episodeName),
				new Parameter("ROUND", _round));
		}

		/// <summary>
		/// True logs Hint_Use and false logs Hint_Not_Used; both carry the same NAME, INDEX,
		/// SELECT_CODE and ROUND parameters.
		/// </summary>
		public void LogEventUseHint(bool _use)
		{
			string _episodeName = SingletonGameObject<ScriptManager>.Instance.GetCurrentEpisodeName();
			int _indexScript = SingletonGameObject<ScriptManager>.Instance.GetCurrentScriptIndex();
			int _selectCode = SingletonGameObject<ScriptManager>.Instance.GetCurrentSelectCode();
			int _round = SingletonObject<DataManager>.Instance.GetGameData().ROUND_OF_EPISODE;

			string _trackingName = _use ? kTRACKING_NAME.Hint_Use.ToString() : kTRACKING_NAME.Hint_Not_Used.ToString();

			FirebaseAnalytics.LogEvent(
				_trackingName,
				new Parameter("NAME", _episodeName),
				new Parameter("INDEX", _indexScript),
				new Parameter("SELECT_CODE", _selectCode),
				new Parameter("ROUND", _round));
		}
		
		/// <summary>
		/// True logs Choice_Ad_View and false logs Choice_Buy, with identical parameters.
		/// </summary>
		public void LogEventBuyChoice(bool _adView)
		{
			string _episodeName = SingletonGameObject<ScriptManager>.Instance.GetCurrentEpisodeName();
			int _indexScript = SingletonGameObject<ScriptManager>.Instance.GetCurrentScriptIndex();
			int _selectCode = SingletonGameObject<ScriptManager>.Instance.GetCurrentSelectCode();
			int _round = SingletonObject<DataManager>.Instance.GetGameData().ROUND_OF_EPISODE;

			string _trackingName = _adView ? kTRACKING_NAME.Choice_Ad_View.ToString() : kTRACKING_NAME.Choice_Buy.ToString();

			FirebaseAnalytics.LogEvent(
				_trackingName,
				new Parameter("NAME", _episodeName),
				new Parameter("INDEX", _indexScript),
				new Parameter("SELECT_CODE", _selectCode),
				new Parameter("ROUND", _round));
		}

		public void LogEventBuyClothes()
		{
			string _trackingName = string.Empty;
			DIRECTION_SEQ_DATA _data = SingletonGameObject<ScriptManager>.Instance.GetCurrentDirectionSeqData();
			
			// Checks critical indexes 1 to 3 in order against the current direction sequence's
			// INDEX; the first match picks the event name and the break ends the loop. E.g. an
			// INDEX equal to GetCriticalIndex(2) but not GetCriticalIndex(1) gives
			// Buy_Critical_2_Clothes.
			for (int i=1;i<=3;++i)
			{
				if (_data.INDEX != SingletonGameObject<ScriptManager>.Instance.GetCriticalIndex(i))
					continue;

				switch(i)
				{
					case 1: _trackingName = kTRACKING_NAME.Buy_Critical_1_Clothes.ToString(); break;
					case 2: _trackingName = kTRACKING_NAME.Buy_Critical_2_Clothes.ToString(); break;
					case 3: _trackingName = kTRACKING_NAME.Buy_Critical_3_Clothes.ToString(); break;
				}
				break;
			}
				
			string _episodeName = SingletonGameObject<ScriptManager>.Instance.GetCurrentEpisodeName();
			int _round = SingletonObject<DataManager>.Instance.GetGameData().ROUND_OF_EPISODE;

			FirebaseAnalytics.LogEvent(
				_trackingName,
				new Parameter("NAME", _episodeName),
				new Parameter("ROUND", _round));
		}
		#endregion

		#region Purchase Product
		/// <summary>
		/// Splits on IsPlay the same way as LogEventFirstPurchase, but logs under the Purchase
		/// event name.
		/// </summary>
		public void LogEventPurchase(int _productId)
		{
			if (SingletonGameObject<ScriptManager>.Instance.IsPlay())
			{
				string _episodeName = SingletonGameObject<ScriptManager>.Instance.GetCurrentEpisodeName();
				int _scriptIndex = SingletonGameObject<ScriptManager>.Instance.GetCurrentScriptIndex();
				int _round = SingletonObject<DataManager>.Instance.GetGameData().ROUND_OF_EPISODE;

				FirebaseAnalytics.LogEvent(
					kTRACKING_NAME.Purchase.ToString(),
					new Parameter("NAME", _episodeName),
					new Parameter("INDEX", _scriptIndex),
					new Parameter("PID", _productId),
					new Parameter("ROUND", _round));
			}
			else
			{
				int _round = SingletonObject<DataManager>.Instance.GetGameData().ROUND_OF_EPISODE;

				FirebaseAnalytics.LogEvent(
					kTRACKING_NAME.Purchase.ToString(),
					new Parameter("PID", _productId),
					new Parameter("ROUND", _round));
			}
		}
		#endregion
	}
}
