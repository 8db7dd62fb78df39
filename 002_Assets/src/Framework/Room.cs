using System;
using System.Collections.Generic;
using EasyScript;
using Obrerix.Model;
using UnityEngine;

/// <summary>
/// Builds the background, the entity roots and the entities from a RoomModel, then runs the
/// scenario and room scripts.
/// </summary>
public class Room : MonoBehaviour
{
	// Spacing value for the depth of doodads
	private const float Spacing = 1.0f;

	// The root game objects that hold the entities
	private GameObject rootButtons,  rootDoodads,  rootRegions,  rootTexts;

	// This is used when placing new entities, when they get added
	private float z;

	// The easy script program that will run for the room
	public EasyProgram Script { get; protected set; }

	// Data model
	public RoomModel Data { get; private set; }

	// This is a dictionary from entityId to the actual entity components on each entity game object
	private readonly Dictionary<string, RoomEntity> entities = new Dictionary<string, RoomEntity>();
	// A reference to the game manager
	public GameManager GameManager { get; private set; }
	//The sprite sheet to get from to draw the sprite
	public SpriteSheet SpriteSheet { get; private set; }

	public static Room Create(GameManager game, RoomModel data)
	{
		GameObject go = new GameObject("Room");
		var o = go.AddComponent<Room>();
		o.Initialize(game, data);
		return o;
	}
	
	public AreaRoomEntity GetAreaRoomEntity(string areaEntityId)
	{
		return GetRoomEntity(areaEntityId) as AreaRoomEntity;
	}

	public DoodadEntity GetDoodad(string doodadId)
	{
		return GetRoomEntity(doodadId) as DoodadEntity;
	}
	
	public RoomEntity GetRoomEntity(string entityId)
	{
		RoomEntity e;
		return entities.TryGetValue(entityId, out e)? e : null;
	}

	public TextEntity GetText(string textId)
	{
		return GetRoomEntity(textId) as TextEntity;
	}

	// Adds an entity to the right root game object and adds it to its dictionary of entities
	private void AddEntity(string id, RoomEntity entity)
	{
		// With duplicate ids the first entity is kept; the later object is destroyed and takes no
		// depth.
		if (entities.ContainsKey(id))
		{
			Debug.Log("Entity with duplicate id: " + id);
			Destroy(entity.gameObject);
			return;
		}

		// Each entity takes up its Thickness in depth, half before and half after its own z.
		// Thicknesses 2 then 4 give z values 1 and 4, and z ends at 6.
		z += entity.Thickness/2*Spacing;

		// Anything that is not a button, region or text goes under the doodad root.
		GameObject goParent = rootDoodads;
		if (entity is ButtonEntity)
		{
			goParent = rootButtons;
		}
		if (entity is RegionEntity)
		{
			goParent = rootRegions;
		}
		if (entity is TextEntity)
		{
			goParent = rootTexts;
		}

		// Setting parent keeps the world position, so the local position is restored to keep the
		// entity's offset under its new root.
		var tempPos = entity.transform.localPosition;
		entity.transform.parent = goParent.transform;
		entity.transform.localPosition = tempPos;
		
		entity.transform.SetLocalPositionZ(z);
		z += entity.Thickness/2*Spacing;

		entities.Add(id, entity);
	}
	
	private void AdjustCamera(float width, float height, int count, bool scrollable)
	{
		GameManager.Camera.SetSize(height);
		GameManager.Camera.AdjustDepth(count);

		GameManager.Camera.SetRange(0, 0, width, height, 800);
		GameManager.Camera.IsScrollable = scrollable;
	}

