using UnityEngine;

public class SectorManager : MonoBehaviour {
	// The sector being played: 1 story, 100 prospector zone, 200 tormented space, 500 alpha,
	// 999 projects, 5 credits, -1 a loaded file.
	public static int ID = 0;
}
