// The small scene scripts and where the scenes hold them: level props, menu sprites, the Preloader's persistent helpers.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// A level's props: the seasonal decorations (TimedEasterEggObject), the train that runs along
	/// the far side (TrainMovement, a scene PhotonView, a swinging lamp on FakeHinge), cacti in the
	/// Canyons with their blob shadows, the shady dealer's sign that faces the camera, the sharpen
	/// effect on the main camera, the fade plane stretched to the screen and the keyboard hints.
	/// </summary>
	static void LevelScripts(int level)
	{
		foreach (var egg in new[] { ("ChristmasTree", TimedEasterEggObject.Months.Dec), ("HalloweenPumpkins", TimedEasterEggObject.Months.Oct) })
		{
			TimedEasterEggObject deco = Add<TimedEasterEggObject>(egg.Item1);
			deco.activeInMonth = egg.Item2;
			deco.transform.position = new Vector3(680f, 0f, 700f);
			deco.gameObject.AddComponent<MeshRenderer>();
		}

		// 900 along z = 1300, beyond the water; at 30 a second a run takes 30 s.
		TrainMovement train = Box("Train", Vector3.zero, new Vector3(4f, 5f, 60f), false).AddComponent<TrainMovement>();
		train.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		train.gameObject.AddComponent<PhotonView>().viewID = 3;
		train.trainVelocityFactor = 30f;
		train.TrainSpawn = Obj("TrainSpawn");
		train.TrainSpawn.transform.position = new Vector3(300f, 2.5f, 1300f);
		train.TrainKill = Obj("TrainKill");
		train.TrainKill.transform.position = new Vector3(1200f, 2.5f, 1300f);
		GameObject lamp = Box("lamp", Vector3.zero, new Vector3(0.4f, 1f, 0.4f), false);
		lamp.transform.parent = train.transform;
		lamp.transform.localPosition = new Vector3(0f, 3f, 29f);
		lamp.transform.localRotation = Quaternion.identity;
		lamp.GetComponent<BoxCollider>().center = new Vector3(0f, -0.5f, 0.2f);
		// Unity gives the body the centre of its collider.
		Rigidbody lampBody = lamp.AddComponent<Rigidbody>();
		lampBody.isKinematic = true;
		lampBody.centerOfMass = new Vector3(0f, -0.5f, 0.2f);
		lamp.AddComponent<FakeHinge>().axis = HingeAxis.X_Axis;
		lamp.AddComponent<MeshRenderer>();

		if (level == 0)
		{
			for (int i = 0; i < 4; i++)
			{
				// Standing just clear of the ground, so only a car sets one off.
				GameObject cactus = Box("Cactus" + i, new Vector3(660f, 1.55f, 700f + 15f * i), new Vector3(1f, 3f, 1f), false);
				cactus.AddComponent<Rigidbody>().useGravity = false;
				Obj("mesh", cactus.transform).AddComponent<MeshRenderer>();
				cactus.AddComponent<Cactus>();
				BlobShadow shadow = Add<BlobShadow>("BlobShadow" + i);
				shadow.targetParent = cactus.transform;
				shadow.globalOffset = Vector3.up * 2f;
				Add<Projector>("projector", shadow);
			}
		}

		Transform shady = GameObject.Find("ShadyDealer").transform;
		LookAtCamera sign = Add<LookAtCamera>("DealerSign");
		sign.transform.parent = shady;
		sign.transform.localPosition = new Vector3(-8f, 4f, 8f);
		sign.gameObject.AddComponent<MeshRenderer>();

		Camera cam = GameObject.Find("Main Camera").GetComponent<Camera>();
		cam.gameObject.AddComponent<Sharpen>().sharpen = cam.gameObject.AddComponent<CC_Sharpen>();

		GameGUI gui = GameObject.Find("GameGUI").GetComponent<GameGUI>();
		gui.FadePlane.gameObject.AddComponent<WidgetStretch>();
		UISprite keys = Add<UISprite>("keyboardHints", gui.ingamePanel);
		keys.spriteName = "keyboard_controls";
		keys.gameObject.AddComponent<WebplayerOnly>();
	}

	/// <summary>
	/// The main menu's backdrop, dimmed in the scene and lit at launch (SetColorTintFadeIn), and the
	/// store badges of the web version (MobileBadges).
	/// </summary>
	static void MenuScripts(MainMenuGUI gui)
	{
		UISprite backdrop = Add<UISprite>("menuBackdrop", gui);
		backdrop.spriteName = "menu_backdrop";
		backdrop.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		backdrop.gameObject.AddComponent<SetColorTintFadeIn>();

		MobileBadges badges = Add<MobileBadges>("mobileBadges", gui);
		foreach (string badge in new[] { "amazonBadge", "googleBadge", "iPhoneBadge" }) Add<UISprite>(badge, badges).spriteName = badge;
	}

	/// <summary>
	/// Beside WebCommunication (kept across scenes): the error logger that listens with it, and the
	/// debug button that opens PUN's statistics overlay.
	/// </summary>
	static void PreloaderScripts(WebCommunication web)
	{
		web.gameObject.AddComponent<ErrorLoggerGoogle>();
		Add<PhotonStatsButton>("PhotonStatsButton");
	}
}

/// <summary>
/// A debug button kept across scenes: `press ToggleVisibility` hands PhotonDebugRPCs.ToggleVisibility
/// this object, which the overlay then lives on.
/// </summary>
public class PhotonStatsButton : MonoBehaviour
{
	void Awake() { DontDestroyOnLoad(gameObject); }

	void ToggleVisibility() { PhotonDebugRPCs.ToggleVisibility(gameObject); }
}
