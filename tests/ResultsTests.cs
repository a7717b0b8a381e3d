/*
 * Each test gets a fresh HOME and its own ScoreServer on a free loopback port; the constructor
 * starts it and Dispose stops it, as xUnit builds a new instance per test. Tests fill the Results
 * scene's IMGUI form with World.Type and World.Click and read what GUI.drawn recorded. Answers
 * come from another thread, so World.Until polls frame by frame. One test decodes the posted score
 * text.
 */
using System.Net;
using System.Text;
using UnityEngine;
using Xunit;

public class ResultsTests : System.IDisposable
{
	ScoreServer server = new ScoreServer();
	const string GUID = "f34c9a44783ab18d999f0505362f79c6";

	public ResultsTests()
	{
		World.NewHome();
		int port = World.FreePort();
		server.Start(port);
		GameSettings.scoreServer = "http://127.0.0.1:" + port + "/scores/";
		GameSettings.userName = string.Empty;
		GameSettings.groupName = string.Empty;
		GameSettings.Write();
		ResultsManager.missionGUID = GUID;
		ResultsManager.missionTitle = "TEST";
		// With no DMD code the window skips map naming; the naming test sets one, and Dispose
		// clears it again.
		ResultsManager.dmdCode = null;
	}

	public void Dispose()
	{
		server.Stop();
		ResultsManager.dmdCode = null;
	}

	/// <summary>
	/// Times are frames at 30 a second, so 4500 shows as 2:30 and 5400 as 3:00.
	/// </summary>
	static void Record(string guid)
	{
		MissionStats.MissionData md = new MissionStats.MissionData();
		md.missionGUID = guid;
		md.lastCompletionTime = 5400;
		md.completionTime = 4500;
		md.lastScore = 1200;
		md.score = 1500;
		md.playCount = 3;
		md.lastPlayed = System.DateTime.UtcNow.Ticks;
		MissionStats.SetData(md);
	}

	static void Submit(string name, string group)
	{
		World.Type(0, name);
		World.Type(1, group);
		World.Click("Submit Score");
	}

	[Fact]
	public void WindowShowsTheRecordOrOnlyContinue()
	{
		World.Load("Results");
		// Without stats for the mission, only Continue is drawn.
		Assert.False(World.Shows("Mission Results"));
		Assert.True(World.Shows("[Continue]"));
		Record(GUID);
		World.Load("Results");
		Assert.True(World.Shows("Mission Results"));
		Assert.True(World.Shows("label \"TEST\""));
		Assert.True(World.Shows("label \"3:00\""));
		Assert.True(World.Shows("label \"2:30\""));
		Assert.True(World.Shows("label \"1500\""));
		Assert.True(World.Shows("New or improved score/time. Submit it!"));
	}

	[Fact]
	public void SubmittedScoreIsSavedShownAndListed()
	{
		Record(GUID);
		World.Load("Results");
		World.Click("Submit Score");
		// With the name field still empty, Submit Score does not start a submission.
		Assert.Equal(0, ResultsManager.instance.scoreSubmittedState);
		Submit("Alice", "TheGroupNameIsMuchTooLongToKeepWhole");
		// The answer may already be in when the next frame draws.
		Assert.True(World.Shows("Submitting Score...") || ResultsManager.instance.scoreSubmittedState == 2);
		Assert.True(World.Until(delegate { return World.Shows("SCORE SUBMITTED!") && World.Shows("label \"Alice\""); }));
		GameSettings.Read();
		Assert.Equal("Alice", GameSettings.userName);
		// The group name is cut to its first 28 characters before saving.
		Assert.Equal("TheGroupNameIsMuchTooLongToK", GameSettings.groupName);
		Assert.True(MissionStats.GetSubmittedScore(GUID));
		// Once submitted, the mission is marked and the prompt to submit is gone.
		World.Load("Results");
		Assert.False(World.Shows("New or improved score/time. Submit it!"));
	}

