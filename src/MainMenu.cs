using UnityEngine;
using System.Collections;

public class MainMenu : MonoBehaviour
{
	public static MainMenu instance;

	public static bool jumpIntoWorldMachine = false;
	public static bool jumpIntoColonialSpace = false;
	public static string jumpIntoColonialSpacePlayMap = null;

	public GameObject audioControllerRef;
	public GameObject planet0;
	public MainMenuSpriteManager settingsSprite;
	public MainMenuSpriteManager creditsSprite;
	public MainMenuSpriteManager KCSprite;
	public MainMenuSpriteManager worldMachineSprite;
	public MainMenuSpriteManager exitGameSprite;
	public MainMenuSpriteManager loadFileSprite;
	public EntryManager arcEternalEntry;
	public EntryManager prospectorZoneEntry;
	public EntryManager tormentedSpaceEntry;
	public EntryManager alphaSectorEntry;
	public EntryManager colonialSpaceEntry;
	public EntryManager projectsEntry;
	public GameObject demoTitle;
	public GameObject demoBuyPanel;

	public StartHereManager startHereIndicator;
	public WorldMachineManager worldMachineManager;
	public ColonialSpaceManager colonialSpaceManager;

	public GameObject popupHelp;

	string news
	{
		get
		{
			return _news;
		}
		set
		{
			_news = value;
		}
	}

	private int lastScreenWidth = -1;
	private int lastScreenHeight = -1;


	public static bool resolutionSet = false;
	static bool phoned = false;
	static bool updateChecked = false;
	static bool newVersionAvailable = false;
	public GUISkin skin;
	public GameObject updatePanel;

	string _news;

	bool overWorldMachineSprite = false;
	bool overCreditsSprite = false;

	static public bool focused = true;
	static public WindowUtil windowUtil = new WindowUtil();

	static bool appQuit = false;

	void Awake()
	{
		SplashManager.SetDefaultCulture();

		instance = this;

		Debug.Log("Using base settings dir: " + FileManager.GetAppDataDir());
		Debug.Log("Using base game data dir: " + FileManager.GetBaseDataDir());

		Debug.Log("Shader Quality: " + SystemInfo.graphicsShaderLevel);
		Debug.Log("Quality: " + QualitySettings.GetQualityLevel());		

		demoTitle.SetActive(true);
		colonialSpaceEntry.transform.Find("EntryTitle2").gameObject.SetActive(false);
		NGUITools.SetActive(demoBuyPanel, true);

		System.Net.ServicePointManager.CertificatePolicy = new DummyPolicy();
		System.Net.ServicePointManager.Expect100Continue = false;

		if (GameSpace.appStartTime == 0)
		{
			GameSpace.appStartTime = System.DateTime.Now.Ticks;
		}

		UILabel ver = UberFind.Find("UI Root (2D)", "GameVersion").GetComponent<UILabel>();
		ver.text = Version.GAME_VERSION.ToString();
		Debug.Log("Game Version: " + Version.GAME_VERSION.ToString());

		if (!GameObject.Find("AudioController"))
		{
			GameObject ac = (GameObject)Instantiate(audioControllerRef);
			ac.name = "AudioController";
		}

		GameSettings.Read();

		if (ValidateKey())
		{

			InputManager.Read();
			if (!resolutionSet)
			{
				SetFullScreen(GameSettings.fullScreen, GameSettings.windowWidth, GameSettings.windowHeight);
	#if UNITY_WEBPLAYER
				Screen.SetResolution(Screen.width, Screen.height, GameSettings.fullScreen);
	#endif
				resolutionSet = true;
			}
			else
			{
				SetCameraSize(Screen.currentResolution.height);
			}
			if (!updateChecked && GameSettings.checkForUpdate)
			{
				UpdateCheck();
			}

		}



		if (GameSettings.vsyncWhenPossible)
		{
			if (Screen.currentResolution.refreshRate == 60)
			{
				QualitySettings.vSyncCount = 2;

			}
			else
			{
				QualitySettings.vSyncCount = 0;
			}
		}
		else
		{
			QualitySettings.vSyncCount = 0;
		}
		Application.targetFrameRate = 30;

		if (newVersionAvailable)
		{
			ShowUpdatePanel();
		}
	}

	void OnDestroy()
	{
		instance = null;
	}

