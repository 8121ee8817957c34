/*
 * Runs the pre-race garage screen. The player moves through four phases (vehicle, upgrade, level,
 * mode) using the next and back buttons, the Escape key and list taps, and SetPhase swaps the
 * panels and animates the shared buttons for each phase. Coins are held in cash and saved through
 * PlayerData after each change. The chosen car, the chosen level and each car's upgrade levels go
 * to PlayerPrefs, under keys that LoadCar reads back. A frozen copy of the chosen vehicle sits on
 * a camera pivot that the player can drag and that coasts in Update. Starting a race loads a world
 * scene, the tutorial, or goes through Photon room matchmaking.
 */
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GarageManager : MonoBehaviour {

    #region Singleton
    /// <summary>
    /// Cached scene instance. Awake or the lazy lookups below fill it, and OnDestroy clears it so
    /// that the next scene searches again.
    /// </summary>
    static GarageManager s_Instance = null;

    /// <summary>
    /// Returns the cached instance, or searches the scene once and runs the found object's Awake
    /// early so its setup is done before the caller uses it. Awake may assign s_Instance itself,
    /// and the found object is assigned again afterwards, so the result is the same either way. In
    /// the editor a failed search logs an error; elsewhere it returns null without logging.
    /// </summary>
    public static GarageManager instance {
        get {
            if(s_Instance == null) {
                GarageManager found = FindObjectOfType(typeof(GarageManager)) as GarageManager;

                if(found != null)
                    found.Awake();

                s_Instance = found;

                if(s_Instance == null && Application.isEditor)
                    Debug.LogError("Could not locate a Player object. You have to have exactly one Player in the scene.");
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// Does the same lookup as the instance getter but without the editor error, so callers can
    /// test for a garage in the scene before touching it. Returns true once an instance is cached.
    /// </summary>
    public static bool Exists() {
        if(s_Instance == null) {
            GarageManager found = FindObjectOfType(typeof(GarageManager)) as GarageManager;
            if(found != null)
                found.Awake();
            s_Instance = found;
        }
        return (s_Instance != null);
    }

    /// <summary>
    /// Clearing the static reference here stops the getter from handing out a destroyed object
    /// after the scene unloads; the next access searches again.
    /// </summary>
    public void OnDestroy() {
        s_Instance = null;
    }
    #endregion

    /// <summary>
    /// Copied into Database.useGUIInput in Start so that code outside this class can read the
    /// setting.
    /// </summary>
    public bool useGUIInput;
    public GUISkin skin;
    /// <summary>
    /// Half the screen size, set in Start. OnGUI uses it to size and center the room-name box.
    /// </summary>
    private Vector2 WidthAndHeight;

    /// <summary>
    /// Motorcycle_Controller of the vehicle currently spawned in the garage. LoadCar replaces it
    /// each time, and SetSFX toggles its engine audio.
    /// </summary>
    public Motorcycle_Controller vehicle;

    /// <summary>
    /// Room name typed into the custom-room box. It is kept in step with Database.roomTemp, which
    /// is also saved to PlayerPrefs when a room is joined.
    /// </summary>
    public string roomName = Database.roomTemp;
    /// <summary>
    /// Vehicle prefabs, indexed by the same number as the car list, Database.price_car and the
    /// PlayerPrefs "Car" value.
    /// </summary>
    public GameObject[] cars;
    /// <summary>
    /// One bar per upgrade slot; each shows that slot's level divided by 15.
    /// </summary>
    public UIProgressBar[] upgradeBars;
    /// <summary>
    /// One mask per upgrade slot, shown when that slot's stored level is -1.
    /// </summary>
    public GameObject[] availabilityMask;
    public Transform cameraPivot;
    public Camera GUICamera;
    private GameObject currentCar;

    /// <summary>
    /// Lock overlays taken from each car list item. An active lock means the car is not owned, and
    /// the phase and unlock logic read exactly that state.
    /// </summary>
    private List<GameObject> carLocks = new List<GameObject>();
    /// <summary>
    /// Lock overlays for each level button, read the same way as the car locks.
    /// </summary>
    private List<GameObject> levelLocks = new List<GameObject>();
    public List<UIButton> playButtons = new List<UIButton>();
    public List<UIButton> infoButtons = new List<UIButton>();
    /// <summary>
    /// Entries are used by position: 0 and 1 are the one-time social rewards, 2 is the rewarded
    /// video, and 3 to 6 are the four coin packs. The list therefore needs at least seven entries.
    /// </summary>
    public List<UIButton> buyCashBt = new List<UIButton>();

    private List<UIButton> levelButton = new List<UIButton>();
    private List<UIButton> carButton = new List<UIButton>();

    /// <summary>
    /// Per-level unlock flags, with the first level open from the start; UnlockLevel sets an entry
    /// to 1.
    /// </summary>
    private int[] levelUnlocked = new int[] { 1, 0, 0, 0, 0, 0 };

    /// <summary>
    /// Drag state for the orbit camera. firstPos is where the press began and dragPos is the
    /// current point, both in GUICamera world space.
    /// </summary>
    private Vector3 firstPos;
    private Vector3 dragPos;
    private Vector3 releasePos;

    /// <summary>
    /// Seconds the current drag has lasted. It divides the drag distance when the release spin
    /// speed is computed.
    /// </summary>
    private float deltaTime;
    /// <summary>
    /// Scaled drag offset. The sign of its x also sets the spin direction that Update keeps while
    /// the spin decays.
    /// </summary>
    private Vector3 deviation;

    public UpgradeManager upgradeManager;

    public GameObject ListCar;
    public GameObject ListLevels;

    public GameObject UpgradeUI;
    public GameObject ModeUI;

    public SpriteText cashText;
    public GameObject backdrop;
    public GameObject credits;
    public Transform panelCoin;

    public GameObject infoBt;

    public ParticleSystem levelUpPS;
    public ParticleSystem upgradePS;

    public GameObject loadingScreen;
    public ThrottlePitch throttlePitch;
    public UIButton nextBt, backBt, tutorialBt;
    /// <summary>
    /// Found in Start as the first child of nextBt. It is shown in place of next while the selected
    /// car or level is locked.
    /// </summary>
    private UIButton unlockBt;
    public UIButton playBt, customRoom;
    public SpriteText networkStatus;
    public GameObject connectBt;
    public GameObject watchBt;
    public UIStateToggleBtn toggleControl;
    public GameObject coinMultiplier;
    public UIStateToggleBtn toggleSFX, toggleBGM;
    public GameObject leaderboardBt, achievementBt;
    public UIScrollList listIAP;
    public SpriteText[] localizedPrice;

    /// <summary>
    /// Screens in the order the next button walks through them: vehicle, upgrade, level, mode.
    /// </summary>
    private enum Phase { SelectVehicle, SelectLevel, SelectUpgrade, SelectMode }
    private Phase phase;

    public RaceMode raceMode;

    public GameObject pvpTutorial;

    public GameObject dialogBox;
    public GameObject buyCashBox;
    public GameObject insufficientFund;
    public GameObject optionScreen;

    public UIButton[] upgradeButtons;
    public SpriteText[] upgradePrice;
    public GameObject[] maxIndicator;

    public GameObject uiSound;
    public AudioClip clickClip, buyClip, upgradeClip;
    public AudioClip negativeClip, duutClip, successClip;
    /// <summary>
    /// Created at runtime on uiSound by InitSoundFX, one per clip. They are also listed in sfxs so
    /// the SFX toggle can switch them all together.
    /// </summary>
    private AudioSource clickFx, buyFx, upgradeFx;
    private AudioSource negativeFx, duutFx, successFx;

    /// <summary>
    /// Upgrade levels of the loaded car, in slot order engine, suspension, wheel, wheel drive, gas.
    /// Each level runs from 0 to 15, and -1 marks a slot the car does not offer.
    /// </summary>
    private int[] currentUpgrade = new int[5];
    /// <summary>
    /// Pivot angles captured at the start and end of a drag; a drag rotates the pivot relative to
    /// these.
    /// </summary>
    private Vector3 cameraRotation = Vector3.zero;
    /// <summary>
    /// Orbit spin speed in degrees per second, applied in Update. It starts at 35, so the garage
    /// turns on its own until the spin decays.
    /// </summary>
    private float vx = 35f;

    /// <summary>
    /// Coin balance shown in cashText. Every change to it is followed by PlayerData.SetCoins.
    /// </summary>
    private int cash;
    public string zoneID = string.Empty;
    private float vy;

    private string rateText = "Help Martin find more rivals to beat by rate and review the game! Thanks for your support!";
    private string rateUrl;

    /// <summary>
    /// True only while a drag began outside the UI, so presses on buttons never rotate the camera.
    /// </summary>
    private bool nonGUI = false;
    private int selectedCar = 0;
    private int selectedLevel = 0;
    /// <summary>
    /// While either flag is set, NonUIDelegate ignores input, so dialogs can be used without
    /// spinning the camera.
    /// </summary>
    private bool onCredits = false;
    private bool onDialog = false;
    private List<AudioSource> sfxs = new List<AudioSource>();
    /// <summary>
    /// Holds Sprites/Diffuse, which is applied to list items that are not selected. shaderTerang
    /// holds Sprites/Default for the selected item.
    /// </summary>
    private Shader shaderGelap;
    private Shader shaderTerang;
    /// <summary>
    /// Set by the tutorial button so that LoadLevel loads the tutorial scene instead of the chosen
    /// world.
    /// </summary>
    private bool goTuts = false;
    /// <summary>
    /// While true, OnGUI draws the room-name dialog. CustomizeRoom sets it and CancelCustomize
    /// clears it.
    /// </summary>
    private bool isCustomizeRoom = false;

    /// <summary>
    /// m_awake stops Awake from running twice, because the instance getter may call it before Unity
    /// does.
    /// </summary>
    protected bool m_started;
    protected bool m_awake;

    /// <summary>
    /// Upgrade slot chosen in UpgradeHandler. ConfirmUpgrade and BuyUpgrade both read it after the
    /// dialog opens.
    /// </summary>
    private int tempUpgradeIdx;

    /// <summary>
    /// Draws the custom-room dialog with immediate-mode GUI while isCustomizeRoom is set. Font
    /// sizes follow screen height using integer division: at 1080 pixels the text field gets 54,
    /// and labels, buttons and boxes get 31.
    /// </summary>
    public void OnGUI() {
        GUI.skin.textField.fontSize = Screen.height / 20;
        GUI.skin.label.fontSize = Screen.height / 34;
        GUI.skin.button.fontSize = Screen.height / 34;
        GUI.skin.box.fontSize = Screen.height / 34;

        if(isCustomizeRoom) {
            if(skin != null) {
                GUI.skin = skin;
            }

            // calculate position of text box
            float offsetX = (Screen.width - WidthAndHeight.x) / 2;
            // With WidthAndHeight at half the screen, a 1920x1080 screen gives a 960x540 box
            // placed at 480,270, so it sits centered. The drawn area uses only 60 percent of that
            // height, which is 324 pixels.
            float offsetY = ((Screen.height * 1.0f) - WidthAndHeight.y) / 2;
            Rect textArea = new Rect(offsetX, offsetY, WidthAndHeight.x, WidthAndHeight.y * 0.6f);
            GUI.Box(textArea, "Enter Room Name");

            GUILayout.BeginArea(textArea);

            // important to add this spacing, otherwise the textfield
            // might get hidden by the invisible alertdialog message bos
            GUILayout.Space(Screen.height / 20);

            GUILayout.BeginHorizontal();
            roomName = GUILayout.TextField(roomName, GUILayout.Width(WidthAndHeight.x));
            if(GUI.changed) {
                roomName = GUILayout.TextField(roomName);
                Database.roomTemp = roomName;
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            // BACK BUTTON
            if(GUILayout.Button("Back", GUILayout.Width(WidthAndHeight.x * 0.4f - 4f), GUILayout.Height(Screen.height / 15))) {
                Debug.Log("BACK");
                CancelCustomize();
            }

            // CREATE/JOIN BUTTON
            if(GUILayout.Button("Create/Join", GUILayout.Width(WidthAndHeight.x * 0.6f), GUILayout.Height(Screen.height / 15))) {
                // An empty name only plays the error sound; nothing is sent to Photon.
                if(roomName == string.Empty) {
                    Debug.Log("Name the Room!");
                    negativeFx.Play();
                }else{
                    Debug.Log("JOIN/CREATE");
                    // Custom rooms store the level under "L" and set "R" to false. JoinRandomRoom
                    // asks for "R" true, so random matchmaking never lands in a named room. Both
                    // keys are listed for the lobby so that filtering on them works.
                    RoomOptions roomOption = new RoomOptions();
                    roomOption.maxPlayers = 2;
                    roomOption.customRoomProperties = new PhotonHashtable(){
                        {"L", selectedLevel},
                        {"R", false}
                    };
                    string[] lobbyOptions = new string[]{
                        "L","R"
                    };
                    roomOption.customRoomPropertiesForLobby = lobbyOptions;

                    Debug.Log("Option Filter : " + roomOption.customRoomProperties);

                    // Race mode, car and room name are saved before the join so they are already
                    // set when OnJoinedRoom loads the race scene.
                    Database.racemode = RaceMode.Multiplayer;
                    PlayerPrefs.SetInt("Car", selectedCar);
                    Database.roomTemp = roomName;
                    PlayerPrefs.SetString("RoomTemp", roomName);
                    PhotonNetwork.JoinOrCreateRoom(roomName, roomOption, TypedLobby.Default);
                    clickFx.Play();
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            string connectStatus = string.Empty;                                                                    // SUMBER STRING CONNECT ERROR

            // Shows friendly text for the two expected states and the raw state name for any other
            // state, such as while still connecting.
            switch(PhotonNetwork.connectionStateDetailed) {
                case PeerState.ConnectedToMaster:
                    connectStatus = "Connection OK.";
                    break;
                case PeerState.Joined:
                    connectStatus = "Joined, Please wait.";
                    break;
                default:
                    connectStatus = PhotonNetwork.connectionStateDetailed.ToString();
                    break;
            }

            GUILayout.Label(string.Empty + connectStatus, GUILayout.Width(WidthAndHeight.x));
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }
    }

    /// <summary>
    /// Setup runs only when PS5VisuaPlugIn.PS5VisuaPlugIn.isC4Mod() returns true; otherwise the
    /// rate link, singleton registration and data load are all skipped. Inside that branch, m_awake
    /// makes a second call return at once. A second GarageManager logs an error but leaves the
    /// first one as the instance.
    /// </summary>
    void Awake() {
        if(PS5VisuaPlugIn.PS5VisuaPlugIn.isC4Mod()) {
            rateUrl = "market://details?id=com.sylanor.miniracingadventures";

            if(m_awake) {
                return;
            }
            m_awake = true;

            if(s_Instance != null) {
                Debug.LogError("You can only have one instance of this singleton object in existence.");
            }else{
                s_Instance = this;
            }

            // INITIALIZE PLAYER DATA
            if(!Database.dataLoaded) {
                PlayerData.LoadLocalData();
            }
        }
    }

    // Use this for initialization
    void Start() {
        // Start wires up the whole garage. Sounds come first, because later steps and handlers
        // play them. Then come settings, the spawned car, both lists, button handlers, lock states
        // and finally the opening phase. The car must be loaded and both lists built before
        // SetPhase runs, because SetPhase reads carLocks, levelLocks, levelButton and currentCar.
        Debug.Log("START 1");


        GoogleAnalyticsV3.instance.LogScreen("Garage");

        InitSoundFX();

        // INIT HEYZAP VIDEO
        if(!HZIncentivizedAd.isAvailable("default")) {
            Debug.Log("FETCHING HEYZAP");
            HZIncentivizedAd.fetch("default");
        }else{
            Debug.Log("AVAILABLE HEYZAP");
            ActivateShowAds();
        }

        // Ads are hidden at garage start. SetPhase later shows or hides them for each phase
        // through Database.notAdPlace.
        Database.notAdPlace = false;
        Database.HideAllAds();

        // INIT UI INPUT RICIS
        Database.useGUIInput = useGUIInput;
        shaderTerang = Shader.Find("Sprites/Default");
        shaderGelap = Shader.Find("Sprites/Diffuse");

        Debug.Log("START 2");

        // ASSIGN TOTAL CASH
        cash = PlayerData.GetCoins();
        // The displayed cash comes from PlayerData. All later purchases change the cash field and
        // write it back.
        cashText.Text = "" + cash;

        // ASSIGN CURRENT CAR
        selectedCar = PlayerPrefs.GetInt("Car", 0);
        // The car and level saved by PlayGame are selected again, defaulting to the first of each
        // when nothing is stored.
        selectedLevel = PlayerPrefs.GetInt("Level", 0);

        // ASSIGN USER CONTROL
        Database.control = (CONTROL)PlayerPrefs.GetInt("Control", 0);
        // The toggle state index and the CONTROL value use the same numbering: the enum is passed
        // into the toggle here, and ToggleDelegate casts StateNum back the same way.
        toggleControl.SetToggleState((int)Database.control);
        toggleControl.SetValueChangedDelegate(ToggleDelegate);
        toggleSFX.SetValueChangedDelegate(ToggleDelegate);
        toggleBGM.SetValueChangedDelegate(ToggleDelegate);
        // Music volume is stored in PlayerPrefs under "SoundVolume". Zero means music is off, so
        // the toggle is shown in its off state.
        instance.audio.volume = PlayerPrefs.GetFloat("SoundVolume", Database.musicVolume);
        if(instance.audio.volume == 0) {
            toggleBGM.SetToggleState("BGM_Off");
        }

        // ASSIGN SFX
        Database.isSFXon = PlayerPrefs.GetInt("SFXVolume", 1) == 1;
        // The SFX setting is stored as 1 or 0 under "SFXVolume" and defaults to on.
        if(!Database.isSFXon) {
            toggleSFX.SetToggleState("SFX_Off");
        }

        // DISABLE DIALOG
        buyCashBox.SetActive(false);
        credits.SetActive(false);
        optionScreen.SetActive(false);
        loadingScreen.SetActive(false);

        // roomName is read again from Database.roomTemp so the dialog shows the last name used.
        roomName = Database.roomTemp;

        Debug.Log("START 3");

        // BIND MUSIC VOLUME
        gameObject.audio.volume = PlayerPrefs.GetFloat("SoundVolume", Database.musicVolume);

        // INIT RATIO
        WidthAndHeight = new Vector2(Screen.width / 2, Screen.height / 2);

        // DISABLE MASK
        foreach(GameObject go in availabilityMask) {
            go.SetActive(false);
        }

        // INIT INPUT
        UIManager.instance.AddMouseTouchPtrListener(NonUIDelegate);

        // LoadCar needs selectedCar, which was read above. It sets currentCar and currentUpgrade,
        // which the upgrade phase relies on. All masks were hidden just before, so LoadCar shows
        // only those whose slot is -1.
        LoadCar();

        // RESIZE LIST COVERAGE
        float viewWidth = ((float)Screen.width / Screen.height) * 768;

        // viewWidth, computed just above, scales the 768-unit list height by the aspect ratio; a
        // 16:9 screen gives about 1365 units of visible list width.
        Debug.Log("START 4");

        // LIST CAR
        UIScrollList carList = ListCar.GetComponent<UIScrollList>();

        // Each car item supplies its button and a lock overlay at child 0 of child 0. Every button
        // starts dimmed with shaderGelap at 0.8 scale, and its price label shows
        // Database.price_car for that index, so price_car needs an entry for every item.
        for(int i=0; i < carList.Count; i++) {
            carButton.Add(carList.GetItem(i).transform.GetComponentInChildren<UIButton>());
            carLocks.Add(carList.GetItem(i).transform.GetChild(0).GetChild(0).gameObject);
            Renderer[] travRendCars = carButton[i].GetComponentsInChildren<Renderer>();
            foreach(Renderer rend in travRendCars) {
                rend.material.shader = shaderGelap;
            }

            Transform bgCar = carButton[i].transform.GetChild(0).GetChild(0);
            bgCar.renderer.material.shader = shaderGelap;
            int loadedPrice = Database.price_car[i];
            bgCar.GetComponent<SpriteText>().Text = loadedPrice + "";

            // Item 13 shows "Buy" instead of a coin price. This matches ButtonHandler, which sends
            // car 13 to a store purchase instead of spending coins.
            if(i == 13) {
                bgCar.GetComponent<SpriteText>().Text = "Buy";
            }

            carButton[i].gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            carButton[i].SetValueChangedDelegate(ListCarHandler);
        }

        // ASSIGN DEFAULT VALUE OF CAR LIST
        Debug.Log("START 5");

        // The saved car is then highlighted: it is selected in the list, set to full scale and
        // switched to shaderTerang.
        carList.SetSelectedItem(selectedCar);
        carButton[selectedCar].gameObject.transform.localScale = new Vector3(1f, 1f, 1);

        Renderer[] travRend = carButton[selectedCar].GetComponentsInChildren<Renderer>();
        foreach(Renderer rend in travRend) {
            rend.material.shader = shaderTerang;
        }

        // ASSIGN VIEWABLE AREA
        carList.viewableArea = new Vector2(viewWidth, 160);

        // ENABLE OR DISABLE UNLOCK
        unlockBt = nextBt.transform.GetChild(0).GetComponent<UIButton>();

        Debug.Log("START 6");

        // LIST LEVEL
        UIScrollList levelList = ListLevels.GetComponent<UIScrollList>();
        // Each level item supplies its button, a distance label showing PlayerData.highscoreLevel
        // for that index, a trophy and a lock overlay, and all of them start dimmed. Level 0 is
        // never locked. Other levels show their lock and their Database.price_world price until
        // PlayerData.unlockedLevel marks them owned.
        for(int i=0; i < levelList.Count; i++) {
            // ASSIGN BUTTON IN LIST
            levelButton.Add(levelList.GetItem(i).transform.GetComponentInChildren<UIButton>());
            levelButton[i].transform.renderer.material.shader = shaderGelap;

            Transform bg = levelButton[i].transform.FindChild("LabelDistance");
            bg.renderer.material.shader = shaderGelap;
            levelButton[i].transform.FindChild("LabelDistance").renderer.material.shader = shaderGelap;
            levelButton[i].transform.FindChild("Trophy").renderer.material.shader = shaderGelap;

            int distance = PlayerData.highscoreLevel[i];
            bg.GetComponent<SpriteText>().Text = distance.ToString();

            // LEVEL LOCK
            GameObject buttonLock = levelButton[i].transform.FindChild("LevelLock").gameObject;
            levelLocks.Add(buttonLock);
            if(i == 0) {
                buttonLock.SetActive(false);
            }else if (!PlayerData.unlockedLevel[i]) {
                buttonLock.SetActive(true);
                buttonLock.transform.GetChild(0).GetComponent<SpriteText>().Text = Database.price_world[i] + "";
            }else{
                buttonLock.SetActive(false);
            }

            // SET HANDLER
            levelButton[i].SetValueChangedDelegate(ListLevelHandler);
        }

        Debug.Log("START 7");

        // The watch button starts at zero scale in x and y, so it stays invisible until PopButton
        // grows it.
        watchBt.transform.localScale = new Vector3(0f, 0f, watchBt.transform.localScale.z);
        dialogBox.SetActive(false);
        insufficientFund.SetActive(false);

        // DISABLE BACKDROP
        backdrop.renderer.material.color = new Color(0f, 0f, 0f, 0.0f);

        // PLAY BUTTON
        playBt.gameObject.transform.localScale = Vector3.zero;
        // Play, back and tutorial buttons start hidden at zero scale. The tutorial and play
        // buttons are also parked below view at y -128 and -200. SetPhase later moves and pops
        // them in as needed.
        backBt.gameObject.transform.localScale = Vector3.zero;
        tutorialBt.gameObject.transform.localScale = Vector3.zero;
        tutorialBt.transform.position = new Vector3(tutorialBt.transform.position.x, -100 - 28, tutorialBt.transform.position.z);
        playBt.transform.position = new Vector3(playBt.transform.position.x, -100 - 100, playBt.transform.position.z);

        // One ButtonHandler serves back, next, unlock and tutorial, and tells them apart by
        // reference.
        backBt.SetValueChangedDelegate(ButtonHandler);
        nextBt.SetValueChangedDelegate(ButtonHandler);
        unlockBt.SetValueChangedDelegate(ButtonHandler);
        tutorialBt.SetValueChangedDelegate(ButtonHandler);

        // UPGRADE BUTTON
        foreach(UIButton btn in upgradeButtons) {
            btn.SetValueChangedDelegate(UpgradeHandler);
        }

        // BUY CASH BT
        for(int i=0;i<buyCashBt.Count;i++) {
            UIButton btn = buyCashBt[i];
            btn.SetValueChangedDelegate(BuyCash);
        }

        // Social rewards that were already claimed are shown as sold and disabled so they cannot
        // pay out again.
        if(!PlayerData.facebookLike) {
            buyCashBt[0].transform.FindChild("Sold").gameObject.SetActive(false);
        }else{
            buyCashBt[0].SetControlState(UIButton.CONTROL_STATE.DISABLED);
            buyCashBt[0].transform.FindChild("Sold").gameObject.SetActive(true);
        }

        if(!PlayerData.twitterFollow) {
            buyCashBt[1].transform.FindChild("Sold").gameObject.SetActive(false);
        }else{
            buyCashBt[1].SetControlState(UIButton.CONTROL_STATE.DISABLED);
            buyCashBt[1].transform.FindChild("Sold").gameObject.SetActive(true);
        }

        // DISABLED VIDEO ADS
        buyCashBt[2].SetControlState(UIButton.CONTROL_STATE.DISABLED);
        // The video entry starts disabled and marked not available; ShowBuyCash enables it when a
        // rewarded video is ready.
        buyCashBt[2].transform.FindChild("NotAvailable").gameObject.SetActive(true);

        Debug.Log("START 8");

        // Car 0 is skipped, so its lock keeps whatever state the list item has. For other cars,
        // PlayerData.unlockedVehicle decides. If reading it throws, for example because the array
        // is shorter than the list, the car is shown as locked.
        for(int i=0;i<carLocks.Count;i++) {
            if(i != 0) {
                try {
                    if(PlayerData.unlockedVehicle[i]) {
                        carLocks[i].SetActive(false);
                    }else{
                        carLocks[i].SetActive(true);
                    }
                }catch(System.Exception) {
                    carLocks[i].SetActive(true);
                }
            }
        }

        // The unlock button is shown only if the reselected car is still locked.
        bool isCarLocked = carLocks[selectedCar].activeInHierarchy;
        unlockBt.gameObject.SetActive(isCarLocked);

        // MULTIPLAYER
        if(PhotonNetwork.connectionStateDetailed == PeerState.Disconnected) {
            networkStatus.Text = "Offline";
        }else if(PhotonNetwork.connectionStateDetailed == PeerState.ConnectedToMaster) {
            networkStatus.Text = "Online";
        }

        Debug.Log("START 9");

        // PLAYBUTTON
        for(int i=0;i<playButtons.Count;i++) {
            playButtons[i].SetValueChangedDelegate(PlayDelegate);
        }

        // INFOBOX
        for(int i=0;i<infoButtons.Count;i++) {
            infoButtons[i].SetValueChangedDelegate(InfoDelegate);
        }

        // The multiplayer mode buttons stay disabled unless the client is already connected to the
        // master server; OnConnectedToMaster enables them later.
        if(PhotonNetwork.connectionStateDetailed != PeerState.ConnectedToMaster) {
            DisableMultiplayerButton(true);
        }

        raceMode = RaceMode.Single;
        // Coming back from a race (Database.isReturned) skips straight to mode selection. The flag
        // is then cleared so the next visit starts at vehicle selection.
        if(Database.isReturned) {
            SetPhase(Phase.SelectMode);
            Database.isReturned = false;
        }else{
            SetPhase(Phase.SelectVehicle);
        }

        // INITIALIZE RATE ME
        if(Database.rateCount == 20) {
            Debug.Log("Ask Rating");

            var createDialog = AndroidRateUsPopUp.Create("Show your love", rateText, rateUrl);
            createDialog.OnComplete += OnRatePopUpClose;
        }

        // The coin multiplier badge is visible while PlayerData.coinMultiplier is above zero.
        if(PlayerData.coinMultiplier > 0) {
            coinMultiplier.renderer.enabled = true;
        }else{
            coinMultiplier.renderer.enabled = false;
        }

        Debug.Log("START 10");
    }

    /// <summary>
    /// Opens the store rating page for rateUrl, which Awake sets.
    /// </summary>
    void OpenRatingPage() {
        //open Google Play App rating page
        AndroidNativeUtility.OpenAppRatingPage(rateUrl);
    }

    /// <summary>
    /// Only remind changes any state, by resetting and saving the counter; rated and declined are
    /// just logged.
    /// </summary>
    void OnRatePopUpClose(AndroidDialogResult result) {
        switch(result) {
            case AndroidDialogResult.RATED:
                Debug.Log("RATED button pressed");
                break;
            case AndroidDialogResult.REMIND:
                Debug.Log("REMIND button pressed");
                Database.rateCount = 0;
                PlayerPrefs.SetInt("RateCount", Database.rateCount);
                break;
            case AndroidDialogResult.DECLINED:
                Debug.Log("DECLINED button pressed");
                break;
        }
    }

    void RateMe() {
        Debug.Log("Rate Me");
        Application.OpenURL(rateUrl);
    }

    /// <summary>
    /// Adds one AudioSource per clip to uiSound with play-on-awake off, so each sound plays only
    /// when asked. This must run before anything calls Play on these sources, which is why Start
    /// calls it early. sfxs collects all six sources for SetSFX.
    /// </summary>
    void InitSoundFX() {
        clickFx = uiSound.AddComponent<AudioSource>();
        clickFx.clip = clickClip;
        clickFx.playOnAwake = false;
        buyFx = uiSound.AddComponent<AudioSource>();
        buyFx.clip = buyClip;
        buyFx.playOnAwake = false;

        upgradeFx = uiSound.AddComponent<AudioSource>();
        upgradeFx.clip = upgradeClip;
        upgradeFx.playOnAwake = false;

        negativeFx = uiSound.AddComponent<AudioSource>();
        negativeFx.clip = negativeClip;
        negativeFx.playOnAwake = false;

        duutFx = uiSound.AddComponent<AudioSource>();
        duutFx.clip = duutClip;
        duutFx.playOnAwake = false;

        successFx = uiSound.AddComponent<AudioSource>();
        successFx.clip = successClip;
        successFx.playOnAwake = false;

        sfxs.Add(clickFx);
        sfxs.Add(buyFx);
        sfxs.Add(upgradeFx);
        sfxs.Add(negativeFx);
        sfxs.Add(duutFx);
        sfxs.Add(successFx);
    }

    /// <summary>
    /// Shared handler for the three settings toggles, matched by GameObject name. Turning BGM on
    /// restores Database.musicVolume and turning it off sets the volume to 0. The result is saved
    /// so that Start can restore both the volume and the toggle state.
    /// </summary>
    void ToggleDelegate(IUIObject obj) {
        // TOGGLE BGM
        if(obj.name == "ToggleBGM") {
            if(toggleBGM.StateName == "BGM_On") {
                instance.audio.volume = Database.musicVolume;
            }else{
                instance.audio.volume = 0f;
            }

            PlayerPrefs.SetFloat("SoundVolume", instance.audio.volume);
        }
        // TOGGLE CONTROL
        if(obj.name == "ToggleControl") {
            Database.control = (CONTROL)toggleControl.StateNum;
            Debug.Log("Control : " + Database.control);
        }

        // TOGGLE SFX
        if(obj.name == "ToggleSFX") {
            SetSFX(toggleSFX.StateName == "SFX_On");
        }

        // The click plays after the change, so switching SFX off makes no click and switching it
        // on does.
        clickFx.Play();
    }

    /// <summary>
    /// Saves the SFX flag as 1 or 0, then enables or disables the current vehicle's engine audio
    /// and every UI sound source. A disabled AudioSource does not play.
    /// </summary>
    void SetSFX(bool value){
        Database.isSFXon = value;
        PlayerPrefs.SetInt("SFXVolume", Database.isSFXon ? 1 : 0);
        Debug.Log("isSFXon : " + Database.isSFXon);
        if(vehicle != null) vehicle.body.audio.enabled = value;

        foreach(AudioSource sfx in sfxs) {
            sfx.enabled = value;
        }
    }

    /// <summary>
    /// Mode buttons are matched by name; each sets raceMode and starts the race. Ghost and Battle
    /// also set Database.isBattle, and Ghost sets againstGhost; this method only ever sets these
    /// flags. Pvp instead opens the room-name dialog through CustomizeRoom.
    /// </summary>
    void PlayDelegate(IUIObject obj) {
        if(obj.name == "ModeSingle") {
            raceMode = RaceMode.Single;
            PlayGame();
        }else if(obj.name == "ModeGhost") {
            raceMode = RaceMode.Ghost;
            Database.isBattle = true;
            Database.againstGhost = true;
            PlayGame();
        }else if(obj.name == "ModeBattle") {
            raceMode = RaceMode.Battle;
            Database.isBattle = true;
            PlayGame();
        }else if(obj.name == "ModeMultiplayer") {
            raceMode = RaceMode.Multiplayer;
            PlayGame();
        }else if(obj.name == "ModePvp") {
            raceMode = RaceMode.Multiplayer;
            CustomizeRoom();
        }

        // Outside multiplayer the play button is set back to normal, undoing any disabled state
        // left by ConnectToMaster or a disconnect.
        if(raceMode != RaceMode.Multiplayer) {
            playBt.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }

        clickFx.Play();
        Debug.Log("STATE MODE : " + raceMode);
    }

    /// <summary>
    /// Maps the info button's name to an index from 0 to 4 for DialogueBox.SwitchToInfo. An unknown
    /// name falls back to 0, the single-race info.
    /// </summary>
    void InfoDelegate(IUIObject obj) {
        // ASSIGN INFO TYPE
        int idx = 0;

        // INFO SINGLE
        if(obj.name == "InfoSingle") {
            idx = 0;
        }

        // INFO GHOST
        else if(obj.name == "InfoGhost") {
            idx = 1;
        }

        // INFO BATTLE
        else if(obj.name == "InfoBattle") {
            idx = 2;
        }

        // INFO MULTIPLAYER
        else if(obj.name == "InfoMultiplayer") {
            idx = 3;
        }

        // INFO PVP
        else if(obj.name == "InfoPvp") {
            idx = 4;
        }

        InfoMode(idx);
        Debug.Log("INFO");
    }

    /// <summary>
    /// Selects multiplayer mode and starts connecting. ConnectToMaster does nothing unless the peer
    /// is freshly created.
    /// </summary>
    void ConnectMultiplayer() {
        clickFx.Play();
        raceMode = RaceMode.Multiplayer;
        ConnectToMaster();
    }

    /// <summary>
    /// Enlarges the first level button to the 1.2 scale used for the selected level.
    /// </summary>
    void DelayScaleButton() {
        levelButton[0].transform.localScale = new Vector3(1.2f, 1.2f, 1);
    }

    /// <summary>
    /// Switches the garage to one phase. Each branch toggles the four panels (car list, upgrade UI,
    /// level list, mode UI), shows or hides ads through Database.notAdPlace, and tweens the back,
    /// next and tutorial buttons. This method stores the phase itself, so calling it alone is
    /// enough.
    /// </summary>
    void SetPhase(Phase val) {
        phase = val;

        // VEHICLE SELECTION PHASE
        if(val == Phase.SelectVehicle) {
            Database.notAdPlace = true;
            Database.HideAds();

            leaderboardBt.SetActive(true);
            achievementBt.SetActive(true);
            ListCar.SetActive(true);
            ListLevels.SetActive(false);
            UpgradeUI.SetActive(false);
            ModeUI.SetActive(false);

            // The back button is hidden only if it is currently visible, because the vehicle phase
            // has nothing to go back to.
            if(backBt.gameObject.transform.localScale.x > 0) {
                iTween.MoveTo(backBt.gameObject, iTween.Hash("y", -128, "time", .2, "easetype", "easeOutQuad"));
                iTween.ScaleTo(backBt.gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.2, "easetype", "easeInSine"));
            }
            PopButton(tutorialBt.gameObject);
            ListCar.GetComponent<UIScrollList>().ScrollToItem(selectedCar, 1.5f, EZAnimation.EASING_TYPE.Spring);

            iTween.FadeTo(backdrop, iTween.Hash("alpha", 0f, "time", 0.4f, "easetype", "easeOutSine"));
            iTween.MoveTo(nextBt.gameObject, iTween.Hash("y", -128, "time", .2, "easetype", "easeOutQuad"));

            panelCoin.localPosition = new Vector3(panelCoin.localPosition.x, 100 + 190.0f, panelCoin.localPosition.z);
            infoBt.SetActive(true);

            // Next is hidden and disabled while the chosen car is locked, so the player must
            // unlock it before moving on.
            bool isCarLocked = carLocks[selectedCar].activeInHierarchy;
            unlockBt.gameObject.SetActive(isCarLocked);
            nextBt.collider.enabled = !isCarLocked;
            nextBt.renderer.enabled = !isCarLocked;

            // LEVEL UPGRADE
        }else if(val == Phase.SelectUpgrade) {
            Database.notAdPlace = true;
            Database.HideAds();

            leaderboardBt.SetActive(true);
            achievementBt.SetActive(true);
            ListLevels.gameObject.SetActive(false);
            ListCar.gameObject.SetActive(false);
            ModeUI.SetActive(false);
            UpgradeUI.SetActive(true);

            // Upgrades are never locked, so next is always enabled in this phase.
            unlockBt.gameObject.SetActive(false);
            nextBt.collider.enabled = true;
            nextBt.renderer.enabled = true;

            // LOAD UPGRADE LEVELS
            gameObject.GetComponent<UpgradeManager>().LoadUpgrades(currentCar.GetComponent<Motorcycle_Controller>(), currentUpgrade[0], currentUpgrade[1], currentUpgrade[2], currentUpgrade[3], currentUpgrade[4]);
            // UpdateUpgrade refreshes the bars and prices after UpgradeManager has applied the
            // current levels to the car.
            UpdateUpgrade();

            // ENABLE BACKDROP
            backdrop.SetActive(true);
            iTween.FadeTo(backdrop, iTween.Hash("alpha", 0f, "time", 0.4f, "easetype", "easeOutSine"));

            // UI RESET
            backBt.transform.position = new Vector3(backBt.transform.position.x, -100 - 100, backBt.transform.position.z);
            panelCoin.localPosition = new Vector3(panelCoin.localPosition.x, 100 + 190.0f, panelCoin.localPosition.z);
            iTween.MoveTo(backBt.gameObject, iTween.Hash("y", -100 - 0, "time", .2, "easetype", "easeOutQuad"));
            iTween.MoveTo(nextBt.gameObject, iTween.Hash("y", -100 - 0, "time", .2, "easetype", "easeOutQuad"));

            iTween.ScaleTo(tutorialBt.gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.2, "easetype", "easeInSine"));

            // Back is popped in only while it is still at zero scale, as on the first arrival from
            // vehicle selection.
            if(backBt.gameObject.transform.localScale.x == 0) {
                PopButton(backBt.gameObject);
            }

            // LEVEL SELECTION PHASE
        }else if(val == Phase.SelectLevel) {
            Database.notAdPlace = false;
            Database.ShowAds();

            leaderboardBt.SetActive(false);
            achievementBt.SetActive(false);
            ListLevels.SetActive(true);
            ListCar.SetActive(false);
            UpgradeUI.SetActive(false);
            ModeUI.SetActive(false);

            // SELECT LEVEL
            UIScrollList lvlList = ListLevels.GetComponent<UIScrollList>();

            // Same lock rule as for cars: a locked level hides next and shows unlock.
            bool isLevelLocked = levelLocks[selectedLevel].activeInHierarchy;
            unlockBt.gameObject.SetActive(isLevelLocked);
            nextBt.collider.enabled = !isLevelLocked;
            nextBt.renderer.enabled = !isLevelLocked;

            // RESET SIZE
            foreach(UIButton btn in levelButton) {
                btn.transform.localScale = Vector3.one;
                lvlList.RepositionItems();
            }

            Debug.Log("selectedLevel : " + selectedLevel);
            lvlList.ScrollToItem(selectedLevel, 1.5f, EZAnimation.EASING_TYPE.Spring);
            // Only the selected level is brightened here; the other items keep the shader that
            // ListLevelHandler last gave them.
            levelButton[selectedLevel].transform.renderer.material.shader = shaderTerang;
            levelButton[selectedLevel].transform.FindChild("LabelDistance").renderer.material.shader = shaderTerang;
            levelButton[selectedLevel].transform.FindChild("Trophy").renderer.material.shader = shaderTerang;
            lvlList.SetSelectedItem(selectedLevel);
            levelButton[selectedLevel].transform.localScale = new Vector3(1.2f, 1.2f, 1f);

            // ENABLE BACKDROP
            backdrop.SetActive(true);
            backBt.gameObject.SetActive(true);
            tutorialBt.gameObject.SetActive(true);
            iTween.FadeTo(backdrop, iTween.Hash("alpha", 1f, "time", 0.4f, "easetype", "easeOutSine"));

            // Next is popped in when it is smaller than full size, which is the case after the
            // mode phase set it to zero.
            if(nextBt.gameObject.transform.localScale.x < 1) {
                PopButton(nextBt.gameObject);
            }
            iTween.MoveTo(backBt.gameObject, iTween.Hash("y", -100 - 100, "time", .2, "easetype", "easeOutQuad"));
            iTween.MoveTo(nextBt.gameObject, iTween.Hash("y", -100 - 100, "time", .2, "easetype", "easeOutQuad"));

        }else if(val == Phase.SelectMode) {
            Database.notAdPlace = false;
            Database.ShowAds();

            leaderboardBt.SetActive(false);
            achievementBt.SetActive(false);
            ListLevels.gameObject.SetActive(false);
            ListCar.gameObject.SetActive(false);
            UpgradeUI.SetActive(false);
            ModeUI.SetActive(true);
            // The backdrop is turned off in mode selection, and the play button is hidden at zero
            // scale.
            backdrop.SetActive(false);
            pvpTutorial.SetActive(false);

            panelCoin.localPosition = new Vector3(panelCoin.localPosition.x, 100 + 190.0f, panelCoin.localPosition.z);

            playBt.gameObject.transform.localScale = Vector3.zero;

            iTween.MoveTo(backBt.gameObject, iTween.Hash("y", -100 - 100, "time", .2, "easetype", "easeOutQuad"));
            nextBt.transform.localScale = Vector3.zero;

            // Back is popped only on return from a race, when it is still at the zero scale it was
            // given in Start.
            if(Database.isReturned) {
                PopButton(backBt.gameObject);
            }
        }
    }

    /// <summary>
    /// Runs two chained scale tweens: grow to 1.3 over 0.25 seconds, then, after a 0.25-second
    /// delay, settle to 1 over 0.12 seconds. The whole pop takes about 0.37 seconds.
    /// </summary>
    void PopButton(GameObject btn) {
        iTween.ScaleTo(btn, iTween.Hash("x", 1.3f, "y", 1.3f, "time", 0.25, "easetype", "easeInSine"));
        iTween.ScaleTo(btn, iTween.Hash("x", 1f, "y", 1f, "time", 0.12, "delay", 0.25, "easetype", "easeOutSine"));
    }

    // UPDATE UPGRADE
    void UpdateUpgrade() {
        // Each bar shows level over 15, so level 6 fills 0.4. A slot at 15 shows MAX and its max
        // indicator; any other slot shows the price of its next step from GetPrice.
        Motorcycle_Controller vehicle = currentCar.GetComponent<Motorcycle_Controller>();

        for(int i=0;i<5;i++) {
            upgradeBars[i].Value = currentUpgrade[i] / 15f;
        }

        for(int i=0;i<5;i++) {
            int carLvl = currentUpgrade[i];
            if(carLvl == 15) {
                upgradePrice[i].Text = "MAX!";
                maxIndicator[i].SetActive(true);
            }else{
                upgradePrice[i].Text = GetPrice(i, carLvl) + "";
                maxIndicator[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Price of raising slot type from level. It starts from the car's Database.price_base entry,
    /// cuts that to 60 percent for the gas slot (type 4), multiplies by 1.4 raised to the level,
    /// then rounds down to a multiple of 20. For example, a product of 1372 loses 1372 % 20 = 12
    /// and costs 1360. Types of 5 or more cost 0.
    /// </summary>
    int GetPrice(int type, int level) {
        int carIdx = currentCar.GetComponent<Motorcycle_Controller>().carIdx;
        if(type < 5) {
            int basePrice = Database.price_base[carIdx];
            if(type == 4) {
                basePrice = (int)(basePrice * 0.6);
            }
            int temp = (int)(basePrice * Mathf.Pow(1.4f, level));

            int minus = temp % 20;
            temp = temp - minus;
            return temp;
        }
        return 0;
    }

    // UPGRADE HANDLER
    void UpgradeHandler(IUIObject obj) {
        // Finds the pressed upgrade button by reference; an unmatched object falls back to slot 0.
        // A maxed slot does nothing, an affordable one opens the confirmation dialog, and a short
        // balance opens the insufficient-funds box. No coins change here; BuyUpgrade takes them.
        int targetUpgrade = 0;
        int price = 0;

        // UPGRADE ENGINE
        if(obj == upgradeButtons[0]) {
            Debug.Log("BTN ENGINE");
            targetUpgrade = 0;
        }

        // UPGRADE SUSPENSION
        else if(obj == upgradeButtons[1]) {
            Debug.Log("BTN SUSPENSION");
            targetUpgrade = 1;
        }

        // UPGRADE WHEEL TYPE
        else if(obj == upgradeButtons[2]) {
            Debug.Log("BTN WHEEL");
            targetUpgrade = 2;
        }

        // UPGRADE WHEEL DRIVE
        else if(obj == upgradeButtons[3]) {
            Debug.Log("BTN WHEELDRIVE");
            targetUpgrade = 3;
        }

        // UPGRADE GAS
        else if(obj == upgradeButtons[4]) {
            Debug.Log("BTN GAS");
            targetUpgrade = 4;
        }

        // IF UPGRADE HAS ALREADY MAX
        if(currentUpgrade[targetUpgrade] == 15) {
            Debug.Log("FULLY UPGRADED!");
            return;
        }

        price = GetPrice(targetUpgrade, currentUpgrade[targetUpgrade]);

        if(cash >= price) {
            // CONFIRM UPGRADE
            tempUpgradeIdx = targetUpgrade;
            ConfirmUpgrade();
            clickFx.Play();
        }else{
            InsufficientFund();
            negativeFx.Play();
        }
    }

    /// <summary>
    /// Used for the social rewards and rewarded videos. It adds the coins, refreshes the label,
    /// saves through PlayerData and plays the success sound.
    /// </summary>
    public void AddCash(int val) {
        cash += val;
        cashText.Text = cash + "";
        PlayerData.SetCoins(cash);

        successFx.Play();
    }

    // BUYING UPGRADE!
    void BuyUpgrade() {
        // SUBTRACT CASH
        int upgradeIdx = tempUpgradeIdx;
        // Reads the slot stored by UpgradeHandler and charges the price for the current level
        // before that level is raised, so the charge equals the price the player was shown.
        int price = 0;

        price = GetPrice(upgradeIdx, currentUpgrade[upgradeIdx]);
        cash -= Mathf.Abs(price);
        cashText.Text = cash + "";
        PlayerData.SetCoins(cash);

        // INCREMENT UPGRADE
        currentUpgrade[upgradeIdx]++;
        upgradePS.Play();

        successFx.Play();

        Debug.Log(currentUpgrade[upgradeIdx]);
        // The new level is saved under the slot name plus the car index, such as "Engine3" for car
        // 3. LoadCar reads the same keys, so the two must stay in step.
        Motorcycle_Controller vehicle = currentCar.GetComponent<Motorcycle_Controller>();

        // ASSIGN UPGRADE TYPE
        switch(upgradeIdx) {
            // UPGRADE ENGINE
            case 0:
                PlayerPrefs.SetInt("Engine" + vehicle.carIdx, currentUpgrade[upgradeIdx]);
                break;
            // UPGRADE SUSPENSION
            case 1:
                PlayerPrefs.SetInt("Suspension" + vehicle.carIdx, currentUpgrade[upgradeIdx]);
                break;
            // UPGRADE WHEEL TYPE
            case 2:
                PlayerPrefs.SetInt("Wheel" + vehicle.carIdx, currentUpgrade[upgradeIdx]);
                break;
            // UPGRADE WHEEL DRIVE
            case 3:
                PlayerPrefs.SetInt("WheelDrive" + vehicle.carIdx, currentUpgrade[upgradeIdx]);
                break;
            // UPGRADE GAS
            case 4:
                PlayerPrefs.SetInt("Gas" + vehicle.carIdx, currentUpgrade[upgradeIdx]);
                break;
        }

        // After the new levels are applied to the car and the UI, the body gets an upward push and
        // an engine pitch change as feedback.
        gameObject.GetComponent<UpgradeManager>().LoadUpgrades(vehicle, currentUpgrade[0], currentUpgrade[1], currentUpgrade[2], currentUpgrade[3], currentUpgrade[4]);
        UpdateUpgrade();
        PlayerData.SetUpgradeLevel(vehicle.carIdx, currentUpgrade);

        vehicle.body.AddForce(new Vector3(0, 12000, 0));
        throttlePitch.Pitching(vehicle.body.audio, vehicle.body.audio.pitch);

        // UNLOCK ACHIEVEMENT WHEN TUNER
        bool tuner = true;
        // The tuner achievement needs all five slots at 15. It is sent only when the Google Play
        // login has not failed.
        for(int i=0;i<5;i++) {
            if(currentUpgrade[i] != 15)
                tuner = false;
        }

        // PROCESS ACHIEVEMENT
        if(tuner) {
            Debug.Log("Unlocked Achievement");
            if(!AndroidGameCenterManager.instance.failedLogin) {
                SA_Singleton<GooglePlayManager>.instance.UnlockAchievement("achievement_the_tuner");
            }
        }

        // Closes the confirmation dialog that led to this purchase.
        CloseDialog();
    }

    /// <summary>
    /// Handles the buy-cash list by button reference. The video entry shows a rewarded video if one
    /// is available, then returns before any payment check. Every other entry first needs the
    /// payment manager initialized; if it is not, this starts initialization, shows a retry message
    /// and stops. The social entries pay 1000 coins at once, mark the reward claimed and open the
    /// page. The coin packs start a store purchase, and UpdatePurchase is the method here that
    /// credits them.
    /// </summary>
    void BuyCash(IUIObject obj) {
        int cashID = 0;

        clickFx.Play();

        Debug.Log("Buycash");
        if(obj == buyCashBt[2])     // BUTTON WATCH VIDEO
        {
            Debug.Log("Watch Ads");
            if(HZIncentivizedAd.isAvailable("default")){
                HZIncentivizedAd.show("default");
            }
            cashID = 2;
            return;
        }

        if(!AndroidPaymentManager.instance.isInited) {

            AndroidPaymentManager.instance.Init();
            AN_PoupsProxy.showMessage("Check Your Internet", "Please retry later.");
            return;
        }

        if(obj == buyCashBt[0])     // LIKE FACEBOOK
        {
            Debug.Log("Like Facebook");
            AddCash(1000);
            PlayerData.SetFacebookLike();
            buyCashBt[0].transform.FindChild("Sold").gameObject.SetActive(true);
            buyCashBt[0].SetControlState(UIButton.CONTROL_STATE.DISABLED);

            Application.OpenURL("https://www.facebook.com/ExampleRacingGame");
            cashID = 0;
        }else if(obj == buyCashBt[1])     // FOLLOW TWITTER
        {
            Debug.Log("Follow Twitter");
            AddCash(1000);
            PlayerData.SetTwitterFollow();
            buyCashBt[1].transform.FindChild("Sold").gameObject.SetActive(true);
            buyCashBt[1].SetControlState(UIButton.CONTROL_STATE.DISABLED);

            Application.OpenURL("https://twitter.com/ExampleStudio");
            cashID = 1;
        }

        if(obj == buyCashBt[3])     // BUY CASH A
        {
            Debug.Log("Cash A : 10.000");
            AndroidPaymentManager.instance.purchase("com.sylanor.miniracingadventures.10000coins");
            cashID = 3;
        }else if(obj == buyCashBt[4])   // BUY CASH B
        {
            Debug.Log("Cash B : 60.000");
            AndroidPaymentManager.instance.purchase("com.sylanor.miniracingadventures.60000coins");
            cashID = 4;
        }else if(obj == buyCashBt[5])   // BUY CASH C
        {
            Debug.Log("Cash C : 150.000");
            AndroidPaymentManager.instance.purchase("com.sylanor.miniracingadventures.150000coins");
            cashID = 5;
        }else if(obj == buyCashBt[6])   // BUY CASH D
        {
            Debug.Log("Cash D : 500.000");
            AndroidPaymentManager.instance.purchase("com.sylanor.miniracingadventures.500000coins");
            cashID = 6;
        }
    }

    /// <summary>
    /// Back and next walk the phases in opposite directions, and next in the mode phase starts the
    /// race. Unlock spends coins on the selected car or level through a confirmation dialog, except
    /// car 13, which goes straight to a store purchase. Tutorial sets goTuts and starts loading.
    /// </summary>
    void ButtonHandler(IUIObject obj) {
        // BACK
        if(obj == backBt) {
            Debug.Log(" BACK ");
            if(phase == Phase.SelectLevel) {
                phase = Phase.SelectUpgrade;
                SetPhase(phase);
            }else if(phase == Phase.SelectUpgrade) {
                phase = Phase.SelectVehicle;
                SetPhase(phase);
            }else if(phase == Phase.SelectMode) {
                phase = Phase.SelectLevel;
                SetPhase(phase);
            }
            clickFx.Play();
        }

        // NEXT
        if(obj == nextBt) {
            Debug.Log(" NEXT ");
            if(phase == Phase.SelectVehicle) {
                phase = Phase.SelectUpgrade;
                SetPhase(phase);
            }else if(phase == Phase.SelectUpgrade) {
                phase = Phase.SelectLevel;
                SetPhase(phase);
            }else if(phase == Phase.SelectLevel) {
                phase = Phase.SelectMode;
                SetPhase(phase);
            }else if(phase == Phase.SelectMode) {
                PlayGame();
            }
            clickFx.Play();
        }

        // UNLOCK
        if(obj == unlockBt) {
            Debug.Log(" UNLOCK ");
            int price = 0;

            // VEHICLE
            if(phase == Phase.SelectVehicle) {
                price = Database.price_car[selectedCar];
            }
            // LEVEL
            else {
                price = Database.price_world[selectedLevel];
            }

            if(phase == Phase.SelectVehicle && selectedCar == 13) {
                Debug.Log("PURCHASE MINI FJ");
                AndroidPaymentManager.instance.purchase("com.sylanor.miniracingadventures.minifj");
            }else{
                // The balance is only checked here; the coins are taken later by BuyCar or
                // UnlockLevel.
                if(cash >= price) {
                    // VEHICLE
                    if(phase == Phase.SelectVehicle) {
                        ConfirmBuyCar();
                    }
                    // LEVEL
                    else {
                        ConfirmUnlockLevel();
                    }
                }else{
                    negativeFx.Play();
                    InsufficientFund();
                }
            }
            clickFx.Play();
        }

        // TUTORIAL
        if(obj == tutorialBt) {
            goTuts = true;
            PlayGame();
            clickFx.Play();
        }
    }

    /// <summary>
    /// Rewards a finished video: opens the dialog in its ads view and adds Database.adsReward
    /// coins.
    /// </summary>
    public void SuccessfulAds() {
        dialogBox.SetActive(true);
        dialogBox.GetComponent<DialogueBox>().SwitchToAds();
        onDialog = true;

        AddCash(Database.adsReward);
    }

    /// <summary>
    /// Every dialog opener sets onDialog, which stops camera dragging until CloseDialog or a
    /// purchase clears it.
    /// </summary>
    void InfoMode(int idx) {
        dialogBox.SetActive(true);
        dialogBox.GetComponent<DialogueBox>().SwitchToInfo(idx);
        onDialog = true;
    }

    /// <summary>
    /// Opens the car purchase confirmation in the shared DialogueBox.
    /// </summary>
    void ConfirmBuyCar() {
        dialogBox.SetActive(true);
        dialogBox.GetComponent<DialogueBox>().SwitchToCarConfirmation();
        onDialog = true;
    }

    void ConfirmUploadCloud() {
        clickFx.Play();

        dialogBox.SetActive(true);
        dialogBox.GetComponent<DialogueBox>().SwitchToCloudConfirmation();
        onDialog = true;
    }

    void ConfirmUnlockLevel() {
        dialogBox.SetActive(true);
        dialogBox.GetComponent<DialogueBox>().SwitchToLevelConfirmation();
        onDialog = true;
    }

    /// <summary>
    /// The dialog receives tempUpgradeIdx so it can show which slot is being bought.
    /// </summary>
    void ConfirmUpgrade() {
        dialogBox.SetActive(true);
        dialogBox.GetComponent<DialogueBox>().SwitchToUpgradeConfirmation(tempUpgradeIdx);
        onDialog = true;
    }

    /// <summary>
    /// Uses its own object, separate from dialogBox; CloseDialog hides both.
    /// </summary>
    void InsufficientFund() {
        insufficientFund.SetActive(true);
        insufficientFund.GetComponent<DialogueBox>().SwitchToInsufficientFund();
        onDialog = true;
    }

    /// <summary>
    /// Charges Database.price_world for the selected level, removes its lock and swaps unlock for
    /// next. It then saves the unlock and the new balance, bumps the explorer achievement when
    /// logged in, and closes the dialog. The balance is not checked here; ButtonHandler and
    /// ListLevelHandler check it before the confirmation opens.
    /// </summary>
    void UnlockLevel() {
        // SUBSTRACT CASH
        Debug.Log("UNLOCK LEVEL");
        int price = Database.price_world[selectedLevel];
        cash -= Mathf.Abs(price);
        cashText.Text = cash + "";
        buyFx.Play();
        clickFx.Play();
        levelLocks[selectedLevel].SetActive(false);
        unlockBt.gameObject.SetActive(false);
        nextBt.collider.enabled = true;
        nextBt.renderer.enabled = true;
        buyFx.Play();
        PlayerData.SetUnlockedLevel(selectedLevel);
        PlayerData.SetCoins(cash);

        // GOOGLE PLAY ACHIEVEMENT
        if(!AndroidGameCenterManager.instance.failedLogin) {
            SA_Singleton<GooglePlayManager>.instance.IncrementAchievement("achievement_the_explorer", 1);
        }

        levelUnlocked[selectedLevel] = 1;
        dialogBox.SetActive(false);
        onDialog = false;
    }

    /// <summary>
    /// Selects the car by the numeric value of its VehicleType and buys it through BuyCar, so that
    /// value must equal the car's list index.
    /// </summary>
    public void UnlockCar(VehicleType vehicle) {
        selectedCar = (int)vehicle;
        BuyCar();
    }

    /// <summary>
    /// Charges Database.price_car for selectedCar, removes its lock and enables next. It saves the
    /// unlock with all five upgrade levels reset to 0, bumps the collector achievement when logged
    /// in, saves the coins and closes the dialog.
    /// </summary>
    public void BuyCar() {
        // SUBSTRACT CASH
        int price = Database.price_car[selectedCar];
        cash -= Mathf.Abs(price);
        cashText.Text = cash + "";
        buyFx.Play();
        clickFx.Play();
        carLocks[selectedCar].SetActive(false);
        unlockBt.gameObject.SetActive(false);
        nextBt.collider.enabled = true;
        nextBt.renderer.enabled = true;
        buyFx.Play();
        PlayerData.SetUnlockedVehicle(selectedCar);
        PlayerData.UpdateUpgradeLevel(selectedCar, new int[5]);
        if(!AndroidGameCenterManager.instance.failedLogin) {
            SA_Singleton<GooglePlayManager>.instance.IncrementAchievement("achievement_the_collector", 1);
        }

        PlayerData.SetCoins(cash);
        dialogBox.SetActive(false);
        onDialog = false;
    }

    /// <summary>
    /// Saves the car, level and control scheme, plus the coin balance both locally and to iCloud,
    /// then records the race mode and shows the loading screen. The load itself runs 0.05 seconds
    /// later through Invoke, so the loading screen can appear before the load starts.
    /// </summary>
    void PlayGame() {
        Debug.Log("PlayGame");

        // ASSIGN INTEGER DATABASE
        PlayerPrefs.SetInt("Car", selectedCar);
        PlayerPrefs.SetInt("Level", selectedLevel);
        PlayerPrefs.SetInt("Control", (int)Database.control);

        PlayerData.SetCoins(cash);

        ISN_Singleton<iCloudManager>.instance.setFloat("coins", cash);

        Database.racemode = raceMode;

        Debug.Log("RaceMode Start : " + raceMode);
        loadingScreen.SetActive(true);
        Invoke("LoadLevel", 0.05f);
    }

    /// <summary>
    /// Order matters here. The tutorial flag takes precedence over any mode. Multiplayer goes to
    /// Photon matchmaking and loads later from OnJoinedRoom. Every other mode disconnects from
    /// Photon and loads World1 to World6 for levels 0 to 5; any other level value loads nothing.
    /// </summary>
    void LoadLevel() {
        Debug.Log("Load Level");
        if(goTuts) {
            Database.racemode = RaceMode.Single;
            Application.LoadLevel("Tutorial");
        }else if(raceMode == RaceMode.Multiplayer) {
            JoinRandomRoom();
        }else{
            Debug.Log("Try Disconnect");
            // The disconnect is wrapped so that a missing Photon setup only logs a message instead
            // of stopping the load.
            try {
                PhotonNetwork.Disconnect();
            }catch (System.Exception){
                Debug.Log("No PhotonNetwork Detected");
            }
            Debug.Log("Loading Level");

            // WORLD 1
            if(selectedLevel == 0) {
                Application.LoadLevel("World1");
            }
            // WORLD 2
            else if(selectedLevel == 1) {
                Application.LoadLevel("World2");
            }
            // WORLD 3
            else if(selectedLevel == 2) {
                Application.LoadLevel("World3");
            }
            // WORLD 4
            else if(selectedLevel == 3) {
                Application.LoadLevel("World4");
            }
            // WORLD 5
            else if(selectedLevel == 4) {
                Application.LoadLevel("World5");
            }
            // WORLD 6
            else if(selectedLevel == 5) {
                Application.LoadLevel("World6");
            }
            Debug.Log("Level Selected");
        }
    }

    /// <summary>
    /// Finds the tapped car's index by reference, defaulting to 0. Tapping the car already selected
    /// moves to upgrades if the car is owned. Otherwise the old button shrinks and dims, and the
    /// new one pops and brightens. The unlock and next buttons then follow the new car's lock, and
    /// the garage model is rebuilt.
    /// </summary>
    void ListCarHandler(IUIObject obj) {
        clickFx.Play();

        int idx = 0;
        for(int i=0;i<carButton.Count;i++) {
            if(obj == carButton[i]) {
                idx = i;
                break;
            }
        }

        // SELECT SELF
        if(idx == selectedCar) {
            if(!carLocks[selectedCar].activeInHierarchy) {
                SetPhase(Phase.SelectUpgrade);
            }
            return;
        }

        // BEFORE
        iTween.Stop(carButton[selectedCar].gameObject);
        iTween.ScaleTo(carButton[selectedCar].gameObject, iTween.Hash("x", .8f, "y", .8f, "time", .3f, "easetype", "easeOutQuad"));
        Renderer[] travRend = carButton[selectedCar].GetComponentsInChildren<Renderer>();
        foreach(Renderer rend in travRend) {
            rend.material.shader = shaderGelap;
        }

        iTween.ScaleTo(carButton[idx].gameObject, iTween.Hash("x", 1.1f, "y", 1.1f, "time", 0.2f, "delay", 0.3f, "easetype", "easeInQuad"));
        iTween.ScaleTo(carButton[idx].gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.2f, "delay", .5f, "easetype", "easeOutQuad"));
        selectedCar = idx;

        // LOCK CAR CHECK
        bool isCarLocked = carLocks[selectedCar].activeInHierarchy;
        unlockBt.gameObject.SetActive(isCarLocked);
        nextBt.collider.enabled = !isCarLocked;
        nextBt.renderer.enabled = !isCarLocked;

        // NEW SELECTED VALUE
        Renderer[] travRendNew = carButton[idx].GetComponentsInChildren<Renderer>();
        foreach(Renderer rend in travRendNew) {
            rend.material.shader = shaderTerang;
        }

        // SCROLL SELECTION
        ListCar.GetComponent<UIScrollList>().ScrollToItem(selectedCar, 0.6f, EZAnimation.EASING_TYPE.BackOut);

        // DISABLE UPGRADE EFFECT
        upgradePS.transform.parent = null;
        // LoadCar parented the upgrade particles to the old car body, so they are detached first;
        // otherwise DestroyImmediate would destroy them along with the car. LoadCar then parents
        // them to the new body.
        DestroyImmediate(currentCar);
        LoadCar();
    }

    /// <summary>
    /// Works like the car list. Tapping the selected level again opens the unlock confirmation or
    /// the insufficient-funds box if the level is locked, going by PlayerData.unlockedLevel and
    /// skipping level 0; otherwise it moves on to mode selection. A newly chosen level scales up
    /// with a 1.3 then 1.2 bounce, asks iTween to call Reposition on this object when done, and
    /// becomes the only brightened item.
    /// </summary>
    void ListLevelHandler(IUIObject obj) {
        clickFx.Play();
        Debug.Log("LEVEL HANDLER : " + obj);
        // GET ID
        int idx = 0;

        for(int i=0;i<levelButton.Count;i++) {
            if(obj == levelButton[i]) {
                idx = i;
                break;
            }
        }

        // SELECT SELF
        if(idx == selectedLevel) {
            // IF LEVEL IS NOT OPEN BEFORE
            if(!PlayerData.unlockedLevel[selectedLevel] && selectedLevel != 0) {
                if(cash >= Database.price_world[selectedLevel]) {
                    ConfirmUnlockLevel();
                }else{
                    InsufficientFund();
                }
            }else{
                SetPhase(Phase.SelectMode);
            }

            return;
        }

        // RESET SCALE
        iTween.ScaleTo(levelButton[selectedLevel].gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.2f, "delay", 0f, "easetype", "easeOutQuad"));

        iTween.ScaleTo(obj.gameObject, iTween.Hash("x", 1.3f, "y", 1.3f, "time", 0.3f, "delay", .15f, "easetype", "easeInQuad"));
        iTween.ScaleTo(obj.gameObject, iTween.Hash("x", 1.2f, "y", 1.2f, "time", 0.2f, "delay", .45f, "easetype", "easeOutQuad", "oncomplete", "Reposition", "oncompletetarget", this.gameObject));

        Debug.Log("Selected Level Before : " + selectedLevel);
        selectedLevel = idx;
        Debug.Log("Selected Level After : " + selectedLevel);

        // ENABLE OR DISABLE UNLOCK CHECKBOX
        bool isLevelLocked = levelLocks[selectedLevel].activeInHierarchy;
        unlockBt.gameObject.SetActive(isLevelLocked);
        nextBt.collider.enabled = !isLevelLocked;
        nextBt.renderer.enabled = !isLevelLocked;
        ListLevels.GetComponent<UIScrollList>().ScrollToItem(selectedLevel, 0.6f, EZAnimation.EASING_TYPE.CubicInOut);

        // NEW SELECTED VALUE
        for(int i=0;i<levelButton.Count;i++) {
            // All items are dimmed, and the selected one is brightened again in the same pass.
            levelButton[i].transform.renderer.material.shader = shaderGelap;
            levelButton[i].transform.FindChild("LabelDistance").renderer.material.shader = shaderGelap;
            levelButton[i].transform.FindChild("Trophy").renderer.material.shader = shaderGelap;

            if(i == selectedLevel) {
                levelButton[i].transform.renderer.material.shader = shaderTerang;
                levelButton[i].transform.FindChild("LabelDistance").renderer.material.shader = shaderTerang;
                levelButton[i].transform.FindChild("Trophy").renderer.material.shader = shaderTerang;
            }
        }
    }

    void GoToFacebook() {
        Application.OpenURL("https://www.facebook.com/ExampleRacingGame");
    }

    /// <summary>
    /// Closes any open dialog with a click.
    /// </summary>
    void GetCoin() {
        Debug.Log("GetCoin");
        CloseDialog();
        clickFx.Play();
    }

    // LOAD SELECTED VEHICLE
    void LoadCar() {
        // LOAD SELECTED CAR IN PLAYER PREFS
        currentCar = Instantiate(cars[selectedCar], Vector3.zero, Quaternion.identity) as GameObject;
        // Spawns cars[selectedCar] at the origin as a display model. It plays the idle driver
        // animation for the vehicle's form factor, sets the engine audio to follow the SFX
        // setting, and attaches the upgrade particles to the body. The controller and Player
        // components are turned off so the model cannot drive.
        Motorcycle_Controller vehicle = currentCar.GetComponent<Motorcycle_Controller>();
        this.vehicle = vehicle;

        if(vehicle.formFactor == Motorcycle_Controller.FORM_FACTOR.FOUR_WHEEL) {
            vehicle.driver.Play("car_idle");
        }else{
            vehicle.driver.Play("motorcycle_idle");
        }

        vehicle.body.audio.enabled = Database.isSFXon;

        upgradePS.transform.parent = vehicle.body.transform;
        upgradePS.transform.localPosition = Vector3.zero;

        vehicle.enabled = false;
        int vIdx = vehicle.carIdx;

        // FREEZE ALL BUT VERTICAL POSITION AND X ROTATION
        vehicle.body.rigidbody.constraints = RigidbodyConstraints.FreezeAll ^ (RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX);

        // DISABLE PLAYER CONTROL
        currentCar.GetComponent<Player>().enabled = false;

        // The constraints set above XOR the Y position and X rotation bits out of FreezeAll. The
        // body can therefore only move vertically and pitch, which lets the upward force in
        // BuyUpgrade bounce it in place. Ground detectors keep their rotation fixed.
        foreach(GroundDetect tgr in vehicle.groundDetect) {
            tgr.gameObject.rigidbody.freezeRotation = true;
        }

        // CHECK AVAILBILITY
        gameObject.GetComponent<UpgradeManager>().AvailabilityCheck(vIdx);

        // GET VEHICLE UPGRADE IN PLAYER PREFS
        currentUpgrade[0] = PlayerPrefs.GetInt("Engine" + vIdx, 0);
        // Missing keys read as 0. A stored -1 marks a slot this car lacks, which the loop below
        // masks. The keys use the prefab's carIdx, not its list position.
        currentUpgrade[1] = PlayerPrefs.GetInt("Suspension" + vIdx, 0);
        currentUpgrade[2] = PlayerPrefs.GetInt("Wheel" + vIdx, 0);
        currentUpgrade[3] = PlayerPrefs.GetInt("WheelDrive" + vIdx, 0);
        currentUpgrade[4] = PlayerPrefs.GetInt("Gas" + vIdx, 0);

        // LOAD VEHICLE MESH AND ORIGINAL COLOR
        gameObject.GetComponent<UpgradeManager>().LoadUpgrades(vehicle, currentUpgrade[0], currentUpgrade[1], currentUpgrade[2], currentUpgrade[3], currentUpgrade[4]);

        // ASSIGN AVAILABILITY BAR
        for(int i=0;i<5;i++) {
            if(currentUpgrade[i] == -1) {
                availabilityMask[i].SetActive(true);
            }else{
                availabilityMask[i].SetActive(false);
            }
        }
    }

    // INTERACTION MANAGEMENT
    void NonUIDelegate(POINTER_INFO ptr) {
        // Pointer listener registered with UIManager that turns drags into camera orbit. It
        // ignores input in the level and mode phases and while credits or a dialog are open. A
        // pointer over a UI object cancels any drag. Otherwise a press records the start point and
        // angles, holding rotates the pivot relative to them, and release sets the coasting spin
        // speed.
        Vector3 devicePos = ptr.devicePos;
        bool touchMode = false;

        if(phase == Phase.SelectLevel || phase == Phase.SelectMode || onCredits || onDialog)
            return;

        // RAYCAST IF TOUCH
        Physics.Raycast(ptr.ray);
        Vector3 curScreenPoint = devicePos;

        // GUI DETECTION
        if(ptr.targetObj != null) {
            touchMode = true;
            nonGUI = false;
            return;
        }else{
            // IF MOUSE IS TOUCHED
            if(ptr.targetObj == null) {

                // CLICK AND DRAG
                if(Input.GetMouseButtonDown(0)) {

                    // SETUP
                    firstPos = GUICamera.ScreenToWorldPoint(Input.mousePosition);
                    cameraRotation = cameraPivot.localEulerAngles;
                    deltaTime = 0;

                    nonGUI = true;
                }

                if(Input.GetMouseButton(0) && nonGUI) {
                    dragPos = GUICamera.ScreenToWorldPoint(Input.mousePosition);
                    // The offset in GUICamera world units is scaled by 0.2. Its x turns the pivot
                    // around y (yaw), and its y tilts it around x.
                    deviation = dragPos - firstPos;
                    deviation *= 0.2f;
                    deltaTime += Time.deltaTime;

                    // Pitch is kept between 270 and 368 degrees, which is the range -90 to 8.
                    // Starting at 350 with a tilt of 25 gives 375, which is clamped to 8. A value
                    // of 200 lies in the 180 to 270 gap and becomes 270, and values under -90 also
                    // become 270.
                    float x = cameraRotation.x % 360 + deviation.y;

                    if((x < 270 && x > 180) || x < -90) {
                        x = 270;
                    }

                    if((x > 8 && x < 180) || x > 368) {
                        x = 8;
                    }

                    cameraPivot.localEulerAngles = new Vector3(x, cameraRotation.y + deviation.x, cameraRotation.z);
                }


                if(Input.GetMouseButtonUp(0) && nonGUI) {
                    if(!touchMode) {
                        releasePos = GUICamera.ScreenToWorldPoint(Input.mousePosition);

                        cameraRotation = cameraPivot.localEulerAngles;
                        // The release speed is the drag distance divided by the drag time, times
                        // 0.4, capped at 250. A yaw offset of 10 over 0.5 seconds gives 8 degrees
                        // per second. Update then keeps this speed in the drag's direction.
                        vx = Mathf.Abs(deviation.x) / deltaTime * 0.4f;
                        if(vx > 250) {
                            vx = 250;
                        }
                    }else{
                        touchMode = false;
                    }
                }
            }
        }
    }

    // SHOW OPTION
    void ShowOption() {
        // The options, credits and buy-cash panels each set a flag that stops camera dragging.
        // Options and credits also hide ads while open and show them again on close.
        optionScreen.SetActive(true);
        onDialog = true;
        clickFx.Play();
        Database.notAdPlace = true;
        Database.HideAds();
    }

    public void CloseOption() {
        optionScreen.SetActive(false);
        onDialog = false;
        clickFx.Play();
        Database.notAdPlace = false;
        Database.ShowAds();
    }

    // SHOW CREDITS
    void ShowCredits() {
        credits.SetActive(true);
        onCredits = true;
        clickFx.Play();
        Database.notAdPlace = true;
        Database.HideAds();
    }

    // CLOSE CREDITS
    void CloseCredits() {
        credits.SetActive(false);
        onCredits = false;
        clickFx.Play();
        Database.notAdPlace = false;
        Database.ShowAds();
    }

    // SHOW BUY CASH
    void ShowBuyCash() {
        // The video entry is enabled here only when a rewarded video is ready; this method never
        // disables it again. Prices load now if payments are initialized. Otherwise initialization
        // starts and the price labels keep their current text.
        if(HZIncentivizedAd.isAvailable("default")){
            buyCashBt[2].SetControlState(UIButton.CONTROL_STATE.NORMAL);
            buyCashBt[2].transform.FindChild("NotAvailable").gameObject.SetActive(false);
        }
        buyCashBox.SetActive(true);
        onDialog = true;
        clickFx.Play();

        if(!AndroidPaymentManager.instance.isInited) {
            AndroidPaymentManager.instance.Init();
        }else{
            LoadProducts();
        }
    }

    // CLOSE BUY CASH
    public void CloseBuyCash() {
        buyCashBox.SetActive(false);
        onDialog = false;
        clickFx.Play();
    }

    // CLOSE DIALOG
    void CloseDialog() {
        // Hides both the general dialog and the insufficient-funds box, and clears onDialog.
        clickFx.Play();
        dialogBox.SetActive(false);
        insufficientFund.SetActive(false);
        onDialog = false;
    }

    /// <summary>
    /// Credits a finished coin-pack purchase by product id. Any identifier, matched or not, also
    /// marks ads removed in both Database and PlayerData, and destroys the banner if one exists. An
    /// unknown id leaves cash unchanged.
    /// </summary>
    public void UpdatePurchase(string identifier) {
        switch(identifier) {
            case "com.sylanor.miniracingadventures.10000coins":
            cash += 10000;
            break;
            case "com.sylanor.miniracingadventures.60000coins":
            cash += 60000;
            break;
            case "com.sylanor.miniracingadventures.150000coins":
            cash += 150000;
            break;
            case "com.sylanor.miniracingadventures.500000coins":
            cash += 500000;
            break;
        }
        Debug.Log("Identifier : " + identifier);

        Database.adRemoved = true;

        cashText.Text = cash + "";
        successFx.Play();
        PlayerData.SetCoins(cash);

        PlayerData.SetAdRemoved();

        if(AndroidAdsManager.instance.banner != null) {
            Database.DestroyAdmob();
        }
        Debug.Log("Bought : " + identifier);
    }

    /// <summary>
    /// Copies each store product's localized price into the label for its pack, slots 0 to 3 in
    /// pack order. Products with any other id are skipped.
    /// </summary>
    public void LoadProducts() {
        Debug.Log("LOAD PRODUCTS");
        Debug.Log("PRODUCT COUNT : " + AndroidPaymentManager.instance.storeProduct.Count);
        foreach(StoreProduct prod in AndroidPaymentManager.instance.storeProduct) {
            Debug.Log("Store Product : " + prod.sku);
            Debug.Log("Store Product Price : " + prod.price);
            switch(prod.sku) {
                case "com.sylanor.miniracingadventures.10000coins":
                localizedPrice[0].Text = prod.price;
                break;
                case "com.sylanor.miniracingadventures.60000coins":
                localizedPrice[1].Text = prod.price;
                break;
                case "com.sylanor.miniracingadventures.150000coins":
                localizedPrice[2].Text = prod.price;
                break;
                case "com.sylanor.miniracingadventures.500000coins":
                localizedPrice[3].Text = prod.price;
                break;
            }
        }
    }

    /// <summary>
    /// Goes from the insufficient-funds box straight to the buy-cash panel.
    /// </summary>
    void BuyCoins() {
        CloseDialog();
        ShowBuyCash();
    }

    /// <summary>
    /// Closes the dialog and shows a rewarded video when one is ready. SuccessfulAds adds the
    /// reward.
    /// </summary>
    void WatchOffer() {
        CloseDialog();
        if(HZIncentivizedAd.isAvailable("default")){
            HZIncentivizedAd.show("default");
        }
    }

    // RESET ALL DATA
    void ResetData() {
        // Deletes every PlayerPrefs key, including the saved car, level, settings and upgrade
        // levels, then zeroes the in-memory upgrades and bars. The cash field is not reset here.
        PlayerPrefs.DeleteAll();

        foreach(UIProgressBar upgBar in upgradeBars) {
            upgBar.Value = 0.0f;
        }

        for(int i=0;i<5;i++) {
            currentUpgrade[i] = 0;
        }

        clickFx.Play();
    }

    /// <summary>
    /// True disables and false enables the two multiplayer mode buttons, which are the fourth and
    /// fifth entries of playButtons.
    /// </summary>
    void DisableMultiplayerButton(bool val) {
        UIButton.CONTROL_STATE state = val ? UIButton.CONTROL_STATE.DISABLED : UIButton.CONTROL_STATE.NORMAL;
        playButtons[3].SetControlState(state);
        playButtons[4].SetControlState(state);
        Debug.Log("DISABLE MULTI : " + val);
    }

    /// <summary>
    /// Opens the room-name dialog, but only while connected to the master server. It switches to
    /// multiplayer, loads the last room name and shows the pvp tutorial. It also hides play, back,
    /// connect, every mode button and the network status, leaving only the OnGUI dialog.
    /// </summary>
    void CustomizeRoom() {
        clickFx.Play();

        // ON ONLINE
        if(PhotonNetwork.connectionStateDetailed != PeerState.ConnectedToMaster) {
            return;
        }

        Debug.Log("CustomizeRoom");

        raceMode = RaceMode.Multiplayer;
        roomName = Database.roomTemp;
        isCustomizeRoom = true;
        pvpTutorial.SetActive(true);

        playBt.gameObject.SetActive(false);
        backBt.gameObject.SetActive(false);
        connectBt.SetActive(false);

        foreach(UIButton btn in playButtons) {
            btn.gameObject.SetActive(false);
        }

        networkStatus.gameObject.renderer.enabled = false;
    }

    /// <summary>
    /// Reverses CustomizeRoom, except that raceMode stays multiplayer. The connect button comes
    /// back only if Photon is not connected.
    /// </summary>
    void CancelCustomize() {
        clickFx.Play();
        Debug.Log("CancelCustomize");

        raceMode = RaceMode.Multiplayer;
        isCustomizeRoom = false;
        pvpTutorial.SetActive(false);

        playBt.gameObject.SetActive(true);
        backBt.gameObject.SetActive(true);

        if(!PhotonNetwork.connected) {
            connectBt.SetActive(true);
        }

        foreach(UIButton btn in playButtons) {
            btn.gameObject.SetActive(true);
        }

        networkStatus.gameObject.renderer.enabled = true;
    }

    /// <summary>
    /// Connects only from the fresh PeerCreated state, so after a disconnect this call does
    /// nothing. Automatic lobby join is off, and "1.2" is the game version passed to Photon, which
    /// keeps clients of different versions apart. Play stays disabled until OnConnectedToMaster
    /// re-enables it.
    /// </summary>
    void ConnectToMaster() {
        // PREVENT AFTER DISCONNECTION
        if(PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated) {
            Debug.Log("Connect To Master");
            PhotonNetwork.autoJoinLobby = false;
            PhotonNetwork.ConnectUsingSettings("1.2");

            networkStatus.Text = "Connecting...";

            playBt.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
    }

    /// <summary>
    /// Asks for any open room whose "L" matches the selected level and whose "R" is true; the 0
    /// means no player-count filter. If no room fits, Photon calls OnPhotonRandomJoinFailed, which
    /// creates one.
    /// </summary>
    void JoinRandomRoom() {
        Debug.Log("Join Random Room");

        ExitGames.Client.Photon.Hashtable CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() {
            {"L", selectedLevel},
            {"R", true}
        };

        PhotonNetwork.JoinRandomRoom(CustomRoomProperties, 0);

        clickFx.Play();
    }

    /// <summary>
    /// Creates an unnamed, visible, open room for two players with the same "L" and "R" values.
    /// Both keys are listed in the lobby so that later random joins can match the room.
    /// </summary>
    void CreateRandomRoom() {
        Debug.Log("Create Random Room");
        string[] rp = new string[]{"L","R"};
        ExitGames.Client.Photon.Hashtable CustomRoomProperties = new ExitGames.Client.Photon.Hashtable(){
            {"L", selectedLevel},
            {"R", true}
        };

        Debug.Log("Selected Level : " + selectedLevel);
        PhotonNetwork.CreateRoom(null, true, true, 2, CustomRoomProperties, rp);
    }

    /// <summary>
    /// Photon calls this for rooms that were joined and for rooms that were created. The room's "L"
    /// property must be an int that indexes an existing level button; otherwise the client leaves
    /// the room. A valid value replaces selectedLevel, the car is saved, and the world loads
    /// through Photon.
    /// </summary>
    void OnJoinedRoom() {
        Debug.Log("OnJoinedRoom : " + PhotonNetwork.room.name);
        
        object levelProperty = PhotonNetwork.room.customProperties["L"];
        if(!(levelProperty is int) || (int)levelProperty < 0 || (int)levelProperty >= levelButton.Count) {
            Debug.Log("Room level property is not a valid level : " + levelProperty);
            PhotonNetwork.LeaveRoom();
            return;
        }

        int level = (int)levelProperty;
        Debug.Log("Level Value : " + level);
        selectedLevel = level;
        PlayerPrefs.SetInt("Car", selectedCar);
        LoadNetworkLevel();

        if(PhotonNetwork.playerList.Length == 2) {
            Debug.Log("2 Player in Room. Master? " + PhotonNetwork.isMasterClient);
        }
    }

    void OnPhotonJoinRoomFailed() {
        Debug.Log("OnPhotonJoinRoomFailed got called. This can happen if the room is not existing or full or closed.");
    }

    /// <summary>
    /// Falls back to creating a room with the same level and random flag.
    /// </summary>
    void OnPhotonRandomJoinFailed() {
        Debug.Log("OnPhotonRandomJoinFailed got called. Happens if no room is available (or all full or invisible or closed). JoinrRandom filter-options can limit available rooms.");
        CreateRandomRoom();
    }

    /// <summary>
    /// Photon callback: shows online status, re-enables play and the multiplayer mode buttons, and
    /// hides connect.
    /// </summary>
    void OnConnectedToMaster() {
        Debug.Log("OnConnectedToMaster.");
        networkStatus.Text = "Online";
        playBt.SetControlState(UIButton.CONTROL_STATE.NORMAL);

        DisableMultiplayerButton(false);
        clickFx.Play();
        connectBt.SetActive(false);
    }

    /// <summary>
    /// Photon callback: disables play only in multiplayer mode, closes the room dialog if it is
    /// open, disables the multiplayer buttons and shows connect again.
    /// </summary>
    void OnDisconnectedFromPhoton() {
        networkStatus.Text = "Disconnected";

        if(raceMode == RaceMode.Multiplayer) {
            playBt.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }

        if(isCustomizeRoom) {
            CancelCustomize();
        }

        DisableMultiplayerButton(true);
        negativeFx.Play();
        connectBt.SetActive(true);
    }

    void OnCreatedRoom() {
        Debug.Log("OnCreatedRoom.");
        Debug.Log("Room Created : " + PhotonNetwork.room.name);
    }

    void OnPhotonCreateRoomFailed() {
        Debug.Log("OnPhotonCreateRoomFailed.");
    }

    /// <summary>
    /// Uses the same level-to-world mapping as LoadLevel, but through PhotonNetwork.LoadLevel.
    /// Levels outside 0 to 5 load nothing.
    /// </summary>
    void LoadNetworkLevel() {
        // WORLD 1
        if(selectedLevel == 0) {
            PhotonNetwork.LoadLevel("World1");
        }
        // WORLD 2
        else if(selectedLevel == 1) {
            PhotonNetwork.LoadLevel("World2");
        }
        // WORLD 3
        else if(selectedLevel == 2) {
            PhotonNetwork.LoadLevel("World3");
        }
        // WORLD 4
        else if(selectedLevel == 3) {
            PhotonNetwork.LoadLevel("World4");
        }
        // WORLD 5
        else if(selectedLevel == 4) {
            PhotonNetwork.LoadLevel("World5");
        }
        // WORLD 6
        else if(selectedLevel == 5) {
            PhotonNetwork.LoadLevel("World6");
        }
    }

    /// <summary>
    /// Called when a rewarded video is ready; pops the watch button into view with a sound.
    /// </summary>
    public void ActivateShowAds() {
        PopButton(watchBt);
        duutFx.Play();
    }

    /// <summary>
    /// Closes the dialog and opens the Google Play saved games screen, passing 2 as the slot id.
    /// </summary>
    void UploadGhost() {
        CloseDialog();
        Debug.Log("Garage Upload Ghost");
        int slotID = 2;
        SA_Singleton<GooglePlaySavedGamesManager>.instance.ShowSavedGamesUI("Saved Games Data", slotID);
    }

    void DownloadGhost() {
    }

    void ShowLeaderboards() {
        SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoardsUI();
    }

    /// <summary>
    /// Prepares data in AndroidGameCenterManager before asking the player to confirm a cloud
    /// upload.
    /// </summary>
    void ShowSavedGamesUI() {
        AndroidGameCenterManager.instance.PrepareData();
        ConfirmUploadCloud();
    }

    void ShowAchievementUI() {
        AndroidGameCenterManager.instance.ShowAchievement();
    }

    /// <summary>
    /// Adds 10 to PlayerData.coinMultiplier and stores the sum in Database and PlayerPrefs; 3
    /// becomes 13.
    /// </summary>
    void EnableCoinMultiplier() {
        int duration = PlayerData.coinMultiplier + 10;
        Database.coinMultiplier = duration;
        PlayerPrefs.SetInt("CoinMultiplier", duration);
    }

    /// <summary>
    /// Escape steps back one phase and quits from vehicle selection. The custom-room check comes
    /// before the mode check, so in the mode phase with the dialog open, Escape only closes the
    /// dialog.
    /// </summary>
    void Update() {
        // IF ESCAPE, RETURN TO MAIN MENU
        if(Input.GetKeyDown(KeyCode.Escape)) {
            clickFx.Play();
            if(phase == Phase.SelectVehicle) {
                Application.Quit();
            }else if(phase == Phase.SelectLevel) {
                SetPhase(Phase.SelectUpgrade);
            }else if(phase == Phase.SelectUpgrade) {
                SetPhase(Phase.SelectVehicle);
            }else if(isCustomizeRoom) {
                CancelCustomize();
            }else if(phase == Phase.SelectMode) {
                SetPhase(Phase.SelectLevel);
            }
        }

        // TOUCH GESTURE
        foreach(Touch touch in Input.touches) {
            if(touch.phase == TouchPhase.Began) {
                Ray ray = Camera.main.ScreenPointToRay(touch.position);
                RaycastHit hit;

                if(Physics.Raycast(ray, out hit)) {
                }
            }

            if(touch.phase == TouchPhase.Moved) {
            }

            if(touch.phase == TouchPhase.Ended) {
            }
        }

        // CAMERA PIVOT ROTATION
        cameraPivot.localEulerAngles = new Vector3(cameraPivot.localEulerAngles.x,
			cameraPivot.localEulerAngles.y + (vx * Time.deltaTime),
			cameraPivot.localEulerAngles.z);

        // The pivot turns by vx each frame. The speed then drops by 0.4 per frame toward 0 and
        // takes the sign of the last drag. From the starting 35 it stops after about 88 frames,
        // roughly 1.5 seconds at 60 frames per second.
        float bestVx = Mathf.Abs(vx);
        bestVx -= 0.4f;

        if(bestVx < 0) {
            bestVx = 0;
        }

        if(deviation.x < 0) {
            vx = bestVx * -1f;
        }else{
            vx = bestVx;
        }
    }
}