	[Fact]
	public void ErrorAnswersAndNoServerReturnToTheForm()
	{
		Record(GUID);
		// A local listener answers every request with a number and the text "Scores are closed",
		// keeping the body posted to submitScore.php. The callback asks for the next request
		// before handling this one. After Close, EndGetContext throws and the callback returns.
		HttpListener refuser = new HttpListener();
		int port = World.FreePort();
		refuser.Prefixes.Add("http://127.0.0.1:" + port + "/");
		refuser.Start();
		string posted = null;
		System.AsyncCallback answer = null;
		answer = delegate(System.IAsyncResult ar)
		{
			HttpListenerContext c;
			try { c = refuser.EndGetContext(ar); refuser.BeginGetContext(answer, null); }
			catch (System.Exception) { return; }
			string body = new System.IO.StreamReader(c.Request.InputStream).ReadToEnd();
			if (c.Request.Url.AbsolutePath == "/submitScore.php") posted = body;
			byte[] b = Encoding.ASCII.GetBytes("3 Scores are closed");
			c.Response.OutputStream.Write(b, 0, b.Length);
			c.Response.Close();
		};
		refuser.BeginGetContext(answer, null);
		GameSettings.scoreServer = "http://127.0.0.1:" + port + "/";
		GameSettings.Write();
		World.Load("Results");
		Submit("Bob", string.Empty);
		Assert.True(World.Until(delegate { return World.Shows("Scores are closed"); }));
		// The error text is shown and the form comes back for another try.
		Assert.True(World.Shows("[Submit Score]"));
		refuser.Close();

		// The posted text: 13 lines and their MD5, ciphered with the game's key, as hex.
		string hex = System.Uri.UnescapeDataString(posted.Substring("scoredata=".Length));
		byte[] bytes = new byte[hex.Length / 2];
		// Each byte is made from two hex digits.
		for (int i = 0; i < bytes.Length; i++) bytes[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
		string text = Encoding.UTF8.GetString(RC4.Cipher("RC4_KEY_PLACEHOLDER", bytes));
		string[] lines = text.Split('\n');
		// Thirteen newline-ended lines plus the hash split into 14 parts.
		Assert.Equal(14, lines.Length);
		Assert.Equal(new string[] { "1", GUID, "TEST", "1.79", string.Empty, "Bob", string.Empty, "1500", "4500", "3" }, new System.ArraySegment<string>(lines, 0, 10));
		// The last line is the MD5 of everything up to and including the final newline.
		Assert.Equal(MD5.Hash(Encoding.UTF8.GetBytes(text.Substring(0, text.LastIndexOf('\n') + 1))), lines[13]);
		// Nothing listens on port 1, so the request fails, the form returns and scoreSubmitError
		// is set.
		GameSettings.scoreServer = "http://127.0.0.1:1/";
		GameSettings.Write();
		World.Load("Results");
		Submit("Bob", string.Empty);
		Assert.True(World.Until(delegate { return World.Shows("[Submit Score]"); }));
		Assert.NotNull(ResultsManager.instance.scoreSubmitError);
	}

	[Fact]
	public void OnlineScoresFilterAndSort()
	{
		server.records.Add(new ScoreServer.Record { mission = GUID, user = "Old", group = "A", score = 900, time = 300, plays = 1, lastPlayed = System.DateTime.UtcNow.AddDays(-5).Ticks });
		server.records.Add(new ScoreServer.Record { mission = GUID, user = "New", group = "B", score = 500, time = 100, plays = 2, lastPlayed = System.DateTime.UtcNow.Ticks });
		World.Load("Results");
		Assert.True(World.Until(delegate { return World.Shows("label \"Old\""); }));
		// Old scored 900 with time 300, five days ago, in group A. New scored 500 with time 100,
		// today, in group B. By default New is drawn first, and sorting by Score puts Old first.
		Assert.True(GUI.drawn.IndexOf("label \"Old\"") > GUI.drawn.IndexOf("label \"New\""));
		World.Click("Score");
		Assert.True(World.Until(delegate { return GUI.drawn.IndexOf("label \"Old\"") < GUI.drawn.IndexOf("label \"New\""); }));
		World.Click("3 days");
		// The three-day filter drops Old, which was played five days ago.
		Assert.True(World.Until(delegate { return !World.Shows("label \"Old\"") && World.Shows("label \"New\""); }));
		World.Click("All Time");
		World.Type(1, "a");
		World.Click("Apply");
		// The group filter "a" matches group A, so case is ignored.
		Assert.True(World.Until(delegate { return World.Shows("label \"Old\"") && !World.Shows("label \"New\""); }));
	}

	[Fact]
	public void DmdMapIsNamedOnceAndATakenNameIsRefused()
	{
		Record(GUID);
		Record("other");
		server.dmdNames["other"] = "Taken Name";
		ResultsManager.dmdCode = "code1";
		World.Load("Results");
		Assert.True(World.Until(delegate { return World.Shows("Not Named.  You can name it!"); }));
		World.Type(2, "Taken Name!!");
		// The name field drops the two exclamation marks.
		Assert.True(World.Shows("field#2 \"Taken Name\""));
		World.Type(0, "Carol");
		World.Click("Submit Score");
		// The server holds "Taken Name" for another mission, so the name is refused.
		Assert.True(World.Until(delegate { return World.Shows("DMD name NOT submitted. Name already taken!"); }));
		World.Type(2, "My Own World");
		World.Click("Submit Score");
		Assert.True(World.Until(delegate { return World.Shows("SCORE SUBMITTED!"); }));
		// An accepted DMD name becomes the mission title and is shown on the next load.
		Assert.Equal("My Own World", ResultsManager.missionTitle);
		World.Load("Results");
		Assert.True(World.Until(delegate { return World.Shows("label \"My Own World\""); }));
	}

	[Fact]
	public void ContinueGoesToMenuDemoScreenOrGalaxy()
	{
		World.Load("Results");
		SectorManager.ID = -1;
		World.Click("Continue");
		Assert.Contains("level: MainMenu", Engine.TakeOutput());
		World.Load("Results");
		SectorManager.ID = 1;
		// In sector 1 the Starsync mission leads to DemoScreen and saves demoScreenSeen, while the
		// test mission leads to Gal.
		ResultsManager.missionGUID = "Starsync";
		UICamera.Click(World.Find("ResultsCloseButton"));
		World.Frames(1);
		Assert.Equal("DemoScreen", Application.loadedLevelName);
		GameSettings.demoScreenSeen = false;
		GameSettings.Read();
		Assert.True(GameSettings.demoScreenSeen);
		World.Load("Results");
		ResultsManager.missionGUID = GUID;
		World.Click("Continue");
		Assert.Equal("Gal", Application.loadedLevelName);
	}

	[Fact]
	public void HashAndCipherKnownValues()
	{
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5.Hash(Encoding.UTF8.GetBytes("abc")));
		Assert.Equal("bbf316e8d940af0ad3", RC4.GetHexFromBytes(RC4.Cipher("Key", "Plaintext")));
		// RC4 is symmetric: ciphering twice with the same key gives the plaintext back.
		Assert.Equal("Plaintext", Encoding.UTF8.GetString(RC4.Cipher("Key", RC4.Cipher("Key", "Plaintext"))));
	}
}