	void Start()
	{
		Application.targetFrameRate = 30;
		SoundManager.SetMusicVolume(GameSettings.musicVolume);
		SoundManager.SetEffectsVolume(GameSettings.soundEffectsVolume);
		
		AudioController.PlayMusic("Main-Screen-Theme");

		if (jumpIntoWorldMachine)
		{
			jumpIntoWorldMachine = false;
			worldMachineManager.gameObject.active = true;
		}

		if (jumpIntoColonialSpace)
		{
			jumpIntoColonialSpace = false;
			colonialSpaceManager.Show(true);
		}

		arcEternalEntry.locked = false;
		prospectorZoneEntry.locked = true;
		tormentedSpaceEntry.locked = true;
		alphaSectorEntry.locked = true;
		projectsEntry.locked = true;
		colonialSpaceEntry.locked = true;
		worldMachineSprite.GetComponent<MainMenuSpriteManager>().locked = true;
		loadFileSprite.GetComponent<MainMenuSpriteManager>().locked = true;
		creditsSprite.GetComponent<MainMenuSpriteManager>().locked = true;		


		startHereIndicator.gameObject.SetActiveRecursively(!MissionStats.IsMissionComplete("Tempus"));
	}

	IEnumerator Phone()
	{
		string url = "http://daltador.com/creeperworld3/alphaCheck.php";

		WWWForm form = new WWWForm();
		string k = FileManager.GetKey();
		if (k == null || k == string.Empty) { k = "NOKEY"; }
		form.AddField("k", k);

		WWW www = new WWW(url, form);
		yield return www;
		string result = www.text.Trim();

		if (result != "1")
		{
			Application.LoadLevel("KeyEntry");
		}
		else
		{
			phoned = true;
		}

	}

	void UpdateCheck()
	{
		updateChecked = true;
		System.Net.WebClient client = new System.Net.WebClient();
		client.UploadValuesCompleted += new System.Net.UploadValuesCompletedEventHandler(UpdateCallback);

		System.Collections.Specialized.NameValueCollection data = new System.Collections.Specialized.NameValueCollection();
		data.Add("version", Version.GAME_VERSION.ToString());

		client.UploadValuesAsync(new System.Uri(GameSettings.scoreServer + "updateCheck.php"), "POST", data);
	}

	void UpdateCallback(object sender, System.Net.UploadValuesCompletedEventArgs e)
	{
		if (e.Error != null)
		{
		}
		else
		{
			string webVersion = System.Text.Encoding.ASCII.GetString(e.Result);
			webVersion = webVersion.Trim();
			string webVersionUpper = webVersion.ToUpper();

			string thisVersion = Version.GAME_VERSION.ToString();

			string thisVersionUpper = thisVersion.ToUpper();

			if (webVersionUpper.StartsWith("VER=") && webVersionUpper.Length >= 5)
			{
				webVersionUpper = webVersionUpper.Substring(4);

				float result;
				if (float.TryParse(thisVersionUpper, out result))
				{
					float webResult = 0;
					float.TryParse(webVersionUpper, out webResult);

					if (webResult > result)
					{
						newVersionAvailable = true;
					}
				}
			}
		}

	}

	void NewsCheck()
	{
	}

	void NewsCallback(object sender, System.Net.UploadValuesCompletedEventArgs e)
	{
		if (e.Error != null)
		{
			news = null;
		}
		else
		{
			news = System.Text.Encoding.ASCII.GetString(e.Result);
		}

	}

	void ShowUpdatePanel()
	{
		NGUITools.SetActive(updatePanel, true);
	}

	private void CheckForResolutionChange()
	{
		if (!Screen.fullScreen)
		{
			if (Screen.width != lastScreenWidth ||
				Screen.height != lastScreenHeight)
			{
				lastScreenWidth = Screen.width;
				lastScreenHeight = Screen.height;

				GameSettings.Read();
				GameSettings.windowWidth = lastScreenWidth;
				GameSettings.windowHeight = lastScreenHeight;
				GameSettings.Write();

				SetCameraSize(Screen.height);

			}


		}
	}

	public static void SetFullScreen(bool fullScreen, int windowWidth, int windowHeight)
	{
		if (fullScreen)
		{
			if (Screen.width != windowWidth ||
				Screen.height != windowHeight ||
				!Screen.fullScreen)
			{
				
	#if UNITY_STANDALONE_WIN && !UNITY_WEBPLAYER
					Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
	#elif UNITY_STANDALONE_OSX && !UNITY_WEBPLAYER
					Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
	#endif
			}
		}
		else
		{
			if (
				Screen.width != windowWidth ||
				Screen.height != windowHeight ||
				Screen.fullScreen
				)
			{
				Screen.SetResolution(
					windowWidth,
					windowHeight,
					false
				);
			}
		}
	}

