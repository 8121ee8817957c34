// The host's part: builds each scene that the scripts load, in code, with only the objects,
// components and inspector values that the scripts read, as the editor's scene files would.
// Missing art (meshes, sounds, materials) is a blank placeholder object. Tests reuse this class.
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// The four coin packs from smallest to largest; Boot prices index i with prices[i], so the
	/// first pack costs "$0.99". AndroidPaymentManager queries the same strings.
	/// </summary>
	public static readonly string[] coinSkus = {
		"com.sylanor.miniracingadventures.10000coins", "com.sylanor.miniracingadventures.60000coins",
		"com.sylanor.miniracingadventures.150000coins", "com.sylanor.miniracingadventures.500000coins"
	};
	public const string vehicleSku = "com.sylanor.miniracingadventures.minifj";

	// Starts the engine on a data folder and fills what the services' consoles would hold.
	public static void Boot (string dataFolder)
	{
		// PlayConsole and AppStoreBilling empty their tables whenever Engine.booted fires, so the
		// achievements and prices are added after Engine.Boot.
		Engine.Boot (dataFolder, Build);
		// A positive step count makes an incremental achievement (The Collector needs 14 steps);
		// zero makes a standard one that can only be unlocked outright.
		PlayConsole.AddAchievement ("achievement_the_collector", "The Collector", 14);
		PlayConsole.AddAchievement ("achievement_the_explorer", "The Explorer", 6);
		PlayConsole.AddAchievement ("achievement_the_tuner", "The Tuner", 0);
		PlayConsole.AddAchievement ("achievement_the_millionaire", "The Millionaire", 0);
		string[] prices = { "$0.99", "$4.99", "$9.99", "$24.99" };
		for (int i = 0; i < 4; i++)
			AppStoreBilling.SetPrice (coinSkus [i], prices [i]);
		AppStoreBilling.SetPrice (vehicleSku, "$1.99");
	}

	public static void Build (string scene)
	{
		// Only the two splash names and "Garage" are matched; any other name, such as "World3" or
		// "Tutorial", builds the race scene, and isSylanor is true only for "SylanorSplash".
		if (scene == "SylanorSplash" || scene == "Splash")
			Splash (scene == "SylanorSplash");
		else if (scene == "Garage")
			Garage ();
		else
			Race ();
	}

	static GameObject Obj (string name, Transform parent = null)
	{
		GameObject go = new GameObject (name);
		// A null parent leaves the object at the root of the scene.
		go.transform.parent = parent;
		return go;
	}

	static T Add<T> (string name, Transform parent = null) where T : Component, new()
	{
		// Each call makes a fresh object carrying just the one requested component.
		return Obj (name, parent).AddComponent<T> ();
	}

	static SpriteText Text (string name, Transform parent)
	{
		SpriteText text = Add<SpriteText> (name, parent);
		text.gameObject.AddComponent<Renderer> ();
		return text;
	}

	// A button; where the scene names a method, tapping it invokes that method on the script.
	static UIButton Button (string name, Transform parent, MonoBehaviour script = null, string method = null)
	{
		// The Collider is what Host.Click checks, so disabling it makes the button untappable.
		// With no script given both fields stay null, and UIButton.Tap then invokes nothing,
		// though its value-changed delegate still runs.
		UIButton button = Add<UIButton> (name, parent);
		button.gameObject.AddComponent<Renderer> ();
		button.gameObject.AddComponent<Collider> ();
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		return button;
	}

	static UIStateToggleBtn Toggle (string name, Transform parent, params string[] states)
	{
		UIStateToggleBtn toggle = Add<UIStateToggleBtn> (name, parent);
		// States are listed in tap order: a new toggle sits on index 0 ("BGM_On" for the music
		// toggle) and each Tap moves to the next, wrapping after the last.
		toggle.states = states;
		return toggle;
	}

	static T[] Many<T> (int count, System.Func<int, T> make)
	{
		// make runs once for each index from 0 to count - 1, so Many (5, ...) builds items 0 to 4
		// in order.
		T[] all = new T[count];
		for (int i = 0; i < count; i++)
			all [i] = make (i);
		return all;
	}

	static void Splash (bool isSylanor)
	{
		SplashScreen splash = Add<SplashScreen> ("SplashScreen");
		splash.gameObject.AddComponent<AudioSource> ().clip = new AudioClip { name = "SplashMusic" };
		// The same component serves both splash scenes, with isSylanor telling them apart; the
		// black screen starts fully opaque.
		splash.isSylanor = isSylanor;
		splash.blackScreen = Obj ("BlackScreen");
		splash.blackScreen.AddComponent<Renderer> ().material.color = new Color (0, 0, 0, 1);
		splash.sylanorFx = Obj ("SylanorFx").AddComponent<AudioSource> ();
		splash.inTime = 0.5f;
		splash.onTime = 1f;
		splash.outTime = 0.5f;
	}

	static GameObject Vehicle (int idx, Transform parent)
	{
		GameObject root = Obj ("Vehicle" + idx, parent);
		Motorcycle_Controller car = root.AddComponent<Motorcycle_Controller> ();
		root.AddComponent<Player> ();
		car.carIdx = idx;
		// Only vehicle 13, the one sold through the store, has four wheels, and only vehicle 2
		// gets a middle fork; every other vehicle leaves middleFork null.
		car.formFactor = idx == 13 ? Motorcycle_Controller.FORM_FACTOR.FOUR_WHEEL : Motorcycle_Controller.FORM_FACTOR.TWO_WHEEL;
		car.body = Add<Rigidbody> ("Body", root.transform);
		car.body.gameObject.AddComponent<AudioSource> ();
		car.driver = Add<Animation> ("Driver", root.transform);
		car.frontFork = Add<HingeJoint> ("FrontFork", root.transform).transform;
		car.rearFork = Add<HingeJoint> ("RearFork", root.transform).transform;
		if (idx == 2)
			car.middleFork = Add<HingeJoint> ("MiddleFork", root.transform).transform;
		car.frontWheel = Add<SphereCollider> ("FrontWheel", root.transform).transform;
		car.rearWheel = Add<SphereCollider> ("RearWheel", root.transform).transform;
		// The two wheels and both ground detectors carry their own Rigidbody besides their
		// collider or script.
		car.frontWheel.gameObject.AddComponent<Rigidbody> ();
		car.rearWheel.gameObject.AddComponent<Rigidbody> ();
		car.groundDetect = Many (2, i => Add<GroundDetect> ("GroundDetect" + i, root.transform));
		foreach (GroundDetect g in car.groundDetect)
			g.gameObject.AddComponent<Rigidbody> ();
		return root;
	}

	static void Garage ()
	{
		GameObject root = Obj ("GarageManager");
		root.AddComponent<AudioSource> ();
		UpgradeManager upgrades = root.AddComponent<UpgradeManager> ();
		// Seventeen wheel materials, named Wheel0 to Wheel16.
		upgrades.physicMaterials = Many (17, i => new PhysicMaterial ("Wheel" + i));
		GarageManager g = root.AddComponent<GarageManager> ();

		GameObject prefabs = Obj ("Prefabs");
		// The vehicles are built under a deactivated object, so none of the fourteen is active in
		// the hierarchy while it stays there.
		prefabs.SetActive (false);
		g.cars = Many (14, i => Vehicle (i, prefabs.transform));
		g.cameraPivot = Obj ("CameraPivot").transform;
		g.GUICamera = Add<Camera> ("GUICamera");
		g.uiSound = Obj ("UISound");
		g.throttlePitch = Add<ThrottlePitch> ("ThrottlePitch");
		g.upgradePS = Add<ParticleSystem> ("UpgradePS");

		UIScrollList cars = Add<UIScrollList> ("ListCar");
		g.ListCar = cars.gameObject;
		for (int i = 0; i < 14; i++) {
			UIButton item = Button ("Car" + i, cars.transform);
			// Each car item gets a Frame holding a Lock label, which is active on every item but
			// Car0.
			Text ("Lock", Obj ("Frame", item.transform).transform).gameObject.SetActive (i != 0);
		}
		UIScrollList levels = Add<UIScrollList> ("ListLevels");
		g.ListLevels = levels.gameObject;
		// Six level items, as many as Database.price_world has entries, each with a distance
		// label, a trophy and a LevelLock holding its price.
		for (int i = 0; i < 6; i++) {
			UIButton item = Button ("Level" + i, levels.transform);
			Text ("LabelDistance", item.transform);
			Obj ("Trophy", item.transform).AddComponent<Renderer> ();
			Text ("Price", Obj ("LevelLock", item.transform).transform);
		}

		Transform upgradeUI = Obj ("UpgradeUI").transform;
		g.UpgradeUI = upgradeUI.gameObject;
		// Slot i sits at the same index in all five arrays, and there are five slots, as many as
		// DialogueBox has upgrade names.
		g.upgradeButtons = Many (5, i => Button ("Upgrade" + i, upgradeUI));
		g.upgradeBars = Many (5, i => Add<UIProgressBar> ("UpgradeBar" + i, upgradeUI));
		g.upgradePrice = Many (5, i => Text ("UpgradePrice" + i, upgradeUI));
		g.maxIndicator = Many (5, i => Obj ("Max" + i, upgradeUI));
		g.availabilityMask = Many (5, i => Obj ("Mask" + i, upgradeUI));

		Transform modeUI = Obj ("ModeUI").transform;
		g.ModeUI = modeUI.gameObject;
		// Play and info buttons are added in pairs, so index i in both lists is the same mode,
		// from 0 Single to 4 Pvp, the order of DialogueBox's info texts.
		foreach (string mode in new[] { "Single", "Ghost", "Battle", "Multiplayer", "Pvp" }) {
			g.playButtons.Add (Button ("Mode" + mode, modeUI));
			g.infoButtons.Add (Button ("Info" + mode, modeUI));
		}
		g.playBt = Button ("PlayBt", modeUI);
		g.networkStatus = Text ("NetworkStatus", modeUI);
		// Among the mode screen's buttons only ConnectBt calls a GarageManager method on tap,
		// ConnectMultiplayer.
		g.connectBt = Button ("ConnectBt", modeUI, g, "ConnectMultiplayer").gameObject;
		g.pvpTutorial = Obj ("PvpTutorial", modeUI);

		g.nextBt = Button ("NextBt", null);
		// UnlockBt is a child of NextBt, so it follows the next button's position and active
		// state.
		Button ("UnlockBt", g.nextBt.transform);
		g.backBt = Button ("BackBt", null);
		g.tutorialBt = Button ("TutorialBt", null);
		g.cashText = Text ("CashText", null);
		g.backdrop = Obj ("Backdrop");
		g.backdrop.AddComponent<Renderer> ();
		g.credits = Obj ("Credits");
		Button ("CloseCredits", g.credits.transform, g, "CloseCredits");
		g.panelCoin = Obj ("PanelCoin").transform;
		g.infoBt = Obj ("InfoBt");
		g.loadingScreen = Obj ("LoadingScreen");
		g.watchBt = Button ("WatchBt", null, g, "WatchOffer").gameObject;
		g.coinMultiplier = Button ("CoinMultiplier", null, g, "EnableCoinMultiplier").gameObject;
		g.leaderboardBt = Button ("LeaderboardBt", null, g, "ShowLeaderboards").gameObject;
		g.achievementBt = Button ("AchievementBt", null, g, "ShowAchievementUI").gameObject;
		Button ("OptionBt", null, g, "ShowOption");
		Button ("ShopBt", null, g, "ShowBuyCash");
		Button ("SavedGamesBt", null, g, "ShowSavedGamesUI");
		Button ("RateBt", null, g, "RateMe");
		Button ("RatePageBt", null, g, "OpenRatingPage");
		Button ("FacebookBt", null, g, "GoToFacebook");

		g.optionScreen = Obj ("OptionScreen");
		Transform options = g.optionScreen.transform;
		g.toggleBGM = Toggle ("ToggleBGM", options, "BGM_On", "BGM_Off");
		g.toggleSFX = Toggle ("ToggleSFX", options, "SFX_On", "SFX_Off");
		g.toggleControl = Toggle ("ToggleControl", options, "Buttons", "Tilt");
		Button ("CloseOption", options, g, "CloseOption");
		Button ("ResetBt", options, g, "ResetData");
		Button ("CreditsBt", options, g, "ShowCredits");

		g.buyCashBox = Obj ("BuyCashBox");
		Transform shop = g.buyCashBox.transform;
		foreach (string name in new[] { "Facebook", "Twitter", "WatchVideo", "Cash10000", "Cash60000", "Cash150000", "Cash500000" }) {
			UIButton bt = Button (name, shop);
			// The video button gets a NotAvailable marker and the six others a Sold marker, each
			// as a child of its button.
			Obj (name == "WatchVideo" ? "NotAvailable" : "Sold", bt.transform);
			// In list order Facebook, Twitter and WatchVideo take indices 0 to 2, and Cash10000 to
			// Cash500000 take 3 to 6, naming the same packs as coinSkus 0 to 3 and LocalizedPrice0
			// to 3.
			g.buyCashBt.Add (bt);
		}
		g.localizedPrice = Many (4, i => Text ("LocalizedPrice" + i, shop));
		Button ("CloseBuyCash", shop, g, "CloseBuyCash");

		g.dialogBox = Obj ("DialogBox");
		DialogueBox dialog = g.dialogBox.AddComponent<DialogueBox> ();
		dialog.message = Text ("DialogMessage", g.dialogBox.transform);
		// The confirm button is left unwired here; each DialogueBox.SwitchTo call points it at a
		// GarageManager method.
		dialog.confirmBt = Button ("DialogConfirm", g.dialogBox.transform);
		Button ("DialogClose", g.dialogBox.transform, g, "CloseDialog");

		g.insufficientFund = Obj ("InsufficientFund");
		DialogueBox fund = g.insufficientFund.AddComponent<DialogueBox> ();
		fund.message = Text ("FundMessage", g.insufficientFund.transform);
		// This box's confirm button starts out wired to BuyCoins, and any SwitchTo call on its own
		// DialogueBox would repoint it.
		fund.confirmBt = Button ("FundBuyCoins", g.insufficientFund.transform, g, "BuyCoins");
		Button ("FundWatchOffer", g.insufficientFund.transform, g, "WatchOffer");
		Button ("FundClose", g.insufficientFund.transform, g, "CloseDialog");
	}

	// Tutorial and World1..World6: the race scene as the network and menu scripts see it.
	static void Race ()
	{
		GameObject player = Obj ("PlayerBike");
		// The player's bike is owned locally, and its child GroundDetect gets a Rigidbody as the
		// vehicles' detectors do.
		player.AddComponent<PhotonView> ().isMine = true;
		player.AddComponent<NetworkMovement> ();
		Obj ("GroundDetect", player.transform).AddComponent<GroundDetect> ().gameObject.AddComponent<Rigidbody> ();
		RagdollReference ragdoll = player.AddComponent<RagdollReference> ();
		ragdoll.colliders = Many (2, i => Add<Collider> ("RagdollPart" + i, player.transform));
		// Ragdoll colliders start as disabled triggers on kinematic bodies, and the vehicle parts
		// are kinematic with a preset velocity of (3, -1, 5).
		foreach (Collider c in ragdoll.colliders) {
			c.isTrigger = true;
			c.enabled = false;
			c.gameObject.AddComponent<Rigidbody> ().isKinematic = true;
		}
		ragdoll.vehicleRigidbodies = Many (2, i => Add<Rigidbody> ("VehiclePart" + i, player.transform));
		foreach (Rigidbody r in ragdoll.vehicleRigidbodies) {
			r.isKinematic = true;
			r.velocity = new Vector3 (3, -1, 5);
		}

		// An opponent bike, not owned locally, exists only when a Photon room is already open at
		// the moment the scene is built.
		if (PhotonNetwork.room != null) {
			GameObject opponent = Obj ("OpponentBike");
			opponent.AddComponent<PhotonView> ().isMine = false;
			opponent.AddComponent<NetworkMovement> ();
		}

		GameManager game = Add<GameManager> ("GameManager");
		game.playerCar = player.transform;
		// The race's watch and continue buttons are plain root buttons with no method; GameManager
		// shows them and sets their state itself.
		game.watchBt = Button ("RaceWatchBt", null).gameObject;
		game.continueBt = Button ("ContinueBt", null);
		Add<Ghost> ("Ghost");
		// The network manager has its own locally owned PhotonView, separate from the bikes'.
		Add<GameNetworkManager> ("GameNetworkManager").gameObject.AddComponent<PhotonView> ().isMine = true;

		TimeOut timeOut = Add<TimeOut> ("TimeOut", Obj ("TimeOutRoot").transform);
		// The overlay is a child of the TimeOut component's object, which in turn sits under
		// TimeOutRoot.
		timeOut.timeOut = Obj ("TimeOutOverlay", timeOut.transform);
	}
}
