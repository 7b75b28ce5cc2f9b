/*
 * Runs the match loop for up to four gamepad players who fly forward over two maps. The two maps
 * leapfrog each other as the camera passes into the next one. Initialize sets up graphics, physics
 * and content, then calls reset until a round is ready. Reset kills every living entity and
 * reports false until all have finished dying; only then does it rebuild the factions and players.
 * Update then runs input, physics, entity updates, bullets and camera movement, and switches back
 * to resetting when too few players survive. Draw renders maps, entities, bullets, life bars and,
 * between rounds, the scores.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Controllers;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using FarseerGames.FarseerPhysics.Mathematics;
using Microsoft.Xna.Framework.Audio;

namespace RacerGame
{
    public class RacerGame : StupidSpaceThing.BaseGame
	{
        private GraphicsDeviceManager graphics;
        private GraphicsDevice device;
        private SpriteBatch spriteBatch;
        public static SpriteFont SpriteFont;
        private ContentManager Content;
        private int frameRate;
        private int frameCounter;
        private TimeSpan elapsedTime = TimeSpan.Zero;
        private Camera camera;
        private float cameraZoom = 1;
        private Vector3 defaultCamPos = new Vector3(0, 25, -50);
        internal static Camera CurCamera;
        internal static Map CurMap;
        internal static Map NextMap;
        internal static SubSurface CurSubSurface;
        internal static SubSurface NextSubSurface;
        private bool camRotateWithBullets = true;
        private Texture2D heightMap;
        private Vector3 lastPlayerPos;
        private int padsConnected = 0;
        public static Random Random = new Random();
        public static Texture2D SelectionTexture;
        public static Texture2D RectangleTexture;
        public static bool Ended = false;
        private bool resetting = true;
        private BasicEffect basic;
        internal static Dictionary<PlayerIndex, Player> Players = new Dictionary<PlayerIndex, Player>();        
        private float camRotate = 0.4f;
        private float lastCamRotate = 0;
        private float totalCamMove = 0;
        private bool showScore = false;
        private int level = 1;
        public static PhysicsSimulator Simulator;

        public RacerGame(ContentManager content, GraphicsDeviceManager graphics)
        {
            this.Content = content;
            this.graphics = graphics;
        }

        public override void Initialize()
        {
            device = graphics.GraphicsDevice;
            TextureTools.Init(device);
            ShaderSystem.Init(device, Content.Load<Effect>("Effects\\NeonShader"));
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            device.RenderState.AlphaBlendEnable = true;
            LoadContent();

            // Quad Wireframe
            Quad.InitGraphics(device); 

            // Simulator
            Simulator = new PhysicsSimulator(new Vector2(0f, 0f));
            // Limits the physics simulator to detecting two contacts per collision.
            Simulator.MaxContactsToDetect = 2;

            // Maps
            CurMap = new Map(device, 20, 70, 3);
            // Each map gets the same wireframe effect.
            CurMap.LoadEffect(Content.Load<Effect>("RacerEffects\\QuadWireframe"));
            NextMap = new Map(device, 20, 70, 3);
            NextMap.LoadEffect(Content.Load<Effect>("RacerEffects\\QuadWireframe"));

            // SubSurfaces
            CurSubSurface = new SubSurface(CurMap);
            NextSubSurface = new SubSurface(NextMap);
            // Places the next map's under-surface at a fixed depth below the map.
            NextSubSurface.Height = -4.9f;
            NextSubSurface.UpdatePosition(NextMap);

            Bullets.Init(device);
            StupidSpaceThing.TextureTools.Init(device);
            SubSurface.Init(device);

            initEffects();

            // All five buttons go to the same handler, which picks the action by button.
            RealInput.Listen(Buttons.X, commands);
            RealInput.Listen(Buttons.B, commands);
            RealInput.Listen(Buttons.Y, commands);
            RealInput.Listen(Buttons.A, commands);
            RealInput.Listen(Buttons.LeftTrigger, commands);

            // A new game starts its scores from nothing; reset carries them only between rounds.
            Players.Clear();
            while(!reset());
        }

        /// <summary>
        /// Called once per frame while resetting. The first pass only calls Die on live entities.
        /// Because Dead waits for the shrink to finish, this returns false on several frames while
        /// Update keeps running entity updates. Once nothing is alive, it clears everything,
        /// returns false if no pad is connected and otherwise starts a round.
        /// </summary>
        private bool reset()
        {
            showScore = true;
            resetting = true;
            Ended = true;
            bool killed = true;
            foreach (Faction f in Faction.Factions)
            {
                foreach (FactionEntity e in f.FactionEntities)
                {
                    if (!e.Dead)
                    {
                        killed = false;
                        e.Entity.Die();
                    }
                }
            }
            if (!killed)
            {
                return killed;
            }
            showScore = false;
            resetting = false;

            Simulator.Clear();
            Faction.Clear();
            CurMap.Clear();
            CurMap.ZOffset = 0;
            CurSubSurface.UpdatePosition(CurMap);
            NextMap.Clear();
            // The next map starts exactly where the current one ends along Z.
            NextMap.ZOffset = CurMap.Height * CurMap.CellSize;
            NextSubSurface.UpdatePosition(NextMap);
            // With level 0, the first map swap adds no mines and each later swap adds one more.
            level = 0;
            
            padsConnected = 0;
            foreach (PlayerIndex pi in RealInput.GamePadIndices)
            {
                GamePadState gps = GamePad.GetState(pi);
                if (gps.IsConnected) padsConnected++;
            }
            if (padsConnected == 0)
            {
                return false;
            }

            // Places one building of each colour outside the four corners of the current map, 80
            // units out sideways and 20 along Z.
            new Blue(CurMap.TopLeft + new Vector3(-80, 0, -20));
            new Red(CurMap.TopRight + new Vector3(80, 0, -20));
            new Yellow(CurMap.BottomRight + new Vector3(80, 0, 20));
            new Green(CurMap.BottomLeft + new Vector3(-80, 0, 20));
            
            Player player;
            Dictionary<PlayerIndex, Player> newPlayers = new Dictionary<PlayerIndex, Player>();
            // Players are spaced 10 units apart and centred on the map's middle column; with 3
            // pads, sep is 10 and x is 10, so the offsets from centre are +10, 0, -10.
            float sep = 10;
            float x = 10f * (padsConnected - 1) / 2;
            foreach (PlayerIndex pi in RealInput.GamePadIndices)
            {
                
                if (GamePad.GetState(pi).IsConnected)
                {
                    // X counts down from the right-most offset for each player already added; Y
                    // and Z are fixed spawn values.
                    player = new Player(new Vector3(CurMap.Width * CurMap.CellSize / 2 + x - sep * newPlayers.Count, 5.8f, 2));
                    ((PlayerEntity)player.Entity).Init(device);
                    newPlayers[pi] = player;
                    ((PlayerEntity)player.Entity).PlayerIndex = pi;
                    // Indexed by how many players are already added, so the first connected pad
                    // gets Green, then Red, Blue and Yellow.
                    new Faction[]{ Faction.Green, Faction.Red, Faction.Blue, Faction.Yellow }[newPlayers.Count - 1].Add(newPlayers[pi]);
                }
            }
            // Scores carry over only for pad indices that were playing before. A newly connected
            // pad starts from its new player's score.
            foreach (KeyValuePair<PlayerIndex, Player> p in Players)
            {
                if (newPlayers.ContainsKey(p.Key))
                {
                    newPlayers[p.Key].Score = p.Value.Score;
                }
            }
            Players = newPlayers;
            lastPlayerPos = playerAvgPosition();
            // The camera starts at the default offset, scaled by zoom, from the players' average
            // position. Update later moves it by the change in that average.
            camera = new Camera(device, defaultCamPos * cameraZoom + lastPlayerPos, 0, 0);
            CurCamera = camera;
            lastCamRotate = 0;
            totalCamMove = 0;
            camera.Rotate(0,camRotate);
            Ended = false;
            return true;
        }

        private void initEffects()
        {
            basic = new BasicEffect(device, null);
            basic.FogColor = Color.Black.ToVector3();
            basic.FogEnabled = true;
            basic.FogStart = 10;
            basic.FogEnd = 90;
            basic.EnableDefaultLighting();
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(device);
            SpriteFont = Content.Load<SpriteFont>("Fonts\\FpsFont");
            SelectionTexture = Content.Load<Texture2D>("Textures\\Selection");
            RectangleTexture = Content.Load<Texture2D>("Textures\\Rectangle");

            PlayerEntity.InitModel(Content.Load<Model>("Models\\Player"));
            Pylon.InitModel(Content.Load<Model>("Models\\Pylon"));
            Pylon2.InitModel(Content.Load<Model>("Models\\Pylon2"));
            SunstarEntity.InitModel(Content.Load<Model>("Models\\Sunstar"));
            HiveEntity.InitModel(Content.Load<Model>("Models\\Hive"));
            TurretEntity.InitModel(Content.Load<Model>("Models\\Turret"));
            TradePortalEntity.InitModel(Content.Load<Model>("Models\\TradePortal"));
            DataTrainEntity.InitModel(Content.Load<Model>("Models\\DataTrain\\Full"), Content.Load<Model>("Models\\DataTrain\\Empty"));
            MineEntity.InitModel(Content.Load<Model>("Models\\Mine"));
            ScorpionEntity.InitModel(Content.Load<Model>("Models\\Scorpion"));
            JellyFishEntity.InitModel(Content.Load<Model>("Models\\JellyFish"));

            heightMap = Content.Load<Texture2D>("Maps\\Map");

            Bullets.Init(Content.Load<Effect>("RacerEffects\\PointSprite"), Content.Load<Texture2D>("Textures\\SpriteTest"));
            SubSurface._Background = Content.Load<Texture2D>("Textures\\ss_background");
            SubSurface._Foreground = Content.Load<Texture2D>("Textures\\ss_foreground");
            SubSurface._Effect = Content.Load<Effect>("RacerEffects\\SubSurface");

            audioEngine = new AudioEngine(@"Content\Sound\Beta.xgs");
            SoundBank = new SoundBank(audioEngine, @"Content\Sound\Sound Bank.xsb");
            waveBank = new WaveBank(audioEngine, @"Content\Sound\Wave Bank.xwb");

            Listener.Forward = Vector3.Backward;
            motor = SoundBank.GetCue("motor_1");
            shot = SoundBank.GetCue("shot");
            explode = SoundBank.GetCue("explode");
        }

        public override void UnloadContent()
        {
            Faction.Clear();
            CurMap.Stop();
            NextMap.Stop();
            Simulator.Clear();
        }

        /// <summary>
        /// Only button presses from pads with a player count. Y, X, B and A switch that player to
        /// Yellow, Blue, Red and Green, and the left trigger bombs the map under the player with
        /// strength 1.
        /// </summary>
        private void commands(Buttons button, Action action, PlayerIndex index, StupidSpaceThing.RealGameTime gameTime)
        {
            if (action == Action.Down && Players.ContainsKey(index))
            {
                switch (button)
                {
                    case Buttons.Y:
                        Players[index].ChangeFaction(Faction.Yellow, gameTime);
                        break;
                    case Buttons.X:
                        Players[index].ChangeFaction(Faction.Blue, gameTime);
                        break;
                    case Buttons.B:
                        Players[index].ChangeFaction(Faction.Red, gameTime);
                        break;
                    case Buttons.A:
                        Players[index].ChangeFaction(Faction.Green, gameTime);
                        break;
                    case Buttons.LeftTrigger:
                        CurMap.Bomb(Players[index].Position2D, 1);
                        break;
                }
            }
        }

        /// <summary>
        /// Averages only players that are not Dead.
        /// </summary>
        private Vector3 playerAvgPosition()
        {
            Vector3 position = Vector3.Zero;
            int n = 0;
            foreach (KeyValuePair<PlayerIndex, Player> p in Players)
            {
                if (!p.Value.Dead)
                {
                    position += p.Value.Position;
                    n++;
                }
            }
            position = position / n;
            return position;
        }

        public static bool ShowCollisionObjects = false;
        public static bool GenCollisionObjects = true;
        public static bool PlaySound = false;

        private AudioEngine audioEngine;
        public static SoundBank SoundBank;
        private WaveBank waveBank;

        private Cue motor;
        private Cue shot;
        private Cue explode;

        public static AudioListener Listener = new AudioListener();

        /// <summary>
        /// Plays nothing unless PlaySound is set, and PlaySound starts false.
        /// </summary>
        public static void PlayCue(string cue, AudioListener listener, AudioEmitter emitter)
        {
            if (RacerGame.PlaySound)
            {
                SoundBank.PlayCue(cue, listener, emitter);
            }
        }

        internal override void Update(StupidSpaceThing.RealGameTime gameTime)
        {

            // While resetting, only entities and data trains are updated, so dying entities keep
            // shrinking until reset can finish.
            if (resetting && !reset())
            {
                foreach (Faction f in Faction.Factions)
                {
                    // As below, the next node is read first: a craft whose colour change comes due
                    // moves itself to another faction's list.
                    for (LinkedListNode<FactionEntity> node = f.FactionEntities.First, next; node != null; node = next)
                    {
                        next = node.Next;
                        node.Value.Update(gameTime);
                    }
                    foreach (DataTrain t in f.DataTrains)
                    {
                        t.Update(gameTime);
                    }
                }
                return;
            }
        	
            int n = 0;
            foreach (KeyValuePair<PlayerIndex, Player> p in Players)
            {
                // A player who falls 24 units or less ahead of the camera along Z dies.
                if (p.Value.Position.Z < camera.Position.Z + 24)
                {
                    p.Value.Entity.Die();
                }
                if (!p.Value.Entity.Dead) n++;
                GamePadState gps = GamePad.GetState(p.Key);
                // The left stick is scaled to a force of up to 150 with X negated, as is the X of
                // the right-stick fire direction below.
                Vector2 v = 150 * gps.ThumbSticks.Left;
                v.X = -v.X;
                p.Value.ApplyChainedForce(v, true);
                if (gps.ThumbSticks.Right.X != 0 || gps.ThumbSticks.Right.Y != 0) Bullets.Fire(Color.White, p.Value, new Vector3(-gps.ThumbSticks.Right.X, 0, gps.ThumbSticks.Right.Y), 0, gameTime);
                switch (p.Key)
                {
                    default:
                        // Every player also gets a constant forward push of 300 along +Z, applied
                        // without turn limiting.
                        p.Value.ApplyForce(new Vector2(0, 1) * 300, true);
                        break;
                }
            }
            // A round ends when at most one player survives in a game with several pads, or when
            // no player survives with a single pad.
            if ((n < 2 && padsConnected > 1) || n < 1) resetting = true;

            RealInput.Update(gameTime);
            Keyboard.GetState();

            // The elapsed milliseconds are converted to seconds for the simulator; 16 ms gives
            // 0.016.
            Simulator.Update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);

            PathMover.Update(gameTime);

            float dZ = 0;
            // Once the camera is 10 units into the next map, the map it left becomes the new next
            // map and is moved one map length ahead of the current one.
            if (camera.Position.Z > NextMap.ZOffset + 10)
            {
                // Swap Maps
                Map t = CurMap;
                CurMap = NextMap;
                NextMap = t;
                NextMap.ZOffset = CurMap.ZOffset + CurMap.Height * CurMap.CellSize;
                // Swap SubSurfaces
                SubSurface s = CurSubSurface;
                CurSubSurface = NextSubSurface;
                NextSubSurface = s;
                NextSubSurface.UpdatePosition(NextMap);
                // Add mines
                Faction nfaction;
                Map.Cell cell;
                // Adds level mines, each owned by a random faction and placed on a free cell of
                // the newly placed map, with its Z shifted by that map's offset.
                for (int i = 0; i < level; i++)
                {
                    nfaction = Faction.RandomFaction();
                    cell = NextMap.GetFreeCell();
                    nfaction.Add(new Mine(new Vector3(cell.X * NextMap.CellSize, 0, cell.Z * NextMap.CellSize + NextMap.ZOffset)));
                }
                level++;
            }

            audioEngine.Update();

            foreach (Faction f in Faction.Factions)
            {
                for (LinkedListNode<FactionEntity> node = f.FactionEntities.First, next; node != null; node = next)
                {
                    next = node.Next;
                    node.Value.Update(gameTime);
                }
                foreach (DataTrain t in f.DataTrains)
                {
                    t.Update(gameTime);
                }
            }
            foreach (Faction f in Faction.Factions)
            {
                // Bullets are tested against each faction's entities before the bullets themselves
                // advance.
                Bullets.HitTest(f.FactionEntities);
            }
            Bullets.Update(gameTime);

            Faction.Update(gameTime);

            Vector3 newPlayerAvgPosition = playerAvgPosition();
            Listener.Position = newPlayerAvgPosition;
            
            // Moves the camera by the change in the players' average position, so it follows the
            // group without jumping.
            camera.Move(newPlayerAvgPosition - lastPlayerPos + new Vector3(0, 0, dZ));
            lastPlayerPos = newPlayerAvgPosition;

            elapsedTime += gameTime.ElapsedGameTime;

            // frameCounter is counted up in Draw, and once per second its total becomes frameRate.
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        internal override void Draw(StupidSpaceThing.RealGameTime gameTime)
        {
            frameCounter++;
            ShaderSystem.AnimateTexture();
            foreach (KeyValuePair<PlayerIndex, Player> p in Players)
            {
                ((PlayerEntity)p.Value.Entity).UpdateLifeDraw();
            }
            graphics.GraphicsDevice.Clear(Color.Black);

            ShaderSystem.ViewParameter.SetValue(camera.View);
            ShaderSystem.ProjectionParameter.SetValue(camera.Projection);
            ShaderSystem.CameraPositionParameter.SetValue(camera.Position);
            ShaderSystem.SetParametersFor(ShaderSystem.ParametersPresets.Game);

            CurSubSurface.Draw(gameTime, camera);
            NextSubSurface.Draw(gameTime, camera);
            CurMap.Draw(camera);
            NextMap.Draw(camera);
            foreach (Faction f in Faction.Factions)
            {
                foreach (FactionEntity e in f.FactionEntities)
                {
                    foreach (ModelMesh mesh in e.Entity.Model.Meshes)
                    {
                        // Entities of Faction.None are drawn with a zero colour; all others use
                        // their faction's colour.
                        if (e.Faction != Faction.None) ShaderSystem.ColorParameter.SetValue(e.Faction.Color.ToVector4());
                        else ShaderSystem.ColorParameter.SetValue(Vector4.Zero);
                        // Each mesh's bone transform is applied first, then scale, rotation and
                        // finally translation.
                        ShaderSystem.WorldParameter.SetValue(e.Entity.Transforms[mesh.ParentBone.Index] * e.Entity.Scale * e.Entity.RotationMatrix * e.Entity.PositionMatrix);
                        ShaderSystem.Draw(mesh);
                    }
                    if (ShowCollisionObjects) e.Entity.DrawColObject(camera);
                }
            }
            Bullets.Draw(camera);

            List<PlayerEntity> playerEntities = new List<PlayerEntity>();
            foreach (KeyValuePair<PlayerIndex, Player> p in Players)
            {
                playerEntities.Add((PlayerEntity)p.Value.Entity);
            }
            // Sorts by descending Z. With the camera behind the players at lower Z, the farthest
            // life bars are drawn first and nearer ones blend over them.
            playerEntities.Sort(delegate(PlayerEntity e1, PlayerEntity e2)
            {
                if (e1.Position.Z < e2.Position.Z) return 1;
                else if (e1.Position.Z == e2.Position.Z) return 0;
                else return -1;
            });
            foreach (PlayerEntity e in playerEntities)
            {
                e.LifeQuad.Draw(camera);
            }

            int entityCount = 0;
            foreach (Faction f in Faction.Factions)
            {
                entityCount += f.FactionEntities.Count;
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            // Scores show only while resetting and only with more than one player, joined by
            // colons, for example "3:1:0", centred at ten times the font size.
            if (showScore && Players.Count > 1)
            {
                string s = "";
                int i = 0;
                foreach (KeyValuePair<PlayerIndex, Player> p in Players)
                {
                    s += p.Value.Score;
                    i++;
                    if (i < Players.Count) s += ":";
                }
                Vector2 v = SpriteFont.MeasureString(s) / 2;
                spriteBatch.DrawString(SpriteFont, s, new Vector2(device.Viewport.Width / 2, device.Viewport.Height / 2), Color.White, 0, v, 10, SpriteEffects.None, 1);
            }
            spriteBatch.End();
        }
	}
}
