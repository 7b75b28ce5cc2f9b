/*
 * Runs one level of the game. Initialize sets up the device, the static renderers, a zero-gravity
 * physics simulator, the map and the sub-surface, loads models through LoadContent, registers
 * gamepad listeners and then calls Reset to load the current Level. Most state sits in static
 * fields (CurMap, Player, Simulator, Game, Level, Ended) so entities and level code can reach it.
 * Each Update walks every faction's entities and data trains, applies stick input, steps physics,
 * path movers and level logic, moves the camera, then resolves bullet hits and faction reactions.
 * Draw renders the sub-surface, level, models, bullets, life quads and guides in that order, and
 * both Update and Draw stand down while Ended is set.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using StupidSpaceThing;
using StupidSpaceThing.MenuSystem;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;

namespace StupidSpaceThing
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : BaseGame
    {
        private const bool
            cameraFixed = false;

        GraphicsDeviceManager graphics;
        /// <summary>
        /// Taken from the graphics manager at the start of Initialize. LoadContent, the static Init
        /// calls and Reset all use it, so nothing may run before Initialize sets it.
        /// </summary>
        GraphicsDevice device;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Shared font assigned in LoadContent. Guides built in resetText and guides read it, so
        /// LoadContent has to run before the first Reset.
        /// </summary>
        public static SpriteFont SpriteFont;

        /// <summary>
        /// Manager passed in by the caller. Every asset comes from it, including the controller
        /// images loaded on each right-shoulder press.
        /// </summary>
        private ContentManager Content;

        /// <summary>
        /// frameRate holds the number of Draw calls counted during the last full second. Draw
        /// increments frameCounter, and Update moves that count into frameRate once a second has
        /// gathered in elapsedTime.
        /// </summary>
        private int frameRate = 0;
        private int frameCounter = 0;
        private TimeSpan elapsedTime = TimeSpan.Zero;

        /// <summary>
        /// Rebuilt by each successful Reset around the newly loaded player, so no camera state
        /// carries over between levels.
        /// </summary>
        private Camera camera;
        
        /// <summary>
        /// Static so entities and level code can reach the current map. It is built in Initialize,
        /// and Reset clears it rather than replacing it.
        /// </summary>
        internal static Map CurMap;
        private Texture2D heightMap;
        /// <summary>
        /// Reset reads Player.Position right after resetLevel, so loading a level must leave a
        /// Player in place.
        /// </summary>
        internal static Player Player;
        /// <summary>
        /// Player position as of the last camera follow. Update moves the camera by the change
        /// since then, so the view keeps its offset from the player.
        /// </summary>
        private Vector3 lastPlayerPos;

        internal static SubSurface CurSubSurface;

        public static Texture2D SelectionTexture;
        public static Texture2D RectangleTexture;
        public static Texture2D FilledRectangleTexture;

        private float cameraZoom = 1f;
        /// <summary>
        /// Camera offset from the player, scaled by cameraZoom. With a zoom of 1 the camera starts
        /// 35 units up and 35 units back on Z from the player.
        /// </summary>
        private Vector3 defaultCamPos = new Vector3(0f, 35f, -35f);

        /// <summary>
        /// When ShowCollisionObjects is true, Draw also renders each model's collision shape.
        /// </summary>
        public static bool
            ShowCollisionObjects = false,
            GenCollisionObjects = true;
        public static Random 
            Random = new Random();
        /// <summary>
        /// Set while a reset or unload is in progress. Draw renders nothing, and Update only clears
        /// factions and retries Reset until it returns true.
        /// </summary>
        public static bool Ended = false;
        /// <summary>
        /// Positional audio listener. Update moves it with the player, and shot sounds are played
        /// relative to it.
        /// </summary>
        public static AudioListener
            Listener = new AudioListener();
        /// <summary>
        /// Current level number. resetLevel, resetText and guides choose their content by it, and
        /// each of them has cases for levels 1 to 3.
        /// </summary>
        public static int
            Level = 1;

        /// <summary>
        /// lastCamRotate is the yaw already applied by the aim-following camera, so each update
        /// turns the camera only by the difference. totalCamMove sums the Z slide applied while
        /// aiming down, and Update keeps it between -30 and 0.
        /// </summary>
        private float
            lastCamRotate = 0,
            totalCamMove = 0;

        /// <summary>
        /// When this is true and no second pad is connected, the camera turns and slides with the
        /// right stick used for shooting.
        /// </summary>
        bool camRotateWithBullets = true;

        public static PhysicsSimulator Simulator;
        public static Game1 Game;

        /// <summary>
        /// Forward speed of the free camera that the second pad's triggers control. It decays by
        /// 0.01 per update toward zero.
        /// </summary>
        private float cameraVelocity = 0f;
        /// <summary>
        /// Counts frames of continuous fire from 0 to 4, so the shot sound plays on the first of
        /// every five firing frames.
        /// </summary>
        private int shotCounter = 0;

        /// <summary>
        /// Stores the shared content and graphics managers. Device setup waits until Initialize.
        /// </summary>
        public Game1(ContentManager content, GraphicsDeviceManager graphics)
        {
            Content = content;
            this.graphics = graphics;
            Game = this; // gives access to some global methods
        }

        //-----------------------------------------------------------
        //Initialize World
        //-----------------------------------------------------------
        public override void Initialize()
        {
            device = graphics.GraphicsDevice;
            // Setup blending
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            // Standard alpha blending: the source is weighted by its alpha and the background by
            // one minus that alpha, so translucent textures blend over what is already drawn.
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            device.RenderState.AlphaBlendEnable = true;
            
            // Init static parts
            TextureTools.Init(device);
            // These static helpers, like TextureTools before them, get the device before
            // LoadContent runs. LoadContent reads TextureTools.Circle and TextureTools.Gauss.
            Quad.InitGraphics(device);
            Bullets.Init(device);
            SubSurface.Init(device);
            GuideSystem.Init(device);

            //for 3D stuff
            LoadContent();

            // The gravity vector is zero, so bodies move only through applied forces such as the
            // player's stick force.
            Simulator = new PhysicsSimulator(new Vector2(0, 0));
            // Limits each colliding pair to at most two contact points.
            Simulator.MaxContactsToDetect = 2;

            // The map loads its wireframe quad effect here. Reset later clears this same map
            // instead of creating a new one.
            CurMap = new Map(device, 64, 64, 4f);
            CurMap.LoadEffect(Content.Load<Effect>("Effects/QuadWireframe"));

            CurSubSurface = new SubSurface(CurMap);
            CurSubSurface.Height = -5.1f;
            
            initEffects();

            // Set controls
            RealInput.Listen(Buttons.X, commands);
            // Face buttons are routed to commands and the shoulder buttons to guides. RealInput
            // calls each handler with the button, a Down or Up action, the pad index and the time.
            RealInput.Listen(Buttons.B, commands);
            RealInput.Listen(Buttons.Y, commands);
            RealInput.Listen(Buttons.A, commands);
            RealInput.Listen(Buttons.RightShoulder, guides);
            RealInput.Listen(Buttons.LeftShoulder, guides);

            // Set initial parameters
            Reset();
        }

        //-----------------------------------------------------------
        // Reset level and initialize main parameters.
        //-----------------------------------------------------------
        public bool Reset()
        {
            // Marked ended first, so Draw skips frames and Update keeps calling Reset until a call
            // gets all the way through.
            Ended = true;
            
            // Kill any entities still alive
            bool allDead = true;
            // The first pass only kills entities. If any entity was still alive, Reset returns
            // false and leaves Ended set, and the teardown below runs on a later call in which no
            // entity is still alive.
            foreach (var fac in Faction.Factions)
                foreach (FactionEntity ent in fac.FactionEntities)
                    if (!ent.Dead)
                    {
                        allDead = false;
                        ent.Entity.Die();
                    }
            if (!allDead)
                return allDead;
            
            // Clear simulator
            Simulator.Clear();

            // Reset factions
            Faction.Clear();

            // Reset flow
            CurMap.Clear();

            // Create level...
            resetLevel();

            // Reset camera
            lastPlayerPos = Player.Position;
            // The camera is placed at (0, 35, -35) times cameraZoom plus the player's position,
            // then pitched by 0.6. lastCamRotate and totalCamMove restart at zero, so aim offsets
            // from before the reset are dropped.
            camera = new Camera(device, defaultCamPos * cameraZoom + Player.Position, 0f, 0f);
            lastCamRotate = 0;
            totalCamMove = 0;
            camera.Rotate(0f, 0.6f);


            // Done!
            Ended = false;
            // Tells Update that the level was rebuilt and play can continue.
            return true;
        }

        // Resets only states
        private void resetLevel()
        {
            // Loads the content for the current Level, then queues its opening guides with a full
            // guide reset.
            LevelSystem.LoadLevel(Level);

            resetText(true);
        }

        /// <summary>
        /// Refreshes the guides without a full reset, which keeps any countdown that is already
        /// running.
        /// </summary>
        private void resetText()
        {
            resetText(false);
        }
        private void resetText(bool totalReset)
        {
            // Nothing is queued while the player is in the dead state.
            if (Player.Died)
                return;

            // Reset guides
            if (totalReset)
                GuideSystem.Reset();
            else
                GuideSystem.Clear();

            // A total reset calls GuideSystem.Reset, and a partial one calls only
            // GuideSystem.Clear. Each level then queues a title card, a PauseGuide(500) and the
            // left-shoulder hint. Level numbers outside 1 to 3 queue nothing.
            switch (Level)
            {
                case 1:
                    GuideSystem.Enqueue(new TextGuide(
                    "Level 1 - Stealth",
                    SpriteFont,
                    TextAlign.Both,
                    2f,
                    Color.White,
                    2500,
                    null));
                    GuideSystem.Enqueue(new PauseGuide(500));
                    GuideSystem.Enqueue(new TextGuide(
                    "Hold left shoulder button to see your mission",
                    SpriteFont,
                    TextAlign.Both,
                    3500));
                    break;
                case 2:
                    GuideSystem.Enqueue(new TextGuide(
                    "Level 2 - Defense",
                    SpriteFont,
                    TextAlign.Both,
                    2f,
                    Color.White,
                    2500,
                    null));
                    GuideSystem.Enqueue(new PauseGuide(500));
                    GuideSystem.Enqueue(new TextGuide(
                    "Hold left shoulder button to see your mission",
                    SpriteFont,
                    TextAlign.Both,
                    3500));


                    // The countdown is replaced only on a total reset or when no permanent guide
                    // is shown, so a partial refresh leaves a running timer alone.
                    // LevelSystem.Level2_Completed is passed in with it.
                    if (GuideSystem.PermanentGuide == null || totalReset)
                        GuideSystem.ShowPermanent(new CounterGuide(
                            210000,
                            "Reinforcement arrive in:",
                            SpriteFont,
                            LevelSystem.Level2_Completed));

                    break;
                case 3:
                    GuideSystem.Enqueue(new TextGuide(
                    "Level 3 - Reconnaissance",
                    SpriteFont,
                    TextAlign.Both,
                    2f,
                    Color.White,
                    2500,
                    null));
                    GuideSystem.Enqueue(new PauseGuide(500));
                    GuideSystem.Enqueue(new TextGuide(
                    "Hold left shoulder button to see your mission",
                    SpriteFont,
                    TextAlign.Both,
                    3500));

                    // Follows the same rule as level 2, with a shorter count and
                    // LevelSystem.Level3_StartJellyFish passed in.
                    if (GuideSystem.PermanentGuide == null || totalReset)
                        GuideSystem.ShowPermanent(new CounterGuide(
                            120000,
                            "Master controller starts in:",
                            SpriteFont,
                            LevelSystem.Level3_StartJellyFish));
                    break;
            }
        }

        // Called after initialize
        private void initEffects()
        {

        }

        //-------------------------------------------------------------------
        //Load World: FPS Font, 3D-Block, Heightmap, Sky, Light, Camera
        //-------------------------------------------------------------------
        public override void LoadContent()
        {
            // Everything here needs the device. Initialize calls this method only after setting
            // the device and running the static Init calls.
            spriteBatch = new SpriteBatch(device);

            SpriteFont = Content.Load<SpriteFont>("Fonts/FpsFont");

            // Reuses the circle texture generated by TextureTools, so TextureTools.Init must
            // already have run.
            SelectionTexture = TextureTools.Circle;

            RectangleTexture = Content.Load<Texture2D>("Textures/Rectangle");
            FilledRectangleTexture = Content.Load<Texture2D>("Textures/FilledRectangle");

            // Load Entities' models
            PlayerEntity.InitModel(Content.Load<Model>("Models/Player"));
            // Each entity type keeps its model in a static field that its constructor reads. These
            // loads must finish before Reset builds a level.
            PylonEntity.InitModel(Content.Load<Model>("Models/Pylon2"));
            SunstarEntity.InitModel(Content.Load<Model>("Models/Sunstar"));
            HiveEntity.InitModel(Content.Load<Model>("Models/Hive"));
            TurretEntity.InitModel(Content.Load<Model>("Models/Turret"));
            TradePortalEntity.InitModel(Content.Load<Model>("Models/TradePortal"));
            DataTrainEntity.InitModel(Content.Load<Model>("Models/DataTrain/Full"), Content.Load<Model>("Models/DataTrain/Empty"));
            MineEntity.InitModel(Content.Load<Model>("Models/Mine"));
            ScorpionEntity.InitModel(Content.Load<Model>("Models/Scorpion"));
            JellyFishEntity.InitModel(Content.Load<Model>("Models/JellyFish"));

            heightMap = Content.Load<Texture2D>("Maps/Map");
            
            // Bullets are drawn as point sprites textured with the generated Gauss texture.
            Bullets.Init(Content.Load<Effect>("Effects/PointSprite"), TextureTools.Gauss);

            SubSurface._Background = Content.Load<Texture2D>("Textures/ss_background");
            SubSurface._Foreground = Content.Load<Texture2D>("Textures/ss_foreground");
            SubSurface._Effect = Content.Load<Effect>("Effects/SubSurface");

            // The listener faces Vector3.Backward. Update moves it with the player on each frame.
            Listener.Forward = Vector3.Backward;
        }

        /// <summary>
        /// Sets Ended first so Update and Draw stand down, then kills the player entity and stops
        /// the factions, map, bullets and physics.
        /// </summary>
        public override void UnloadContent()
        {
            Ended = true;
            Player.Entity.Die();
            Faction.Clear();
            CurMap.Stop();
            Bullets.Stop();
            Simulator.Clear();
        }

        #region Guides
        /// <summary>
        /// The shoulder buttons work as hold-to-show: Down pauses the top menu and shows a priority
        /// guide for the current level, and Up closes it and unpauses. On a level without a case,
        /// Down still pauses. Presses are ignored while the player is dead or a forced priority
        /// guide is showing.
        /// </summary>
        private void guides(Buttons button, Action action, PlayerIndex index, RealGameTime gameTime)
        {
            if (Player.Died)
                return;
            if (GuideSystem.PriorityForce)
                return;

            switch (button)
            {
                case Buttons.LeftShoulder:

                    if (action == Action.Down)
                    {
                        TopMenu.Paused = true;
                        switch (Level)
                        {
                            case 1:
                                GuideSystem.ShowPriority(new MultiTextGuide(
                                    SpriteFont,
                                    1f,
                                    new MultiTextGuide.TextBite("Welcome to the grid, agent Man-in-the-Middle", true),
                                    new MultiTextGuide.TextBite("", true),
                                    new MultiTextGuide.TextBite("Your first mission is to collect 4 data entities", true),
                                    new MultiTextGuide.TextBite("We can't provide a visual identification, but we do know they will try to escape you", true),
                                    new MultiTextGuide.TextBite("There is one for each of the 4 factions, and you must collect them all", true),
                                    new MultiTextGuide.TextBite("", true),
                                    new MultiTextGuide.TextBite("Good luck, and hurry before all hell breaks loose!", true),
                                    new MultiTextGuide.TextBite("", true),
                                    new MultiTextGuide.TextBite("Tip: Use the colored buttons to change faction", true),
                                    new MultiTextGuide.TextBite("When you have assumed the identity of a faction that faction will not attack or harm you", true),
                                    new MultiTextGuide.TextBite("", true),
                                    new MultiTextGuide.TextBite("Hold right shoulder button to check your controls", true)));
                                break;
                            case 2:
                                GuideSystem.ShowPriority(new MultiTextGuide(
                                    SpriteFont,
                                    1f,
                                    new MultiTextGuide.TextBite("An associate has come under a massive DoS attack", true),
                                    new MultiTextGuide.TextBite("", true),
                                    new MultiTextGuide.TextBite("Your mission is to help defend the outpost until reinforcements arrive", true),
                                    new MultiTextGuide.TextBite("", true),
                                    new MultiTextGuide.TextBite("Tip: You now have the ability to attract nearby mines", true),
                                    new MultiTextGuide.TextBite("Be assured, you will need this ability!", true),
                                    new MultiTextGuide.TextBite("", true),
                                    new MultiTextGuide.TextBite("UPDATED CONTROLS: Hold right shoulder button to check your controls", true)
                                    ));
                                break;
                            case 3:
                                // The mission text is built at press time from
                                // LevelSystem.Level3_faction1 and Level3_faction3, so both must be
                                // set when level 3 loads. Each faction's name is drawn in that
                                // faction's colour, and + "" turns the FactionColor value into a
                                // string.
                                GuideSystem.ShowPriority(new MultiTextGuide(
                                    SpriteFont,
                                    1f,
                                    new MultiTextGuide.TextBite("We need you to eliminate an especially problematic faction for us", true),
                                    new MultiTextGuide.TextBite("", true),
                                    new MultiTextGuide.TextBite("The factions have Alpha- and Beta-links connecting them", true),
                                    new MultiTextGuide.TextBite("You find this information by going to the data entities located at each faction", true),
                                    new MultiTextGuide.TextBite("", true),
                                    new MultiTextGuide.TextBite("Eliminate the faction that has an Alpha-link to "),
                                    new MultiTextGuide.TextBite(LevelSystem.Level3_faction1.FactionColor + "", LevelSystem.Level3_faction1.Color, true),
                                    new MultiTextGuide.TextBite("Assume the identity of the network with a Beta-link to "),
                                    new MultiTextGuide.TextBite(LevelSystem.Level3_faction3.FactionColor + "", LevelSystem.Level3_faction3.Color, true),
                                    new MultiTextGuide.TextBite("", true),
                                    new MultiTextGuide.TextBite("Then use the giant master controller in the center to eliminate the target", true),
                                    new MultiTextGuide.TextBite("", true),
                                    new MultiTextGuide.TextBite("UPDATED CONTROLS: Hold right shoulder button to check your controls", true)
                                    ));
                                break;
                        }
                    }
                    else if (action == Action.Up)
                    {
                        GuideSystem.ClosePriority();
                        TopMenu.Paused = false;
                    }
                    break;

                // Shows the controller layout image for the level. ContentManager caches assets by
                // name, so repeated presses reuse the texture already loaded.
                case Buttons.RightShoulder: 
                    if (action == Action.Down)
                    {
                        TopMenu.Paused = true;
                        switch (Level)
                        {
                            case 1:
                                GuideSystem.ShowPriority(new GraphicGuide(Content.Load<Texture2D>("Menu/TutorialController"),0.6f,0));
                                break;
                            case 2:
                                GuideSystem.ShowPriority(new GraphicGuide(Content.Load<Texture2D>("Menu/Level2Controller"), 0.6f, 0));
                                break;
                            case 3:
                                GuideSystem.ShowPriority(new GraphicGuide(Content.Load<Texture2D>("Menu/Level3Controller"), 0.6f, 0));
                                break;
                        }
                    }
                    else if (action == Action.Up)
                    {
                        GuideSystem.ClosePriority();
                        TopMenu.Paused = false;
                    }
                    break;
            }


        }
        #endregion

        #region Commands
        //-------------------------------------------------------------
        //Process user commands
        //-------------------------------------------------------------
        private void commands(Buttons button, Action action, PlayerIndex index, RealGameTime gameTime)
        {
            // Only presses act. Each face button selects the faction that matches its colour on
            // the pad: Y yellow, X blue, B red and A green.
            if (action == Action.Down)
            {
                switch (button)
                {
                    case Buttons.Y:
                        Player.ChangeFaction(Faction.Yellow, gameTime);
                        break;
                    case Buttons.X:
                        Player.ChangeFaction(Faction.Blue, gameTime);
                        break;
                    case Buttons.B:
                        Player.ChangeFaction(Faction.Red, gameTime);
                        break;
                    case Buttons.A:
                        Player.ChangeFaction(Faction.Green, gameTime);
                        break;
                }
            }
        }
        #endregion

        #region Update & Draw
        //---------------------------------------------------------
        //Timer Part 1: Update Fps
        //---------------------------------------------------------
        internal override void Update(RealGameTime gameTime)
        {
            // While the game is ended, factions are cleared and Reset is retried. Nothing else
            // runs this frame.
            if (Ended)
            {
                Faction.Clear();
                Reset();
                return;
            }

            // After the player dies, Reset kills the remaining entities. Until a Reset succeeds,
            // entities and data trains still update, but input, physics and the camera are
            // skipped.
            if (Player.Dead)
            {
                if (!Reset())
                {
                    foreach (var fac in Faction.Factions)
                    {
                        foreach (FactionEntity ent in fac.FactionEntities)
                            ent.Update(gameTime);
                        foreach (DataTrain tra in fac.DataTrains)
                            tra.Update(gameTime);
                    }
                    return;
                }
            }

            foreach (var fac in Faction.Factions)
            {
                LinkedListNode<FactionEntity>
                    next,
                    ent = fac.FactionEntities.First;

                while (ent != null)
                {
                    // Next is read before Update, so the walk continues even if the update unlinks
                    // the current node.
                    next = ent.Next;
                    ent.Value.Update(gameTime);
                    // Life display data is refreshed after the entity's own update, so it reflects
                    // that frame's changes.
                    ent.Value.Entity.UpdateLifeDraw();
                    ent = next;
                }

                foreach (DataTrain tra in fac.DataTrains)
                    tra.Update(gameTime);
            }

            // The pad state is read once per update and shared by movement, firing, mine control
            // and the camera.
            GamePadState pad0 = GamePad.GetState(PlayerIndex.One);

            RealInput.Update(gameTime);

            // Move World
            Vector2 stick = 80f * pad0.ThumbSticks.Left;
            // The left stick is scaled to a force of up to 80 per axis, and X is mirrored before
            // the force is applied. Firing below mirrors X the same way, so both sticks map onto
            // the world alike.
            stick.X = -(stick.X);

            if (!Player.Died)
                Player.ApplyForce(stick, true);

            // Shoot platform
            if ((pad0.ThumbSticks.Right.X != 0 || pad0.ThumbSticks.Right.Y != 0)
                && Player.CanShoot && !Player.Died)
            {
                // The shot direction lies in the XZ plane, taken from the right stick with X
                // negated.
                Bullets.Fire(
                Color.White,
                Player,
                new Vector3(-pad0.ThumbSticks.Right.X, 0, pad0.ThumbSticks.Right.Y), 0, gameTime);

                // Example: with four straight firing frames the counter goes 0, 1, 2, 3, 4 and
                // then wraps to 0, so the sound starts once for every five shots.
                if (shotCounter == 0)
                    SoundSystem.PlayCue(
                    "shot",
                    Listener,
                    Player.AudioEmitter
                    );

                shotCounter++;
                if (shotCounter > 4)
                    shotCounter = 0;
            }

            // Mine controls
            Player.ControlMines(pad0.Triggers.Left);
            // The left trigger controls mines as a group, and the right trigger controls a single
            // mine.
            Player.ControlOneMine(pad0.Triggers.Right);

            // Update Listener and sound effects
            Listener.Position = Player.Position;
            // The listener takes the velocity of the player's physics body, so Doppler is computed
            // from actual movement.
            Listener.Velocity = Player.Entity.ColObject.LinearVelocity;

            GuideSystem.Update(gameTime);
            // Milliseconds is the whole-millisecond part of the frame time, so a 16.7 ms frame
            // steps physics by 0.016 seconds.
            Simulator.Update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);

            PathMover.Update(gameTime);
            // guaranteed to be called after pathmover
            LevelSystem.UpdateLevel(gameTime);

            #region Global controls (not relative to player faction)
            float camleft = 0;
            // With no second pad, the camera follows the shooting direction. With a second pad,
            // that pad flies the camera freely, and the follow offsets below stay at zero.
            GamePadState gp2 = GamePad.GetState(PlayerIndex.Two);
            if (!gp2.IsConnected)
            {
                float yaw = 0;
                if (camRotateWithBullets)
                    if (pad0.ThumbSticks.Right.X != 0 || pad0.ThumbSticks.Right.Y != 0)
                    {
                        // Both branches map the aim onto [-π/2, π/2]. For example, aiming up (0,
                        // 1) gives atan2 = π/2 and a yaw of 0, aiming down (0, -1) also gives 0,
                        // and aiming right gives -π/2 from either side. Aiming downward is
                        // therefore mirrored rather than turning the camera around.
                        if (pad0.ThumbSticks.Right.Y >= 0)
                            yaw =
                                (float)Math.Atan2(
                                pad0.ThumbSticks.Right.Y,
                                pad0.ThumbSticks.Right.X)
                                - MathHelper.PiOver2;
                        else
                            yaw =
                                -(float)(MathHelper.PiOver2 +
                                Math.Atan2(
                                pad0.ThumbSticks.Right.Y,
                                pad0.ThumbSticks.Right.X));
                    }
                // The yaw first moves at most 0.01 radians from last update's yaw and is then held
                // within ±0.3. A jump to -π/2 takes 30 updates to reach the -0.3 limit.
                yaw = MathHelper.Clamp(yaw, lastCamRotate - 0.01f, lastCamRotate + 0.01f);
                yaw = MathHelper.Clamp(yaw, -0.3f, 0.3f);
                // Only the difference from the yaw already applied is rotated, because the camera
                // keeps its earlier rotations.
                camera.RotateSmooth(yaw - lastCamRotate, 0);

                lastCamRotate = yaw;

                if (camRotateWithBullets)
                {
                    bool tmptest = false;
                    if (pad0.ThumbSticks.Right.Y < 0
                        || tmptest)
                    {
                        // Aiming down slides the camera by -0.5 per update until totalCamMove
                        // reaches -30, which takes 60 updates from 0. Otherwise it slides back by
                        // +0.5 until it returns to 0.
                        if (totalCamMove > -30)
                        {
                            camleft = -0.5f;
                        }
                    }
                    else
                    {
                        if (totalCamMove < 0)
                            camleft = 0.5f;
                    }
                }

                totalCamMove += camleft;
            }

            if (gp2.IsConnected)
            {
                // Player 2 moves the camera around the map
                if (cameraVelocity < 0)
                {
                    // The decay runs before trigger input, and the ±1 limit is checked only here.
                    // With the right trigger held fully, the speed settles at 1 + 0.04 = 1.04.
                    cameraVelocity += .01f;
                    if (cameraVelocity > 0)
                        cameraVelocity = 0;
                    else if (cameraVelocity < -1)
                        cameraVelocity = -1;
                }

                if (cameraVelocity > 0)
                {
                    cameraVelocity -= .01f;
                    if (cameraVelocity < 0)
                        cameraVelocity = 0;
                    else if (cameraVelocity > 1)
                        cameraVelocity = 1;
                }

                // A fully pressed trigger adds or subtracts 1/25 = 0.04 per update. Holding the
                // right trigger from rest nets +0.03 per update after the decay.
                cameraVelocity -= gp2.Triggers.Left / 25;
                cameraVelocity += gp2.Triggers.Right / 25;

                // Moves along the camera's current yaw in the XZ plane, so forward always means
                // the direction the camera faces.
                camera.Move(new Vector3(
                    (float)Math.Sin(camera.Yaw) * cameraVelocity,
                    0,
                    (float)Math.Cos(camera.Yaw) * cameraVelocity));

                // The second pad's right stick turns the camera, scaled down by 80 to give slow
                // turns.
                camera.RotateSmooth(-gp2.ThumbSticks.Right.X / 80f, -gp2.ThumbSticks.Right.Y / 80f);
            }
            #endregion

            // Detect collisions
            List<LinkedList<FactionEntity>> allEnts = new List<LinkedList<FactionEntity>>();
            // Collects each faction's entity list so that one hit test covers all factions.
            foreach (var fac in Faction.Factions)
                allEnts.Add(fac.FactionEntities);

            // Hits are tested against this frame's positions before bullets advance.
            Bullets.HitTest(allEnts);

            // Bullet states update
            Bullets.Update(gameTime);

            // Let factions react to what's happening
            Faction.Update(gameTime);

            CurMap.Flow();

            // Camera movement
            if (!gp2.IsConnected)
            {
                // Shifts the camera by the player's movement since the last follow plus the aim
                // slide on Z, which keeps the offset set in Reset.
                camera.Move(Player.Position - lastPlayerPos + new Vector3(0, 0, camleft));
                lastPlayerPos = Player.Position;
            }

            // Each time more than a second has gathered, the Draw count becomes frameRate.
            // Subtracting one second keeps the remainder, so 1.02 s leaves 0.02 s toward the next
            // count.
            elapsedTime += gameTime.ElapsedGameTime;
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }


        //-------------------------------------------------------------
        //Timer Part 2: Draw FPS
        //-------------------------------------------------------------
        internal override void Draw(RealGameTime gameTime)
        {
            // Nothing is drawn while a reset or unload is running.
            if (Ended)
                return;

            // Counts drawn frames. Update turns this count into frameRate.
            frameCounter++;

            // Drop bombs and move visual effects
            // Bombing must run Start, Process and End in this order every drawn frame.
            CurMap.StartBombing();
            CurMap.BombProcess();
            CurMap.EndBombing();

            ShaderSystem.AnimateTexture();
			
            graphics.GraphicsDevice.Clear(Color.Black);

            // The sub-surface and the level are drawn before the shader parameters are set for the
            // models below.
            CurSubSurface.Draw(gameTime, camera);

            // Draw stuff
            LevelSystem.DrawLevel(camera);

            // Re-assign all parameters to our flow rendering shader (base shader)

            ShaderSystem.ViewParameter.SetValue(camera.View);
            ShaderSystem.ProjectionParameter.SetValue(camera.Projection);
            ShaderSystem.CameraPositionParameter.SetValue(camera.Position);

            // The Game preset is applied after the view, projection and camera position are set,
            // and before any mesh is drawn.
            ShaderSystem.SetParametersFor(ShaderSystem.ParametersPresets.Game);

            

            // Draw data trains
            foreach (var fac in Faction.Factions)
                foreach (FactionEntity tra in fac.DataTrains)
                {
                    // Each mesh's world matrix is built as bone transform, then scale, then
                    // rotation, then position. With XNA's row vectors this scales and turns the
                    // model before it is placed in the world.
                    foreach (ModelMesh mesh in tra.Entity.Model.Meshes)
                    {
                        // Entities with no faction get a zero colour. All others are tinted with
                        // their faction's colour.
                        if (tra.Faction != Faction.None)
                            ShaderSystem.ColorParameter.SetValue(tra.Faction.Color.ToVector4());
                        else
                            ShaderSystem.ColorParameter.SetValue(Vector4.Zero);
                        ShaderSystem.WorldParameter.SetValue(tra.Entity.Transforms[mesh.ParentBone.Index] * tra.Entity.Scale * tra.Entity.RotationMatrix * tra.Entity.PositionMatrix);
                        ShaderSystem.Draw(mesh);
                    }

                    if (ShowCollisionObjects)
                        tra.Entity.DrawColObject(camera);
                }

            CurMap.Draw(camera);

            // Mines stay hidden unless they are triggered or share the player's faction.
            foreach (var fac in Faction.Factions)
                foreach (FactionEntity ent in fac.FactionEntities)
                    if (!(ent is Mine) ||
                        (ent as Mine).Triggered ||
                        ent.Faction == Player.Faction
                        )
                    {
                        foreach (ModelMesh mesh in ent.Entity.Model.Meshes)
                        {
                            if (ent.Faction != Faction.None)
                                ShaderSystem.ColorParameter.SetValue(ent.Faction.Color.ToVector4());
                            else
                                ShaderSystem.ColorParameter.SetValue(Vector4.Zero);
                            ShaderSystem.WorldParameter.SetValue(ent.Entity.Transforms[mesh.ParentBone.Index] * ent.Entity.Scale * ent.Entity.RotationMatrix * ent.Entity.PositionMatrix);
                            ShaderSystem.Draw(mesh);
                        }

                        if (ShowCollisionObjects)
                            ent.Entity.DrawColObject(camera);
                    }


            
            // Draw bullets
            Bullets.Draw(camera);

            // Draw faction entity life quads
            foreach (var fac in Faction.Factions)
            {
                // Life quads are drawn after all models and bullets, so they stay on top of them.
                LinkedListNode<FactionEntity> ent = fac.FactionEntities.First;

                while (ent != null)
                {
                    ent.Value.Entity.DrawLifeQuad(camera);
                    ent = ent.Next;
                }
            }

            // Guides are drawn last, over the whole scene.
            GuideSystem.Draw(gameTime);
        }
        #endregion
    }
}
