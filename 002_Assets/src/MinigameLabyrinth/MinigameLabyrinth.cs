    /*
     * Runs a maze minigame in which the player walks a CharacterController to a chain of trigger
     * zones in a fixed order, steering with an on-screen thumb pad. It also defines a per-language
     * string holder used for the quit prompt. Start picks a trigger group at random, numbers its
     * triggers in name order and subscribes to each one. TriggerHandler advances currentTrigger
     * only when the expected trigger is entered, and after the sixth find it scores and resumes
     * the host game. The stoped flag gates timing and movement in Update, and thumb drags write
     * the up, down, left and right values that Update turns into motion.
     */
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using Obrerix.Proto;
    using UnityEngine;

    [Serializable]
    public class LocalizedString
    {
        public string bg;

        public string br;

        public string en;

        public string es;

        public string gr;

        public string lt;

        public string pt;

        /// <summary>
        /// Picks the field that matches the global Language code, and unknown codes fall back to
        /// en. An empty or null choice also falls back to en; for example, Language "gr" with gr
        /// empty returns en.
        /// </summary>
        public string GetLocalizedString()
        {
            var language = MonoSingleton<Global>.Instance.Language;
            string locStr;
            switch (language)
            {
                case "en":
                    locStr = this.en;
                    break;
                case "pt":
                    locStr = this.pt;
                    break;
                case "es":
                    locStr = this.es;
                    break;
                case "br":
                    locStr = this.br;
                    break;
                case "bg":
                    locStr = this.bg;
                    break;
                case "lt":
                    locStr = this.lt;
                    break;
                case "gr":
                    locStr = this.gr;
                    break;
                default:
                    locStr = this.en;
                    break;
            }

            if (string.IsNullOrEmpty(locStr))
            {
                locStr = this.en;
            }

            return locStr;
        }
    }
namespace MinigameLabyrinth
{

    public class MinigameLabyrinth : MonoBehaviour
    {
        /// <summary>
        /// Taken from Player in Start, and all of Update's movement goes through it.
        /// </summary>
        private CharacterController controller;

        /// <summary>
        /// ID of the next trigger the player must reach. Start resets it to 0 whatever the
        /// inspector holds.
        /// </summary>
        public int currentTrigger = 1;
        
        public AudioClip ErrorMessage;

        private GuiSprite downArrow;

        private GuiSprite exitButton;

        private bool first;

        /// <summary>
        /// Spoken by the first Update. MessageThePlayer overwrites it with every later message.
        /// </summary>
        public string InitialInstruction;

        public AudioClip InitialInstructionAudio;

        public TextAsset labyrinthGuiData;

        public Texture2D labyrinthGuiTexture;

        public SpriteSheet labyrinthSheet;

        private GuiSprite leftArrow;

        private int miliseconds;

        private int mins;

        public GameObject Player;

        private GuiSprite pad;

        /// <summary>
        /// World units per screen pixel of the GUI camera, used to turn drag deltas given in pixels
        /// into thumb movement.
        /// </summary>
        private float pixelSize;

        public LocalizedString QuitMessage = new LocalizedString();

        private GuiSprite rightArrow;

        private GuiContainer root;

        private int seconds;

        private SpeechOverlay speech;

        public List<GameObject> TriggerGroupList;

        public List<TriggerScript> TriggerList;

        /// <summary>
        /// While true, Update neither advances the timer nor moves the player. It is set while
        /// speech, the pause overlay or the quit box is up.
        /// </summary>
        private bool stoped;

        private GuiSprite thumb;

        /// <summary>
        /// Elapsed play seconds, which ReturnToGame compares with timerLimit to choose the score.
        /// </summary>
        private float timer;

        private GuiSprite timerBackground;

        private GuiLabel timerLabel;

        public int timerLimit = 120;

        /// <summary>
        /// Rest position of the thumb sprite, captured in Start after layout. Drags are clamped to
        /// 100 units around it on each axis.
        /// </summary>
        public Vector3 thumbStartPosition;

        private GuiSprite upArrow;

        /// <summary>
        /// Steering from the thumb: up and right lie in 0 to 1, down and left in -1 to 0, and all
        /// are 0 inside the dead zone.
        /// </summary>
        public float up, right, down, left;

        private MinigamePauseOverlay Pause;
        private MinigameHudOverlay Hud;

        /// <summary>
        /// Set by the HUD pause button. Update clears it once the pause overlay's object has gone
        /// inactive.
        /// </summary>
        private bool paused;

