/*
 * This game class shows a 3D menu and hosts at most one sub-game at a time. Initialize sets up
 * shared subsystems and registers button handlers, and LoadContent builds the menu models. Each
 * frame, Update and Draw either forward to the active sub-game while runGame is set, or animate
 * the menu with falling mines, a rotating box and focus scaling. Static fields such as Paused,
 * Vibration, GameRunning, Rand and Menu are shared with other code. StopGame returns everything to
 * the menu state.
 */
#region Using declerations
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System.Collections.Generic;

using RacerGame;
#endregion

namespace StupidSpaceThing.MenuSystem
{
    class TopMenu : Game
    {
        #region Fields
        /// <summary>
        /// The active sub-game; it is non-null only while runGame is true.
        /// </summary>
        BaseGame game;
        GraphicsDeviceManager graphics;
        GraphicsDevice device;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        Camera camera;
        /// <summary>
        /// Switches Update and Draw between forwarding to the sub-game and animating the menu.
        /// </summary>
        bool runGame = false;
        /// <summary>
        /// Start toggles this only while a sub-game runs. While it is set, the sub-game's Update
        /// and the real-time clock are frozen, but Draw still runs.
        /// </summary>
        public static bool Paused = false;
        /// <summary>
        /// Motor strength for each of four players. Update clamps each value to 1 and then lowers
        /// it by 0.01 per frame, so a value of 0.5 fades out over about 50 frames.
        /// </summary>
        public static float[] Vibration = new float[4];
        public static double TotalRealGameTimeMilliseconds = 0.0f;
        public static bool GameRunning = false;
        bool controllerConnected;
        TextGuide noController;
        TextGuide credits;
        Text logo;
        Text singleplayer;
        Text multiplayer;
        public static TopMenu Menu;

        /// <summary>
        /// The selectable items, ordered top to bottom. Exactly one of them should have Focus;
        /// LoadContent gives it to singleplayer, and moveUp and moveDown pass it along.
        /// </summary>
        List<Text> curText = new List<Text>();
        /// <summary>
        /// Holds the selectable items plus the logo. The logo is never focused, so it is always
        /// drawn gray at its base scale.
        /// </summary>
        List<Text> drawText = new List<Text>();
        List<Mine> mines = new List<Mine>();

        BackgroundObject box;

        /// <summary>
        /// Edge detection for the thumbstick: a move happens only when this is true, and the move
        /// clears it.
        /// </summary>
        bool leftThumbNeutral = true;
        public static System.Random Rand = new System.Random();
        RealGameTime realGameTime = new RealGameTime();
        /// <summary>
        /// Frames counted since the last mine spawn. The next mine spawns when this wraps back to 0
        /// after passing mineAddInterval.
        /// </summary>
        int mineCount = 0;
        int mineAddInterval = 50;
        #endregion

        #region Initialization

        /// <summary>
        /// The main entry point for the Game
        /// </summary>
        public TopMenu()
        {
            graphics = new GraphicsDeviceManager(this);

            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            // The last constructed instance becomes the globally reachable menu.
            Menu = this;
        }

        /// <summary>
        /// Does nothing unless a sub-game runs. Otherwise it unloads the sub-game, clears the menu
        /// mines and reinitializes Bullets, so the menu resumes from a fresh state.
        /// </summary>
        public void StopGame()
        {
            if (runGame)
            {
                TotalRealGameTimeMilliseconds = 0;
                game.UnloadContent();
                game = null;
                runGame = false;
                GameRunning = false;
                mines = new List<Mine>();
                Bullets.Init(device);
            }
        }

