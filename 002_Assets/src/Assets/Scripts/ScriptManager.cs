/*
 * Binds a scripting virtual machine to the game. Each function name registered with the machine
 * maps to a method here. That method checks its argument types, acts on the GameManager's room,
 * audio, inventory, journal, score or camera objects, and reports bad calls through the debug
 * printer. Programs handed to Run wait in a queue, and Update starts at most one at a time as a
 * coroutine; RunScript saves dynamic state, drives the machine's execution enumerator, resets the
 * speaker and invokes the callback. Functions that return IEnumerator relay inner enumerators step
 * by step, so speech, fades, movement and tooltips span several frames. Instances come from
 * Create, since Initialize, which wires the machine's events and functions, is private.
 */
using EasyScript;
using Obrerix.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Manages execution of the game scripts.
/// </summary>
public class ScriptManager : MonoBehaviour
{
	#region Constants

	/// <summary>
	/// Default move speed for movement functions
	/// </summary>
	private const double DefaultMoveSpeed = 200d;

	#endregion

	#region Fields

	/// <summary>
	/// Game manager instance
	/// </summary>
	private GameManager game;

	/// <summary>
	/// True if the script manager is busy executing a script
	/// </summary>
	private bool isRunning;

	/// <summary>
	/// Queued up script actions
	/// </summary>
	private Queue<KeyValuePair<EasyProgram, Action>> actions = new Queue<KeyValuePair<EasyProgram, Action>>();

	#endregion

	#region Proprieties

	/// <summary>
	/// Returns True if the script engine is currently running a script
	/// </summary>
	public bool IsRunning
	{
		get { return isRunning; } 
	}

	/// <summary>
	/// Virtual machine instance
	/// </summary>
	public VirtualMachine VirtualMachine
	{
		// Assigned only in Initialize. The event subscriptions made there and removed in OnDestroy
		// both go through this property.
		get;
		private set;
	}

	#endregion

	/// <summary>
	/// Converts a list of parameters in a csv string with all values separated by ", "
	/// </summary>
	/// <param name="parameters">Values to show</param>
	/// <returns>Resulting string</returns>
	private static string CreateMessage(IEnumerable<object> parameters)
	{
		// Nulls become the word null so an error line still shows every position: the values 1.0,
		// null and "a" give "1, null, a".
		return String.Join(", ", parameters.Select(value => value != null ? value.ToString() : "null").ToArray());
	}

	/// <summary>
	/// Check if parameters match
	/// </summary>
	/// <typeparam name="T">Parameter type</typeparam>
	/// <param name="parameters">Parameter collection</param>
	/// <param name="a">Resulting parameter A</param>
	/// <returns>True if parameters match, False otherwise</returns>
	private static bool GetParameters<T>(object[] parameters, out T a)
	{
		// The out value is set to its default first because C# requires out parameters to be
		// assigned on every path. A failing call therefore overwrites whatever the caller had
		// stored in that variable. The test uses is, so a null element or a boxed value of another
		// type fails; a boxed int would not match double. The count must match exactly, so two
		// elements fail this one-parameter form.
		a = default(T);

		if (parameters.Length != 1 || !(parameters[0] is T))
		{
			return false;
		}

		a = (T)parameters[0];
		return true;
	}

	/// <summary>
	/// Check if parameters match
	/// </summary>
	/// <typeparam name="TA">Parameter type A</typeparam>
	/// <typeparam name="TB">Parameter type B</typeparam>
	/// <param name="parameters">Parameter collection</param>
	/// <param name="a">Resulting parameter A</param>
	/// <param name="b">Resulting parameter B</param>
	/// <returns>True if parameters match, False otherwise</returns>
	private static bool GetParameters<TA, TB>(object[] parameters, out TA a, out TB b)
	{
		// Same rules with exactly two elements. Callers model optional trailing arguments by
		// chaining overloads with ||, shortest form first, so only the form whose count matches
		// can succeed.
		a = default(TA);
		b = default(TB);

		// The checks stop at the first mismatched position. The casts below run only after every
		// position has passed is, so they cannot fail.
		if (parameters.Length != 2 || !(parameters[0] is TA) || !(parameters[1] is TB))
		{
			return false;
		}

		a = (TA)parameters[0];
		b = (TB)parameters[1];
		return true;
	}

	/// <summary>
	/// Check if parameters match
	/// </summary>
	/// <typeparam name="TA">Parameter type A</typeparam>
	/// <typeparam name="TB">Parameter type B</typeparam>
	/// <typeparam name="TC">Parameter type C</typeparam>
	/// <param name="parameters">Parameter collection</param>
	/// <param name="a">Resulting parameter A</param>
	/// <param name="b">Resulting parameter B</param>
	/// <param name="c">Resulting parameter C</param>
	/// <returns>True if parameters match, False otherwise</returns>
	private static bool GetParameters<TA, TB, TC>(object[] parameters, out TA a, out TB b, out TC c)
	{
		// Three-element form, used by optional-argument chains and fixed three-argument functions
		// such as Shuffle and StringReplace.
		a = default(TA);
		b = default(TB);
		c = default(TC);

		if (parameters.Length != 3 || !(parameters[0] is TA) || !(parameters[1] is TB) || !(parameters[2] is TC))
		{
			return false;
		}

		a = (TA)parameters[0];
		b = (TB)parameters[1];
		c = (TC)parameters[2];
		return true;
	}
	
	/// <summary>
	/// Check if parameters match
	/// </summary>
	/// <typeparam name="TA">Parameter type A</typeparam>
	/// <typeparam name="TB">Parameter type B</typeparam>
	/// <typeparam name="TC">Parameter type C</typeparam>
	/// <typeparam name="TD">Parameter type D</typeparam>
	/// <param name="parameters">Parameter collection</param>
	/// <param name="a">Resulting parameter A</param>
	/// <param name="b">Resulting parameter B</param>
	/// <param name="c">Resulting parameter C</param>
	/// <param name="d">Resulting parameter D</param>
	/// <returns>True if parameters match, False otherwise</returns>
	private static bool GetParameters<TA, TB, TC, TD>(object[] parameters, out TA a, out TB b, out TC c, out TD d)
	{
		// Four-element form, used by CalculateScores and the longest SetSpeaker and MoveTo
		// variants.
		a = default(TA);
		b = default(TB);
		c = default(TC);
		d = default(TD);

		if (parameters.Length != 4 || !(parameters[0] is TA) || !(parameters[1] is TB) || !(parameters[2] is TC) || !(parameters[3] is TD))
		{
			return false;
		}

		a = (TA)parameters[0];
		b = (TB)parameters[1];
		c = (TC)parameters[2];
		d = (TD)parameters[3];
		return true;
	}

	/// <summary>
	/// Check if parameters match
	/// </summary>
	/// <typeparam name="TA">Parameter type A</typeparam>
	/// <typeparam name="TB">Parameter type B</typeparam>
	/// <typeparam name="TC">Parameter type C</typeparam>
	/// <typeparam name="TD">Parameter type D</typeparam>
	/// <typeparam name="TE">Parameter type E</typeparam>
	/// <param name="parameters">Parameter collection</param>
	/// <param name="a">Resulting parameter A</param>
	/// <param name="b">Resulting parameter B</param>
	/// <param name="c">Resulting parameter C</param>
	/// <param name="d">Resulting parameter D</param>
	/// <param name="e">Resulting parameter E</param>
	/// <returns>True if parameters match, False otherwise</returns>
	private static bool GetParameters<TA, TB, TC, TD, TE>(object[] parameters, out TA a, out TB b, out TC c, out TD d, out TE e)
	{
		// Five-element form, used only by RandomArray in this class.
		a = default(TA);
		b = default(TB);
		c = default(TC);
		d = default(TD);
		e = default(TE);

		if (parameters.Length != 5 || !(parameters[0] is TA) || !(parameters[1] is TB) || !(parameters[2] is TC) || !(parameters[3] is TD) || !(parameters[4] is TE))
		{
			return false;
		}

		a = (TA)parameters[0];
		b = (TB)parameters[1];
		c = (TC)parameters[2];
		d = (TD)parameters[3];
		e = (TE)parameters[4];
		return true;
	}

