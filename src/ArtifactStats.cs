/*
 * Keeps one static table of collected artifact records, keyed by GUID string, and turns it to and
 * from XML. GetArtifactCount and GetData call SaveGameManager.LoadArtifactStats once before their
 * first lookup. SetData goes through GetData to trigger that load, then stores the record and
 * calls SaveGameManager.SaveArtifactStats after every change. ReadXML replaces the whole table
 * with the records under the document's ArtifactStats root.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;

public class ArtifactStats 
{
    public enum ARTIFACT_TYPE { SHIELD_KEY, PROSPECTOR_TYPE0, PROSPECTOR_TYPE1, PROSPECTOR_TYPE2 }

    public class ArtifactData
    {
        public ARTIFACT_TYPE artifactType;
        public string artifactGUID;
        public string artifactName;
        public long collectionTime;
        public string mapGUID;
        public int sectorID;
        
        public ArtifactData() { }
        
        public ArtifactData(ARTIFACT_TYPE artifactType, string guid, string name, long time, string mapGUID, int sectorID)
        {
            this.artifactType = artifactType;
            this.artifactGUID = guid;
            this.artifactName = name;
            this.collectionTime = time;
            this.mapGUID = mapGUID;
            this.sectorID = sectorID;
        }
        
        public XmlElement GetXMLRoot(XmlNode doc)
        {
            return XMLHelper.WriteNode(doc, "ArtifactData");
        }
        
        public XmlNode WriteXML(XmlNode doc)
        {
            XmlElement node = GetXMLRoot(doc);
            // The type is stored as the enum's integer value, so reordering ARTIFACT_TYPE changes
            // what saved numbers mean.
            XMLHelper.WriteNode(node, "a", (int)artifactType);
            XMLHelper.WriteNode(node, "g", artifactGUID);
            XMLHelper.WriteNode(node, "n", artifactName);
            XMLHelper.WriteNode(node, "t", collectionTime);
            XMLHelper.WriteNode(node, "m", mapGUID);
            XMLHelper.WriteNode(node, "s", sectorID);
            return node;
        }
        
        public void ReadXML(XmlNode node)
        {
            // A record with no "a" element reads as SHIELD_KEY.
            if (XMLHelper.NodeExists(node, "a"))
            {
                artifactType = (ARTIFACT_TYPE)XMLHelper.ReadIntNode(node, "a");
            }
            else 
            {
                artifactType = ARTIFACT_TYPE.SHIELD_KEY;
            }
            artifactGUID = XMLHelper.ReadStringNode(node, "g");
            artifactName = XMLHelper.ReadStringNode(node, "n");
            collectionTime = XMLHelper.ReadLongNode(node, "t");
            mapGUID = XMLHelper.ReadStringNode(node, "m");
            sectorID = XMLHelper.ReadIntNode(node, "s");
        }
    }
    
    /// <summary>
    /// The flag is set only after LoadArtifactStats returns, so a load that throws is tried again
    /// on the next lookup.
    /// </summary>
    private static bool initialized = false;
    private static Dictionary<string, ArtifactData> data = new Dictionary<string, ArtifactData>();
    
    public static int GetArtifactCount(int sectorID, ARTIFACT_TYPE type)
    {
        if (!initialized)
        {
            SaveGameManager.LoadArtifactStats();
            initialized = true;
        }

        int count = 0;
        // Counts by scanning every record; with records in sectors 3, 3 and 5 of the asked type,
        // sector 3 gives 2.
        foreach (KeyValuePair<string, ArtifactData> kv in data)
        {
            if (kv.Value.sectorID == sectorID && kv.Value.artifactType == type)
                count++;
        }
        return count;
    }
    
    public static ArtifactData GetData(string guid)
    {
        if (!initialized)
        {
            SaveGameManager.LoadArtifactStats();
            initialized = true;
        }
        // A null table is replaced with an empty one, so the lookup returns null instead of
        // failing.
        if (data == null)
        {
            data = new Dictionary<string, ArtifactData>();
        }
        if (data.ContainsKey(guid))
        {
            return data[guid];
        }
        else
        {
            return null;
        }
    }
    
    public static void SetData(ArtifactData ad)
    {
        // Loads the saved records first, so that the save below keeps them.
        GetData(ad.artifactGUID);
        if (data == null)
        {
            data = new Dictionary<string, ArtifactData>();
        }
        // The indexer replaces an existing record with the same GUID instead of throwing as Add
        // would.
        data[ad.artifactGUID] = ad;
        SaveGameManager.SaveArtifactStats();
    }
    
    public static XmlNode WriteXML(XmlDocument doc)
    {
        // The root is appended to the document itself, and an XmlDocument takes only one root
        // element, so the document must be empty.
        XmlElement node = doc.CreateElement("ArtifactStats");
        doc.AppendChild(node);
        foreach (KeyValuePair<string, ArtifactData> kv in data)
        {
            kv.Value.WriteXML(node);
        }
        return node;
    }
    
    public static void ReadXML(XmlDocument doc)
    {
        // Records held before the read are dropped, not merged.
        data = new Dictionary<string, ArtifactData>();
        // The document's root element must be named ArtifactStats.
        XmlNode node = doc.SelectSingleNode("/ArtifactStats");
        
        foreach (XmlNode childNode in node.ChildNodes)
        {
            ArtifactData ad = new ArtifactData();
            ad.ReadXML(childNode);
            // If two children share a GUID, the later one wins.
            data[ad.artifactGUID] = ad;
        }
    }
}