	private void Initialize(GameManager game, RoomModel data)
	{
		Data = data;
		GameManager = game;

		SpriteSheet = EngineLoader.LoadRoomSheet(data);

		int columns = 1;
		int rows = 1;
		float w = 0;
		float h = 0;
		List<Sprite> slices = new List<Sprite>();
		// Slices are laid out row by row. w restarts on each row and h grows by each row's last
		// slice height, so a 2x2 grid of 512 slices gives 1024 by 1024.
		if (SpriteSheet.IsSliced(data.Image, out columns, out rows))
		{
			var s = default(Sprite);
			
			for (int y = 0; y < rows; y++)
			{
				w = 0;
				
				for (var x = 0; x < columns; x++)
				{
					s = Sprite.Create(SpriteSheet, SpriteSheet.GetSliceName(data.Image, x, y), false);
					s.name = "Background_" + x + "_" + y;
					s.Parent = transform;
					s.transform.Translate(w, -h, 0.0f);
					
					w += s.Width;
					
					slices.Add(s);
				}
				// s is null here only when there are zero columns.
				h += (s!=null)?s.Height:0;
			}
		}
		else
		{
			Sprite sprite = Sprite.Create(SpriteSheet, data.Image, false);
			sprite.name = "Background";
			sprite.Parent = transform;
			
			w = sprite.Width;
			h = sprite.Height;

			slices.Add(sprite);
		}

		rootDoodads = new GameObject("Doodads");
		rootDoodads.transform.parent = transform;
		
		rootRegions = new GameObject("Regions");
		rootRegions.transform.parent = transform;
		
		rootButtons = new GameObject("Buttons");
		rootButtons.transform.parent = transform;
		
		rootTexts = new GameObject("Texts");
		rootTexts.transform.parent = transform;
		
		z = 0.0f;

		// The camera range uses the background size, so this must come after the slices are
		// measured.
		AdjustCamera(w, h, data.RoomEntities.Count, data.Scrollable);
		
		// The room itself can have scripts
		Script = data.Extension is ScriptableExtension ? ((ScriptableExtension)data.Extension).Script : null;

		for (int i = 0; i < data.RoomEntities.Count; ++i)
		{
			DoodadModel doodad = data.RoomEntities[i] as DoodadModel;
			if (doodad != null)
			{
				AddEntity(doodad.Id, DoodadEntity.Create(this, doodad));
				continue;
			}

			ButtonModel buttonData = data.RoomEntities[i] as ButtonModel;
			if (buttonData != null)
			{
				AddEntity(buttonData.Id, ButtonEntity.Create(this, buttonData));
				continue;
			}
			
			RegionModel region = data.RoomEntities[i] as RegionModel;
			if (region != null)
			{
				AddEntity(region.Id, RegionEntity.Create(this, region));
				continue;
			}

			TextModel textModel = data.RoomEntities[i] as TextModel;
			if(textModel != null)
			{
				AddEntity(textModel.Id, TextEntity.Create(Global.Instance.FontNormal, this, textModel));
			}
		}

		// The background gets the final z, past every entity's depth.
		foreach (var s in slices)
		{
			s.Z = z;
		}

		// Note: Keep this right after entity bindings and before OnCreate
		if (this.GameManager.State.Dynamic.IsStartingNewGame)
		{
			// First run the created handlers from the scenario
			this.GameManager.State.Dynamic.IsStartingNewGame = false;
			// Scenario scripts run only for a new game; the flag is cleared first so later rooms
			// skip them.
			var scenarioScript = GameManager.State.Static.ScenarioData.Extension is ScriptableExtension ? ((ScriptableExtension)GameManager.State.Static.ScenarioData.Extension).Script : null;
			if (scenarioScript != null)
				this.GameManager.Script.Run(scenarioScript, null);
		}

		// Run the created handler for the room, this needs to wait for fading
		this.GameManager.Script.Run(Script, null);
		// Issued after the room script; interaction is re-enabled only in the fade-in callback.
		this.GameManager.Script.Run(null, () => Global.Instance.FadeIn(()=>
		{
			this.GameManager.IsInteractive = true;
		}));
	}

	private void OnDestroy()
	{
		// Not guaranteed to be called, see Area.Dispose for clean-up
		entities.Clear();
		
		// The room owns its sprite sheet and disposes it here.
		if (SpriteSheet != null)
		{
			SpriteSheet.Dispose();
			SpriteSheet = null;
		}
		
		rootDoodads = null;
		rootRegions = null;
		rootButtons = null;
		rootTexts = null;
	}
}
