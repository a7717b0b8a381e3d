/*
 * Holds a list of messages, each a text and a character index, and shows one at a time on a label
 * as "name: text"; the same list is edited through ShowEditGUI. Setting currentMessage clamps the
 * index and redraws, and Update repeats that each frame.
 */
using System.Collections.Generic;
using UnityEngine;

// A conversation: its messages, each with a character, shown one at a time on the dialog's label.
public class MessageDialogManager : MonoBehaviour {
	public class Message {
		public string text = string.Empty;
		public int character = 0;
	}

	public List<Message> messages = new List<Message>();
	public UILabel label;
	private int current = 0;

	// The message shown, kept within the messages.
	public int currentMessage {
		get {
			return current;
		}
		set {
			// The index stays within 0 to Count - 1, e.g. 7 with three messages becomes 2; with no
			// messages it becomes 0.
			current = Mathf.Clamp(value, 0, Mathf.Max(0, messages.Count - 1));
			ShowCurrent();
		}
	}

	void Awake() {
		if (label == null) {
			label = GetComponentInChildren<UILabel>();
		}
	}

	void Update() {
		// Assigning the index again each frame re-clamps it after a removal and puts edited text
		// on the label.
		currentMessage = current;
	}

	void ShowCurrent() {
		if (label == null) {
			return;
		}
		if (messages.Count == 0) {
			label.text = string.Empty;
			return;
		}
		Message m = messages[current];
		label.text = GetCharacterName(m.character) + ": " + m.text;
	}

	string GetCharacterName(int character) {
		string name = GameSpace.instance.customCharacters.GetCharacterNames()[character];
		// A character without a name is shown by its number, e.g. "Character 3".
		return name == null ? "Character " + character : name;
	}

	public void Show() {
		gameObject.SetActive(true);
		currentMessage = 0;
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	// Edits the messages; true when the editor is closed.
	public bool ShowEditGUI(int width, int height, bool showClose) {
		// The removal waits until the loop ends so the list is not changed while it is drawn; at
		// most one message is removed per call.
		int remove = -1;
		for (int i = 0; i < messages.Count; i++) {
			Message m = messages[i];
			GUILayout.BeginHorizontal("box");
			GUILayout.Label("Message " + i, GUILayout.Width(80));
			if (GUILayout.Button("<", GUILayout.Width(20)) && m.character > 0) {
				m.character--;
			}
			GUILayout.Label(GetCharacterName(m.character), GUILayout.Width(130));
			// Character indexes stay between 0 and CHARACTER_COUNT - 1.
			if (GUILayout.Button(">", GUILayout.Width(20)) && m.character < CustomCharacters.CHARACTER_COUNT - 1) {
				m.character++;
			}
			if (GUILayout.Button("Remove", GUILayout.Width(65))) {
				remove = i;
			}
			GUILayout.EndHorizontal();
			m.text = GUILayout.TextArea(m.text, GUILayout.Width(width - 30));
		}
		if (remove >= 0) {
			messages.RemoveAt(remove);
		}
		if (GUILayout.Button("Add Message")) {
			messages.Add(new Message());
		}
		return showClose && GUILayout.Button("CLOSE");
	}
}
