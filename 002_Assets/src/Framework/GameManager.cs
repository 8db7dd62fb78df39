using Obrerix.Model;
using Obrerix.Proto;
using UnityEngine;

/// <summary>
/// Plays the scenario of a <see cref="GameState"/> in the gameplay scene: shows its room, the
/// overlays the scripts talk through, and runs the script of the room entity the player taps.
/// </summary>
public class GameManager : MonoBehaviour
{
	// The container of the overlays, under the persistent GUI: removed with the scene.
	private GuiContainer overlays;

	// The entity being pressed and whether the press turned into a drag.
	private RoomEntity pressedEntity;
	private bool pressedRoom;
	private bool dragging;

	public GameState State { get; private set; }
	public ScriptManager Script { get; private set; }
	public Room Room { get; private set; }
	public GameCamera Camera { get; private set; }
	public GameAudio Audio { get; private set; }
	public GameDebug Debug { get; private set; }

	public HudOverlay Hud { get; private set; }
	public SpeechOverlay Speech { get; private set; }
	public ChoicesOverlay Choices { get; private set; }
	public TooltipOverlay Tooltip { get; private set; }
	public InventoryOverlay Inventory { get; private set; }
	public JournalOverlay Journal { get; private set; }
	public KeyboardOverlay Keyboard { get; private set; }
	public PauseOverlay Pause { get; private set; }
	public AudioOverlay AudioOverlay { get; private set; }

	// True while the player may act on the room: no script running, no overlay open.
	public bool IsInteractive { get; set; }

	public static GameManager Create(GameState state, Gui gui)
	{
		var go = new GameObject("GameManager");
		var o = go.AddComponent<GameManager>();
		o.Initialize(state, gui);
		return o;
	}

	// Replaces the room on show; the new room queues its scripts and fades in.
	public void SetRoom(RoomModel data)
	{
		if (Room != null)
		{
			Destroy(Room.gameObject);
		}

		pressedEntity = null;
		Room = Room.Create(this, data);
		Room.transform.parent = transform;
	}

	// --- Private ---
	private static RoomEntity FindEntity(GameObject go)
	{
		for (var t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			var entity = t.GetComponent<RoomEntity>();
			if (entity != null)
			{
				return entity;
			}
		}
		return null;
	}

	private void Initialize(GameState state, Gui gui)
	{
		State = state;
		Debug = new GameDebug();
		var scenario = State.Static.ScenarioData;
		Audio = GameAudio.Create(transform, scenario);
		Camera = GameCamera.Create(transform);

		overlays = gui.Window.CreateContainer();
		overlays.name = "Gameplay";
		Hud = HudOverlay.Create(overlays, this);
		Speech = SpeechOverlay.Create(overlays);
		Choices = ChoicesOverlay.Create(overlays, this);
		Tooltip = TooltipOverlay.Create(overlays, this);
		Inventory = InventoryOverlay.Create(overlays, scenario, this);
		Journal = JournalOverlay.Create(overlays, scenario, this);
		Keyboard = KeyboardOverlay.Create(overlays);
		Pause = PauseOverlay.Create(overlays, scenario, this);
		AudioOverlay = AudioOverlay.Create(overlays, this);

		Script = ScriptManager.Create(this, State.Dynamic.VirtualMachine);
		Script.transform.parent = transform;

		// Interactive once the room has faded in.
		IsInteractive = false;
		SetRoom(State.Static.CurrentRoomData);

		// Back where the player was: a loaded save or the return from a minigame.
		Camera.SetPosition(State.Dynamic.CameraPosition.x, State.Dynamic.CameraPosition.y);
		State.Dynamic.JustLoadedTheGame = false;

		var input = InputManager.Instance;
		input.GameObjectTap += OnTap;
		input.GameObjectPress += OnPress;
		input.GesturePan += OnPan;
		input.GestureRelease += OnRelease;
	}

	private void OnDestroy()
	{
		var input = InputManager.InstanceWithoutCreate;
		if (input != null)
		{
			input.GameObjectTap -= OnTap;
			input.GameObjectPress -= OnPress;
			input.GesturePan -= OnPan;
			input.GestureRelease -= OnRelease;
		}

		if (overlays != null)
		{
			Destroy(overlays.gameObject);
		}
	}

	// Drags the pressed draggable entity, or else scrolls the room.
	private void OnPan(Vector2 current, Vector2 previous, Vector2 start)
	{
		if (!IsInteractive || !pressedRoom)
		{
			return;
		}

		var delta = current - previous;
		if (pressedEntity != null && pressedEntity.Draggable)
		{
			var scale = Camera.UnitsPerPixel;
			pressedEntity.X += delta.x * scale;
			pressedEntity.Y -= delta.y * scale;
			dragging = true;
		}
		else
		{
			Camera.Pan(delta);
		}
	}

	// Only presses on the room (an entity or the background, which has no collider) drag it:
	// not those on the overlays.
	private void OnPress(GameObject go, RaycastHit hit)
	{
		var entity = FindEntity(go);
		pressedEntity = entity != null && entity.Interactive ? entity : null;
		pressedRoom = go == null || entity != null;
		dragging = false;
	}

	// Dropping a dragged entity runs its script, which can check where it landed (Intersecting).
	private void OnRelease(Vector2 position, Vector2 start)
	{
		if (dragging && pressedEntity != null)
		{
			RunScript(pressedEntity);
		}

		pressedEntity = null;
		pressedRoom = false;
		dragging = false;
	}

	private void OnTap(GameObject go, RaycastHit hit)
	{
		var entity = FindEntity(go);
		if (entity != null && entity.Interactive)
		{
			RunScript(entity);
		}
	}

	private void RunScript(RoomEntity entity)
	{
		if (IsInteractive && !Script.IsRunning && entity.Script != null)
		{
			Script.Run(entity.Script);
		}
	}

	// The save keeps where the camera is.
	private void Update()
	{
		State.Dynamic.CameraPosition = new Vector2(Camera.GetX(), Camera.GetY());
	}
}
