/*
 * Runs a minigame in which the player drags a physics object with the mouse into a trigger to
 * score and loses points on collisions. Awake builds the GUI root and exit button. Start builds
 * the labels and overlays and subscribes to the object's delegates. Each trigger entry counts as
 * one delivery: it awards GoalPoints, respawns a copy of the object at its start position,
 * decrements lives and raises the difficulty. Update handles the one-time narration, the collision
 * cooldown and the dragging, and it reports the score fraction once lives reaches zero.
 */
using System.Collections.Generic;
using System.Linq;
using Obrerix.Proto;
using UnityEngine;

namespace MinigameBoxes
{
    public class Main : MonoBehaviour
    {
        /// <summary>
        /// With 0.5, a box that keeps scraping a wall loses PenaltyPoints at most once per half
        /// second.
        /// </summary>
        public float CoolDownTime = 0.5f;
        //goal points by player
        public int GoalPoints = 100;
        public Texture2D BoxesGuiInstruction;
        public TextAsset BoxesGuiInstructionData;
        //gui boxes
        public Texture2D BoxesGuiTexture;
        //gui boxes
        public TextAsset BoxesWordsgeoGuiData;
        public Camera MyCamera;
        //points to subtract to player
        public int PenaltyPoints = -50;
        public List<GameObject> People = new List<GameObject>();
        //obstacle, Person
        public GameObject Person;
        public GameObject ScoreFX;
        public List<GameObject> Waypoints = new List<GameObject>(10);
        /// <summary>
        /// Copied to initalLives in Start and then counted down once per delivery; reaching zero
        /// ends the game.
        /// </summary>
        public int lives;
        private MinigameHudOverlay Hud;

        private MinigamePauseOverlay Pause;

        public GameObject playerObject;

        public int score;

        private GuiSprite blocksToMoveBackground;
        private GuiLabel blocksToMoveLabel;

        private GuiLabel boxLabel;
        private SpriteSheet boxesGuiSheet;
        /// <summary>
        /// Set by a penalty and cleared by Update once cooldowntimer passes CoolDownTime;
        /// cooldowntimer only grows while this is set.
        /// </summary>
        private bool cooldown;

        private float cooldowntimer;
        private RigidbodyDragger dragger;

        private bool exiting;

        private bool first;

        /// <summary>
        /// initalLives - lives is the number of boxes delivered so far.
        /// </summary>
        private int initalLives;

        private GuiInstructionBox instructionBox;

        private Vector3 originalPosition;
        private PlayObject playerScript;
        private GuiContainer root;

        private GuiSprite scoreBackground;

        private GuiLabel scoreLabel;

        private SpeechOverlay speech;

        public LocalizedString QuitMessage;
        private float timer;
        private GuiSprite exitButton;

        /// <summary>
        /// Clamps at zero before updating the label, so 30 plus -50 gives 0. Assign it only after
        /// Start creates scoreLabel, because the setter writes to that label.
        /// </summary>
        private int Score
        {
            get { return score; }
            set
            {
                score = value;
                if (score < 0) score = 0;
                UpdateScore(score);
            }
        }