        /// <summary>
        /// Non-null once a quit prompt has been created. MessageThePlayer keeps play stopped while
        /// it is set.
        /// </summary>
        private GuiMessageBox quitBox;

        /// <summary>
        /// Stops play, plays the clip at the player's position and waits until the narrator
        /// finishes speaking the message. It then resumes play only if neither a pause nor a quit
        /// prompt is active, and finally hands the callback to SystemHelper.Run.
        /// </summary>
        public IEnumerator MessageThePlayer(string message, AudioClip audio, Action callback)
        {
            this.stoped = true;
            if (audio != null)
            {
                AudioSource.PlayClipAtPoint(audio, this.Player.transform.position);
            }

            this.InitialInstruction = message;
            this.speech.SetSpeaker(AvatarType.Narrator);
            yield return this.StartCoroutine(this.speech.Speak(message, false));
            // Recomputed rather than set to false, so a pause or quit box opened during the speech
            // stays in effect.
            this.stoped = this.paused || this.quitBox != null;
            SystemHelper.Run(callback);
        }

        /// <summary>
        /// Creates the GUI root and the speech overlay before Start, which builds the rest of the
        /// interface on this root.
        /// </summary>
        private void Awake()
        {
            this.root = MonoSingleton<Global>.Instance.Gui.Window.CreateContainer();
            this.root.name = "MainGameInterface";
            this.root.Z = 1f;
            this.speech = SpeechOverlay.Create(this.root);
        }

        /// <summary>
        /// On YES the timer is forced to 180 before ReturnToGame, so with the default timerLimit of
        /// 120 the score is 0. On NO play resumes.
        /// </summary>
        private void ExitConfirmation(bool confirmed)
        {
            if (confirmed)
            {
                this.timer = 180;
                this.ReturnToGame();
            }
            else
            {
                this.stoped = false;
            }
        }

        /// <summary>
        /// Destroys the GUI root and removes each handler this component added to the triggers, the
        /// thumb and, when an instance exists, the InputManager.
        /// </summary>
        private void OnDestroy()
        {
            if (this.root != null)
            {
                Destroy(this.root.gameObject);
            }
            foreach (var item in this.TriggerList)
            {
                item.TriggerReachedEvent -= this.TriggerHandler;
            }

            this.thumb.TouchDrag -= this.ThumbControlHandle;
            if (MonoSingleton<InputManager>.InstanceWithoutCreate != null)
            {
                MonoSingleton<InputManager>.InstanceWithoutCreate.GestureRelease -= this.OnInstanceOnGestureRelease;
            }
        }

        /// <summary>
        /// Any gesture release recentres the thumb and zeroes every steering value, so the player
        /// stops moving.
        /// </summary>
        private void OnInstanceOnGestureRelease(Vector2 releasePosition, Vector2 pressPosition)
        {
            this.up = this.right = this.down = this.left = 0;
            this.thumb.Position = this.thumbStartPosition;
        }

        /// <summary>
        /// Stops play and opens a YES/NO box with the localized quit text. The answer goes to
        /// ExitConfirmation.
        /// </summary>
        private void QuitLabyrinth()
        {
            this.stoped = true;
            this.quitBox = root.CreateMessageBox(
                MonoSingleton<Global>.Instance.GuiSpriteSheet,
                MonoSingleton<Global>.Instance.FontNormal,
                this.QuitMessage.GetLocalizedString(),
                this.ExitConfirmation,
                -3f,
                "YES",
                "NO");
        }

        /// <summary>
        /// Scores 1 if the elapsed time is within timerLimit and 0 otherwise; for example,
        /// finishing at 95 s with a limit of 120 gives 1. It stores labyrinthScore and hands
        /// control back to the host game.
        /// </summary>
        private void ReturnToGame()
        {
            var score = 0;
            this.stoped = true;
            if (this.timer <= this.timerLimit)
            {
                score = 1;
            }

            Minigames.SetValue("labyrinthScore", score);
            Minigames.ResumeGame();
        }

