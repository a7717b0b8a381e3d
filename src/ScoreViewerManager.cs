/*
 * Fetches and shows the online leaderboard for one mission. RetrieveScores clears the list and
 * starts a coroutine that posts the id, sort order and filters, then parses the XML reply into
 * ScoreEntry rows. A counter makes replies to superseded requests be dropped. The table draws in
 * its own window at windowX and windowY, or inside a caller's layout through DoEmbeddedScoreWindow
 * when embedded. The filter and sort buttons change the query state and request again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class ScoreViewerManager : MonoBehaviour {
	public const int WINDOW_WIDTH = 420;
    public int WINDOW_HEIGHT = 350;
    [NonSerialized]
    public ScoresClosed scoresClosed;
    [NonSerialized]
    public string missionTitle = null;
    public bool embedded = false;
	
    List<ScoreEntry> scoreList;
    string missionGUID = null;
	private string sort = "time";
	/// <summary>
	/// "0" is all time, "1" three days and "2" one week, matching the button labels.
	/// </summary>
	private string timefilter = "0";
	private string userfilter = string.Empty;
	private string groupfilter = string.Empty;
	private Vector2 scrollPos = new Vector2(0,0);
	/// <summary>
	/// Each request takes the next number, and its coroutine stops after the download if a newer
	/// request has started meanwhile.
	/// </summary>
	private int retrieveCount = 0;
	
	public GUISkin skin;
	Rect windowRect;
	public float windowX;
	public float windowY;
	
	public class ScoreEntry {
		public int rank;
		public string user;
		public int time;
		public int score;
		public int plays;
		
		public ScoreEntry(int rank, string user, int time, int score, int plays) {
			this.rank = rank;
			this.user = user;
			this.time = time;
			this.score = score;
			this.plays = plays;
		}
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void RetrieveScores(string missionGUID) {
		// A null list makes the view show "Retrieving scores...." until the reply is parsed.
		scoreList = null;
		this.missionGUID = missionGUID;
		StartCoroutine(RetrieveScoresCo(++retrieveCount));
	}
	
	IEnumerator RetrieveScoresCo (int retrieve) {
		string url = GameSettings.scoreServer + "scoreQuery.php";
		WWWForm form = new WWWForm();
		form.AddField("gameUID", missionGUID);
		form.AddField("sort", sort);
		form.AddField("timefilter", timefilter);
		form.AddField("userfilter", userfilter);
		form.AddField("groupfilter", groupfilter);
		WWW www = new WWW(url, form);
        
        yield return www;
		// An answer to an earlier filter or sort is dropped.
		if (retrieve != retrieveCount) yield break;
		// A new list is created even when parsing then fails, so a bad reply shows an empty or
		// partial table instead of the retrieving message.
		scoreList = new List<ScoreEntry>();
		try {
			string result = www.text;
		
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(result);
			ParseScores(doc);
		} catch (Exception e) {
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
		}
	}
	
	void ParseScores(XmlDocument doc) {
		XmlNode root = doc.SelectSingleNode("/records");
		// Each child of /records becomes one row in document order; a missing root throws here and
		// is caught in RetrieveScoresCo.
		foreach (XmlNode record in root.ChildNodes) {
			ScoreEntry e = new ScoreEntry(XMLHelper.ReadIntNode(record, "rank"),
                                          XMLHelper.ReadStringNode(record, "user"),
                                          XMLHelper.ReadIntNode(record, "time"),
			                              XMLHelper.ReadIntNode(record, "score"),
			                              XMLHelper.ReadIntNode(record, "plays"));
			scoreList.Add(e);
		}
	}
	
	void OnGUI () {
        if (embedded) return;
        // The window reaches down to 20 pixels above the screen bottom; with windowY 360 on a
        // 720-high screen the height is 340.
        WINDOW_HEIGHT = (int)(Screen.height - windowY - 20);
		windowRect = new Rect(windowX, windowY, WINDOW_WIDTH, WINDOW_HEIGHT);
		GUIUtils.MyWindow(windowRect, DoWinScoreWindow, "Online Scores", skin.GetStyle("MyWindow"));
		
	}

    public void DoEmbeddedScoreWindow(int width) {
        DoScoreWindow(width);
    }

    void DoWinScoreWindow (int windowID)
	{
        // Content is drawn 13 pixels narrower than the window.
        DoScoreWindow(WINDOW_WIDTH - 13);
    }

    void DoScoreWindow(int width) { 
        GUILayout.BeginVertical(skin.GetStyle("BoxSemiTransparent"), GUILayout.Width(width));
        if (missionTitle != null) {
            GUIStyle txtStyle = new GUIStyle();
            txtStyle.fontSize = 20;
            txtStyle.normal.textColor = Color.white;
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(missionTitle, txtStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
			
		GUILayout.BeginHorizontal();
        GUILayout.Label("Time Range:");
		GUI.contentColor = timefilter == "1" ? Color.green : Color.white;
		if (GUILayout.Button("3 days")) {
			timefilter = "1";
			RetrieveScores(missionGUID);
		}
		GUI.contentColor = timefilter == "2" ? Color.green : Color.white;
		if (GUILayout.Button("1 week")) {
			timefilter = "2";
			RetrieveScores(missionGUID);
		}
		GUI.contentColor = timefilter == "0" ? Color.green : Color.white;
		if (GUILayout.Button("All Time")) {
			timefilter = "0";
			RetrieveScores(missionGUID);
		}
		GUI.contentColor = Color.white;
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("User Filter:", GUILayout.Width(65));
		// Typed filter text only takes effect when Apply, a time button or a sort header starts a
		// new request.
		userfilter = GUILayout.TextField(userfilter);
		GUILayout.Space(20);
		GUILayout.Label("Group Filter:", GUILayout.Width(75));
		groupfilter = GUILayout.TextField(groupfilter);
		if (GUILayout.Button("Apply")) {
			RetrieveScores(missionGUID);
		}
		GUILayout.EndHorizontal();
		
			GUIStyle headerStyle = new GUIStyle(GUI.skin.label);
			headerStyle.fontStyle = FontStyle.Bold;
			GUIStyle headerButStyle = new GUIStyle(GUI.skin.button);
			headerButStyle.fontStyle = FontStyle.Bold;
			
			GUILayout.BeginHorizontal("box");
			GUILayout.Label("#", headerStyle, GUILayout.Width(50));
			GUILayout.Label("Player", headerStyle, GUILayout.ExpandWidth(true));
			if (GUILayout.Button("Score", headerButStyle, GUILayout.Width(50))) {
				sort = "score";
				RetrieveScores(missionGUID);
			}
			if (GUILayout.Button("Time", headerButStyle, GUILayout.Width(60))) {
				sort = "time";
				RetrieveScores(missionGUID);
			}
			GUILayout.Space(20);
			GUILayout.EndHorizontal();
		
			scrollPos = GUILayout.BeginScrollView(scrollPos);
			if (scoreList == null) {
				GUILayout.Label("Retrieving scores....");
			} else {
				foreach (ScoreEntry e in scoreList) {
					GUILayout.BeginHorizontal("box");
					GUILayout.Label(e.rank.ToString(), GUILayout.Width(50));
					GUILayout.Label(e.user, GUILayout.ExpandWidth(true));
					GUILayout.Label(e.score.ToString(), GUILayout.Width(50));
					// Stored times are divided by 30 before formatting, as in the results window.
					GUILayout.Label(GameSpace.GetTimeString(e.time / 30f, false), GUILayout.Width(60));
					GUILayout.EndHorizontal();
				}
			}
			GUILayout.EndScrollView();

        if (scoresClosed != null) {
			if (GUILayout.Button("Close")) {
                // The object is deactivated before the delegate runs.
                gameObject.SetActiveRecursively(false);
				scoresClosed();
			}
		}
		GUILayout.EndVertical();
    }

    public delegate void ScoresClosed();
}
