using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's one scene, built in code from the game's own classes as the editor would have laid it out:
/// the managers that the scripts find by tag, the hero, the hub, and a few interactive objects (a poster
/// to look at, a coin to pick up, the bartender with his tip jar and drinks, a press), standing a little
/// in front of the hero so that he does not hide them. Art is a blank placeholder: a sprite is only its
/// size, a sound only its name.
/// </summary>
public static class PubScene
{
	public const string Name = "Pub";

	public static void Build()
	{
		var manager = Create("GameManager", "GameManager", 0f, 0f, typeof(InteractionManager), typeof(GuiManager));
		var gui = manager.GetComponent<GuiManager>();
		var window = new GameObject("ConfirmationWindow", typeof(RectTransform), typeof(CanvasGroup));
		window.transform.position = new Vector3(960f, 540f);
		gui.confirmationWindow = window.GetComponent<CanvasGroup>();
		WindowButton(window, "QuitYes", 920f, gui.QuitGame);
		WindowButton(window, "QuitNo", 1000f, gui.HideConfirmationWindow);

		var player = Create("Player", "Player", 0f, 0f, typeof(ProtagonistController), typeof(ObjectInArea), typeof(Animator), typeof(AudioSource), typeof(Rigidbody2D));
		Sprite(player, 1f, 2f);
		var hero = player.GetComponent<ProtagonistController>();
		hero.stepLeftOutside = Clip("StepLeftOutside");
		hero.stepRightOutside = Clip("StepRightOutside");
		hero.stepLeftInside = Clip("StepLeftInside");
		hero.stepRightInside = Clip("StepRightInside");
		player.GetComponent<Animator>().Play("ProtagonistIdleBreathLeft");

		var cameras = new GameObject[3];
		for (int i = 0; i < cameras.Length; i++)
		{
			cameras[i] = Create("Camera" + i, "Untagged", 0f, 0f, typeof(Camera), typeof(AudioListener), typeof(CameraKeyboardControls));
			cameras[i].transform.position = new Vector3(0f, 0f, -5.5f);
		}
		var follow = Create("CameraManager", "CameraManager", 0f, 0f, typeof(CameraFollowObject)).GetComponent<CameraFollowObject>();
		follow.objectToFollow = player;
		follow.cameras = cameras;

		Create("TextRepository", "TextRepository", 0f, 0f, typeof(TextRepositoryObject));
		var inventory = new GameObject("Inventory", typeof(RectTransform), typeof(Inventory)) { tag = "MainInventory" };
		inventory.transform.position = new Vector3(100f, 37.5f);
		var guiText = new GameObject("GuiText", typeof(RectTransform), typeof(Text)) { tag = "GuiText" };
		((RectTransform)guiText.transform).sizeDelta = new Vector2(0f, 0f);
		Create("SplashScreen", "SplashScreen", 0f, 0f);

		var poster = Create("Poster", "Untagged", -3f, 0.5f, InFront, typeof(ObservableObject), typeof(MouseOverEffect)).GetComponent<ObservableObject>();
		Sprite(poster.gameObject, 1f, 1.2f);
		poster.leftClickText = "A band nobody remembers. Great hair, though.";
		poster.rightClickText = "A faded poster.";
		Hoverable(poster.gameObject, "poster");

		var coin = Create("Coin", "Untagged", 2f, -0.8f, InFront, typeof(PickableObject), typeof(MouseOverEffect)).GetComponent<PickableObject>();
		Sprite(coin.gameObject, 0.3f, 0.3f);
		coin.itemID = Items.Coin;
		coin.rightClickText = "Somebody dropped a coin.";
		Hoverable(coin.gameObject, "coin");

		var bartender = Create("Bartender", "Untagged", 5f, 0f, InFront, typeof(TalkableObject), typeof(BartenderObject), typeof(Animator), typeof(AudioSource), typeof(MouseOverEffect));
		Sprite(bartender, 1f, 2f);
		var talkable = bartender.GetComponent<TalkableObject>();
		talkable.dialogueName = "Bartender";
		talkable.rightClickText = "The bartender, polishing the same glass for an hour.";
		Hoverable(bartender, "bartender");
		bartender.GetComponent<Animator>().Play("BartenderIdle");

		var jar = Create("TipJar", "Untagged", 4.2f, -0.4f, InFront, typeof(TipJarPickableObject), typeof(MouseOverEffect)).GetComponent<TipJarPickableObject>();
		Sprite(jar.gameObject, 0.4f, 0.5f);
		jar.bartender = bartender.GetComponent<BartenderObject>();
		jar.dialogueReceiveItem = "TipJarReceive";
		jar.rightClickText = "A jar for tips.";
		Hoverable(jar.gameObject, "tip jar");

		var press = Create("Press", "Untagged", -5f, 0f, InFront, typeof(PressMachineObject), typeof(Animator), typeof(AudioSource), typeof(MouseOverEffect)).GetComponent<PressMachineObject>();
		Sprite(press.gameObject, 1f, 1f);
		press.dialogueReceiveItem = "PressMachineReceive";
		press.rightClickText = "A heavy iron press.";
		Hoverable(press.gameObject, "press");
		press.GetComponent<Animator>().Play("PressIdle");

		var barman = bartender.GetComponent<BartenderObject>();
		barman.tipJarObject = jar;
		barman.columnaLibreObject = Prop("ColumnaLibre", 4.6f, Items.ColumnaLibre);
		barman.bottleCap = Prop("BottleCap", 4.8f, Items.BottleCap);
		barman.openingCoalaCola = Clip("OpeningCoalaCola");
		barman.preparingColumnaLibre = Clip("PreparingColumnaLibre");
		barman.servingColumnaLibre = Clip("ServingColumnaLibre");
	}

