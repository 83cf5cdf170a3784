/*
 * Checks the game's data against its code. Prefabs named by the kPREFAB_UI_ constants must load
 * and carry their class, and lists indexed by character or episode must be long enough. Every text
 * id found in the source must be in the English table, and the data tables must load with every
 * direction-sequence row preparing and loading an episode. Each test starts from a fresh device,
 * and private fields and methods are reached through reflection.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Bratara;
using Xunit;

public class DataTests
{
	/// <summary>
	/// Reads a private instance field by name and returns its element count. A misspelled name
	/// makes GetField return null and the call throw, and a field that is not an ICollection fails
	/// the cast.
	/// </summary>
	private static int Size (Component _owner, string _field)
	{
		return ((ICollection) _owner.GetType ().GetField (_field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue (_owner)).Count;
	}

	[Fact]
	public void EveryPrefabTheCodeLoadsCarriesItsClassAndTheSizesItIndexes ()
	{
		Device.New ();
		// Each public constant whose name starts with kPREFAB_UI_ holds a Resources path, and the
		// notice-slot one is skipped by name.
		foreach (FieldInfo field in typeof (Constants).GetFields ().Where (_f => _f.Name.StartsWith ("kPREFAB_UI_") && _f.Name != "kPREFAB_UI_NOTICE_SLOT"))
		{
			string path = (string) field.GetValue (null);
			GameObject prefab = Resources.Load<GameObject> (path);
			Assert.True (prefab != null, path);
			// GetComponentsInChildren with true also sees inactive objects, but the filter keeps
			// only components on the root whose type name equals the last path segment, so a path
			// ending in UITitle needs a UITitle on the prefab's own object.
			Assert.True (prefab.GetComponentsInChildren<Component> (true).Any (_c => _c.gameObject == prefab && _c.GetType ().Name == Path.GetFileName (path)), path);
		}

		// Both lists must hold exactly one entry per kCHAR_CODE member.
		int characters = Enum.GetValues (typeof (kCHAR_CODE)).Length;
		Assert.Equal (characters, Size (Resources.Load<GameObject> (Constants.kPREFAB_UI_TITLE).GetComponent<UITitle> (), "m_SpriteOfCharacter"));
		Assert.Equal (characters, Size (Resources.Load<GameObject> (Constants.kPREFAB_UI_ENDING_SELECTOR).GetComponent<UIEndingSelector> (), "m_RootOfEnding"));
		// UILobby shows slot (type - 1) for the next main-line episode, slot 5 for the true ending.
		Assert.True (Size (Resources.Load<GameObject> (Constants.kPREFAB_UI_LOBBY).GetComponent<UILobby> (), "m_ListOfEpisodeType") > 5);
	}

	[Fact]
	public void EveryTextIdInTheCodeIsInTheTable ()
	{
		Device.New ();
		Player.Invoke (() => TextManager.Instance.LoadTextFile ("Scripts/English", "STRING"));
		// Scans every .cs file under ../src from the data path, and an id counts as missing when
		// GetText returns the empty string for it.
		string[] missing = Directory.GetFiles (Path.Combine (Application.dataPath, "../src"), "*.cs", SearchOption.AllDirectories)
			.SelectMany (_file => Ids (File.ReadAllText (_file)))
			.Where (_id => TextManager.Instance.GetText (_id) == string.Empty)
			.Distinct ().Select (_id => _id.ToString ()).ToArray ();
		Assert.Empty (missing);
	}

	// Every 6-digit 6xxxxx/8xxxxx/9xxxxx literal that is not the base of a sum, 4-digit 8xxx ids
	// passed to the text calls, and each id of a GetRandomText range.
	private static int[] Ids (string _code)
	{
		// For example "600188" matches, "600000 + i" does not, "Show (8012)" gives 8012, and
		// GetRandomText(900010,900012) adds 900010, 900011 and 900012. The second pattern skips
		// ids preceded by a nested parenthesis inside the call.
		return Regex.Matches (_code, @"\b[689]\d{5}\b(?!\s*\+)|(?<=(GetText\w*|Show|Btn)\s*\([^()]*?)\b8\d{3}\b(?=\s*[,)])").Select (_m => int.Parse (_m.Value))
			.Concat (Regex.Matches (_code, @"GetRandomText\s*\((\d+),\s*(\d+)\)").SelectMany (_m => Enumerable.Range (int.Parse (_m.Groups[1].Value), int.Parse (_m.Groups[2].Value) - int.Parse (_m.Groups[1].Value) + 1)))
			.ToArray ();
	}

	[Fact]
	public void TheTablesLoadAndEveryEpisodePrepares ()
	{
		Device.Title ();
		Player.Invoke (() =>
		{
			DataManager.Instance.InitializationBundle ();
			ScriptManager.Instance.DisposeObject ();
			ScriptManager.Instance.Initialization ();
		});
		// Device.Title began a new log, so any "[error]" here came from this boot or the loads
		// above.
		Assert.DoesNotContain ("[error]", Device.Log);
		Assert.NotEmpty (DataManager.Instance.QuestRewardData);
		Assert.NotEmpty (DataManager.Instance.ObjectData);
		// Every kIVALUE_ constant, read as an int key, must map to a nonzero value.
		Assert.All (typeof (Constants).GetFields ().Where (_f => _f.Name.StartsWith ("kIVALUE_")), _f => Assert.NotEqual (0, DataManager.Instance.GetIValue ((int) _f.GetValue (null))));
		Assert.Equal (ScriptManager.kEPISODE_TYPE.Prologue, ScriptManager.Instance.PrepareEpisode (Constants.kPROL_INDEX));

		// LoadEpisode and m_DicDirectionSeq are found by name, so renaming either fails this test
		// only when it runs, not at compile time.
		MethodInfo load = typeof (ScriptManager).GetMethod ("LoadEpisode", BindingFlags.Instance | BindingFlags.NonPublic);
		IDictionary rows = (IDictionary) typeof (ScriptManager).GetField ("m_DicDirectionSeq", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (ScriptManager.Instance);
		foreach (DIRECTION_SEQ_DATA row in rows.Values)
		{
			// For each row the spin-off character is set before PrepareEpisode. The row's
			// DIRECTION_FILE is the assertion message, so a failure names the file.
			ScriptManager.Instance.SetSpinOffCharCode (row.CHAR_CODE);
			ScriptManager.Instance.PrepareEpisode (row.INDEX);
			Assert.True ((bool) load.Invoke (ScriptManager.Instance, null), row.DIRECTION_FILE);
			Assert.True (ScriptManager.Instance.GetEpisodeData (1) != null, row.DIRECTION_FILE);
		}
	}
}
