/*
 * Leaves the results screen: OnClick reacts only to ResultsCloseButton, and ResultsClose loads
 * MainMenu, DemoScreen or Gal.
 */
using UnityEngine;

public class ResultsMenuHandler : MonoBehaviour {
	public void OnClick ()
	{
		if (UICamera.lastHit.transform.name == "ResultsCloseButton")
		{
			ResultsClose();
		}
	}

	public static void ResultsClose()
	{
		if (SectorManager.ID == -1) {
			Application.LoadLevel("MainMenu");
		} else if (ResultsManager.missionGUID == "Starsync") {
			GameSettings.demoScreenSeen = true;
			GameSettings.Write();
			Application.LoadLevel("DemoScreen");
		} else {
			Application.LoadLevel("Gal");
		}
		

	}
}