	const float InFront = -0.1f;
	const float InFrontOfTheBartender = -0.2f;

	static GameObject Create(string name, string tag, float x, float y, params Type[] components)
	{
		return Create(name, tag, x, y, 0f, components);
	}

	static GameObject Create(string name, string tag, float x, float y, float z, params Type[] components)
	{
		var gameObject = new GameObject(name, components) { tag = tag };
		gameObject.transform.position = new Vector3(x, y, z);
		return gameObject;
	}

	/// <summary>A blank sprite of that size, with a collider to click it by.</summary>
	static void Sprite(GameObject gameObject, float width, float height)
	{
		gameObject.AddComponent<SpriteRenderer>().size = new Vector2(width, height);
		gameObject.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
	}

	/// <summary>MouseOverEffect raises red and blue from the sprite's colour and fades them back to 0, so the sprite rests with both at 0.</summary>
	static void Hoverable(GameObject gameObject, string text)
	{
		gameObject.GetComponent<MouseOverEffect>().text = text;
		gameObject.GetComponent<SpriteRenderer>().color = new Color(0f, 1f, 0f);
	}

	/// <summary>A blank placeholder sound: a clip is only its name.</summary>
	static AudioClip Clip(string name)
	{
		return new AudioClip { name = name };
	}

	/// <summary>A button of the confirmation window, named for `click Name`, that calls the GUI manager.</summary>
	static void WindowButton(GameObject window, string name, float x, UnityEngine.Events.UnityAction onClick)
	{
		var button = new GameObject(name, typeof(RectTransform), typeof(Button));
		((RectTransform)button.transform).sizeDelta = new Vector2(60f, 40f);
		button.transform.parent = window.transform;
		button.transform.position = new Vector3(x, 540f);
		button.GetComponent<Button>().onClick.AddListener(onClick);
	}

	static PickableObject Prop(string name, float x, int itemID)
	{
		var prop = Create(name, "Untagged", x, -0.4f, InFrontOfTheBartender, typeof(PickableObject), typeof(Animator));
		Sprite(prop, 0.3f, 0.4f);
		prop.GetComponent<PickableObject>().itemID = itemID;
		return prop.GetComponent<PickableObject>();
	}
}