	/// <summary>
	/// Creates and initializes a new script manager
	/// </summary>
	/// <param name="game">Game manager instance</param>
	/// <param name="virtualMachine">EasyScript virtual machine</param>
	/// <returns>The new script manager</returns>
	public static ScriptManager Create(GameManager game, VirtualMachine virtualMachine)
	{
		// The component lives on its own new GameObject. Initialize runs right after AddComponent
		// and before the first Update, so the machine and its functions are ready by the time a
		// queued script is started.
		GameObject scriptManagerGameObject = new GameObject("ScriptManager");
		ScriptManager scriptManager = scriptManagerGameObject.AddComponent<ScriptManager>();
		scriptManager.Initialize(game, virtualMachine);
		return scriptManager;
	}

	/// <summary>
	/// Aborts the current script and clears the queue
	/// </summary>
	public void Abort()
	{
		// The queue is cleared before the machine is aborted, so callbacks of scripts that were
		// still waiting are discarded and never called.
		actions.Clear();
		VirtualMachine.Abort();
	}

	/// <summary>
	/// Moves the entity towards its destination at the given speed until it gets there
	/// </summary>
	/// <param name="entity">Entity entity</param>
	/// <param name="x">Destination X</param>
	/// <param name="y">Destination Y</param>
	/// <param name="speed">Movement speed</param>
	private static IEnumerator MoveHelperEntity(RoomEntity entity, float x, float y, float speed)
	{
		// The start point is read from the entity only once. Changes other code makes to X or Y
		// during the move are overwritten on the next frame.
		Vector2 target = new Vector2(x, y);
		Vector2 current = new Vector2(entity.X, entity.Y);

		// Unity's Vector2 inequality compares with a small tolerance, and MoveTowards never
		// overshoots. The loop therefore ends on the frame the entity reaches the target: 100
		// units at speed 200 with 0.02 s frames takes 25 frames.
		while (current != target)
		{
			current = Vector2.MoveTowards(current, target, speed * Time.deltaTime);
			// Position is written back every frame, so the entity is drawn and tested at each
			// intermediate point.
			entity.X = current.x;
			entity.Y = current.y;

			yield return null;
		}
	}

	/// <summary>
	/// Queues a script for execution
	/// </summary>
	/// <param name="program">Program to execute</param>
	/// <param name="onEnd">Action to perform at the end of the script</param>
	public void Run(EasyProgram program, Action onEnd = null)
	{
		// Only enqueues; nothing starts until an Update finds no script running. A null program is
		// accepted: RunScript then skips execution but still resets the speaker and calls onEnd.
		actions.Enqueue(new KeyValuePair<EasyProgram, Action>(program, onEnd));
	}

	/// <summary>
	/// Initializes the instance
	/// </summary>
	/// <param name="game">Game manager instance</param>
	/// <param name="virtualMachine">EasyScript virtual machine</param>
	private void Initialize(GameManager game, VirtualMachine virtualMachine)
	{
		this.game = game;
		this.VirtualMachine = virtualMachine;

		// OnDestroy removes these same four handlers, so any handler added here must be removed
		// there too.
		VirtualMachine.ScriptBegin += OnVirtualMachineOnScriptBegin;
		VirtualMachine.ScriptEnd += OnVirtualMachineOnScriptEnd;
		VirtualMachine.FunctionNotFound += OnVirtualMachineOnFunctionNotFound;
		VirtualMachine.VariableNotFound += OnVirtualMachineOnVariableNotFound;

		// Registration needs the VirtualMachine property set just above, because it calls the
		// machine directly.
		InitializeScriptFunctions();
	}

	#region Game functions

	/// <summary>
	/// Accepts payload, text and optional flags, with the three-argument form tried first. payload
	/// is typed object, so any non-null value passes its check but null does not. The script always
	/// receives null.
	/// </summary>
	private object AddChoice(object[] parameters)
	{
		object payload;
		string text;
		string flags = String.Empty;

