/*
 * Shows one modal message window at a time for CRPL scripts and reports the chosen button back
 * through a callback. ShowInfoMessage creates the single shared panel on first use and fills in
 * its text and callback. OnGUI then draws the window each GUI pass until a button calls Close.
 */
using UnityEngine;

// The dialog a script shows with SHOWMESSAGEDIALOG: a message and two buttons.
public class CRPLInfoPanel : MonoBehaviour {
	// result is 1 for OK, 0 for cancel.
	public delegate void InfoMessageCallback(int id, int result);

	static CRPLInfoPanel instance;
	string message;
	int id;
	string okTitle;
	string cancelTitle;
	InfoMessageCallback callback;
	bool showing = false;

	public static void ShowInfoMessage(string message, int id, string okTitle, string cancelTitle, InfoMessageCallback callback) {
		// The panel is created lazily and reused. A new call replaces the message and callback of
		// any dialog still showing.
		if (!instance) {
			instance = new GameObject("CRPLInfoPanel").AddComponent<CRPLInfoPanel>();
		}
		instance.message = message;
		instance.id = id;
		// A null or empty OK title becomes "OK", so the window always has at least one button.
		instance.okTitle = okTitle == null || okTitle == string.Empty ? "OK" : okTitle;
		instance.cancelTitle = cancelTitle;
		instance.callback = callback;
		instance.showing = true;
	}

	void OnGUI() {
		if (showing) {
			GUIUtils.MyWindow(new Rect(Screen.width / 2 - 200, Screen.height / 2 - 100, 400, 200), DoWindow, "Message", GUI.skin.window);
		}
	}

	void DoWindow(int windowID) {
		GUILayout.Label(message);
		GUILayout.BeginHorizontal();
		if (GUILayout.Button(okTitle)) {
			Close(1);
		} else if (cancelTitle != null && cancelTitle != string.Empty && GUILayout.Button(cancelTitle)) {
			Close(0);
		}
		GUILayout.EndHorizontal();
	}

	void Close(int result) {
		// The window is hidden before the callback runs, and the callback gets the id stored when
		// the dialog was shown.
		showing = false;
		callback(id, result);
	}
}