        /// <summary>
        /// Overridden from the base Game.Initialize.
        /// </summary>
        protected override void Initialize()
        {
            // The graphics device first exists here, not in the constructor, so everything that
            // needs it is created here.
            device = graphics.GraphicsDevice;
            
            spriteBatch = new SpriteBatch(device);

            TextureTools.Init(device);
            Entity.Init(device);
            camera = new Camera(device, new Vector3(0, 0, 130), 0, 0);
            camera.Rotate((float)System.Math.PI, 0);
            Bullets.Init(device);

            // Navigation buttons go to menuHandler, which ignores them while a sub-game runs.
            // Start and Back go to globalHandler, which acts in both states.
            RealInput.Listen(Buttons.DPadUp, new ButtonHandler(menuHandler));
            RealInput.Listen(Buttons.DPadDown, new ButtonHandler(menuHandler));
            RealInput.Listen(Buttons.A, new ButtonHandler(menuHandler));
            RealInput.Listen(Buttons.LeftShoulder, new ButtonHandler(menuHandler));
            RealInput.Listen(Buttons.RightShoulder, new ButtonHandler(menuHandler));
            RealInput.Listen(Buttons.Start, new ButtonHandler(globalHandler));
            RealInput.Listen(Buttons.Back, new ButtonHandler(globalHandler));
            // base.Initialize triggers LoadContent, so LoadContent can rely on the device,
            // TextureTools and Bullets set up above.
            base.Initialize();
        }
        protected override void UnloadContent()
        {
            // Any running sub-game is unloaded first, before the shared Bullets and sound systems
            // shut down.
            StopGame();
            Bullets.Stop();
            SoundSystem.UnloadContent();
            base.UnloadContent();
        }