        private void Awake()
        {
            // The root hangs under the shared global window and not under this object, which is
            // why OnDestroy destroys it explicitly.
            root = Global.Instance.Gui.Window.CreateContainer();
            root.name = "MainGameInterface";
            root.Z = 1f;

            speech = SpeechOverlay.Create(root);
            boxesGuiSheet = SpriteSheet.Load(BoxesGuiTexture, BoxesWordsgeoGuiData.text);
                //criar a sheet sprites do grafismos do gui

            exitButton = root.CreateSprite(true, boxesGuiSheet, "btn_Exit");
            exitButton.Bounds = exitButton.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f))
                .Padding(50).Fit(exitButton.OriginalSize, FitType.BottomRight, 2f);
            exitButton.TouchTap += OnExitButtonTap;
            exitButton.Visible = true;
            exitButton.Localizable = true;
        }

        /// <summary>
        /// The tap handler passes true, so tapping exit resumes at once.
        /// </summary>
        private void ExitConfirmation(bool confirmed)
        {
            if (!confirmed)
                return;

            Minigames.ResumeGame();
        }

        private void OnExitButtonTap()
        {
            ExitConfirmation(true);
        }

        private void CollisionEventHandler(PlayObject playObject, Collision2D collision)
        {
            // While cooldown is set, collisions do nothing, so one impact that raises several
            // contact events costs points only once.
            if (!cooldown)
            {
                playerScript.grabLocked = false; //to let the dragger end up dragging it
                Score += PenaltyPoints;
                CreateTextFX(playObject, PenaltyPoints.ToString());
                cooldown = true;
            }
        }

        private void CreateTextFX(PlayObject playObject, string points)
        {
            var scoreGO = (GameObject) Instantiate(ScoreFX); //create destroy text
            scoreGO.transform.position = playObject.transform.position + new Vector3(0, 0, -2);
            // The sign picks the colour: "-50" turns red and "100" turns green.
            if (points.StartsWith("-"))
                scoreGO.GetComponent<TextMesh>().color = Color.red;
            else
                scoreGO.GetComponent<TextMesh>().color = Color.green;
            scoreGO.GetComponent<ScoreFX>().text = points;
        }

        private void InitializeEventHandlers()
        {
            // Each += here has to be matched by the -= in ResetPlayerObject, or the handlers would
            // fire twice for one event.
            playerScript.CollisionEvent += CollisionEventHandler;
            playerScript.TriggerEvent += TriggerEventHandler;
        }

        private void OnDestroy()
        {
            if (root != null)
                Destroy(root.gameObject);
        }

        /// <summary>
        /// The old object is grab-locked and unsubscribed before it is destroyed, so it can no
        /// longer score or be dragged. The dragger is dropped so it stops pushing that object.
        /// </summary>
        private void ResetPlayerObject(PlayObject playObject)
        {
            //set new playerObject
            playerScript.grabLocked = true;
            playerScript.CollisionEvent -= CollisionEventHandler;
            playerScript.TriggerEvent -= TriggerEventHandler;
            dragger = null;
            playerObject = (GameObject) Instantiate(playObject.gameObject);
            playerScript = playerObject.GetComponent<PlayObject>();
            playerObject.transform.position = originalPosition;
            // Instantiate adds "(Clone)" to the name. Keeping the first 10 characters stops that
            // suffix from building up over respawns, and Update only grabs objects whose name
            // contains "PlayObject".
            playerObject.name = playerObject.name.Substring(0, 10);
            InitializeEventHandlers();

            //remove ant giro playerOdject
            Destroy(playObject.gameObject);
        }

        private void Start()
        {
            blocksToMoveLabel = root.CreateLabel(false, Global.Instance.FontNormal);
            // TriggerEventHandler rewrites this text by slicing off the 13-character "Boxes moved:
            // " prefix and everything from '/' on, so that format must be kept.
            blocksToMoveLabel.Text = "Boxes moved: 0/" + lives;
            blocksToMoveLabel.Bounds = blocksToMoveLabel.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 0.31f, 0.1f))
                .Padding(5);
            blocksToMoveLabel.FontSize = blocksToMoveLabel.Height*0.65f;
            blocksToMoveLabel.Visible = true;
            blocksToMoveLabel.VerticalAlignment = VerticalAlignment.Middle;
            blocksToMoveLabel.HorizontalAlignment = HorizontalAlignment.Center;

            scoreLabel = root.CreateLabel(false, Global.Instance.FontNormal);
            scoreLabel.Text = "Score: ";
            scoreLabel.Bounds = scoreLabel.RelativeToAbsolute(Rect.MinMaxRect(0.35f, 0f, 0.7f, 0.1f)).Padding(10);
            scoreLabel.FontSize = scoreLabel.Height/0.9f;
            scoreLabel.Visible = true;
            scoreLabel.VerticalAlignment = VerticalAlignment.Middle;
            scoreLabel.HorizontalAlignment = HorizontalAlignment.Center;
            // The setter writes "Score: 0" through UpdateScore.
            Score = 0;
            scoreLabel.Text = scoreLabel.Text.Substring(0, 7) + Score;
            playerScript = playerObject.transform.GetComponent<PlayObject>();
            InitializeEventHandlers();

            originalPosition = playerObject.transform.position;
            dragger = null;

            initalLives = lives;


            // Delays the narrator's speech until the first Update, after every overlay exists.
            first = true;

            //load instructions sprites
            SpriteSheet instructionSheet = SpriteSheet.Load(BoxesGuiInstruction, BoxesGuiInstructionData.text);
            string[] instructions = {"helpimage1", "helpimage2"};
            string[] instructionTexts =
            {
                "Drag and drop the geen box from the entrance to the NORVATIX stand.",
                "For every obstacle you hit you lose 50 points."
            };

            // The pause overlay at Z -40 layers ahead of the HUD at -20.
            Pause = MinigamePauseOverlay.Create(root); //create gui that is above pause button gui
            Pause.Container.Z = -40f;

            Hud = MinigameHudOverlay.Create(root);
            Hud.Container.Z = -20f; //this gui is above this minigame gui
            Hud.Visible = true;

            Hud.OnPauseButtonOnTouchRelease = () => Pause.Open();

            // The instruction box's callback gets a bool that becomes the HUD's visibility, so
            // closing the box can bring the HUD back.
            Hud.OnInfoButtonOnTouchRelease = () => //load instructions gui when pressed
            {
                Hud.Visible = false;
                instructionBox = root.CreateInstructionBox( //gui da info
                    instructionSheet, //instructions sprites
                    instructions, //instructions sprite names
                    instructionTexts, x =>
                    {
                        Hud.Visible = x;
                    });
                instructionBox.Localizable = true;
            };

            Minigames.OnStart();
        }

        /// <summary>
        /// Any trigger the object enters counts as a delivery. UpdateDificulty runs after lives
        /// changes, so it reads the new delivered count.
        /// </summary>
        private void TriggerEventHandler(PlayObject playObject, Collider2D collider)
        {
            Score += GoalPoints;
            CreateTextFX(playObject, GoalPoints.ToString());
            ResetPlayerObject(playObject);

            //updatelabel
            lives--;
            // If lives starts at 5, the first delivery gives "Boxes moved: 1/5".
            blocksToMoveLabel.Text = blocksToMoveLabel.Text.Substring(0, 13) + (initalLives - lives)
                                     + blocksToMoveLabel.Text.Substring(blocksToMoveLabel.Text.IndexOf('/'));
            //update difficulty (spawn person and obstacle and maybe in the future move the object)
            UpdateDificulty();
        }

        private void Update()
        {
            if (exiting)
                return;
            if (first)
            {
                speech.SetSpeaker(AvatarType.Narrator, null, null, true, 0f, null);
                StartCoroutine(speech.Speak("You have the task of carrying the boxes from the fair entrance to the NORVATIX stand. Be careful not to hit any of the other stands or people.", false));

                first = false;
            }

            if (cooldown)
            {
                cooldowntimer += Time.deltaTime;
                if (cooldowntimer > CoolDownTime)
                {
                    cooldown = false;
                    cooldowntimer = 0;
                }
            }

            // Uses Camera.main and not MyCamera.
            var worldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (Input.GetMouseButtonDown(0))
            {
                // Only an object under the cursor that is not grab-locked is taken. Offset keeps
                // the point the cursor grabbed in place instead of snapping the object's centre to
                // the cursor.
                var targetCollider = Physics2D.OverlapPoint(worldPosition);
                if (targetCollider != null && (targetCollider.gameObject.name.Contains("PlayObject")
                                               && !targetCollider.GetComponent<PlayObject>().grabLocked))
                {
                    dragger = new RigidbodyDragger
                    {
                        Target = targetCollider.transform.rigidbody2D,
                        Offset = targetCollider.transform.position - worldPosition
                    };
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // playerObject is the current copy, because ResetPlayerObject reassigns it.
                dragger = null;
                playerObject.rigidbody2D.Sleep();
                playerObject.rigidbody2D.WakeUp();
            }

            if (dragger != null)
                dragger.Update(worldPosition);



            // True when lives reaches zero. Setting exiting makes sure the score is reported only
            // once. With 5 lives, GoalPoints of 100 and a score of 400, the fraction is 0.8.
            if (initalLives - lives == initalLives)
            {
                exiting = true;
                var percentage = (float) Score/(initalLives*GoalPoints);
                Minigames.SetValue("boxesScore", percentage);
                Minigames.ResumeGame();
            }
        }

        /// <summary>
        /// Keyed on boxes delivered: deliveries 1 to 3 each spawn a person, and deliveries 4 to 6
        /// make People[0], People[2] and People[1] patrol the Waypoints pairs 0-1, 2-3 and 4-5. The
        /// patrol cases depend on those people being in the list by then.
        /// </summary>
        private void UpdateDificulty()
        {
            switch (initalLives - lives)
            {
                case 1:
                    People.Add((GameObject) Instantiate(Person, new Vector3(-1.47f, -0.36f, -1), Person.transform.rotation));
                    break;
                case 2:
                    People.Add((GameObject) Instantiate(Person, new Vector3(3.12f, 1.88f, -1), Person.transform.rotation));
                    break;
                case 3:
                    People.Add((GameObject) Instantiate(Person, new Vector3(0.77f, 1.9691f, -1), Person.transform.rotation));
                    break;
                case 4: //person starts moving
                    People[0].GetComponent<Person>().StartPatrol(Waypoints[0].transform, Waypoints[1].transform);
                    break;
                case 5: //person starts moving
                    People[2].GetComponent<Person>().StartPatrol(Waypoints[2].transform, Waypoints[3].transform);
                    break;
                case 6: //person starts moving
                    People[1].GetComponent<Person>().StartPatrol(Waypoints[4].transform, Waypoints[5].transform);
                    break;
            }
        }

        private void UpdateScore(int scoreLocal)
        {
            // "Score: " is exactly 7 characters, so only the number after it is replaced.
            scoreLabel.Text = scoreLabel.Text.Substring(0, 7) + scoreLocal;
                //when changing score update the label score 
        }
    }
}