        private void Start()
        {
            this.labyrinthSheet = SpriteSheet.Load(this.labyrinthGuiTexture, this.labyrinthGuiData.text);

            this.controller = this.Player.GetComponent<CharacterController>();
            // Triggers are numbered from 0 below, so the sequence must start at 0.
            this.currentTrigger = 0;
            var rnd = new System.Random();
            // Next excludes its upper bound, so this is 1 or 2 and index 0 of TriggerGroupList is
            // never chosen.
            var second_floor = rnd.Next(1, 3);
            var triggerGroup = this.TriggerGroupList[second_floor];

            // Children are sorted by name, so their names set the order in which the player must
            // visit them.
            this.TriggerList.AddRange(triggerGroup.transform.GetComponentsInChildren<TriggerScript>().OrderBy(tr => tr.name));


            // Each trigger's ID is its index in the list, which TriggerHandler compares with
            // currentTrigger.
            for (var i = 0; i < this.TriggerList.Count; i++)
            {
                var trigger = this.TriggerList[i];
                trigger.TriggerID = i;
                trigger.TriggerReachedEvent += this.TriggerHandler;
            }

            this.timerLabel = root.CreateLabel(false, MonoSingleton<Global>.Instance.FontNormal);
            this.timerLabel.Text = "00:00:00";
            this.timerLabel.Bounds = this.timerLabel.RelativeToAbsolute(Rect.MinMaxRect(0.08f, 0f, 0.1f, 0.1f));
            this.timerLabel.FontSize = this.timerLabel.Height * 0.8f;
            this.timerLabel.Visible = true;
            this.timerLabel.VerticalAlignment = VerticalAlignment.Middle;
            this.timerLabel.HorizontalAlignment = HorizontalAlignment.Left;

            this.timer = 0;
            this.pad = root.CreateSprite(true, this.labyrinthSheet, "pad");

            this.pad.Bounds = BoundsHelper.Fit(BoundsHelper.Padding(pad.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f)), 25), this.pad.OriginalSize, FitType.BottomRight, 2.5f);
            this.pad.Visible = true;
            this.pad.Z = 1f;