        /// <summary>
        /// Reacts only to clicks. Back stops a running sub-game, or exits the application when the
        /// menu is showing.
        /// </summary>
        void globalHandler(Buttons button, Action action, PlayerIndex index, RealGameTime gameTime)
        {
            if (action == Action.Click)
            {
                switch (button)
                {
                    case Buttons.Start:
                        if (runGame)
                        {
                            Paused = !Paused;
                        }
                        break;
                    case Buttons.Back:
                        if (runGame)
                        {
                            StopGame();
                        }
                        else
                        {
                            Exit();
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// The shoulder buttons step Game1.Level and clamp it to the range 1..3. For example,
        /// RightShoulder at Level 3 gives 4, which is clamped back to 3.
        /// </summary>
        void menuHandler(Buttons button, Action action, PlayerIndex index, RealGameTime gameTime)
        {
            if (!runGame)
            {
                if (action == Action.Click)
                {
                    switch (button)
                    {
                        case Buttons.DPadUp:
                            moveUp();
                            break;
                        case Buttons.DPadDown:
                            moveDown();
                            break;
                        case Buttons.A:
                            selectMenu();
                            break;
                        case Buttons.LeftShoulder:
                            Game1.Level--;
                            if (Game1.Level < 1)
                            {
                                Game1.Level = 1;
                            }
                            break;
                        case Buttons.RightShoulder:
                            Game1.Level++;
                            if (Game1.Level > 3)
                            {
                                Game1.Level = 3;
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Acts on the first focused item only, because of the break after the switch. Each
        /// sub-game is built on the shared Content and graphics and initialized before runGame is
        /// set, so the next Update already forwards to it.
        /// </summary>
        void selectMenu()
        {
            foreach (Text text in curText)
            {
                if (text.Focus)
                {
                    switch (text.Value)
                    {
                        case "singleplayer":
                            GameRunning = true;
                            game = new StupidSpaceThing.Game1(Content, graphics);
                            game.Initialize();
                            runGame = true;
                            Paused = false;
                            break;
                        case "multiplayer":
                            GameRunning = true;
                            game = new RacerGame.RacerGame(Content, graphics);
                            // The NotSat shader preset is applied before Initialize, so the
                            // multiplayer game starts from those shader parameters.
                            ShaderSystem.SetParametersFor(ShaderSystem.ParametersPresets.NotSat);
                            game.Initialize();
                            runGame = true;
                            Paused = false;
                            break;
                        case "exit":
                            Exit();
                            break;
                    }
                    break;
                }
            }
        }
        void moveUp()
        {
            // The loop starts at 1, so focus on the top item stays put. The break stops focus from
            // cascading upward in a single call.
            for (int i = 1; i < curText.Count; i++)
            {
                if (curText[i].Focus)
                {
                    curText[i].Focus = false;
                    curText[i - 1].Focus = true;
                    break;
                }
            }
        }
        void moveDown()
        {
            // The loop stops before the last index, so focus on the bottom item stays put.
            for (int i = 0; i < curText.Count - 1; i++)
            {
                if (curText[i].Focus)
                {
                    curText[i].Focus = false;
                    curText[i + 1].Focus = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            ContentManager content = Content;
            // The root directory must be set before any Load call below.
            content.RootDirectory = "Content";
            spriteFont = content.Load<SpriteFont>("Fonts\\FpsFont");
            noController = new TextGuide("Please connect an official Xbox 360 controller", spriteFont, TextAlign.Both, 1.3f, Color.Red, 0, null);
            noController.Alpha = 255;
            credits = new TextGuide("Made by Alex Fenwick, Sam Oakley, Robin Hale, Jamie Marsh & Casey Lund, 2008", spriteFont, TextAlign.Horizontal | TextAlign.Bottom, 1.0f, new Color(162, 116, 60), 0, null);
            credits.Alpha = 255;

            ShaderSystem.Init(device, content.Load<Effect>("Effects\\NeonShader"));

            // TextureTools.Gauss already exists here because TextureTools.Init ran in Initialize.
            Bullets.Init(content.Load<Effect>("Effects\\PointSprite"), TextureTools.Gauss);
            

            logo = new Text("logo", content.Load<Model>("Menu\\ManInTheMiddle"), new Vector3(0, 30, 0), 0.0016f);
            singleplayer = new Text("singleplayer", content.Load<Model>("Menu\\Singleplayer"), new Vector3(0, 10, 0), 0.001f);
            MineEntity.InitModel(content.Load<Model>("Models\\Mine"));
            // Gives the menu its single initial focus, which selectMenu and the move methods need.
            singleplayer.Focus = true;
            multiplayer = new Text("multiplayer", content.Load<Model>("Menu\\Multiplayer"), new Vector3(0, -10, 0), 0.001f);
            curText.Add(singleplayer);
            curText.Add(multiplayer);
            curText.Add(new Text("exit", content.Load<Model>("Menu\\Exit"), new Vector3(0, -30, 0), 0.001f));
            foreach (var text in curText)
            {
                drawText.Add(text);
            }
            drawText.Add(logo);
            box = new BackgroundObject(content.Load<Model>("Menu\\Box"), new Vector3(0, 0, -120), 0.02f);
            
            SoundSystem.Init();
        }

        #endregion

        /// <summary>
        /// TotalRealGameTime grows only when this is called. The in-game branch skips it while
        /// paused or with no controller, so that time is left out of the total.
        /// </summary>
        void updateRealGameTime(GameTime gameTime)
        {
            realGameTime.ElapsedRealTime = gameTime.ElapsedRealTime;
            realGameTime.ElapsedGameTime = gameTime.ElapsedGameTime;
            realGameTime.TotalRealGameTime += gameTime.ElapsedGameTime;
        }

        #region Update and Draw

        /// <summary>
        /// Overridden from the base Game.Update, which is called once at the
        /// beginning of each frame. This is the heart of the Game loop, in which
        /// most of the gameplay logic takes place.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // Each value is sent to the pad before it decays, so a value just set to 1 plays at
            // full strength for this frame.
            for (int i = 0; i < 4; i++)
            {
                if (Vibration[i] > 1.0f)
                {
                    Vibration[i] = 1.0f;
                }
                GamePad.SetVibration((PlayerIndex)i, Vibration[i], Vibration[i]);
                if (Vibration[i] > 0)
                {
                    Vibration[i] -= 0.01f;
                }
                if (Vibration[i] < 0)
                {
                    Vibration[i] = 0;
                }
            }
            // True if any pad in RealInput.GamePadIndices reports it is connected.
            controllerConnected = false;
            foreach (PlayerIndex i in RealInput.GamePadIndices)
            {
                GamePadState state = GamePad.GetState(i);
                if (state.IsConnected)
                {
                    controllerConnected = true;
                }
            }
            // Escape unloads any sub-game directly, bypassing StopGame, and then exits.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                if (runGame)
                {
                    game.UnloadContent();
                    game = null;
                    runGame = false;
                }
                Exit();
            }
            if (runGame)
            {
                if (!Paused && controllerConnected)
                {
                    updateRealGameTime(gameTime);
                    // Update and Draw both hold the Bullets.World lock around the sub-game, so
                    // other code that locks the same object cannot interleave with them.
                    lock (Bullets.World)
                        game.Update(realGameTime);
                }
            }
            else
            {
                updateRealGameTime(gameTime);
                // The break at the end of the loop body means only the first entry in
                // GamePadIndices is read for stick navigation.
                foreach (PlayerIndex i in RealInput.GamePadIndices)
                {
                    GamePadState state = GamePad.GetState(i);
                    if (state.IsConnected)
                    {
                        if (leftThumbNeutral)
                        {
                            // A push past 0.4 moves focus once. The stick re-arms when |Y| drops
                            // below 0.4 or rises above 0.95, so holding it fully down moves focus
                            // on every other frame: move, re-arm, move.
                            if (state.ThumbSticks.Left.Y < -0.4f)
                            {
                                moveDown();
                                leftThumbNeutral = false;
                            }
                            else if (state.ThumbSticks.Left.Y > 0.4f)
                            {
                                moveUp();
                                leftThumbNeutral = false;
                            }
                        }
                        else
                        {
                            if (System.Math.Abs(state.ThumbSticks.Left.Y) < 0.4f || System.Math.Abs(state.ThumbSticks.Left.Y) > 0.95f)
                            {
                                leftThumbNeutral = true;
                            }
                        }
                    }
                    break;
                }
                // A mine spawns at a random x in [-80,80) and z in [-30,-10), at height 50, and
                // the next interval is drawn from 10..49. With an interval of 10, the counter runs
                // 1..11, resets on 11, and spawns again on the next frame, so spawns come every 11
                // frames.
                if (mineCount == 0)
                {
                    Mine mine = new Mine(new Vector3(Rand.Next(-80, 80), 50, Rand.Next(-30, -10)));
                    mine.Triggered = true;
                    mines.Add(mine);

                    mineAddInterval = Rand.Next(10, 50);
                }
                mineCount++;
                if (mineCount > mineAddInterval)
                {
                    mineCount = 0;
                }
                // Bullets advances here only in the menu branch.
                Bullets.Update(realGameTime);
            }
            // Runs in both states, so the registered button handlers keep firing during a sub-game
            // as well.
            RealInput.Update(realGameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// Overridden from the base Game.Draw. Generally, you won't override this
        /// method. Instead, let the base Game class deal with calling Update and Draw
        /// on all the components.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // With a sub-game running but no controller, control falls through to the menu scene,
            // which then shows the no-controller message.
            if (runGame && controllerConnected)
            {
                lock (Bullets.World)
                    game.Draw(realGameTime);
            }
            else
            {
                ShaderSystem.AnimateTexture();

                ShaderSystem.SetParametersFor(ShaderSystem.ParametersPresets.Menu);
                graphics.GraphicsDevice.Clear(Color.Black);

                ShaderSystem.CameraPositionParameter.SetValue(camera.Position);
                ShaderSystem.ViewParameter.SetValue(camera.View);
                ShaderSystem.ProjectionParameter.SetValue(camera.Projection);

                // The box rotates from Draw, so its rotation speed follows the drawn frame rate.
                box.Update();
                {
                    foreach (var mesh in box.Model.Meshes)
                    {
                        ShaderSystem.ColorParameter.SetValue(Color.Black.ToVector4());
                        // The world matrix is the mesh bone transform, then scale, then rotation,
                        // then position; the same order is used for the mines and the texts.
                        ShaderSystem.WorldParameter.SetValue(box.Transforms[mesh.ParentBone.Index] * box.Scale * box.RotationMatrix * box.PositionMatrix);
                        ShaderSystem.Draw(mesh);
                    }
                }
                {
                    // Mines are updated, moved and pruned during Draw. A mine whose
                    // RemoveFromTopMenu has reached 20 is still drawn on this last frame but is
                    // not carried into the next list.
                    List<Mine> keptMines = new List<Mine>();
                    foreach (Mine mine in mines)
                    {
                        mine.Update(realGameTime);
                        if (mine.RemoveFromTopMenu < 20)
                        {
                            keptMines.Add(mine);
                        }
                        // Each mine falls 0.6 units per drawn frame.
                        mine.Position += new Vector3(0, -0.6f, 0);
                        foreach (var mesh in mine.Entity.Model.Meshes)
                        {
                            ShaderSystem.ColorParameter.SetValue(Color.Gold.ToVector4());
                            ShaderSystem.WorldParameter.SetValue(mine.Entity.Transforms[mesh.ParentBone.Index] * mine.Entity.Scale * mine.Entity.RotationMatrix * mine.Entity.PositionMatrix);
                            ShaderSystem.Draw(mesh);
                        }
                    }
                    mines = keptMines;
                }
                Bullets.Draw(camera);
                if (!controllerConnected)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                    noController.Draw(spriteBatch);
                    spriteBatch.End();
                }
                else
                {
                    foreach (var text in drawText)
                    {
                        foreach (var mesh in text.Model.Meshes)
                        {
                            // The scale step runs once per mesh, not once per item. A focused
                            // one-mesh item grows from 1.0 to at least 1.3 in 15 frames, and an
                            // item with more meshes grows faster.
                            if (text.Focus)
                            {
                                if (text.ScaleFactor < 1.3f)
                                {
                                    text.ScaleFactor += 0.02f;
                                }
                                ShaderSystem.ColorParameter.SetValue(Color.Gold.ToVector4());
                            }
                            else
                            {
                                if (text.ScaleFactor > 1.0f)
                                {
                                    text.ScaleFactor -= 0.02f;
                                }
                                ShaderSystem.ColorParameter.SetValue(Color.Gray.ToVector4());
                            }
                            ShaderSystem.WorldParameter.SetValue(text.Transforms[mesh.ParentBone.Index] * text.Scale * text.RotationMatrix * text.PositionMatrix);
                            ShaderSystem.Draw(mesh);
                        }
                    }

                    // The credits are drawn only when a controller is connected; otherwise the
                    // no-controller message is shown in their place.
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                    credits.Draw(spriteBatch);
                    spriteBatch.End();
                }
            }
            base.Draw(gameTime);
        }

        #endregion

        /// <summary>
        /// A model that spins 0.01 per call on each axis. On about 1% of calls it re-picks each
        /// axis direction at random. The flags start false, so every axis first turns in the
        /// negative direction.
        /// </summary>
        class BackgroundObject : Entity
        {
            public BackgroundObject(Model model, Vector3 position, float scale)
                : base(model, position, Quaternion.Identity, scale)
            {
                random = new System.Random();
            }
            System.Random random;
            bool pitchControl;
            bool rollControl;
            bool yawControl;
            public void Update()
            {
                Rotate((pitchControl ? 1 : -1) * 0.01f, (yawControl ? 1 : -1) * 0.01f, (rollControl ? 1 : -1) * 0.01f);
                if (random.NextDouble() < 0.01f)
                {
                    pitchControl = (random.Next(2) == 1);
                    rollControl = (random.Next(2) == 1);
                    yawControl = (random.Next(2) == 1);
                }
            }
        }
    }
}
