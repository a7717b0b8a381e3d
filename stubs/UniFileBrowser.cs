// Stand-in of the UniFileBrowser plug-in: a file window drawn with the IMGUI stand-in, listing
// the folder's files as buttons, with a name field, Open and Cancel.
using System.IO;
using UnityEngine;

public class UniFileBrowser : MonoBehaviour
{
	public delegate void FileCallback(string path);
	public delegate void CloseCallback();

	static UniFileBrowser instance;
	string path = string.Empty;
	string fileName = string.Empty;
	FileCallback openCallback;
	CloseCallback closeCallback;
	bool open;

	public static UniFileBrowser use
	{
		get
		{
			if (!instance) instance = new GameObject("UniFileBrowser").AddComponent<UniFileBrowser>();
			return instance;
		}
	}

	public void SetPath(string path) { this.path = path; }

	public void OpenFileWindow(FileCallback callback)
	{
		openCallback = callback;
		fileName = string.Empty;
		open = true;
	}

	public void SendWindowCloseMessage(CloseCallback callback) { closeCallback = callback; }

	void OnGUI()
	{
		if (!open) return;
		GUI.Window(9999, new Rect(0, 0, 400, 400), DrawWindow, "Open File");
	}

	void DrawWindow(int id)
	{
		GUILayout.Label(path);
		if (Directory.Exists(path))
		{
			foreach (string file in Directory.GetFiles(path))
			{
				if (GUILayout.Button(Path.GetFileName(file))) fileName = Path.GetFileName(file);
			}
		}
		fileName = GUILayout.TextField(fileName);
		if (GUILayout.Button("Open") && fileName != string.Empty)
		{
			open = false;
			openCallback(Path.Combine(path, fileName));
			if (closeCallback != null) closeCallback();
		}
		else if (GUILayout.Button("Cancel"))
		{
			open = false;
			if (closeCallback != null) closeCallback();
		}
	}
}