	public static void SetCameraSize(int screenHeight)
	{
		Camera.main.orthographicSize = screenHeight/2;
	}

	bool ValidateKey()
	{
		if (!GameSettings.licenseAccepted)
		{
			Application.LoadLevel("KeyEntry");
			return false;
		}

		return true;
	}

	void Update()
	{
		CheckForResolutionChange();

		if (InputManager.GetKeyDown("ExitGame"))
		{
			Debug.Log("Key Exit");
			QuitGame();
		}
		else
		{
			GameObject o = GetGameObjectUnderMouse();

			if (o == null || 
				o != worldMachineSprite.gameObject &&
				worldMachineSprite.transform != o.transform.parent)
			{
				if (overWorldMachineSprite)
				{
					overWorldMachineSprite = false;
					NGUITools.SetActive(popupHelp, false);
				}
			}


			if (o == null ||
				o != creditsSprite.gameObject &&
				creditsSprite.transform != o.transform.parent)
			{
				if (overCreditsSprite)
				{
					overCreditsSprite = false;
					NGUITools.SetActive(popupHelp, false);
				}
			}

			if (o != null)
			{
				settingsSprite.highlight = (o == settingsSprite.gameObject || settingsSprite.transform == o.transform.parent);
				creditsSprite.highlight = (o == creditsSprite.gameObject || creditsSprite.transform == o.transform.parent);
				KCSprite.highlight = (o == KCSprite.gameObject || KCSprite.transform == o.transform.parent);
				worldMachineSprite.highlight = (o == worldMachineSprite.gameObject || worldMachineSprite.transform == o.transform.parent);
				exitGameSprite.highlight = (o == exitGameSprite.gameObject || exitGameSprite.transform == o.transform.parent);
				loadFileSprite.highlight = (o == loadFileSprite.gameObject || loadFileSprite.transform == o.transform.parent);

				if (!GameSettings.disablePopupMainMenu)
				{

					if (o == worldMachineSprite.gameObject ||
						worldMachineSprite.transform == o.transform.parent &&
						!overWorldMachineSprite)
					{
						overWorldMachineSprite = true;
						NGUITools.SetActive(popupHelp, true);
						string t = "[ffffd0](D)ial (M)ap (D)evice.[ffffff]\nDial up the map of your nightmares.\nComplete and get online naming rights!";
						if (worldMachineSprite.GetComponent<MainMenuSpriteManager>().locked)
						{
							t += "\n[ff5050]To Access:\n[ff0000]Not available in the DEMO.";
						}
						popupHelp.GetComponentInChildren<UILabel>().text = t;
						popupHelp.GetComponent<NGUIFollower>().target = worldMachineSprite.transform;
					}
					else if (o == creditsSprite.gameObject ||
							creditsSprite.transform == o.transform.parent &&
							!overCreditsSprite)
					{
						overCreditsSprite = true;
						NGUITools.SetActive(popupHelp, true);
						string t = null;
						if (creditsSprite.GetComponent<MainMenuSpriteManager>().locked)
						{
							t = "[ffffd0]Credits[ffffff]\nWhat could be so special about Credits\nthat they are locked?";
						}
						else
						{
							t = "[ffffd0]Credits[ffffff]\nExplore the dungeon...";
						}
						if (creditsSprite.GetComponent<MainMenuSpriteManager>().locked) { t += "\n[ff5050]To Access:\n[ff0000]Not available in the DEMO."; }
						popupHelp.GetComponentInChildren<UILabel>().text = t;
						popupHelp.GetComponent<NGUIFollower>().target = creditsSprite.transform;
					}

				}



			}
			else
			{
				settingsSprite.highlight = false;
				creditsSprite.highlight = false;
				KCSprite.highlight = false;
				worldMachineSprite.highlight = false;
				exitGameSprite.highlight = false;
				loadFileSprite.highlight = false;
			}
			if (newVersionAvailable && updatePanel != null && !updatePanel.active)
			{
				ShowUpdatePanel();
			}
			if (Input.GetMouseButtonDown(0))
			{
				OnMyMouseDown();
			}
		}
    }

