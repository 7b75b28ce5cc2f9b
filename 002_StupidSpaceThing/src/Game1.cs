/*
 * Runs a top-down arena game on XNA with Farseer physics, with static fields (CurMap, Simulator,
 * SoundBank, Random, Ended, the textures and debug flags) shared with other classes. Initialize
 * calls base.Initialize first, which in XNA runs LoadContent, so models, effects and sounds load
 * before the simulator, map, bullets and sub-surface are built and reset populates factions,
 * mines, player and camera. Each Update turns gamepad and keyboard input into forces and shots,
 * steps physics, eases the camera, updates every faction entity, hit-tests bullets and counts
 * frames. While the player is dead, Update keeps calling reset, which returns false until every
 * entity has died, and only then rebuilds the world. Draw renders the sub-surface, data trains,
 * the wireframe map under a lock on its vertex array, the entities, the bullets and a text
 * overlay.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Mathematics;

namespace StupidSpaceThing
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Kept so Initialize can read the created GraphicsDevice and Draw can clear it each frame.
        /// </summary>
        GraphicsDeviceManager graphics;
        GraphicsDevice device;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;

        /// <summary>
        /// Replaced by reset on each new round, placed at the default offset from the new player.
        /// </summary>
        Camera camera;
        
        /// <summary>
        /// Static so other classes can use the current map; Initialize creates it once and reset
        /// clears and repopulates it.
        /// </summary>
        internal static Map CurMap;
        Texture2D heightMap;

        
        Player player;
        /// <summary>
        /// Player position at the end of the previous Update; the difference from it is how far the
        /// camera moves, so the camera follows the player without being rebuilt.
        /// </summary>
        private Vector3 lastPlayerPos;

        //Animation/rendering
        public static Texture2D SelectionTexture;
        /// <summary>
        /// Loaded in LoadContent and static so other types can draw with these shared textures.
        /// </summary>
        public static Texture2D RectangleTexture;

        //Yep, its a wire frame world!
        private BasicEffect basic;
        /// <summary>
        /// Cached handles into the wireframe effect so Draw can set the matrices without a name
        /// lookup each frame.
        /// </summary>
        EffectParameter worldParameter;
        EffectParameter viewParameter;
        EffectParameter projectionParameter;

        /// <summary>
        /// Effect used to draw the terrain mesh in Draw.
        /// </summary>
        Effect quadWireframe;

        /// <summary>
        /// When true, Draw also draws each data train's and each drawn entity's collision object
        /// after its model.
        /// </summary>
        public static bool ShowCollisionObjects = false;
        public static bool GenCollisionObjects = true;

        //Physics
        public static PhysicsSimulator Simulator;

        //Sounds
        AudioEngine audioEngine;
        /// <summary>
        /// Static so other code can play cues by name; Update plays the "shot" cue through it.
        /// </summary>
        public static SoundBank SoundBank;
        WaveBank waveBank;
        /// <summary>
        /// Started once in LoadContent; Update sets its pitch from the player's speed each frame.
        /// </summary>
        Cue motor;
        Cue shot;
        Cue explode;
        
        /// <summary>
        /// One shared generator for the whole program.
        /// </summary>
        public static Random Random = new Random();

        /// <summary>
        /// frameCounter counts Draw calls; once a second Update copies it into frameRate for the
        /// overlay and resets it.
        /// </summary>
        int frameRate = 0;
        int frameCounter = 0;
        TimeSpan elapsedTime = TimeSpan.Zero;

        //Camera config
        float cameraZoom = 1f;
        /// <summary>
        /// Camera offset from the player, scaled by cameraZoom in reset: with zoom 1 and the player
        /// at (90, 5.8, 2) the camera starts at (90, 40.8, -33).
        /// </summary>
        Vector3 defaultCamPos = new Vector3(0,35,-35);
        /// <summary>
        /// When true, right-stick aiming turns and pulls back the camera in Update.
        /// </summary>
        bool camRotateWithBullets = true;
        /// <summary>
        /// Camera yaw applied so far, kept in [-0.3, 0.3] and changed by at most 0.01 per frame.
        /// </summary>
        float lastCamRotate = 0;
        /// <summary>
        /// Extra camera pull-back along Z, kept between -30 and 0 in steps of 0.5.
        /// </summary>
        float totalCamMove = 0;

        /// <summary>
        /// Set to true at the start of reset and back to false only when the rebuild completes, so
        /// it stays true over the frames in which reset is still waiting for entities to die.
        /// </summary>
        public static bool Ended = false;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);

            // Requests a 1000 by 600 back buffer before the device is created.
            graphics.PreferredBackBufferWidth = 1000;
            graphics.PreferredBackBufferHeight = 600;
            
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // In XNA the base call runs LoadContent, so the content is loaded before any of the
            // objects below exist.
            base.Initialize();

            device = graphics.GraphicsDevice;

            // Standard alpha blending: the source is weighted by its alpha and the destination by
            // one minus that alpha.
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            device.RenderState.AlphaBlendEnable = true;
            
            Quad.InitGraphics(device);

            // A zero gravity vector, so bodies move only under applied forces and contacts.
            Simulator = new PhysicsSimulator(new Vector2());
            // Limits the contacts the simulator looks for per collision.
            Simulator.MaxContactsToDetect = 2;

            CurMap = new Map(device, 60, 60, 3f);
            Bullets.Init(device);
            SubSurface.Init(device, CurMap);

            initEffects();

            // Every button shares one handler, which switches on the button it receives.
            RealInput.Listen(Buttons.X,              new ButtonHandler(commands));
            RealInput.Listen(Buttons.B,              new ButtonHandler(commands));
            RealInput.Listen(Buttons.Y,              new ButtonHandler(commands));
            RealInput.Listen(Buttons.A,              new ButtonHandler(commands));
            RealInput.Listen(Buttons.LeftTrigger,    new ButtonHandler(commands));
            
            // Number keys 1 to 4 go to the keyboard handler, which mirrors the X/Y/A/B faction
            // switches.
            RealInput.Listen(Keys.D1,                new KeyHandler(keycommands));
            RealInput.Listen(Keys.D2,                new KeyHandler(keycommands));
            RealInput.Listen(Keys.D3,                new KeyHandler(keycommands));
            RealInput.Listen(Keys.D4,                new KeyHandler(keycommands));

            // Builds the first round; reset returns true here because no entities exist yet.
            reset();
        }

        /// <summary>
        /// Tears down and rebuilds the round in two phases. While any faction entity is still
        /// alive, it calls Die on each live one and returns false without clearing anything, so the
        /// caller must call it again on later frames. When a pass finds every entity dead, it
        /// clears simulator, factions and map, repopulates them and returns true.
        /// </summary>
        private bool reset()
        {
            //Remove all existing Entities
            Ended = true;

            // Stays true only if every entity already reports Dead on this pass.
            bool allDead = true;
            foreach (Faction fac in Faction.Factions)
            {
                foreach (FactionEntity ent in fac.FactionEntities)
                {
                    if (!ent.Dead)
                    {
                        allDead = false;
                        ent.Entity.Die();
                    }
                }
            }

            // Some entities were just told to die; leave the world intact so they can finish
            // before it is cleared.
            if (!allDead) return allDead;

            // Physics objects, factions and map are cleared before anything new is added, so
            // nothing from the last round remains.
            Simulator.Clear();
            Faction.Clear();
            CurMap.Clear();

            // The trade portal is placed at the map centre and belongs to no faction.
            Faction.None.Add(new TradePortal(CurMap.Center, MathHelper.PiOver2, 100, 1));

            //Add the bases
            new Blue(CurMap.TopLeft + new Vector3(-20,0,-20));
            // Each base sits outside its map corner, pushed 20 units further out on X and Z.
            new Red(CurMap.TopRight + new Vector3(20,0,-20));
            new Yellow(CurMap.BottomRight + new Vector3(20,0,20));
            new Green(CurMap.BottomLeft + new Vector3(-20,0,20));
            
            //Add some mines
            for(int i = 0; i < 30; i++)
            {
                // Each of the 30 mines goes to a randomly chosen faction and is placed from a free
                // cell sought from that faction's hive position with 20 passed in.
                Faction enemy = Faction.RandomFaction();
                Map.Cell cell = CurMap.GetFreeCell(enemy.Hive.Position, 20);

                // Cell indices become world coordinates by multiplying by the cell size: with a
                // cell size of 3, cell (4, 7) gives (12, 0, 21).
                enemy.Add(new Mine(new Vector3(cell.X * CurMap.CellSize, 0, cell.Z * CurMap.CellSize)));
            }

            //Add the player
            player = new Player(new Vector3(90,5.8f,2));
            // The player always starts each round on the green faction.
            Faction.Green.Add(player);

            // Reset together with the camera so the first follow step in Update does not jump by
            // the old player's offset.
            lastPlayerPos = player.Position;

            // A new camera, with yaw and pull-back counters zeroed to match.
            camera = new Camera(device, defaultCamPos * cameraZoom + player.Position, 0, 0);
            lastCamRotate = 0;
            totalCamMove = 0;
            // Tilts the new camera by 0.6 on its second rotation axis.
            camera.Rotate(0,0.6f);

            // Only reached once the world is fully rebuilt.
            Ended = false;

            return true;
        }

        /// <summary>
        /// The BasicEffect fogs from 10 to 90 units into black, with default lighting.
        /// </summary>
        void initEffects()
        {
            basic = new BasicEffect(device, null);
            basic.FogColor = Color.Black.ToVector3();
            basic.FogEnabled = true;
            basic.FogStart = 10;
            basic.FogEnd = 90;
            
            basic.EnableDefaultLighting();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Content paths are relative to the "Content" root set in the constructor.
            spriteFont = Content.Load<SpriteFont>(@"Fonts\FpsFont");

            SelectionTexture = Content.Load<Texture2D>(@"Textures\Selection");
            RectangleTexture = Content.Load<Texture2D>(@"Textures\Rectangle");

            //Load all of our models
            PlayerEntity.InitModel(Content.Load<Model>(@"Models\Player"));

            // Each entity type gets its model through a static InitModel, so all instances of a
            // type share one loaded model.
            Pylon.InitModel(Content.Load<Model>(@"Models\Pylon"));
            Pylon2.InitModel(Content.Load<Model>(@"Models\Pylon2"));
            
            SunstarEntity.InitModel(Content.Load<Model>(@"Models\Sunstar"));
            HiveEntity.InitModel(Content.Load<Model>(@"Models\Hive"));
            TurretEntity.InitModel(Content.Load<Model>(@"Models\Turret"));
            TradePortalEntity.InitModel(Content.Load<Model>(@"Models\TradePortal"));

            // Data trains take two models, loaded from files named Full and Empty.
            DataTrainEntity.InitModel(
                Content.Load<Model>(@"Models\DataTrain\Full"),
                Content.Load<Model>(@"Models\DataTrain\Empty"));      
      
            MineEntity.InitModel(Content.Load<Model>(@"Models\Mine"));
            ScorpionEntity.InitModel(Content.Load<Model>(@"Models\Scorpion"));
            JellyFishEntity.InitModel(Content.Load<Model>(@"Models\JellyFish"));

            //Load our heightmap
            heightMap = Content.Load<Texture2D>(@"Maps\Map");
            
            // This overload gets the point-sprite effect and texture; the device overload runs
            // later, in Initialize.
            Bullets.Init(Content.Load<Effect>(@"Effects\PointSprite"), Content.Load<Texture2D>(@"Textures\SpriteTest"));
            SubSurface.LoadTextures(
                Content.Load<Texture2D>(@"Textures\ss_background"),
                Content.Load<Texture2D>(@"Textures\ss_foreground"));
            SubSurface.LoadEffect(Content.Load<Effect>(@"Effects\SubSurface"));

            // The wireframe effect's World, View and Projection parameters are looked up once here
            // and set every frame in Draw.
            quadWireframe = Content.Load<Effect>(@"Effects\QuadWireframe");
            worldParameter = quadWireframe.Parameters["World"];
            viewParameter = quadWireframe.Parameters["View"];
            projectionParameter = quadWireframe.Parameters["Projection"];

            
            // The audio engine, sound bank and wave bank are loaded from files under Content\Sound
            // by path, not through the content manager.
            audioEngine = new AudioEngine(
                @"Content\Sound\Beta.xgs");
                
            SoundBank = new SoundBank(audioEngine,
                @"Content\Sound\Sound Bank.xsb");
                
            waveBank = new WaveBank(audioEngine,
                @"Content\Sound\Wave Bank.xwb");

            // The motor cue starts at once and keeps playing; Update changes its pitch variable.
            motor = SoundBank.GetCue("motor_1");
            motor.Play();
            shot = SoundBank.GetCue("shot");           
            explode = SoundBank.GetCue("explode");           
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Stops the map, then clears the simulator's physics objects.
            CurMap.Stop();
            Simulator.Clear();
        }

        /// <summary>
        /// Gamepad handler: face buttons move the player to a faction and the left trigger bombs
        /// the map at the player's 2D position.
        /// </summary>
        void commands(Buttons button, Action action, PlayerIndex index, GameTime gameTime)
        {
            // Only Click actions are handled; every other action is ignored.
            if (action == Action.Click)
            {
                switch(button)
                {
                    case Buttons.Y:
                        player.ChangeFaction(Faction.Yellow, gameTime);
                        break;
                    case Buttons.X:
                        player.ChangeFaction(Faction.Blue, gameTime);
                        break;

                    case Buttons.B:
                        player.ChangeFaction(Faction.Red, gameTime);
                        break;

                    case Buttons.A:
                        player.ChangeFaction(Faction.Green, gameTime);
                        break;              
                    // Passes the player's 2D position and 1 to the map's Bomb.
                    case Buttons.LeftTrigger:
                        CurMap.Bomb(player.Position2D, 1);
                        break;
                }
            }
        }

        /// <summary>
        /// Keyboard counterpart: 1 yellow, 2 blue, 3 red, 4 green, matching Y, X, B, A on the pad.
        /// </summary>
        void keycommands(Keys button, Action action, GameTime gameTime)
        {
            if (action == Action.Click)
            {
                switch (button)
                {
                    case Keys.D1:
                        player.ChangeFaction(Faction.Yellow, gameTime);
                        break;
                    case Keys.D2:
                        player.ChangeFaction(Faction.Blue, gameTime);
                        break;

                    case Keys.D3:
                        player.ChangeFaction(Faction.Red, gameTime);
                        break;

                    case Keys.D4:
                        player.ChangeFaction(Faction.Green, gameTime);
                        break;                  
                }
            }
        }
        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed ||
                Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                // Exit is requested, but the rest of this Update still runs.
                this.Exit();
            }

            // After the player dies, reset is retried every frame until it succeeds.
            if (player.Dead)
            {
                // While reset returns false, entities and data trains keep updating so the ones
                // told to die can finish, but input, physics, bullets and the camera are skipped.
                if (!reset())
                {
                    //Still updating, so update the entities but don't allow input
                    foreach (Faction faction in Faction.Factions)
                    {
                        foreach (FactionEntity entity in faction.FactionEntities)
                        {
                            entity.Update(gameTime);
                        }

                        foreach (DataTrain train in faction.DataTrains)
                        {
                            train.Update(gameTime);
                        }
                    }

                    // When reset succeeds, this frame goes on into normal play with the new
                    // player.
                    return;
                }
            }

            // Input is read once per frame, and RealInput.Update dispatches the registered
            // handlers before movement is applied.
            GamePadState curState = GamePad.GetState(PlayerIndex.One);
            KeyboardState keyState = Keyboard.GetState();
            RealInput.Update(gameTime);
            // Stick deflection is scaled by 80; a full push up gives a force of (0, 80).
            Vector2 force = 80 * curState.ThumbSticks.Left;
            // X is negated to match the world's axis direction, the same way the keyboard maps A
            // to +1 and D to -1.
            force.X = -force.X;
            player.ApplyForce(force, true);

            // Any right-stick deflection fires a white bullet along (-x, 0, y) and plays the shot
            // cue on every frame it is held.
            if(curState.ThumbSticks.Right.X != 0 || curState.ThumbSticks.Right.Y != 0)
    {
                Bullets.Fire(Color.White, player, new Vector3(-curState.ThumbSticks.Right.X, 0, curState.ThumbSticks.Right.Y), 0f, gameTime);
                SoundBank.PlayCue("shot");
            }

            // The keyboard force is added to the stick force by a second ApplyForce; A with W
            // gives (1, 1) * 80 = (80, 80).
            force = new Vector2(
                (keyState.IsKeyDown(Keys.A)?1:0) + (keyState.IsKeyDown(Keys.D)?-1:0),
                (keyState.IsKeyDown(Keys.W)?1:0) + (keyState.IsKeyDown(Keys.S)?-1:0));
            force *= 80;
            player.ApplyForce(force, true);

            // Arrow keys add unit vectors on the ground plane with the same mapping as the stick:
            // Right gives -X, Left +X, Up +Z, Down -Z.
            Vector3 fireDirection = Vector3.Zero;
            // Vector3.Right is (1,0,0), so subtracting it points the shot along -X.
            if(keyState.IsKeyDown(Keys.Right)) fireDirection -= Vector3.Right;
            if(keyState.IsKeyDown(Keys.Left)) fireDirection -= Vector3.Left;
            if(keyState.IsKeyDown(Keys.Up)) fireDirection += Vector3.Backward;
            if(keyState.IsKeyDown(Keys.Down)) fireDirection += Vector3.Forward;
            
            if(fireDirection != Vector3.Zero)
            {
                Bullets.Fire(Color.White, player, fireDirection, 0f, gameTime);
            }

            // Milliseconds times 0.001 gives the step in seconds: a 16 ms frame steps 0.016.
            Simulator.Update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);

            // Path movers update after the physics step.
            PathMover.Update(gameTime);
            
        // Target camera yaw for this frame; it falls back to 0 when the stick is centred, so the
        // camera eases back straight.
        float CamRotate = 0;

            // The yaw target is the stick angle measured from straight up, mirrored for downward
            // pushes so up and down both give 0.
            if (camRotateWithBullets && (curState.ThumbSticks.Right.X != 0 || curState.ThumbSticks.Right.Y != 0))
            {
                if(curState.ThumbSticks.Right.Y >= 0)
                {
                    // Stick right (1, 0): atan2 is 0, so the target is -π/2; stick up (0, 1) gives
                    // 0.
                    CamRotate = (float) (Math.Atan2(curState.ThumbSticks.Right.Y, curState.ThumbSticks.Right.X) - (Math.PI/2));
                }
                else
                {
                    // Stick down-right (0.7, -0.7): atan2 is -π/4, giving -π/4; straight down (0,
                    // -1) gives 0.
                    CamRotate = -(float) (Math.PI / 2 + Math.Atan2(curState.ThumbSticks.Right.Y, curState.ThumbSticks.Right.X));
                }
            }
            // Rate limit: the yaw moves at most 0.01 per frame from its last value, so going from
            // 0 to -0.3 takes 30 frames.
            CamRotate = MathHelper.Clamp(CamRotate, lastCamRotate - .01f, lastCamRotate + .01f);
            // The total yaw is then held within ±0.3 radians.
            CamRotate = MathHelper.Clamp(CamRotate, -.3f, .3f);

            // RotateSmooth is given only the change since last frame, because lastCamRotate holds
            // what has already been applied.
            camera.RotateSmooth(CamRotate - lastCamRotate, 0);
            lastCamRotate = CamRotate;

            // Pull-back for this frame; it is applied later together with the player-follow move.
            float moveDist = 0;
            if (camRotateWithBullets)
            {
                // Aiming down pulls the camera back by 0.5 per frame until it is 30 units back (60
                // frames); otherwise it returns by 0.5 per frame to 0.
                if (curState.ThumbSticks.Right.Y < 0)
                {
                    if (totalCamMove > -30)
                    {
                        moveDist = -.5f;
                    }
                }
                else
                {
                    if (totalCamMove < 0)
                    {
                        moveDist = .5f;
                    }
                }
            }
            totalCamMove += moveDist;

           
            // The audio engine is updated each frame, before the motor cue's variable is set.
            audioEngine.Update();

            // Pitch follows the player's speed to the power 0.3: speed 8 gives about 1.87, and
            // standing still gives 0.
            motor.SetVariable("DopplerPitchScalar", (float)Math.Pow( player.Entity.ColObject.LinearVelocity.Length(), .3));
            

            // Held shoulder buttons move the camera ±0.3 on its Z each frame, on top of the
            // automatic moves.
            if (curState.IsButtonDown(Buttons.LeftShoulder))
            {
                camera.Move(new Vector3(0, 0, .3f));
            }
            else if (curState.IsButtonDown(Buttons.RightShoulder))
            {
                camera.Move(new Vector3(0, 0, -.3f));
            }

            //Update every faction
            foreach (Faction faction in Faction.Factions)
            {
                // A manual walk that takes the next node before updating, so an entity can leave
                // the list during its own Update without breaking the loop.
                var enumer = faction.FactionEntities.First;

                while (enumer != null)
                {
                    // Taken before Update runs, because the current node may be removed from the
                    // list inside it.
                    var next = enumer.Next;
                    enumer.Value.Update(gameTime);
                    enumer = next;
                }

                foreach (DataTrain train in faction.DataTrains)
                {
                    train.Update(gameTime);
                }
            }
            
            // Bullets are hit-tested against every faction's entities after all of them have
            // moved, then bullets and factions update.
            foreach (Faction faction in Faction.Factions)
            {
                Bullets.HitTest(faction.FactionEntities);
            }

            Bullets.Update(gameTime);
            Faction.Update(gameTime);

            // Follows the player's movement since last frame and adds this frame's Z pull-back.
            camera.Move(player.Position - lastPlayerPos + new Vector3(0, 0, moveDist));
            lastPlayerPos = player.Position;

            
            // Subtracting one second instead of zeroing keeps the remainder, so the one-second
            // windows do not drift.
            elapsedTime += gameTime.ElapsedGameTime;
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
            
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Each Draw call counts as one frame for the once-a-second rate in Update.
            frameCounter++;
            graphics.GraphicsDevice.Clear(Color.Black);

            // The sub-surface is drawn first, right after the clear.
            SubSurface.Draw(gameTime, camera);



            // Data trains are drawn with the same effect settings as entities: faction colour as
            // diffuse and black fog from 80 to 120.
            foreach(Faction fac in Faction.Factions)
            {
                foreach(DataTrain train in fac.DataTrains)
                {
                    // Absolute bone transforms place each mesh relative to the model root before
                    // the train's own transform.
                    Matrix[] modelTransforms = new Matrix[train.Entity.Model.Bones.Count];
                    train.Entity.Model.CopyAbsoluteBoneTransformsTo(modelTransforms);
			
                    foreach (ModelMesh mesh in train.Entity.Model.Meshes)
                    {
                        foreach(BasicEffect effect in mesh.Effects)
                        {
                            effect.PreferPerPixelLighting = true;

                            effect.AmbientLightColor = new Vector3(.7f,.6f,.2f);

                            // Entities of Faction.None get a black diffuse colour, so only ambient
                            // and specular light shows on them.
                            if (train.Faction != Faction.None)
                            {
                                effect.DiffuseColor = train.Faction.Color.ToVector3();
                            }
                            else
                            {
                                effect.DiffuseColor = Vector3.Zero;
                            }
                            effect.EnableDefaultLighting();
                            
                            effect.Projection = camera.Projection;


                            effect.View = camera.View;

                            effect.FogColor = Color.Black.ToVector3();

                            effect.FogEnabled = true;

                            effect.FogStart = 80;

                            effect.FogEnd = 120;
                            effect.EnableDefaultLighting();
                            
                            
                            // World is bone, then scale, then rotation, then translation, so the
                            // model is scaled and turned about its own origin before it moves into
                            // place.
                            effect.World = modelTransforms[mesh.ParentBone.Index] * train.Entity.Scale * train.Entity.RotationMatrix * train.Entity.PositionMatrix;
                        }

                        mesh.Draw();
                    }

                    // Collision shapes are drawn only when the static debug flag is set.
                    if (ShowCollisionObjects)
                    {
                        //Render Collision tester
                        train.Entity.DrawColObject(camera);
                    }
                    }
            }

            //Set all of our world matrices
            worldParameter.SetValue(Matrix.Identity);
            // The world matrix is identity, so the map's vertex positions are drawn as world
            // coordinates.
            viewParameter.SetValue(camera.View);
            projectionParameter.SetValue(camera.Projection);

            // The vertex declaration must match the map's vertex format before the user-indexed
            // draw.
            device.VertexDeclaration = CurMap.VertexDeclaration;

            //Tell the effect we're rendering the map
            quadWireframe.Begin();
                
            // Each pass of the current technique draws the whole map once, with the vertex lock
            // held only for that draw.
            foreach (EffectPass pass in quadWireframe.CurrentTechnique.Passes)
            {
                pass.Begin();
                
                // The terrain worker does not rewrite the vertices while they are drawn.
                lock (CurMap.Vertices)
                    device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, 
                        CurMap.Vertices, 0, CurMap.Vertices.Length,
                        CurMap.Indices, 0, CurMap.PrimitiveCount);

                pass.End();
            }

            quadWireframe.End();

            //Render our entities
            foreach (Faction fac in Faction.Factions)
            {
                foreach (FactionEntity ent in fac.FactionEntities)
                {
                    // Untriggered mines of other factions are skipped, so the player sees only
                    // their own faction's mines plus any that have triggered; switching faction
                    // changes which are shown.
                    if (ent is Mine && !(ent as Mine).Triggered && ent.Faction != player.Faction)
                    {
                        continue;
                    }

                    // Entities go through the same bone, effect and world setup as the data
                    // trains.
                    Matrix[] modelTransforms = new Matrix[ent.Entity.Model.Bones.Count];
                    ent.Entity.Model.CopyAbsoluteBoneTransformsTo(modelTransforms);
			
                    
                    foreach (ModelMesh mesh in ent.Entity.Model.Meshes)
                    {
                        foreach(BasicEffect effect in mesh.Effects)
                        {
                            effect.PreferPerPixelLighting = true;

                            effect.AmbientLightColor = new Vector3(.7f,.6f,.2f);

                            if (ent.Faction != Faction.None)
                            {
                                effect.DiffuseColor = ent.Faction.Color.ToVector3();
                            }
                            else
                            {
                                effect.DiffuseColor = Vector3.Zero;
                            }
                            effect.EnableDefaultLighting();
                            
                            effect.Projection = camera.Projection;


                            effect.View = camera.View;

                            effect.FogColor = Color.Black.ToVector3();

                            effect.FogEnabled = true;

                            effect.FogStart = 80;

                            effect.FogEnd = 120;
                            effect.EnableDefaultLighting();
                            
                            
                            // Same order as for the trains: bone, scale, rotation, position.
                            effect.World = modelTransforms[mesh.ParentBone.Index] * ent.Entity.Scale * ent.Entity.RotationMatrix * ent.Entity.PositionMatrix;
                        }

                        mesh.Draw();
                    }

                    // Drawn after the model so the collision shape shows over it.
                    if (ShowCollisionObjects)
                    {
                        //Render Collision tester
                        
                        ent.Entity.DrawColObject(camera);
                    }
                }
            }

           
            // Bullets are drawn after the map and models.
            Bullets.Draw(camera);

            // Overlay text shows frame rate, player life with no decimals, the simulator's
            // geometry and body counts, and the same speed^0.3 value used for the motor pitch.
            var str = frameRate + "fps, Life: " + player.Entity.Life.ToString("N0") +
                ", Simulator: " + Simulator.GeomList.Count + " " + Simulator.BodyList.Count + " - " +
                (float) Math.Pow(player.Entity.ColObject.LinearVelocity.Length(), .3);
            // SaveState lets SpriteBatch restore the device render states it changes, so the 3D
            // settings from Initialize hold for the next frame.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            // A black copy one pixel right and down serves as a drop shadow.
            spriteBatch.DrawString(spriteFont, str, new Vector2(23, 13), Color.Black);

            // The readable copy is drawn over the shadow.
            spriteBatch.DrawString(spriteFont, str, new Vector2(22, 12), Color.DeepSkyBlue);

            

            spriteBatch.End();

            // The base Draw runs last, after all of the game's own drawing.
            base.Draw(gameTime);
        }
    }
}
