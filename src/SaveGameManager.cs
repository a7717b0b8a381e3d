/*
 * Reads and writes artifacts.xml and missions.xml in the game data folder, passing each document
 * to the stats class that fills it or reads from it.
 */
using System.IO;
using System.Xml;

// Loads and saves the player's records as XML files in the game data folder.
public class SaveGameManager {
	static XmlDocument Load(string fileName) {
		string path = FileManager.GetBaseDataDir() + fileName;
		if (!File.Exists(path)) {
			// A missing file gives null, so the load methods leave the in-memory records as they
			// are.
			return null;
		}
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.Load(path);
		return doc;
	}

	public static void LoadArtifactStats() {
		XmlDocument doc = Load("artifacts.xml");
		if (doc != null) {
			ArtifactStats.ReadXML(doc);
		}
	}

	public static void SaveArtifactStats() {
		XmlDocument doc = new XmlDocument();
		ArtifactStats.WriteXML(doc);
		// Saving replaces the whole file with the current records.
		doc.Save(FileManager.GetBaseDataDir() + "artifacts.xml");
	}

	public static void LoadMissionStats() {
		XmlDocument doc = Load("missions.xml");
		if (doc != null) {
			MissionStats.ReadXML(doc);
		}
	}

	public static void SaveMissionStats() {
		XmlDocument doc = new XmlDocument();
		MissionStats.WriteXML(doc);
		doc.Save(FileManager.GetBaseDataDir() + "missions.xml");
	}
}