	public void OnMouseEnterEntryManager(EntryManager em)
	{
		string popupHelpText = string.Empty;

		if (em.name == "ArcEternalEntrySprite")
		{
			popupHelpText = "[ffffd0]Story Mode.[ffffff]\nPlay and complete missions to unlock\nother sectors.";
		}
		else if (em.name == "ProspectorZoneEntrySprite")
		{
			popupHelpText = "[ffffd0]Many worlds... many Artifacts of Odin.[ffffff]\nPlay missions and collect as many\nArtifacts of Odin as you can.";
			if (prospectorZoneEntry.locked) { popupHelpText += "\n[ff5050]To Access:\n[ff0000][ff0000]Not available in the DEMO."; }
		}
		else if (em.name == "TormentedSpaceEntrySprite")
		{
			popupHelpText = "[ffffd0]A vast and tormented region.[ffffff]\nFree as many systems as possible\nin these 'challenging' worlds.";
			if (tormentedSpaceEntry.locked) { popupHelpText += "\n[ff5050]To Access:\n[ff0000]Not available in the DEMO."; }
		}
		else if (em.name == "MySectorEntrySprite")
		{
			popupHelpText = "[ffffd0]You are the supreme being.[ffffff]\nMake your own custom worlds and upload\nthem to DaltaDor.com.";
			if (projectsEntry.locked) { popupHelpText += "\n[ff5050]To Access:\n[ff0000]Not available in the DEMO."; }
		}
		else if (em.name == "AlphaEntrySprite")
		{
			popupHelpText = "[ffffd0]Precursor worlds.[ffffff]\nBefore space as we know it was formed\nthese worlds were the pillars of reality.";
			if (alphaSectorEntry.locked) { popupHelpText += "\n[ff5050]To Access:\n[ff0000]Not available in the DEMO."; }
		}
		else if (em.name == "ColonialSpaceEntrySprite")
		{
			popupHelpText = "[ffffd0]Online Metaverse.[ffffff]\nBrowse and download the creations\nof other players.";
			if (colonialSpaceEntry.locked) { popupHelpText += "\n[ff5050]To Access:\n[ff0000]Not available in the DEMO."; }
		}

		NGUITools.SetActive(popupHelp, true);
		popupHelp.GetComponentInChildren<UILabel>().text = popupHelpText;
		popupHelp.GetComponent<NGUIFollower>().target = em.transform;
	}

	public void OnMouseExitEntryManager(EntryManager em)
	{
		NGUITools.SetActive(popupHelp, false);
	}

	void OnMyMouseDown()
	{
		//If hovering over GUI
		if (UICamera.hoveredObject != null)
		{
			return;
		}

		GameObject clicked = GetGameObjectUnderMouse();

		if (clicked != null)
		{
			if (clicked.name == "ArcEternalEntrySprite")
			{
				if (clicked.GetComponent<EntryManager>().locked)
				{
					AudioController.Play("EntryPointLocked");
				}
				else
				{
					SectorManager.ID = 1;
					if (GameSettings.seenPrelude)
					{
						StartCoroutine(LoadLevel("Gal"));
					}
					else
					{
						GameSettings.seenPrelude = true;
						GameSettings.Write();
						StartCoroutine(LoadLevel("Prelude"));
					}
					AudioController.Play("EntryPointEnter");
				}

			}
			else if (clicked.name == "ProspectorZoneEntrySprite")
			{
				if (clicked.GetComponent<EntryManager>().locked)
				{
					AudioController.Play("EntryPointLocked");
				}
				else
				{
					SectorManager.ID = 100;
					StartCoroutine(LoadLevel("Gal"));
					AudioController.Play("EntryPointEnter");
				}

			}
			else if (clicked.name == "TormentedSpaceEntrySprite")
			{
				if (clicked.GetComponent<EntryManager>().locked)
				{
					AudioController.Play("EntryPointLocked");
				}
				else
				{
#if DEBUG
					SectorManager.ID = 20;
#else
					SectorManager.ID = 200;
#endif
					StartCoroutine(LoadLevel("Gal"));
					AudioController.Play("EntryPointEnter");
				}

			}
			else if (clicked.name == "MySectorEntrySprite")
			{
				if (clicked.GetComponent<EntryManager>().locked)
				{
					AudioController.Play("EntryPointLocked");
				}
				else
				{
					SectorManager.ID = 999;
					StartCoroutine(LoadLevel("Gal"));
					AudioController.Play("EntryPointEnter");
				}
			}
			else if (clicked.name == "AlphaEntrySprite")
			{
				if (clicked.GetComponent<EntryManager>().locked)
				{
					AudioController.Play("EntryPointLocked");
				}
				else
				{
					SectorManager.ID = 500;
					StartCoroutine(LoadLevel("Gal"));
					AudioController.Play("EntryPointEnter");
				}
			}
			else if (clicked.name == "ColonialSpaceEntrySprite")
			{
				if (clicked.GetComponent<EntryManager>().locked)
				{
					AudioController.Play("EntryPointLocked");
				}
				else
				{
					AudioController.Play("EntryPointEnter");
					colonialSpaceManager.Show(true);
				}
			}
			else if (clicked == loadFileSprite.gameObject ||
					 loadFileSprite.transform == clicked.transform.parent)
			{
				if (clicked.GetComponent<MainMenuSpriteManager>().locked)
				{
					AudioController.Play("EntryPointLocked");
				}
				else
				{
					AudioController.Play("buttonClick");
					NGUITools.SetActive(UberFind.Find("UI Root (2D)", "CoverPanel"), true);
					string lastFileDir = GameSettings.lastLoadFileDir;
					if (lastFileDir == null || lastFileDir == string.Empty)
					{
						lastFileDir = FileManager.GetBaseDataDir() + "devgames";
					}

					System.IO.Directory.CreateDirectory(lastFileDir);

					UniFileBrowser.use.SetPath(lastFileDir);
					UniFileBrowser.use.OpenFileWindow(OpenFile);
					UniFileBrowser.use.SendWindowCloseMessage(FileWindowClosed);
				}
			}
			else if (clicked == creditsSprite.gameObject ||
			  creditsSprite.transform == clicked.transform.parent)
			{
				if (clicked.GetComponent<MainMenuSpriteManager>().locked)
				{
					AudioController.Play("EntryPointLocked");
				}
				else
				{
					SectorManager.ID = 5;
					StartCoroutine(LoadLevel("Gal"));
					AudioController.Play("EntryPointEnter");
				}
			}
			else if (clicked == worldMachineSprite.gameObject ||
					 worldMachineSprite.transform == clicked.transform.parent)
			{
				if (clicked.GetComponent<MainMenuSpriteManager>().locked)
				{
					AudioController.Play("EntryPointLocked");
				}
				else
				{
					AudioController.Play("buttonClick");
					worldMachineManager.gameObject.active = true;
				}
			}
			else if (clicked == settingsSprite.gameObject ||
					 settingsSprite.transform == clicked.transform.parent)
			{

				GameSettings.Read();
				UberFind.Find("UI Root (2D)", "SettingsPanel").SetActiveRecursively(true);
				InputManager.SetGUI();
			}
			else if (clicked == KCSprite.gameObject ||
					 KCSprite.transform == clicked.transform.parent)
			{
				Application.OpenURL("http://daltador.com");
			}
			else if (clicked == exitGameSprite.gameObject ||
					 exitGameSprite.transform == clicked.transform.parent)
			{
				QuitGame();
			}
		}

	}





