/*
 * Keeps one record per mission GUID in a static dictionary, loaded from missions.xml through
 * SaveGameManager on the first GetData call and written back whole by SetData. SetData and the
 * helpers go through GetData, so the load has happened before they change the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

// The player's record of each mission played, kept in the game data folder.
public class MissionStats {
	public class MissionData {
		public string missionGUID;
		// Times are in game frames, 30 a second.
		public int lastCompletionTime;
		public int completionTime;
		public int lastScore;
		public int score;
		public int playCount;
		public long lastPlayed;
		public bool submittedScore;

		public XmlNode WriteXML(XmlNode doc) {
			// Records use short tag names: g for the GUID, then lct, ct, ls, s, pc, lp and ss for
			// the fields in the order declared above.
			XmlElement node = XMLHelper.WriteNode(doc, "MissionData");
			XMLHelper.WriteNode(node, "g", missionGUID);
			XMLHelper.WriteNode(node, "lct", lastCompletionTime);
			XMLHelper.WriteNode(node, "ct", completionTime);
			XMLHelper.WriteNode(node, "ls", lastScore);
			XMLHelper.WriteNode(node, "s", score);
			XMLHelper.WriteNode(node, "pc", playCount);
			XMLHelper.WriteNode(node, "lp", lastPlayed);
			XMLHelper.WriteNode(node, "ss", submittedScore ? 1 : 0);
			return node;
		}

		public void ReadXML(XmlNode node) {
			missionGUID = XMLHelper.ReadStringNode(node, "g");
			lastCompletionTime = XMLHelper.ReadIntNode(node, "lct");
			completionTime = XMLHelper.ReadIntNode(node, "ct");
			lastScore = XMLHelper.ReadIntNode(node, "ls");
			score = XMLHelper.ReadIntNode(node, "s");
			playCount = XMLHelper.ReadIntNode(node, "pc");
			lastPlayed = XMLHelper.ReadLongNode(node, "lp");
			// A stored 1, or any other non-zero value, reads as submitted.
			submittedScore = XMLHelper.ReadIntNode(node, "ss") != 0;
		}
	}

	private static bool initialized = false;
	private static Dictionary<string, MissionData> data = new Dictionary<string, MissionData>();

	public static MissionData GetData(string guid) {
		// The file is read only once; later calls use the dictionary, so changes made to the file
		// while running are not seen.
		if (!initialized) {
			SaveGameManager.LoadMissionStats();
			initialized = true;
		}
		if (guid != null && data.ContainsKey(guid)) {
			return data[guid];
		}
		return null;
	}

	public static void SetData(MissionData md) {
		// Calling GetData first forces the initial load; otherwise a later first load would
		// replace the dictionary and drop this record.
		GetData(md.missionGUID);
		data[md.missionGUID] = md;
		// Every change rewrites the whole file.
		SaveGameManager.SaveMissionStats();
	}

	// A mission has a record once it has been completed.
	public static bool IsMissionComplete(string guid) {
		return GetData(guid) != null;
	}

	public static bool GetSubmittedScore(string guid) {
		MissionData md = GetData(guid);
		return md != null && md.submittedScore;
	}

	public static void SetSubmittedScore(string guid, bool submitted) {
		MissionData md = GetData(guid);
		// A mission without a record does not get one here; the flag is set only on existing
		// records.
		if (md != null) {
			md.submittedScore = submitted;
			SetData(md);
		}
	}

	public static XmlNode WriteXML(XmlDocument doc) {
		XmlElement node = doc.CreateElement("MissionStats");
		doc.AppendChild(node);
		foreach (KeyValuePair<string, MissionData> kv in data) {
			kv.Value.WriteXML(node);
		}
		return node;
	}

	public static void ReadXML(XmlDocument doc) {
		// A fresh dictionary replaces the old one; when two records share a GUID, the later one
		// wins.
		data = new Dictionary<string, MissionData>();
		foreach (XmlNode childNode in doc.SelectSingleNode("/MissionStats").ChildNodes) {
			MissionData md = new MissionData();
			md.ReadXML(childNode);
			data[md.missionGUID] = md;
		}
	}
}