		if (GetParameters(parameters, out payload, out text, out flags) || GetParameters(parameters, out payload, out text))
		{
			game.Choices.AddChoice(payload, text, flags);
		}
		else
		{
			Error("AddChoice - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Adds the description to the journal with "blue" as the second argument. It then relays every
	/// step of the tooltip enumerator, so this enumerator ends only when the tooltip's does.
	/// </summary>
	private IEnumerator AddInfo(object[] parameters)
	{
		string description;

		if (GetParameters(parameters, out description))
		{
			game.Journal.Add(description, "blue");
			IEnumerator tooltip = game.Tooltip.Show("Journal updated");

			while (tooltip.MoveNext())
			{
				yield return tooltip.Current;
			}
		}
		else
		{
			Error("AddInfo - Invalid parameters: " + CreateMessage(parameters));
		}
	}

	/// <summary>
	/// Forwards the title to the choice system. The script always receives null.
	/// </summary>
	private object SetChoiceTitle(object[] parameters)
	{
		string title;

		if (GetParameters(parameters, out title))
		{
			game.Choices.SetChoiceTitle(title);
		}
		else
		{
			Error("SetChoiceTitle - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// The id is checked against the dynamic inventory model first. Only an existing item reaches
	/// game.Inventory.AddItem and the tooltip; otherwise an error is printed and nothing is
	/// yielded.
	/// </summary>
	private IEnumerator AddItem(object[] parameters)
	{
		string itemId;

		if (GetParameters(parameters, out itemId))
		{
			ItemModel item = game.State.Dynamic.Inventory.GetItem(itemId);

			if (item != null)
			{
				game.Inventory.AddItem(itemId);
				IEnumerator tooltip = game.Tooltip.Show("Inventory updated");

				while (tooltip.MoveNext())
				{
					yield return tooltip.Current;
				}
			}
			else
			{
				Error("AddItem - Item "+itemId+" not found.");
			}
		}
		else
		{
			Error("AddItem - Invalid parameters: " + CreateMessage(parameters));
		}
	}

	/// <summary>
	/// Same steps as AddInfo, but null is passed as the journal's second argument.
	/// </summary>
	private IEnumerator AddLog(object[] parameters)
	{
		string description;

		if (GetParameters(parameters, out description))
		{
			game.Journal.Add(description, null);
			IEnumerator tooltip = game.Tooltip.Show("Journal updated");

			while (tooltip.MoveNext())
			{
				yield return tooltip.Current;
			}
		}
		else
		{
			Error("AddLog - Invalid parameters: " + CreateMessage(parameters));
		}
	}

	/// <summary>
	/// Same steps as AddInfo, with "#338700" as the journal's second argument.
	/// </summary>
	private IEnumerator AddTask(object[] parameters)
	{
		string description;

		if (GetParameters(parameters, out description))
		{
			game.Journal.Add(description, "#338700");
			IEnumerator tooltip = game.Tooltip.Show("Journal updated");

			while (tooltip.MoveNext())
			{
				yield return tooltip.Current;
			}
		}
		else
		{
			Error("AddTask - Invalid parameters: " + CreateMessage(parameters));
		}
	}

	/// <summary>
	/// Looks up a text entity by id and adds to its text; SetText replaces it instead. A missing
	/// entity and bad arguments both produce an error line.
	/// </summary>
	private object AppendText(object[] parameters)
	{
		string entityId;
		string text;

		if (GetParameters(parameters, out entityId, out text))
		{
			TextEntity entity = game.Room.GetText(entityId);

			if (entity != null)
			{
				entity.AppendText(text);
			}
			else
			{
				Error(String.Format("AppendText - Text entity {0} not found", entityId));
			}
		}
		else
		{
			Error("AppendText - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Arguments are start, stop, a semicolon-separated list of array base names, and a target base
	/// name; start and stop are truncated to int. For each index in [start, stop) the values of
	/// every listed array at that index are summed. The sums are then rescaled into 0.4 to 1.0 and
	/// written to the target array.
	/// </summary>
	private object CalculateScores(object[] parameters)
	{
		double start;
		double stop;
		string sumOfIds;
		string targetId;

		if (GetParameters(parameters, out start, out stop, out sumOfIds, out targetId))
		{
			int iStart = (int)start;
			int iStop = (int)stop;

			// "a;b" gives the names a and b; at i = 2 the reads below are "a[2]" and "b[2]".
			string[] ids = sumOfIds.Split(';');
			double max = double.NegativeInfinity;
			double min = double.PositiveInfinity;
			// One slot per index, stored at i - iStart so the second loop can reuse the sums
			// without reading the variables again.
			double[] scores = new double[iStop - iStart];

			for (int i = iStart; i < iStop; i++)
			{
				double score = 0d;

				foreach (string id in ids)
				{
					// Each referenced variable must hold a double for this unboxing cast to
					// succeed.
					score += (double)game.Script.VirtualMachine.GetVar(id + "[" + i + "]");
				}

				scores[i - iStart] = score;

				if (score > max)
					max = score;

				if (score < min)
					min = score;
			}

			for (int i = iStart; i < iStop; i++)
			{
				double calculatedScore;

				// When the largest sum is about 0, or all sums are about equal, every target gets
				// 1. This also avoids dividing by a max - min near zero. Sums of -4, -2 and 0 take
				// this branch because max is 0.
				if (Mathf.Approximately((float)max, 0f)||Mathf.Approximately((float)max, (float)min))
				{
					calculatedScore = 1;
				}
				else
				{
					// Sums 2, 5 and 8 give min 2 and max 8. The 5 becomes (5-2)/6 = 0.5, then
					// 0.5*0.6+0.4 = 0.7. The min maps to 0.4 and the max to 1.0.
					calculatedScore = (scores[i - iStart] - min) / (max - min);
					calculatedScore = calculatedScore * 0.6d + 0.4d;
				}

				game.Script.VirtualMachine.SetVar(targetId + "[" + i + "]", calculatedScore);
			}
		}
		else
		{
			Error("CalculateScores - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Only doodad entities have animations. This swaps the current animation and returns at once;
	/// PlayAnimation yields until an animation completes.
	/// </summary>
	private object ChangeAnimation(object[] parameters)
	{
		string entityId;
		string animationId;

		if (GetParameters(parameters, out entityId, out animationId))
		{
			DoodadEntity entity = game.Room.GetDoodad(entityId);

			if (entity != null)
			{
				entity.ChangeAnimation(animationId);
			}
			else
			{
				Error(String.Format("ChangeAnimation - Doodad {0} not found", entityId));
			}
		}
		else
		{
			Error("ChangeAnimation - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;

	}

	/// <summary>
	/// Takes no arguments and ignores any it is given. It aborts through game.Script, then deletes
	/// the saved dynamic state, then asks Global to show the results.
	/// </summary>
	private object EndGame(object[] parameters)
	{
		game.Script.Abort();
		game.State.Dynamic.DeleteSave();
		Global.Instance.ShowResults();
		return null;
	}

	/// <summary>
	/// Every script function failure ends here. It only prints, so the running script carries on
	/// after a bad call.
	/// </summary>
	private void Error(string message)
	{
		game.Debug.Print(message);
	}

	/// <summary>
	/// Ignores its arguments and relays Global's fade-in enumerator step by step.
	/// </summary>
	private IEnumerator FadeIn(object[] parameters)
	{
		IEnumerator fade = Global.Instance.FadeInWait();

		while (fade.MoveNext())
		{
			yield return fade.Current;
		}
	}

	/// <summary>
	/// Ignores its arguments and relays Global's fade-out enumerator; GotoRoom uses the same fade
	/// before switching rooms.
	/// </summary>
	private IEnumerator FadeOut(object[] parameters)
	{
		IEnumerator fade = Global.Instance.FadeOutWait();

		while (fade.MoveNext())
		{
			yield return fade.Current;
		}
	}

	/// <summary>
	/// Same as Speak, except the second argument to game.Speech.Speak is true.
	/// </summary>
	private IEnumerator Feedback(object[] parameters)
	{
		string text;

		if (GetParameters(parameters, out text))
		{
			IEnumerator speech = game.Speech.Speak(text, true);

			while (speech.MoveNext())
			{
				yield return speech.Current;
			}
		}
		else
		{
			Error("Feedback - Invalid parameters: " + CreateMessage(parameters));
		}
	}

	private object GetCameraX(object[] parameters)
	{
		// Returned as double, the numeric type the other functions accept from scripts; GetCameraY
		// does the same.
		return (double)game.Camera.GetX();
	}

	private object GetCameraY(object[] parameters)
	{
		return (double)game.Camera.GetY();
	}

	/// <summary>
	/// A null animation id becomes an empty string. A missing doodad or bad arguments also give an
	/// empty string, so the script can tell these apart only through the debug output.
	/// </summary>
	private object GetCurrentAnimation(object[] parameters)
	{
		string entityId;

		if (GetParameters(parameters, out entityId))
		{
			DoodadEntity entity = game.Room.GetDoodad(entityId);

			if (entity != null)
			{
				return entity.GetCurrentAnimationId() ?? String.Empty;
			}

			Error(String.Format("GetCurrentAnimation - Doodad {0} not found", entityId));
		}
		else
		{
			Error("GetCurrentAnimation - Invalid parameters: " + CreateMessage(parameters));
		}

		return String.Empty;
	}

	private object GetCurrentRoom(object[] parameters)
	{
		// An empty string when no current room data is loaded.
		return game.State.Static.CurrentRoomData != null ? game.State.Static.CurrentRoomData.Id : String.Empty;
	}

	/// <summary>
	/// Only area room entities have a size, so a plain room entity id is reported as not found.
	/// Returns 0 on any failure.
	/// </summary>
	private object GetHeight(object[] parameters)
	{
		string entityId;

		if (GetParameters(parameters, out entityId))
		{
			AreaRoomEntity entity = game.Room.GetAreaRoomEntity(entityId);

			if (entity != null)
			{
				return (double)entity.Height;
			}
			
			Error(String.Format("GetHeight - Area entity {0} not found", entityId));
		}
		else
		{
			Error("GetHeight - Invalid parameters: " + CreateMessage(parameters));
		}

		return 0d;
	}

	/// <summary>
	/// Returns the entity's bool flag; false on failure, the same as a non-interactive entity.
	/// </summary>
	private object GetInteractive(object[] parameters)
	{
		string entityId;

		if (GetParameters(parameters, out entityId))
		{
			RoomEntity entity = game.Room.GetRoomEntity(entityId);

			if (entity != null)
			{
				return entity.Interactive;
			}
			
			Error(String.Format("GetInteractive - Entity {0} not found", entityId));
		}
		else
		{
			Error("GetInteractive - Invalid parameters: " + CreateMessage(parameters));
		}

		return false;
	}

	/// <summary>
	/// Ignores its arguments and returns the language value Global currently holds.
	/// </summary>
	private object GetLanguage(object[] parameters)
	{
		return Global.Instance.Language;
	}

	/// <summary>
	/// Reads the display name of any room entity looked up by id.
	/// </summary>
	private object GetName(object[] parameters)
	{
		string entityId;

		if (GetParameters(parameters, out entityId))
		{
			RoomEntity entity = game.Room.GetRoomEntity(entityId);

			if (entity != null)
			{
				return entity.Name;
			}
			
			Error(String.Format("GetName - Entity {0} not found", entityId));
		}
		else
		{
			Error("GetName - Invalid parameters: " + CreateMessage(parameters));
		}

		return false;
	}

	/// <summary>
	/// Only doodads have a scale. The float is widened to double, and 0 is returned on failure.
	/// </summary>
	private object GetScale(object[] parameters)
	{
		string entityId;

		if (GetParameters(parameters, out entityId))
		{
			DoodadEntity entity = game.Room.GetDoodad(entityId);

			if (entity != null)
			{
				return (double)entity.Scale;
			}

			Error(String.Format("GetScale - Entity {0} not found", entityId));
		}
		else
		{
			Error("GetScale - Invalid parameters: " + CreateMessage(parameters));
		}

		return 0d;
	}

	/// <summary>
	/// With no arguments this returns the total score; with one string it returns that challenge's
	/// score. Any other arguments print an error and return 0.
	/// </summary>
	private object GetScore(object[] parameters)
	{
		if (parameters.Length == 0)
		{
			return (double)this.game.State.Dynamic.Scores.GetScoreTotal();
		}
		
		string challengeId;

		if (GetParameters(parameters, out challengeId))
		{
			return (double)this.game.State.Dynamic.Scores.GetScoreChallenge(challengeId);
		}
		
		Error("GetScore - Invalid parameters: " + CreateMessage(parameters));

		return 0d;
	}

	/// <summary>
	/// Sums scores by tag through the score model, returned as double; 0 on bad arguments.
	/// </summary>
	private object GetScoreTag(object[] parameters)
	{
		string tag;

		if (GetParameters(parameters, out tag))
		{
			return (double)this.game.State.Dynamic.Scores.GetScoreTag(tag);
		}

		Error("GetScoreTag - Invalid parameters: " + CreateMessage(parameters));

		return 0d;
	}

	/// <summary>
	/// A null text becomes an empty string, the same value returned for a missing entity or bad
	/// arguments.
	/// </summary>
	private object GetText(object[] parameters)
	{
		string entityId;

		if (GetParameters(parameters, out entityId))
		{
			TextEntity entity = game.Room.GetText(entityId);

			if (entity != null)
			{
				return entity.Text ?? string.Empty;
			}
			
			Error(String.Format("GetText - Text entity {0} not found", entityId));
		}
		else
		{
			Error("GetText - Invalid parameters: " + CreateMessage(parameters));
		}

		return string.Empty;
	}

	/// <summary>
	/// "Enter text" is the title used when the script passes no arguments.
	/// </summary>
	private IEnumerator GetInput(object[] parameters)
	{
		string title = "Enter text";

		if (parameters.Length > 0)
		{
			GetParameters(parameters, out title);
		}

		string text = string.Empty;
		IEnumerator input = game.Keyboard.GetInput(title);

		// Each keyboard step records Current as a string and yields null, so the caller sees only
		// nulls until the final yield. If the keyboard yields "h" then "hi" and ends, this yields
		// null, null, then "hi". A non-string step resets the text to null.
		while (input.MoveNext())
		{
			text = input.Current as string;
			yield return null;
		}

		yield return text;
	}

	/// <summary>
	/// Reads through game.State.Dynamic.VirtualMachine rather than the VirtualMachine property.
	/// Returns null on bad arguments.
	/// </summary>
	private object GetVar(object[] parameters)
	{
		string var;

		if (GetParameters(parameters, out var))
		{
			return game.State.Dynamic.VirtualMachine.GetVar(var);
		}

		Error("GetVar - Invalid parameters: " + CreateMessage(parameters));

		return null;
	}

	/// <summary>
	/// Returns the entity's visibility flag; false on failure.
	/// </summary>
	private object GetVisible(object[] parameters)
	{
		string entityId;

		if (GetParameters(parameters, out entityId))
		{
			RoomEntity entity = game.Room.GetRoomEntity(entityId);

			if (entity != null)
			{
				return entity.Visible;
			}
			
			Error(String.Format("GetVisible - Entity {0} not found", entityId));
		}
		else
		{
			Error("GetVisible - Invalid parameters: " + CreateMessage(parameters));
		}

		return false;
	}

	/// <summary>
	/// Same lookup as GetHeight; returns the area's width as double, or 0 on failure.
	/// </summary>
	private object GetWidth(object[] parameters)
	{
		string entityId;

		if (GetParameters(parameters, out entityId))
		{
			AreaRoomEntity entity = game.Room.GetAreaRoomEntity(entityId);

			if (entity != null)
			{
				return (double)entity.Width;
			}
			
			Error(String.Format("GetWidth - Area entity {0} not found", entityId));
		}
		else
		{
			Error("GetWidth - Invalid parameters: " + CreateMessage(parameters));
		}

		return 0d;
	}

	/// <summary>
	/// Entity coordinates are floats, widened to double for the script; GetY does the same for Y.
	/// </summary>
	private object GetX(object[] parameters)
	{
		string entityId;

		if (GetParameters(parameters, out entityId))
		{
			RoomEntity entity = game.Room.GetRoomEntity(entityId);

			if (entity != null)
			{
				return (double)entity.X;
			}
			
			Error(String.Format("GetX - Entity {0} not found", entityId));
		}
		else
		{
			Error("GetX - Invalid parameters: " + CreateMessage(parameters));
		}

		return 0d;
	}

	private object GetY(object[] parameters)
	{
		string entityId;

		if (GetParameters(parameters, out entityId))
		{
			RoomEntity entity = game.Room.GetRoomEntity(entityId);

			if (entity != null)
			{
				return (double)entity.Y;
			}
			
			Error(String.Format("GetY - Entity {0} not found", entityId));
		}
		else
		{
			Error("GetY - Invalid parameters: " + CreateMessage(parameters));
		}

		return 0d;
	}

	/// <summary>
	/// Order matters. It first aborts through game.Script, then asks the state to load the room.
	/// Only when the room exists does it relay the fade-out to its end and then call SetRoom with
	/// the new current room data, so the swap happens behind the fade. For an unknown id the abort
	/// has already happened when the error is printed.
	/// </summary>
	private IEnumerator GotoRoom(object[] parameters)
	{
		string roomId;

		if (GetParameters(parameters, out roomId))
		{
			game.Script.Abort();
			
			if (game.State.LoadRoom(roomId))
			{
				IEnumerator fade = Global.Instance.FadeOutWait();

				while (fade.MoveNext())
				{
					yield return fade.Current;
				}

				game.SetRoom(game.State.Static.CurrentRoomData);
			}
			else
			{
				Error(String.Format("GotoRoom - Room {0} not found", roomId));
			}
		}
		else
		{
			Error("GotoRoom - Invalid parameters: " + CreateMessage(parameters));
		}
	}

	/// <summary>
	/// Asks game.Inventory, while AddItem and RemoveItem check the dynamic inventory model first.
	/// </summary>
	private object HasItem(object[] parameters)
	{
		string itemId;

		if (GetParameters(parameters, out itemId))
		{
			return game.Inventory.HasItem(itemId);
		}
		
		Error("HasItem - Invalid parameters: " + CreateMessage(parameters));

		return false;
	}

	/// <summary>
	/// Asks the score model whether a challenge id has a recorded score.
	/// </summary>
	private object HasScore(object[] parameters)
	{
		string challengeId;

		if (GetParameters(parameters, out challengeId))
		{
			return game.State.Dynamic.Scores.HasScore(challengeId);
		}
		
		Error("HasScore - Invalid parameters: " + CreateMessage(parameters));

		return false;
	}

	private void InitializeScriptFunctions()
	{
		// Clearing first means the bindings below replace whatever the machine held before.
		VirtualMachine.ClearFunctions();

		// Scripts call each function by the string given here, not by the method name. Renaming a
		// method leaves scripts working, but changing a string breaks every script that uses it.
		// Methods returning object and methods returning IEnumerator are both registered through
		// RegisterFunction.
		VirtualMachine.RegisterFunction("SetName", SetName);
		VirtualMachine.RegisterFunction("GetName", GetName);
		VirtualMachine.RegisterFunction("SetInteractive", SetInteractive);
		VirtualMachine.RegisterFunction("GetInteractive", GetInteractive);
		VirtualMachine.RegisterFunction("SetVisible", SetVisible);
		VirtualMachine.RegisterFunction("GetVisible", GetVisible);
		VirtualMachine.RegisterFunction("SetPosition", SetPosition);
		VirtualMachine.RegisterFunction("MoveTo", MoveTo);
		VirtualMachine.RegisterFunction("MoveToAsync", MoveToAsync);
		VirtualMachine.RegisterFunction("GetX", GetX);
		VirtualMachine.RegisterFunction("GetY", GetY);
		VirtualMachine.RegisterFunction("SetCameraPosition", SetCameraPosition);
		VirtualMachine.RegisterFunction("MoveCameraTo", MoveCameraTo);
		VirtualMachine.RegisterFunction("GetCameraX", GetCameraX);
		VirtualMachine.RegisterFunction("GetCameraY", GetCameraY);
		VirtualMachine.RegisterFunction("SetScale", SetScale);
		VirtualMachine.RegisterFunction("GetScale", GetScale);
		VirtualMachine.RegisterFunction("SetText", SetText);
		VirtualMachine.RegisterFunction("AppendText", AppendText);
		VirtualMachine.RegisterFunction("GetText", GetText);
		VirtualMachine.RegisterFunction("SetSize", SetSize);
		VirtualMachine.RegisterFunction("GetWidth", GetWidth);
		VirtualMachine.RegisterFunction("GetHeight", GetHeight);
		VirtualMachine.RegisterFunction("GotoRoom", GotoRoom);
		VirtualMachine.RegisterFunction("GetCurrentRoom", GetCurrentRoom);
		VirtualMachine.RegisterFunction("SetSpeaker", SetSpeaker);
		VirtualMachine.RegisterFunction("Speak", Speak);
		VirtualMachine.RegisterFunction("Feedback", Feedback);
		VirtualMachine.RegisterFunction("AddChoice", AddChoice);
		VirtualMachine.RegisterFunction("ShowChoices", ShowChoices);
		VirtualMachine.RegisterFunction("SetChoiceTitle", SetChoiceTitle);
		VirtualMachine.RegisterFunction("AddItem", AddItem);
		VirtualMachine.RegisterFunction("RemoveItem", RemoveItem);
		VirtualMachine.RegisterFunction("HasItem", HasItem);
		VirtualMachine.RegisterFunction("SetItemDescription", SetItemDescription);
		VirtualMachine.RegisterFunction("LoadSound", LoadSound);
		VirtualMachine.RegisterFunction("StreamSound", StreamSound);
		VirtualMachine.RegisterFunction("UnloadSound", UnloadSound);
		VirtualMachine.RegisterFunction("UnloadAllSounds", UnloadAllSounds);
		VirtualMachine.RegisterFunction("PlaySong", PlaySong);
		VirtualMachine.RegisterFunction("StopSong", StopSong);
		VirtualMachine.RegisterFunction("PlaySFX", PlaySFX);
		VirtualMachine.RegisterFunction("PlayAudioClip", PlayAudioClip);
		VirtualMachine.RegisterFunction("ChangeAnimation", ChangeAnimation);
		VirtualMachine.RegisterFunction("PlayAnimation", PlayAnimation);
		VirtualMachine.RegisterFunction("GetCurrentAnimation", GetCurrentAnimation);
		VirtualMachine.RegisterFunction("Wait", Wait);
		VirtualMachine.RegisterFunction("Print", Print);
		VirtualMachine.RegisterFunction("AddLog", AddLog);
		VirtualMachine.RegisterFunction("AddInfo", AddInfo);
		VirtualMachine.RegisterFunction("AddTask", AddTask);
		VirtualMachine.RegisterFunction("StartMinigame", StartMinigame);
		VirtualMachine.RegisterFunction("EndGame", EndGame);
		VirtualMachine.RegisterFunction("SetScore", SetScore);
		VirtualMachine.RegisterFunction("GetScore", GetScore);
		VirtualMachine.RegisterFunction("GetScoreTag", GetScoreTag);
		VirtualMachine.RegisterFunction("HasScore", HasScore);
		VirtualMachine.RegisterFunction("SetProgress", SetProgress);
		VirtualMachine.RegisterFunction("Intersecting", Intersecting);
		VirtualMachine.RegisterFunction("FadeOut", FadeOut);
		VirtualMachine.RegisterFunction("FadeIn", FadeIn);
		VirtualMachine.RegisterFunction("GetVar", GetVar);
		VirtualMachine.RegisterFunction("SetVar", SetVar);
		VirtualMachine.RegisterFunction("PrintVars", PrintVars);
		VirtualMachine.RegisterFunction("PrintScores", PrintScores);
		VirtualMachine.RegisterFunction("Random", Random);
		VirtualMachine.RegisterFunction("Shuffle", Shuffle);
		VirtualMachine.RegisterFunction("RandomArray", RandomArray);
		VirtualMachine.RegisterFunction("CalculateScores", CalculateScores);
		VirtualMachine.RegisterFunction("StringFormat", StringFormat);
		VirtualMachine.RegisterFunction("StringLength", StringLength);
		VirtualMachine.RegisterFunction("StringSubstring", StringSubstring);
		VirtualMachine.RegisterFunction("StringReplace", StringReplace);
		VirtualMachine.RegisterFunction("GetLanguage", GetLanguage);
		VirtualMachine.RegisterFunction("GetInput", GetInput);
	}

	/// <summary>
	/// Both ids must resolve to room entities; the overlap test is RoomEntity.Intersecting. If
	/// either id is missing, one error naming both ids is printed and false is returned.
	/// </summary>
	private object Intersecting(object[] parameters)
	{
		string entityIdA;
		string entityIdB;

		if (GetParameters(parameters, out entityIdA, out entityIdB))
		{
			RoomEntity entityA = game.Room.GetRoomEntity(entityIdA);
			RoomEntity entityB = game.Room.GetRoomEntity(entityIdB);

			if (entityA != null && entityB != null)
			{
				return entityA.Intersecting(entityB);
			}
			
			Error(String.Format("Intersecting - Entity {0} or {1} not found", entityIdA, entityIdB));
		}
		else
		{
			Error("Intersecting - Invalid parameters: " + CreateMessage(parameters));
		}

		return false;
	}

	/// <summary>
	/// Passes false as the second argument; StreamSound makes the same call with true.
	/// </summary>
	private object LoadSound(object[] parameters)
	{
		string audioId;

		if (GetParameters(parameters, out audioId))
		{
			game.Audio.LoadSound(audioId, false);
		}
		else
		{
			Error("LoadSound - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// The two-argument form is tried first, so speed keeps DefaultMoveSpeed unless a third number
	/// is given. The camera's own enumerator is relayed to its end.
	/// </summary>
	private IEnumerator MoveCameraTo(object[] parameters)
	{
		double speed = DefaultMoveSpeed;
		double x, y;

		if (GetParameters(parameters, out x, out y) || GetParameters(parameters, out x, out y, out speed))
		{
			IEnumerator move = game.Camera.MoveTo((float)x, (float)y, (float)speed);

			while (move.MoveNext())
			{
				yield return move.Current;
			}
		}
		else
		{
			Error("MoveCameraTo - Invalid parameters: " + CreateMessage(parameters));
		}
	}

	/// <summary>
	/// Takes an entity id, a target x and y, and an optional speed. MoveHelperEntity is relayed
	/// here, so this enumerator ends when the entity arrives. MoveToAsync returns at once instead.
	/// </summary>
	private IEnumerator MoveTo(object[] parameters)
	{
		double speed = DefaultMoveSpeed;
		string entityId;
		double x, y;

		if (GetParameters(parameters, out entityId, out x, out y) || GetParameters(parameters, out entityId, out x, out y, out speed))
		{
			RoomEntity entity = game.Room.GetRoomEntity(entityId);

			if (entity != null)
			{
				IEnumerator move = MoveHelperEntity(entity, (float)x, (float)y, (float)speed);

				while (move.MoveNext())
				{
					yield return move.Current;
				}
			}
			else
			{
				Error(String.Format("MoveTo - Entity {0} not found", entityId));
			}
		}
		else
		{
			Error("MoveTo - Invalid parameters: " + CreateMessage(parameters));
		}
	}

	private object MoveToAsync(object[] parameters)
	{
		string entityId;
		double x, y;
		double speed = DefaultMoveSpeed;

		if (GetParameters(parameters, out entityId, out x, out y) || GetParameters(parameters, out entityId, out x, out y, out speed))
		{
			RoomEntity entity = game.Room.GetRoomEntity(entityId);

			if (entity != null)
			{
				// The move runs on game.Room's coroutine scheduler, so it continues after this
				// function has returned null and the script has gone on.
				game.Room.StartCoroutine(MoveHelperEntity(entity, (float)x, (float)y, (float)speed));
			}
			else
			{
				Error(String.Format("MoveToAsync - Entity {0} not found", entityId));
			}
		}
		else
		{
			Error("MoveToAsync - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Relays the doodad's own PlayAnimation enumerator, so this one ends when that one does.
	/// </summary>
	private IEnumerator PlayAnimation(object[] parameters)
	{
		string doodadId;
		string animationId;

		if (GetParameters(parameters, out doodadId, out animationId))
		{
			DoodadEntity doodad = game.Room.GetDoodad(doodadId);
			
			if (doodad != null)
			{
				IEnumerator animation = doodad.PlayAnimation(animationId);

				while (animation.MoveNext())
				{
					yield return animation.Current;
				}
			}
			else
			{
				Error(String.Format("PlayAnimation - Doodad {0} not found", doodadId));
			}
		}
		else
		{
			Error("PlayAnimation - Invalid parameters: " + CreateMessage(parameters));
		}
	}

	/// <summary>
	/// Takes an id and an optional bool. With wait set, PlaySFXAndWait is relayed to its end;
	/// otherwise the sound is started and the enumerator finishes without yielding.
	/// </summary>
	private IEnumerator PlaySFX(object[] parameters)
	{
		
		bool wait = false;
		string audioId;

		if (GetParameters(parameters, out audioId) || GetParameters(parameters, out audioId, out wait))
		{
			if (wait)
			{
				IEnumerator sound = game.Audio.PlaySFXAndWait(audioId);

				while (sound.MoveNext())
				{
					yield return sound.Current;
				}
			}
			else
			{
				game.Audio.PlaySFX(audioId);
			}
		}
		else
		{
			Error("PlaySFX - Invalid parameters: " + CreateMessage(parameters));
		}
	}

	/// <summary>
	/// PlayComplex may return no object, in which case nothing more happens and no error is
	/// printed. Otherwise the overlay's enumerator is relayed to its end.
	/// </summary>
	private IEnumerator PlayAudioClip(object[] parameters)
	{
		
		string audioId;

		if (GetParameters(parameters, out audioId))
		{
		    AudioObject audioObject = game.Audio.PlayComplex(audioId);
            if(audioObject!=null)
            {
                IEnumerator overlay = game.AudioOverlay.Play(audioObject);

                while (overlay.MoveNext())
                {
                    yield return overlay.Current;
                }
            }
		}
		else
		{
			Error("PlayAudioClip - Invalid parameters: " + CreateMessage(parameters));
		}
	}

	/// <summary>
	/// Starts a song by id; StopSong takes no arguments.
	/// </summary>
	private object PlaySong(object[] parameters)
	{
		string songId;

		if (GetParameters(parameters, out songId))
		{
			game.Audio.PlaySong(songId);
		}
		else
		{
			Error("PlaySong - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	private object Print(object[] parameters)
	{
		// String.Concat joins every argument with no separator, and nulls add nothing: "a", 1.0
		// and null print as "a1".
		game.Debug.Print(String.Concat(parameters));
		return null;
	}

	private object PrintScores(object[] parameters)
	{
		// Debug helper: prints the score model's text form.
		game.Debug.Print(game.State.Dynamic.Scores.ToString());
		return null;
	}

	private object PrintVars(object[] parameters)
	{
		// Prints the variable list from game.State.Dynamic.VirtualMachine, the same machine GetVar
		// and SetVar use.
		game.Debug.Print(game.State.Dynamic.VirtualMachine.ListVars());
		return null;
	}
	
	/// <summary>
	/// Both bounds are truncated to int. The int overload of UnityEngine.Random.Range excludes the
	/// maximum, so Random(1, 6) yields 1 to 5 as a double.
	/// </summary>
	private object Random(object[] parameters)
	{
		double minValue;
		double maxValue;

		if (GetParameters(parameters, out minValue, out maxValue))
		{
			int minInt = (int)minValue;
			int maxInt = (int)maxValue;
			// Fully qualified because inside this class the simple name Random resolves to this
			// method, not to the using alias.
			return (double)UnityEngine.Random.Range(minInt, maxInt);
		}
		
		Error("Random - Invalid parameters: " + CreateMessage(parameters));
		return 0;
	}

	/// <summary>
	/// Arguments are start, stop, min, max and an array base name. id[i] is set for each i in
	/// [start, stop), with the upper bound excluded as in Random: (0, 3, 1, 4, "r") sets r[0], r[1]
	/// and r[2], each to one of 1, 2 or 3.
	/// </summary>
	private object RandomArray(object[] parameters)
	{
		double start;
		double stop;
		double minValue;
		double maxValue;
		string id;

		if (GetParameters(parameters, out start, out stop, out minValue, out maxValue, out id))
		{
			int iStart = (int)start;
			int iStop = (int)stop;
			int iMinValue = (int)minValue;
			int iMaxValue = (int)maxValue;
			
			for (int i = iStart; i < iStop; i++)
			{
				game.Script.VirtualMachine.SetVar(id + "[" + i + "]", (double)UnityEngine.Random.Range(iMinValue, iMaxValue));
			}
		}
		else
		{
			Error("RandomArray - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// The item is fetched before removal so its NameOrId is still available for the red rich-text
	/// tooltip. An unknown id prints an error and yields nothing.
	/// </summary>
	private IEnumerator RemoveItem(object[] parameters)
	{
		string itemId;

		if (GetParameters(parameters, out itemId))
		{
			ItemModel item = game.State.Dynamic.Inventory.GetItem(itemId);

			if (item != null)
			{
				game.Inventory.RemoveItem(itemId);
				IEnumerator tooltip = game.Tooltip.Show("You lost an item <color=red>" + item.NameOrId + "</color>");

				while (tooltip.MoveNext())
				{
					yield return tooltip.Current;
				}
			}
			else
			{
				Error("Remove Item - Item "+itemId+" not found.");
			}
		}
		else
		{
			Error("RemoveItem - Invalid parameters: " + CreateMessage(parameters));
		}
	}

	/// <summary>
	/// Places the camera at once; MoveCameraTo travels there over several frames.
	/// </summary>
	private object SetCameraPosition(object[] parameters)
	{
		double x, y;

		if (GetParameters(parameters, out x, out y))
		{
			game.Camera.SetPosition((float)x, (float)y);
		}
		else
		{
			Error("SetCameraPosition - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// The second argument must be a bool; a number such as 1.0 fails the type check.
	/// </summary>
	private object SetInteractive(object[] parameters)
	{
		string entityId;
		bool interactive;

		if (GetParameters(parameters, out entityId, out interactive))
		{
			RoomEntity entity = game.Room.GetRoomEntity(entityId);

			if (entity != null)
			{
				entity.Interactive = interactive;
			}
			else
			{
				Error(String.Format("SetInteractive - Entity {0} not found", entityId));
			}
		}
		else
		{
			Error("SetInteractive - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Writes straight onto the ItemModel held by the dynamic inventory.
	/// </summary>
	private object SetItemDescription(object[] parameters)
	{
		string itemId;
		string description;
		
		if (GetParameters(parameters, out itemId, out description))
		{
			ItemModel item = game.State.Dynamic.Inventory.GetItem(itemId);

			if (item != null)
			{
				item.Description = description;
			}
			else
			{
				Error(String.Format("SetItemDescription - Item {0} not found", itemId));
			}
		}
		else
		{
			Error("SetItemDescription - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Sets the display name that GetName returns.
	/// </summary>
	private object SetName(object[] parameters)
	{
		string entityId;
		string name;
		
		if (GetParameters(parameters, out entityId, out name))
		{
			RoomEntity entity = game.Room.GetRoomEntity(entityId);

			if (entity != null)
			{
				entity.Name = name;
			}
			else
			{
				Error(String.Format("SetName - Entity {0} not found", entityId));
			}
		}
		else
		{
			Error("SetName - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Teleports the entity, narrowing both doubles to float; no speed is involved.
	/// </summary>
	private object SetPosition(object[] parameters)
	{
		string entityId;
		double x, y;

		if (GetParameters(parameters, out entityId, out x, out y))
		{
			RoomEntity entity = game.Room.GetRoomEntity(entityId);

			if (entity != null)
			{
				entity.X = (float)x;
				entity.Y = (float)y;
			}
			else
			{
				Error(String.Format("SetPosition - Entity {0} not found", entityId));
			}
		}
		else
		{
			Error("SetPosition - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Narrows the value to float for the HUD; no range is checked here.
	/// </summary>
	private object SetProgress(object[] parameters)
	{
		double progress;

		if (GetParameters(parameters, out progress))
		{
			game.Hud.SetProgress((float)progress);
		}
		else
		{
			Error("SetProgress - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Doodads only; the double is narrowed to float.
	/// </summary>
	private object SetScale(object[] parameters)
	{
		string entityId;
		double scale;

		if (GetParameters(parameters, out entityId, out scale))
		{
			DoodadEntity entity = game.Room.GetDoodad(entityId);

			if (entity != null)
			{
				entity.Scale = (float)scale;
			}
			else
			{
				Error(String.Format("SetScale - Doodad {0} not found", entityId));
			}
		}
		else
		{
			Error("SetScale - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// overwrite stays false unless a third bool argument is given, because the two-argument form
	/// is tried first. The value is narrowed to float before it is stored.
	/// </summary>
	private object SetScore(object[] parameters)
	{
		string challengeId;
		double value;
		bool overwrite = false;

		if (GetParameters(parameters, out challengeId, out value) || GetParameters(parameters, out challengeId, out value, out overwrite))
		{
			game.State.Dynamic.Scores.SetScore(challengeId, (float)value, overwrite);
		}
		else
		{
			Error("SetScore - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Area entities only; width and height are both narrowed to float.
	/// </summary>
	private object SetSize(object[] parameters)
	{
		string entityId;
		double width, height;

		if (GetParameters(parameters, out entityId, out width, out height))
		{
			AreaRoomEntity entity = game.Room.GetAreaRoomEntity(entityId);

			if (entity != null)
			{
				entity.Width = (float)width;
				entity.Height = (float)height;
			}
			else
			{
				Error(String.Format("SetSize - Area entity {0} not found", entityId));
			}
		}
		else
		{
			Error("SetSize - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Forms are tried from shortest to longest. A failed shorter form resets only arguments that
	/// the next form sets again, so omitted trailing arguments keep these defaults: ("guard",
	/// "wave") leaves lockCamera true and alpha 0.5.
	/// </summary>
	private object SetSpeaker(object[] parameters)
	{
		string entityId = null;
		string action = "talk";
		bool lockCamera = true;
		double alpha = 0.5d;

		if (parameters.Length == 0 || GetParameters(parameters, out entityId) || GetParameters(parameters, out entityId, out action) || GetParameters(parameters, out entityId, out action, out lockCamera) || GetParameters(parameters, out entityId, out action, out lockCamera, out alpha))
		{
			// The narrator is set first. No arguments, an empty id, "narrator", or a doodad that
			// cannot be found all leave the narrator as speaker.
			game.Speech.SetSpeaker(AvatarType.Narrator);

			if (!String.IsNullOrEmpty(entityId))
			{
				switch (entityId)
				{
					case "narrator":
						break;
					case "me":
						game.Speech.SetSpeaker(AvatarType.Me);
						break;
					default:
						DoodadEntity entity = game.Room.GetDoodad(entityId);

						if (entity != null)
						{
							// A doodad speaker receives the action, the camera lock, alpha
							// narrowed to float, and the current room's sprite sheet.
							game.Speech.SetSpeaker(AvatarType.Doodad, entity, action, lockCamera, (float)alpha, game.Room.SpriteSheet);
						}
						else
						{
							Error(String.Format("SetSpeaker - Doodad {0} not found", entityId));
						}

						break;
				}
			}
		}
		else
		{
			Error("SetSpeaker - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Replaces the whole text; AppendText adds to it.
	/// </summary>
	private object SetText(object[] parameters)
	{
		string entityId;
		string text;

		if (GetParameters(parameters, out entityId, out text))
		{
			TextEntity entity = game.Room.GetText(entityId);

			if (entity != null)
			{
				entity.Text = text;
			}
			else
			{
				Error(String.Format("SetText - Text entity {0} not found", entityId));
			}
		}
		else
		{
			Error("SetText - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// The value is typed object, so any non-null value is accepted but null fails the check.
	/// Writes through game.State.Dynamic.VirtualMachine.
	/// </summary>
	private object SetVar(object[] parameters)
	{
		string var;
		object value;

		if (GetParameters(parameters, out var, out value))
		{
			game.State.Dynamic.VirtualMachine.SetVar(var, value);
		}
		else
		{
			Error("SetVar - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// The second argument must be a bool.
	/// </summary>
	private object SetVisible(object[] parameters)
	{
		string entityId;
		bool visible;

		if (GetParameters(parameters, out entityId, out visible))
		{
			RoomEntity entity = game.Room.GetRoomEntity(entityId);

			if (entity != null)
			{
				entity.Visible = visible;
			}
			else
			{
				Error(String.Format("SetVisible - Entity {0} not found", entityId));
			}
		}
		else
		{
			Error("SetVisible - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Defaults are shuffle on, no title and a time limit of 0. Forms chain as in SetSpeaker.
	/// Arguments that match none of the forms produce no error line, and the enumerator simply
	/// ends.
	/// </summary>
	private IEnumerator ShowChoices(object[] parameters)
	{
		bool shuffle = true;
		string title = null;
		double timeLimit = 0;

		if (parameters.Length == 0 || GetParameters(parameters, out shuffle) || GetParameters(parameters, out shuffle, out title) || GetParameters(parameters, out shuffle, out title, out timeLimit))
		{
			IEnumerator choices = game.Choices.ShowChoices(shuffle, title, (float)timeLimit);

			while (choices.MoveNext())
			{
				yield return choices.Current;
			}
		}
	}

	/// <summary>
	/// Writes a random order of the whole numbers from start up to but not including stop. A range
	/// that is empty or reversed writes nothing.
	/// </summary>
	private object Shuffle(object[] parameters)
	{
		double start;
		double stop;
		string id;

		if (GetParameters(parameters, out start, out stop, out id))
		{
			int startInt = (int)start;
			int stopInt = (int)stop;
			int len = stopInt - startInt;

			if (len <= 0)
			{
				return null;
			}

			int[] values = new int[len];

			for (int i = 0; i < len; i++)
			{
				values[i] = i + startInt;
			}

			// The shuffled values array is read back and written in the loop below.
			SystemHelper.Shuffle(values);

			for (int i = 0; i < len; i++)
			{
				// Results always go to indices 1 through len, whatever start is: (3, 6, "s")
				// places 3, 4 and 5 in some order into s[1], s[2] and s[3].
				game.Script.VirtualMachine.SetVar(id + "[" + (i + 1) + "]", (double)values[i]);
			}
		}
		else
		{
			Error("Shuffle - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Relays the speech enumerator with false as the second argument, so the caller waits for it
	/// to end; Feedback passes true.
	/// </summary>
	private IEnumerator Speak(object[] parameters)
	{
		string text;

		if (GetParameters(parameters, out text))
		{
			IEnumerator speech = game.Speech.Speak(text, false);

			while (speech.MoveNext())
			{
				yield return speech.Current;
			}
		}
		else
		{
			Error("Speak - Invalid parameters: " + CreateMessage(parameters));
		}
	}

	private object StartMinigame(object[] parameters)
	{
		string minigameId;

		if (GetParameters(parameters, out minigameId))
		{
			// Aborts through game.Script before handing control to the static minigame launcher.
			game.Script.Abort();
			Minigames.StartMinigame(minigameId);
		}
		else
		{
			Error("StartMinigame - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Takes no arguments; the script receives null.
	/// </summary>
	private object StopSong(object[] parameters)
	{
		game.Audio.StopSong();

		return null;
	}

	/// <summary>
	/// Same as LoadSound but passes true as the second argument.
	/// </summary>
	private object StreamSound(object[] parameters)
	{
		string audioId;

		if (GetParameters(parameters, out audioId))
		{
			game.Audio.LoadSound(audioId, true);
		}
		else
		{
			Error("StreamSound - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	private object StringFormat(object[] parameters)
	{
		// The first argument must be a string format, and every remaining argument fills the
		// placeholders in order.
		if (parameters.Length == 0 || !(parameters[0] is string))
	    {
	        Error("StringFormat - Invalid parameters: " + CreateMessage(parameters));
	        return String.Empty;
	    }

		string format = (string)parameters[0];
	    // Copies from index 1 onward, so ("{0} of {1}", 3.0, 5.0) gives "3 of 5". A lone format
	    // string gives an empty values array.
	    object[] values = new object[parameters.Length - 1];
	    Array.Copy(parameters, 1, values, 0, values.Length);

		return String.Format(format, values);
	}

	private object StringLength(object[] parameters)
	{
		string text;
		
		if(GetParameters(parameters, out text))
		{
		    // The length is returned as a double; bad arguments give null rather than 0.
		    return (double)text.Length;
		}

		Error("StringLength - Invalid parameters: " + CreateMessage(parameters));
	    return null;
	}

	private object StringSubstring(object[] parameters)
	{
		string text;
		double startIndex, length;

		// Start and length are truncated toward zero: ("hello", 1.9, 2.0) becomes Substring(1, 2),
		// which is "el".
		if(GetParameters(parameters, out text, out startIndex, out length))
		{
		    int startIndexAsInt = (int)startIndex;
		    int lengthAsInt = (int)length;
		    
		    return text.Substring(startIndexAsInt, lengthAsInt);
		}

		Error("StringSubstring - Invalid parameters: " + CreateMessage(parameters));
	    return null;
	}

	private object StringReplace(object[] parameters)
	{
		string text, oldValue, newValue;

		if(GetParameters(parameters, out text, out oldValue, out newValue))
		{
		    // Replaces every occurrence of oldValue, not just the first.
		    return text.Replace(oldValue, newValue);
		}

		Error("StringReplace - Invalid parameters: " + CreateMessage(parameters));
	    return null;
	}

	/// <summary>
	/// Takes no arguments and forwards to the audio manager.
	/// </summary>
	private object UnloadAllSounds(object[] parameters)
	{
		game.Audio.UnloadAllSounds();

		return null;
	}

	/// <summary>
	/// Releases one sound by id through the audio manager.
	/// </summary>
	private object UnloadSound(object[] parameters)
	{
		string audioId;

		if (GetParameters(parameters, out audioId))
		{
			game.Audio.UnloadSound(audioId);
		}
		else
		{
			Error("UnloadSound - Invalid parameters: " + CreateMessage(parameters));
		}

		return null;
	}

	/// <summary>
	/// Hands out a single WaitForSeconds built from the duration narrowed to float. Bad arguments
	/// print an error and yield nothing.
	/// </summary>
	private IEnumerator Wait(object[] parameters)
	{
		double duration;

		if (GetParameters(parameters, out duration))
		{
			yield return new WaitForSeconds((float)duration);
		}
		else
		{
			Error("Wait - Invalid parameters: " + CreateMessage(parameters));
		}
	}

    #endregion

	#region Virtual machine event handlers

	/// <summary>
	/// Subscribed in Initialize; the name it receives is not used.
	/// </summary>
	private void OnVirtualMachineOnFunctionNotFound(string name)
	{
	}

	/// <summary>
	/// Player interaction is turned off when the machine reports a script beginning, and ScriptEnd
	/// turns it back on.
	/// </summary>
	private void OnVirtualMachineOnScriptBegin()
	{
		game.IsInteractive = false;
	}

	private void OnVirtualMachineOnScriptEnd()
	{
		game.IsInteractive = true;
	}
    
	/// <summary>
	/// Subscribed in Initialize; the name it receives is not used.
	/// </summary>
	private void OnVirtualMachineOnVariableNotFound(string name)
	{
	}

    #endregion

	/// <summary>
	/// Coroutine to manage a script execution
	/// </summary>
	/// <param name="program">Program to execute</param>
	/// <param name="onEnd">Action to perform at end of the script, pass null to ignore</param>
	/// <returns>Coroutine elements</returns>
	private IEnumerator RunScript(EasyProgram program, Action onEnd = null)
	{
		isRunning = true;

		// State is saved before execution, so the stored dynamic state is the one from before this
		// script ran.
		if (program != null)
		{
			game.State.Dynamic.Save();
			IEnumerator execute = VirtualMachine.ExecuteCoroutine(program);

			while (execute.MoveNext())
			{
				// Each value from the machine is passed straight up to Unity's coroutine
				// scheduler, so objects such as WaitForSeconds take effect only if the machine
				// yields them.
				yield return execute.Current;
			}
		}

		// The narrator is reset after every script, so a speaker set in one script does not carry
		// into the next.
		game.Speech.SetSpeaker(AvatarType.Narrator);

		if (onEnd != null)
		{
			// The callback runs while isRunning is still true. A Run call made from it is queued
			// and starts on a later Update, not nested inside this one.
			onEnd();
		}

		isRunning = false;
	}

	#region MonoBehaviour

	/// <summary>
	/// Unsubscribes from the virtual machine events
	/// </summary>
	private void OnDestroy()
	{
		// Removes the four handlers added in Initialize, so the machine no longer calls into a
		// destroyed component.
		VirtualMachine.ScriptBegin -= OnVirtualMachineOnScriptBegin;
		VirtualMachine.ScriptEnd -= OnVirtualMachineOnScriptEnd;
		VirtualMachine.FunctionNotFound -= OnVirtualMachineOnFunctionNotFound;
		VirtualMachine.VariableNotFound -= OnVirtualMachineOnVariableNotFound;
	}

	/// <summary>
	/// Update callback
	/// </summary>
	private void Update()
	{
		// At most one script is dequeued per frame.
		if (!IsRunning && actions.Count > 0)
		{
			KeyValuePair<EasyProgram, Action> action = actions.Dequeue();
			// The flag is raised before StartCoroutine. StartCoroutine runs RunScript up to its
			// first yield at once, and a script that never yields finishes inside this call with
			// the flag already lowered again.
			isRunning = true;
			StartCoroutine(RunScript(action.Key, action.Value));
		}
	}

    #endregion
}
