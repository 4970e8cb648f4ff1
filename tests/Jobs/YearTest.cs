using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Steps shared by the tests of the timed years: to the first message of year 1, past the aide and papers, to the next year.
/// </summary>
public abstract class YearTest : SceneTest
{
	/// <summary>
	/// A new game past the inauguration (issue Education) and the Welcome intermission, into year 1
	/// until the aide's first message of the year shows.
	/// </summary>
	protected static void ToFirstYearMessage()
	{
		StartNewGame();
		Input("setissue Education");
		Input("endturn");
		ContinueIntermission();
		Engine.Run(1f);
	}

	/// <summary>
	/// Clicks through the aide's messages (while its bubble shows) and papers until the aide is gone.
	/// </summary>
	protected static void CloseAide()
	{
		// This makes at most 20 clicks; if the speech bubble is hidden, the papers are showing and
		// need the close button.
		for(int i = 0; i < 20 && View<AideView>().gameObject.activeSelf; i++)
		{
			bool speaking = View<AideView>().transform.Find("_speechBubble/_speechBubble").gameObject.activeSelf;
			EventSystem.Click(speaking ? "MidCanvas/AideView/_speechBubble/_dismissButton" : "MidCanvas/AideView/_buttonClose");
			Engine.Run(1f);
		}
	}

	/// <summary>
	/// Ends the current year with the console and continues through its intermission into the next one,
	/// until the aide's first message of that year shows.
	/// </summary>
	protected static void EndYear()
	{
		CloseAide();
		Input("endturn");
		CloseAide();
		ContinueIntermission();
		// The extra second lets the aide's first message of the new year appear.
		Engine.Run(1f);
	}
}
