/*
 * Holds the player's settings as static fields whose starting values act as defaults, loads them
 * from settings.xml with Read and stores them with Write. Read changes only the fields whose
 * element it finds, so a missing file or element leaves the current value in place. Write rebuilds
 * the whole document each time, so all fields are saved together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

// The player's settings, kept as an XML file in the settings folder.
public class GameSettings {
	public static bool licenseAccepted = false;
	public static bool fullScreen = false;
	public static int windowWidth = 1024;
	public static int windowHeight = 768;
	public static bool checkForUpdate = true;
	public static bool vsyncWhenPossible = true;
	public static float musicVolume = 1f;
	public static float soundEffectsVolume = 1f;
	public static bool disablePopupMainMenu = false;
	public static bool seenPrelude = false;
	public static bool demoScreenSeen = false;
	public static string lastLoadFileDir = string.Empty;
	public static string userName = string.Empty;
	public static string groupName = string.Empty;
	/// <summary>
	/// Read replaces this list with a new one, so a reference kept to the old list stops seeing
	/// changes after a load.
	/// </summary>
	public static List<int> dontShowAgainDialogIDs = new List<int>();
	// Where the online scores are posted and queried.
	public static string scoreServer = "https://scores.example/creeperworld3/";

	static string GetPath() {
		// GetAppDataDir creates the settings folder when it is absent, so the folder exists before
		// the file is saved.
		return FileManager.GetAppDataDir() + "settings.xml";
	}

	public static void Read() {
		if (!File.Exists(GetPath())) {
			return;
		}
		XmlDocument doc = new XmlDocument();
		// With no resolver, the loader does not fetch external DTDs or entities that the file
		// refers to.
		doc.XmlResolver = null;
		doc.Load(GetPath());
		// Each value below is read by its element name under this root, so the order of elements
		// in the file does not matter.
		XmlNode node = doc.SelectSingleNode("/GameSettings");
		licenseAccepted = ReadBool(node, "licenseAccepted", licenseAccepted);
		fullScreen = ReadBool(node, "fullScreen", fullScreen);
		// Width and height have no fallback helper, so each is checked for presence before being
		// read as an int.
		if (XMLHelper.NodeExists(node, "windowWidth")) windowWidth = XMLHelper.ReadIntNode(node, "windowWidth");
		if (XMLHelper.NodeExists(node, "windowHeight")) windowHeight = XMLHelper.ReadIntNode(node, "windowHeight");
		checkForUpdate = ReadBool(node, "checkForUpdate", checkForUpdate);
		vsyncWhenPossible = ReadBool(node, "vsyncWhenPossible", vsyncWhenPossible);
		musicVolume = ReadFloat(node, "musicVolume", musicVolume);
		soundEffectsVolume = ReadFloat(node, "soundEffectsVolume", soundEffectsVolume);
		disablePopupMainMenu = ReadBool(node, "disablePopupMainMenu", disablePopupMainMenu);
		seenPrelude = ReadBool(node, "seenPrelude", seenPrelude);
		demoScreenSeen = ReadBool(node, "demoScreenSeen", demoScreenSeen);
		lastLoadFileDir = ReadString(node, "lastLoadFileDir", lastLoadFileDir);
		userName = ReadString(node, "userName", userName);
		groupName = ReadString(node, "groupName", groupName);
		scoreServer = ReadString(node, "scoreServer", scoreServer);
		// The list is emptied first. The stored value is comma-joined ids, e.g. "3,17" gives [3,
		// 17]; an empty string gives an empty list because empty entries are dropped.
		dontShowAgainDialogIDs = new List<int>();
		foreach (string id in ReadString(node, "dontShowAgainDialogIDs", string.Empty).Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries)) {
			dontShowAgainDialogIDs.Add(int.Parse(id));
		}
	}

	public static void Write() {
		XmlDocument doc = new XmlDocument();
		// A fresh document is built on every save, so the file ends up with exactly these elements
		// and any other element in the old file is lost.
		XmlElement node = XMLHelper.WriteNode(doc, "GameSettings");
		// Booleans are stored as 1 or 0, and ReadBool treats any non-zero value as true.
		XMLHelper.WriteNode(node, "licenseAccepted", licenseAccepted ? 1 : 0);
		XMLHelper.WriteNode(node, "fullScreen", fullScreen ? 1 : 0);
		XMLHelper.WriteNode(node, "windowWidth", windowWidth);
		XMLHelper.WriteNode(node, "windowHeight", windowHeight);
		XMLHelper.WriteNode(node, "checkForUpdate", checkForUpdate ? 1 : 0);
		XMLHelper.WriteNode(node, "vsyncWhenPossible", vsyncWhenPossible ? 1 : 0);
		// Invariant culture keeps '.' as the decimal point, e.g. 0.5 is written "0.5" whatever the
		// system's culture, matching the parse in ReadFloat.
		XMLHelper.WriteNode(node, "musicVolume", musicVolume.ToString(System.Globalization.CultureInfo.InvariantCulture));
		XMLHelper.WriteNode(node, "soundEffectsVolume", soundEffectsVolume.ToString(System.Globalization.CultureInfo.InvariantCulture));
		XMLHelper.WriteNode(node, "disablePopupMainMenu", disablePopupMainMenu ? 1 : 0);
		XMLHelper.WriteNode(node, "seenPrelude", seenPrelude ? 1 : 0);
		XMLHelper.WriteNode(node, "demoScreenSeen", demoScreenSeen ? 1 : 0);
		XMLHelper.WriteNode(node, "lastLoadFileDir", lastLoadFileDir);
		XMLHelper.WriteNode(node, "userName", userName);
		XMLHelper.WriteNode(node, "groupName", groupName);
		XMLHelper.WriteNode(node, "scoreServer", scoreServer);
		XMLHelper.WriteNode(node, "dontShowAgainDialogIDs", string.Join(",", dontShowAgainDialogIDs.ConvertAll<string>(delegate(int i) { return i.ToString(); }).ToArray()));
		doc.Save(GetPath());
	}

	static bool ReadBool(XmlNode node, string name, bool current) {
		// A present element is read as an int and is true unless it is 0; an absent one keeps the
		// current value.
		return XMLHelper.NodeExists(node, name) ? XMLHelper.ReadIntNode(node, name) != 0 : current;
	}

	static float ReadFloat(XmlNode node, string name, float current) {
		float f;
		// Text that does not parse as a number keeps the current value, e.g. "0.75" gives 0.75
		// while "loud" leaves the volume unchanged.
		if (float.TryParse(XMLHelper.ReadStringNode(node, name), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f)) {
			return f;
		}
		return current;
	}

	static string ReadString(XmlNode node, string name, string current) {
		string s = XMLHelper.ReadStringNode(node, name);
		// Only null keeps the current value; any other text, even an empty one, replaces it.
		return s == null ? current : s;
	}
}
