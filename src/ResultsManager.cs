/*
 * Shows the end-of-mission results window with the current and best time and score, and lets the
 * player post the best result to the score server. Start sizes and centres the window, places the
 * ScoreViewerManager leaderboard under it, and loads the local mission stats. It also starts the
 * leaderboard query and, when dmdCode is set, the name lookup. Submitting packs the stats into
 * newline-separated text, appends an MD5 hash, ciphers it with RC4 and posts it as hex. The
 * asynchronous callback then sets scoreSubmittedState and callRetrieveScores, which OnGUI and
 * Update read on later frames.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Net;
using System.Xml;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

public class ResultsManager : MonoBehaviour {
	const int WINDOW_WIDTH = 350;
	/// <summary>
	/// Not const because Start recomputes it: 270, plus 75 for the name box when dmdCode is set,
	/// giving 345.
	/// </summary>
	int WINDOW_HEIGHT = 285;
	public GUISkin skin;
	ResultsGUI resultsGUI;
	[NonSerialized]
	public int scoreSubmittedState = 0; //0 = Not Submitted, 1 = Submitting, 2 = Submitted
	[NonSerialized]
	public string scoreSubmitError;
    [NonSerialized]
    public string sort = "score";
	
	/// <summary>
	/// Text of a server-side rejection, drawn in red under the name fields; each callback clears it
	/// before deciding.
	/// </summary>
	string submitErrorText;
	/// <summary>
	/// When non-null, the window grows, the online name is looked up and shown, and this code and
	/// the typed name go out with the score.
	/// </summary>
	public static string dmdCode;
	string playerNameText = string.Empty;
	string groupText = string.Empty;
	string missionNewName = string.Empty;
	/// <summary>
	/// Set by SubmitScoreCallback and cleared by Update, which then refreshes the leaderboard, so
	/// StartCoroutine is called from Update instead of from the upload callback.
	/// </summary>
	bool callRetrieveScores = false;
	
	public static string missionGUID = "f34c9a44783ab18d999f0505362f79c6";
    public static string missionTitle = "TEST";
    /// <summary>
    /// Stays null while the name lookup is pending or when there is no dmdCode. It is empty when
    /// the server has no name, otherwise it holds the name or a failure message; DoNameBox and the
    /// submit condition test these three states.
    /// </summary>
    public string missionName = null;
	
	/// <summary>
	/// Local stats for missionGUID; when null, OnGUI draws only a Continue button.
	/// </summary>
	public MissionStats.MissionData md;

    public ScoreViewerManager scoreViewerManager;

	
	GUIStyle windowStyle; 
	Rect windowRect;
	GUIStyle rateBarStyle;
	GUIStyle butStyle;
	
	[NonSerialized]
	public static ResultsManager instance;

	void Awake() {
		// DoScoreWindow reads the stats through this static instance.
		instance = this;
		windowStyle = new GUIStyle(skin.GetStyle("PropertyWindow"));
		rateBarStyle = new GUIStyle(skin.GetStyle("RateBar"));
	}
	
	// Use this for initialization
	void Start () {
		// Replaces the process-wide certificate policy with DummyPolicy and turns off the Expect:
		// 100-continue handshake for the WebClient posts that follow.
		ServicePointManager.CertificatePolicy = new DummyPolicy();
		ServicePointManager.Expect100Continue = false;
        
		WINDOW_HEIGHT = 270;
		if (dmdCode != null) WINDOW_HEIGHT += 75;
		
		// Centred horizontally and raised 155 pixels above centre; e.g. on 1280x720 with height
		// 270, x = 640 - 175 = 465 and y = 360 - 135 - 155 = 70.
		windowRect = new Rect((Screen.width/2) - (WINDOW_WIDTH/2), (Screen.height/2) - (WINDOW_HEIGHT/2) - 155, WINDOW_WIDTH, WINDOW_HEIGHT);
        
        scoreViewerManager.windowX = (Screen.width/2) - (ScoreViewerManager.WINDOW_WIDTH/2);
        // The leaderboard window starts 3 pixels below the bottom edge of the results window.
        scoreViewerManager.windowY = windowRect.y + windowRect.height + 3;
        

		md = MissionStats.GetData(missionGUID);

        scoreViewerManager.RetrieveScores(missionGUID);
		// Without a dmdCode no lookup runs, so missionName stays null.
		if (dmdCode != null) RetrieveName();
		
		GameSettings.Read();
		// Prefills the fields with the name and group saved by the last submit.
		playerNameText = GameSettings.userName;
		groupText = GameSettings.groupName;
	}
	
	// Update is called once per frame
	void Update () {
		if (callRetrieveScores) {
			callRetrieveScores = false;
            scoreViewerManager.RetrieveScores(missionGUID);
		}
	}
	
	void OnGUI () {
		// GUI.skin may only be used inside OnGUI, so the bold button style is built here on the
		// first call and kept.
		if (butStyle == null) {
			butStyle = new GUIStyle(GUI.skin.button);
			butStyle.fontStyle = FontStyle.Bold;
		}
        
		if (md != null) {
			GUIUtils.MyWindow(windowRect, DoScoreWindow, null, skin.GetStyle("MyWindow"));
		} else if (GUILayout.Button("Continue", butStyle)) {
			ResultsMenuHandler.ResultsClose();
		}
		
	}
	
	/// <summary>
	/// Window body: title, current and best time and score, then one block chosen by
	/// scoreSubmittedState. Stored times are divided by 30 before formatting, so a stored 900 is
	/// shown as 30.
	/// </summary>
	void DoScoreWindow (int windowID)
	{
		GUIStyle txtScoreStyle = new GUIStyle();
		txtScoreStyle.fontSize = 18;
		txtScoreStyle.normal.textColor = Color.white;
		
		GUIStyle txtMedStyle = new GUIStyle();
        txtMedStyle.fontSize = 16;
        txtMedStyle.normal.textColor = Color.white;
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Mission Results", txtMedStyle);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(missionTitle, txtMedStyle);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical(skin.GetStyle("BoxSemiTransparent"), GUILayout.Width(WINDOW_WIDTH-30));
		GUILayout.BeginHorizontal();
		GUI.contentColor = new Color(.9f, .9f, .9f);
			GUILayout.Label("Current Time:", txtMedStyle, GUILayout.Width(120));
		GUILayout.Label(GameSpace.GetTimeString(instance.md.lastCompletionTime / 30f, false), txtMedStyle);
		GUI.contentColor = Color.white;
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Best Time:", txtMedStyle, GUILayout.Width(120));
		GUILayout.Label(GameSpace.GetTimeString(instance.md.completionTime / 30f, false), txtScoreStyle);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUI.contentColor = new Color(.9f, .9f, .9f);
		GUILayout.Label("Current Score:", txtMedStyle, GUILayout.Width(120));
		GUILayout.Label(instance.md.lastScore.ToString(), txtMedStyle);
		GUI.contentColor = Color.white;
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Best Score:", txtMedStyle, GUILayout.Width(120));
		GUILayout.Label(instance.md.score.ToString(), txtScoreStyle);
		GUILayout.EndHorizontal();
		
		// States 0 and 1 both draw the name and group fields, but in state 1 the returned edits
		// are discarded, so the text being sent cannot change.
		if (scoreSubmittedState == 0 || scoreSubmittedState == 1) {
			GUILayout.BeginVertical();
			GUILayout.BeginHorizontal();
			GUILayout.Label("Name:", GUILayout.Width(100));
            if (scoreSubmittedState == 0) {
				playerNameText = GUILayout.TextField(playerNameText);
				// Caps the name at 28 characters; 30 typed letters keep the first 28.
				if (playerNameText.Length > 28) playerNameText = playerNameText.Substring(0, 28);
			} else {
				GUILayout.TextField(playerNameText);
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Group(optional):", GUILayout.Width(100));
            if (scoreSubmittedState == 0) {
				groupText = GUILayout.TextField(groupText);
				if (groupText.Length > 28) groupText = groupText.Substring(0, 28);
			} else {
				GUILayout.TextField(groupText);
			}
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			if (submitErrorText != null) {
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUI.contentColor = Color.red;
				GUILayout.Label(submitErrorText);
				GUI.contentColor = Color.white;
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			}
			if (dmdCode != null) DoNameBox();
			// With a dmdCode, the submit buttons wait until the name lookup has finished, so a new
			// name is only offered once the current naming state is known.
			if ((dmdCode == null || missionName != null)) { //Show Score Submit
                if (scoreSubmittedState == 0) {
                    // The yellow hint shows while the stored flag for this mission is false;
                    // SubmitScoreCallback sets it to true after a successful submit.
                    if (!MissionStats.GetSubmittedScore(missionGUID)) {
                        GUILayout.BeginHorizontal();
                        GUILayout.FlexibleSpace();
                        GUI.contentColor = Color.yellow;
                        GUILayout.Label("New or improved score/time. Submit it!");
                        GUI.contentColor = Color.white;
                        GUILayout.FlexibleSpace();
                        GUILayout.EndHorizontal();
                    }
					GUI.contentColor = Color.green;
					if (GUILayout.Button("Submit Score", butStyle)) {
						SubmitScore(playerNameText, groupText);
					}
					GUI.contentColor = Color.white;
					if (GUILayout.Button("Continue Without Submitting", butStyle)) {
						ResultsMenuHandler.ResultsClose();
					}
				} else {
					GUILayout.Label("Submitting Score...");
				}
			}
		} else if (instance.scoreSubmittedState == 2) {
			GUILayout.Label("SCORE SUBMITTED!");
			GUI.contentColor = Color.green;
			if (GUILayout.Button("Continue", butStyle)) {
				ResultsMenuHandler.ResultsClose();
			}
			GUI.contentColor = Color.white;
		}
		

		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Draws the online name box inside DoScoreWindow's layout: "Retrieving...." while missionName
	/// is null, a field for a new name when it is empty, otherwise the name itself.
	/// </summary>
	public void DoNameBox() {
        GUIStyle titleStyle = new GUIStyle();
        titleStyle.fontSize = 14;
        titleStyle.normal.textColor = Color.white;

        GUIStyle txtMedStyle = new GUIStyle();
        txtMedStyle.fontSize = 13;
        txtMedStyle.normal.textColor = Color.white;

        GUIStyle txtStyle = new GUIStyle();
        txtStyle.fontSize = 9;
        txtStyle.normal.textColor = Color.white;

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical("box", GUILayout.Width(WINDOW_WIDTH - 45));
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label("Online DMD Name", titleStyle);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        if (missionName == null) {
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label("Retrieving....", txtMedStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        } else if (missionName == string.Empty) {
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label("Not Named.  You can name it!", txtMedStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label("(Only Letters, Numbers, _ -  allowed.)", txtStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            missionNewName = GUILayout.TextField(missionNewName, GUILayout.Width(220));
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();


            // After each edit, strips everything except space, apostrophe, letters, digits,
            // underscore and hyphen, then caps the result at 28; e.g. "My Map!#1" becomes "My
            // Map1".
            missionNewName = System.Text.RegularExpressions.Regex.Replace(missionNewName, "[^ 'a-zA-Z0-9_-]+", string.Empty);
            if (missionNewName.Length > 28) missionNewName = missionNewName.Substring(0, 28);

        } else {
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(missionName, txtMedStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
	}

	/// <summary>
	/// A null or empty user returns before anything changes. Otherwise the name and group are
	/// saved, the state moves to 1 and the best stats are posted; the new name and the code are
	/// only sent when dmdCode is set.
	/// </summary>
	public void SubmitScore (string user, string grp) {
		if (user == null || user == string.Empty) return;
		GameSettings.userName = user;
		GameSettings.groupName = grp;
		GameSettings.Write();
		scoreSubmittedState = 1;

		string sdmd = null;
		string mname = null;
		if (dmdCode != null) {
			sdmd = dmdCode;
			mname = missionNewName;
		}
		// Sends the best score and time, not the last run's values.
		SubmitScore (missionGUID, missionTitle, "1.79", FileManager.GetKey(), user, grp, md.score, md.completionTime, md.playCount, md.lastPlayed, mname, sdmd);
	}
	
    /// <summary>
    /// Builds thirteen lines, each ending in a newline: "1", the id, title, version, key, user,
    /// group, score, time, play count, last played, name and code. A null name or code is replaced
    /// by an empty line, so the line count stays fixed.
    /// </summary>
    private void SubmitScore(string missionGUID, string title, string version, string key, string user, string grp,
                            int score, int time, int playCount, long lastPlayed, string name, string code) {
		if (name == null) name = string.Empty;
		if (code == null) code = string.Empty;
        string sd = "1";
        sd += "\n";
        sd += missionGUID;
        sd += "\n";
        sd += title;
        sd += "\n";
		sd += version;
		sd += "\n";
		sd += key;
        sd += "\n";
        sd += user;
		sd += "\n";
		sd += grp;
		sd += "\n";
        sd += score;
        sd += "\n";
        sd += time;
        sd += "\n";
        sd += playCount;
        sd += "\n";
		sd += lastPlayed;
		sd += "\n";
		sd += name;
		sd += "\n";
		sd += code;
		sd += "\n";
        // The hash covers every line including the final newline and is appended without one; the
        // whole text is then ciphered and hex-encoded into the single form field scoredata.
        string hash = MD5.Hash(System.Text.Encoding.UTF8.GetBytes(sd));
        sd += hash;

        byte[] bytes = RC4.Cipher("RC4_KEY_PLACEHOLDER", sd);
        string hex = RC4.GetHexFromBytes(bytes);

        WebClient client = new WebClient();
        // This method returns before the upload ends; the reply arrives in SubmitScoreCallback.
        client.UploadValuesCompleted += new UploadValuesCompletedEventHandler(SubmitScoreCallback);
        
        System.Collections.Specialized.NameValueCollection data = new System.Collections.Specialized.NameValueCollection();
        data.Add("scoredata", hex);
        
        client.UploadValuesAsync(new Uri(GameSettings.scoreServer + "submitScore.php"), "POST", data);
    }
    
    #region submit score callback

    /// <summary>
    /// Disposes the client, then reads the reply by its first character: "1" is success, "2" means
    /// the name is taken, "3" carries a message, and anything else silently returns to state 0. A
    /// network failure also returns to 0 but skips the leaderboard refresh that every server reply
    /// triggers.
    /// </summary>
    void SubmitScoreCallback(object sender, UploadValuesCompletedEventArgs e) {
		((WebClient)sender).Dispose();
		submitErrorText = null;
		if (e.Error != null) {
			Debug.Log("WWW Error: " + e.Error.Message);
			scoreSubmittedState = 0;
			scoreSubmitError = e.Error.Message;
		} else {
			string response = System.Text.Encoding.ASCII.GetString(e.Result);
			response = response.Trim();
			if (response.StartsWith("1")) {
				scoreSubmittedState = 2;
				MissionStats.SetSubmittedScore(missionGUID, true);
				if (dmdCode != null && missionNewName != null && missionNewName != string.Empty) {
					// The shown title becomes the chosen online name only when one was typed.
					missionTitle = missionNewName;
				}
			} else if (response.StartsWith("2")) {
				scoreSubmittedState = 0;
				submitErrorText = "DMD name NOT submitted. Name already taken!";
			} else if (response.StartsWith("3")) {
				scoreSubmittedState = 0;
				string msg = "Error";
				// Skips the code and one separator; e.g. "3 Bad key" shows "Bad key", while a bare
				// "3" shows "Error".
				if (response.Length > 1) msg = response.Substring(2);
				submitErrorText = msg;
			} else {
				scoreSubmittedState = 0;
			}
			callRetrieveScores = true;

		}
	}

    #endregion

	//DMD naming

	void RetrieveName () {
		// The cache is checked first; the server is queried only when it returns null.
		missionName = DMDNameCache.GetName(dmdCode);
		if (missionName == null) StartCoroutine(RetrieveNameCo());
	}

	IEnumerator RetrieveNameCo () {
		string url = GameSettings.scoreServer + "dmdNameQuery.php";
		WWWForm form = new WWWForm();
		form.AddField("gameUID", ResultsManager.missionGUID);
		WWW www = new WWW(url, form);
		yield return www;
		try {
			string result = www.text;
			XmlDocument doc = new XmlDocument();
			// With no resolver, LoadXml does not fetch external DTDs or entities.
			doc.XmlResolver = null;
			doc.LoadXml(result);
			ParseName(doc);
		} catch (Exception e) {
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
            // Any failure leaves a non-empty message, which DoNameBox shows as the name and which
            // unblocks the submit buttons.
            missionName = "Name could not be retrieved.";
		}
		
	}

	void ParseName(XmlDocument doc) {
		XmlNode root = doc.SelectSingleNode("/record");
		missionName = XMLHelper.ReadStringNode(root, "missionName");
		// A missing node becomes empty, meaning "not named", which opens the field for a new name.
		if (missionName == null) missionName = string.Empty;
	}
	
	
	
	/// <summary>
	/// Accepts a certificate only when the reported problem code is 0; Start installs it for all
	/// later web requests.
	/// </summary>
	public class DummyPolicy : ICertificatePolicy {
		public bool CheckValidationResult ( ServicePoint srvPoint, X509Certificate certificate,
		                                   WebRequest request, int certificateProblem ) {
			return certificateProblem == 0;
		}
	}
}