            this.thumb = root.CreateSprite(true, this.labyrinthSheet, "Arrow");
            this.thumb.Bounds = BoundsHelper.Fit(this.thumb.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 0.94f, 0.92f)), this.thumb.OriginalSize / 2, FitType.BottomRight, 2.0f);

            this.thumb.TouchDrag += this.ThumbControlHandle;
            this.thumb.Visible = true;
            // Captured after Bounds is set, so it is the thumb's laid-out rest position.
            this.thumbStartPosition = this.thumb.Position;

            // An orthographic camera spans 2 * orthographicSize world units over Screen.height
            // pixels; for example, size 384 on a 768-pixel screen gives 1 unit per pixel. This
            // reads the camera two levels above the root.
            this.pixelSize = this.root.transform.parent.parent.camera.orthographicSize * 2 / Screen.height;

            this.exitButton = root.CreateSprite(true, this.labyrinthSheet, "btn_Exit");
            this.exitButton.Bounds = BoundsHelper.Fit(BoundsHelper.Padding(this.exitButton.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 0f, 0.95f)), 50), this.exitButton.OriginalSize, FitType.BottomLeft, 2f);
            this.exitButton.TouchTap += this.QuitLabyrinth;
            this.exitButton.Visible = true;

            MonoSingleton<InputManager>.Instance.GestureRelease += this.OnInstanceOnGestureRelease;

            Pause = MinigamePauseOverlay.Create(root);
            Pause.Container.Z = -40;

            Hud = MinigameHudOverlay.Create(root);
            Hud.Container.Z = -20;
            Hud.Visible = true;
            // Pausing stops play, and Update resumes it once the overlay has closed.
            Hud.OnPauseButtonOnTouchRelease = () =>
            {
                stoped = true;
                paused = true;
                Pause.Open();
            };

            // Play starts stopped. The first Update speaks the initial instruction, and the end of
            // that speech releases the stop.
            this.first = true;
            this.paused = false;
            this.stoped = true;
            Minigames.OnStart();
        }

        /// <summary>
        /// Moves the thumb by the drag converted to world units, clamps it within 100 units of its
        /// rest spot and turns the offset into steering with a 10-unit dead zone. For example, an
        /// offset of (60, -30) gives right 0.6 and down -0.3, while (5, 40) gives up 0.4 only.
        /// </summary>
        private void ThumbControlHandle(Vector2 amount)
        {
            float x = 0, y = 0;

            x = amount.x * this.pixelSize;
            y = amount.y * this.pixelSize;

            this.thumb.Position += new Vector3(x, y, 0);

            this.thumb.Position = new Vector3(Mathf.Clamp(this.thumb.Position.x, this.thumbStartPosition.x - 100, this.thumbStartPosition.x + 100), Mathf.Clamp(this.thumb.Position.y, this.thumbStartPosition.y - 100, this.thumbStartPosition.y + 100), 0);

            var controlX = this.thumb.Position.x - this.thumbStartPosition.x;
            var controlY = this.thumb.Position.y - this.thumbStartPosition.y;
            this.down = this.up = this.left = this.right = 0;
            if (controlX >= 10)
            {
                this.left = 0;
                this.right = controlX / 100;
            }
            else if (controlX <= -10)
            {
                this.right = 0;
                this.left = controlX / 100;
            }

            if (controlY >= 10)
            {
                this.down = 0;
                this.up = controlY / 100;
            }
            else if (controlY <= -10)
            {
                this.up = 0;
                this.down = controlY / 100;
            }
        }

        /// <summary>
        /// Only the expected trigger counts. Reaching it advances currentTrigger and speaks its
        /// message, and entering any other trigger, including one already found, speaks a fixed
        /// error text with the error clip.
        /// </summary>
        private void TriggerHandler(TriggerScript trigger, GameObject other)
        {
            if (currentTrigger == trigger.TriggerID)
            {
                if (!trigger.Found)
                {
                    Debug.Log("Reached Level" + trigger.TriggerID + ": " + other.name);
                    currentTrigger++;
                    trigger.Found = true;
                    // currentTrigger has just been incremented, so this holds when the trigger
                    // with ID 5, the sixth in order, is found. The game then ends after its
                    // message is spoken.
                    Action callback = currentTrigger >= 6 ? () => ReturnToGame() : (Action)null;
                    StartCoroutine(MessageThePlayer(trigger.Message, trigger.audio, callback));
                }
                else
                {
                    Debug.Log("Entering again");
                }
            }
            else
            {
                StartCoroutine(MessageThePlayer("Não é aqui que tem que entregar isso não.", this.ErrorMessage, null));
            }
        }

        private void Update()
        {
            if (this.first)
            {
                this.StartCoroutine(this.MessageThePlayer(this.InitialInstruction, this.InitialInstructionAudio, null));
                first = false;
            }

            if (paused)
            {
                // The overlay closes by deactivating its object. Play resumes then unless the
                // narrator is still speaking.
                if (!Pause.gameObject.activeSelf)
                {
                    this.stoped = this.speech.Container.Visible;
                    this.paused = false;
                }
            }

            if (this.stoped == false)
            {
                this.timer += Time.deltaTime;
                this.UpdateTimerLabel();

                if (this.up > 0.1)
                {
                    // The distance is per frame, not scaled by Time.deltaTime, so with up at 1 the
                    // player moves 2.5 units each frame.
                    var moveDirection = this.Player.transform.TransformDirection(Vector3.forward * 2.5f * this.up);
                    // When grounded, the move also pushes down by at least stepOffset, or by the
                    // horizontal step if that is larger, so the controller follows slopes and
                    // stairs downward.
                    var press = Mathf.Max(this.controller.stepOffset, new Vector3(moveDirection.x, 0, moveDirection.z).magnitude);

                    if (this.controller.isGrounded)
                    {
                        moveDirection -= press * Vector3.up;
                    }

                    this.controller.Move(moveDirection);
                }

                if (this.down < -0.1)
                {
                    // down is negative, so negating it makes the backward distance positive.
                    this.controller.Move(this.Player.transform.TransformDirection(Vector3.back * 2.5f * -this.down));
                }

                if (this.right > 0.1)
                {
                    // Turns by up to 1.5 degrees per frame at full deflection.
                    this.Player.transform.Rotate(0, 1.5f * this.right, 0);
                }

                if (this.left < -0.1)
                {
                    this.Player.transform.Rotate(0, -1.5f * -this.left, 0);
                }
            }
        }

        /// <summary>
        /// Formats the timer as minutes:seconds:hundredths; for example, 75.437 s gives 01:15:43.
        /// </summary>
        private void UpdateTimerLabel()
        {
            this.mins = (int)this.timer / 60;
            this.seconds = (int)this.timer % 60;
            this.miliseconds = (int)(this.timer * 100) % 100;

            var timeText = string.Format("{0:00}:{1:00}:{2:00}", this.mins, this.seconds, this.miliseconds);

            this.timerLabel.Text = timeText;
        }
    }
}