	void QuitGame()
	{
        Debug.Log("QuitGame");
		Application.Quit();
	}

	public GameObject GetGameObjectUnderMouse()
	{
		if (worldMachineManager.gameObject.active) { return null;}
		if (colonialSpaceManager.gameObject.active) { return null;}
		
		if (UICamera.hoveredObject != null) { return null; }

		Ray screenRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] rh = Physics.RaycastAll(screenRay);

		if (rh.Length == 0)
		{
			return null;
		}

		for (int i = 0; i < rh.Length; i++)
		{
			RaycastHit h = rh[i];

			if (h.collider != null)
			{
				return h.collider.gameObject;
			}
		}

		return null;
	}

	IEnumerator LoadLevel(string level)
	{
		AudioController.StopAll(0.3f);
		yield return new WaitForSeconds(0.35f);
		Application.LoadLevel(level);
	}



	void OpenFile(string fileName)
	{
		GameSettings.lastLoadFileDir = System.IO.Path.GetDirectoryName(fileName);
		GameSettings.Write();
		SectorManager.ID = -1;
		if (SystemManager.instance != null) { SystemManager.instance.GUID = null; }
		GameSpace.Prep(GameSpace.LOAD_TYPE.LOADFILEGAME, fileName, null, null, null, null);
		StartCoroutine(LoadLevel("Game"));

	}

	void FileWindowClosed()
	{
		StartCoroutine(DelayedCoverDismiss());
	}

	IEnumerator DelayedCoverDismiss()
	{
		yield return 1;
		NGUITools.SetActive(UberFind.Find("UI Root (2D)", "CoverPanel"), false);
	}

	public void OnApplicationFocus(bool focus)
	{
		focused = focus;

		if (focus) { Input.ResetInputAxes(); }
	}



	private void OnApplicationQuit()
	{
		Debug.Log("OnApplicationQuit()");
	}

	public class DummyPolicy : System.Net.ICertificatePolicy
	{
		public bool CheckValidationResult(System.Net.ServicePoint srvPoint, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Net.WebRequest request, int certificateProblem)
		{

			return certificateProblem == 0;

		}



	}

}
