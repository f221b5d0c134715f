/*
 * Hosts the whole game. The constructor fixes a 1000x900 window, with a 200-pixel left panel and a
 * 100-pixel top panel around an 800-pixel square board. Initialize loads every texture and sound
 * into static fields that other classes read through the class name. Each frame, Update hands
 * control to the current IGameState, and whatever it returns becomes the next state; a null state
 * ends the game. Mouse and keyboard snapshots are kept as current/previous pairs, and the static
 * helpers turn them into focus-gated, edge-triggered input tests, sprite-glyph text drawing and
 * single-instance voiceover and song playback.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace CreepGame
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class CreepGame : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        public static SpriteFont font1;
        /// <summary>
        /// Copied from IsActive just before each state update, and every input helper below returns
        /// false while it is false, so clicks and keys made while the window is inactive are
        /// ignored.
        /// </summary>
        public static Boolean hasFocus { get; private set; }

        /// <summary>
        /// Set to a MenuState in Initialize and replaced in every Update by the value the current
        /// state's Update returns; once it becomes null, the next Update exits the game.
        /// </summary>
        IGameState currentState = null;

        public static HighScoreData HighScores = null;

        public static float boardScale { get; private set; }

        /// <summary>
        /// Current/previous pairs: cur holds the latest reading and prev the reading from the
        /// update before, and the edge-triggered helpers compare the two.
        /// </summary>
        public static MouseState curMouseState;
        public static MouseState prevMouseState;

        public static KeyboardState curKeyState;
        public static KeyboardState prevKeyState;

        /// <summary>
        /// Panel sizes and window dimensions are fixed in the constructor, and boardrec and
        /// boardScale are derived from them.
        /// </summary>
        public static int panelSizeX { get; private set; }
        public static int panelSizeY { get; private set; }
        public static int winDimX { get; private set; }
        public static int winDimY { get; private set; }
        /// <summary>
        /// The board height that boardScale is measured against.
        /// </summary>
        public static int winStandRef { get; private set; }

        //borders
        public static Texture2D title;
        public static Texture2D field;
        public static Texture2D path_curve_dl;
        public static Texture2D path_curve_dr;
        public static Texture2D path_curve_ul;
        public static Texture2D path_curve_ur;
        public static Texture2D path_lr;
        public static Texture2D path_ud;
        public static Texture2D tower;
        public static Texture2D tower_attack;
        public static Texture2D creep;
        public static Texture2D creep2;
        public static Texture2D selected;
        public static Texture2D hammer;
        public static Texture2D pointer;
        public static Texture2D overlay;
        public static Texture2D game_over_screen;
        public static Texture2D main_menu_sprite;
        public static Texture2D main_menu_hover;
        public static Texture2D score_frame;
        public static Texture2D vert_edit;
        public static Texture2D vert_action;
        public static Texture2D explosion;
        public static Texture2D smoke;
        public static Texture2D helpScreen;
        public static Texture2D tower_hover;
        public static Texture2D sun_ptr;
        public static Texture2D minus;
        public static Texture2D plus;
        public static Texture2D high_scores;
        public static Texture2D top_border;
        public static Texture2D bottom_border;
        public static Texture2D period;
        public static Texture2D space;

        public static Rectangle viewportRec { get; private set; }
        /// <summary>
        /// The board area to the right of the left panel and below the top panel;
        /// GameBoard.DrawBackground stretches the field texture over it.
        /// </summary>
        public static Rectangle boardrec { get; private set; }

        //level pictures
        public static Texture2D[] grids;
        /// <summary>
        /// Each plain menu array and its _hover twin are filled in the same order, so one index
        /// selects the same item in both.
        /// </summary>
        public static Texture2D[] menu;
        public static Texture2D[] menu_hover;
        public static Texture2D[] menu2;
        public static Texture2D[] menu2_hover;
        public static Texture2D[] editPanel;
        public static Texture2D[] editPanel_hover;

        //numbers
        public static Texture2D[] numbers;

        //letters
        public static Texture2D[] letters;

        //sound
        public static SoundEffect attack;
        public static SoundEffect death_squeal_1;
        public static SoundEffect death_squeal_2;
        public static SoundEffect difficulty;
        public static SoundEffect dontfail;
        public static SoundEffect game_over_song;
        public static SoundEffect high_score_sfx;
        public static SoundEffect instructions;
        public static SoundEffect main_menu;
        public static SoundEffect nooo;
        public static SoundEffect tower_offense;

        //hateful voiceover
        public static SoundEffect[] beginEdit;
        /// <summary>
        /// Only one voiceover plays at a time, because playVoiceover disposes this instance before
        /// it replaces it.
        /// </summary>
        public static SoundEffectInstance voiceover;

        /// <summary>
        /// A separate single instance for music, so a song and a voiceover can sound together.
        /// </summary>
        public static SoundEffectInstance songInstance;

        public CreepGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            Window.AllowUserResizing = false;
            HighScores = new HighScoreData();

            winDimX = 1000;
            panelSizeX = 200; //left panel

            winDimY = 900;
            panelSizeY = 100; //top panel

            winStandRef = 800; //reference board height

            // With the values above this is (200, 100, 800, 800), a square board that fills the
            // window below and to the right of the panels.
            boardrec = new Rectangle(panelSizeX, panelSizeY, winDimX - panelSizeX, winDimY - panelSizeY);

            // The 800-pixel board matches winStandRef, so boardScale is 1.
            boardScale = (float)boardrec.Height / (float)winStandRef;

            // The back buffer is sized to the whole window, panels included, and resizing is
            // turned off, so the fixed pixel positions used for drawing stay valid.
            graphics.PreferredBackBufferWidth = winDimX;
            graphics.PreferredBackBufferHeight = winDimY;

            // Primes the current snapshots, so that the first Update's copy into prev holds a real
            // reading rather than a default state.
            curMouseState = Mouse.GetState();
            curKeyState = Keyboard.GetState();
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            IsMouseVisible = false;

            // Content is loaded here rather than in LoadContent, so every static texture and sound
            // is ready before base.Initialize at the end of this method and before the first state
            // is updated.
            title = Content.Load<Texture2D>("Sprites/title");
            field = Content.Load<Texture2D>("Sprites/field");
            path_curve_dr = Content.Load<Texture2D>("Sprites/path_curve_dr");
            path_curve_dl = Content.Load<Texture2D>("Sprites/path_curve_dl");
            path_curve_ul = Content.Load<Texture2D>("Sprites/path_curve_ul");
            path_curve_ur = Content.Load<Texture2D>("Sprites/path_curve_ur");
            path_lr = Content.Load<Texture2D>("Sprites/path_lr");
            path_ud = Content.Load<Texture2D>("Sprites/path_ud");
            tower = Content.Load<Texture2D>("Sprites/tower");
            tower_attack = Content.Load<Texture2D>("Sprites/tower_attack");
            creep = Content.Load<Texture2D>("Sprites/doombuggy");
            creep2 = Content.Load<Texture2D>("Sprites/doombuggy2");
            selected = Content.Load<Texture2D>("Sprites/skull");
            hammer = Content.Load<Texture2D>("Sprites/hammer");
            pointer = Content.Load<Texture2D>("Sprites/pointer");
            overlay = Content.Load<Texture2D>("Sprites/overlay");
            game_over_screen = Content.Load<Texture2D>("Sprites/game_over");
            main_menu_sprite = Content.Load<Texture2D>("Sprites/menu");
            main_menu_hover = Content.Load<Texture2D>("Sprites/menu_over");
            score_frame = Content.Load<Texture2D>("Sprites/score_frame");
            vert_edit = Content.Load<Texture2D>("Sprites/border_vert_edit");
            vert_action = Content.Load<Texture2D>("Sprites/border_vert_action");
            explosion = Content.Load<Texture2D>("Sprites/explosion2");
            smoke = Content.Load<Texture2D>("Sprites/smoke");
            helpScreen = Content.Load<Texture2D>("Sprites/helpScreen");
            tower_hover = Content.Load<Texture2D>("Sprites/tower_hover");
            sun_ptr = Content.Load<Texture2D>("Sprites/sun_ptr");
            minus = Content.Load<Texture2D>("Sprites/minus");
            plus = Content.Load<Texture2D>("Sprites/plus");
            high_scores = Content.Load<Texture2D>("Sprites/high_scores");
            top_border = Content.Load<Texture2D>("Sprites/top_border");
            bottom_border = Content.Load<Texture2D>("Sprites/bottom_border");
            period = Content.Load<Texture2D>("Sprites/period");
            space = Content.Load<Texture2D>("Sprites/space");

            grids = new Texture2D[] { Content.Load<Texture2D>("Sprites/grid15"),
                                      Content.Load<Texture2D>("Sprites/grid20"),
                                      Content.Load<Texture2D>("Sprites/grid25") };

            menu = new Texture2D[] { Content.Load<Texture2D>("Sprites/play"),
                                     Content.Load<Texture2D>("Sprites/high_score"),
                                     Content.Load<Texture2D>("Sprites/help"),
                                     Content.Load<Texture2D>("Sprites/exit")};

            menu_hover = new Texture2D[] { Content.Load<Texture2D>("Sprites/play_hover"),
                                     Content.Load<Texture2D>("Sprites/high_score_hover"),
                                     Content.Load<Texture2D>("Sprites/help_hover"),
                                     Content.Load<Texture2D>("Sprites/exit_hover")};

            menu2 = new Texture2D[] { Content.Load<Texture2D>("Sprites/small"),
                                     Content.Load<Texture2D>("Sprites/medium"),
                                     Content.Load<Texture2D>("Sprites/large"),
                                     Content.Load<Texture2D>("Sprites/back")};

            menu2_hover = new Texture2D[] { Content.Load<Texture2D>("Sprites/small_hover"),
                                     Content.Load<Texture2D>("Sprites/medium_hover"),
                                     Content.Load<Texture2D>("Sprites/large_hover"),
                                     Content.Load<Texture2D>("Sprites/back_hover")};

            editPanel = new Texture2D[] { Content.Load<Texture2D>("Sprites/attack"),
                                        Content.Load<Texture2D>("Sprites/destroy"),
                                        Content.Load<Texture2D>("Sprites/exit_action")};

            editPanel_hover = new Texture2D[] { Content.Load<Texture2D>("Sprites/attack_hover"),
                                        Content.Load<Texture2D>("Sprites/destroy_hover"),
                                        Content.Load<Texture2D>("Sprites/exit_action_hover")};

            numbers = new Texture2D[] { Content.Load<Texture2D>("Sprites/0"),
                                        Content.Load<Texture2D>("Sprites/1"),
                                        Content.Load<Texture2D>("Sprites/2"),
                                        Content.Load<Texture2D>("Sprites/3"),
                                        Content.Load<Texture2D>("Sprites/4"),
                                        Content.Load<Texture2D>("Sprites/5"),
                                        Content.Load<Texture2D>("Sprites/6"),
                                        Content.Load<Texture2D>("Sprites/7"),
                                        Content.Load<Texture2D>("Sprites/8"),
                                        Content.Load<Texture2D>("Sprites/9") };
            letters = new Texture2D[26];
            for (int i = 0; i < 26; i++)
            {
                // Builds names from the character codes 65 to 90, so the files Sprites/letters/A
                // through Sprites/letters/Z are loaded in alphabetical order.
                letters[i] = Content.Load<Texture2D>("Sprites/letters/" + (char)(i + 65));
            }

            attack = Content.Load<SoundEffect>("Sounds/Attack");
            death_squeal_1 = Content.Load<SoundEffect>("Sounds/Death Squeal 1");
            death_squeal_2 = Content.Load<SoundEffect>("Sounds/Death Squeal 2");
            difficulty = Content.Load<SoundEffect>("Sounds/Difficulty");
            dontfail = Content.Load<SoundEffect>("Sounds/Don't Fail");
            game_over_song = Content.Load<SoundEffect>("Sounds/Game Over Song");
            high_score_sfx = Content.Load<SoundEffect>("Sounds/High Score");
            instructions = Content.Load<SoundEffect>("Sounds/Instructions");
            main_menu = Content.Load<SoundEffect>("Sounds/Main Menu");
            nooo = Content.Load<SoundEffect>("Sounds/Nooo");
            tower_offense = Content.Load<SoundEffect>("Sounds/Tower Offense");
            // Both instances start out as instances of tower_offense, so the first call to
            // playVoiceover or playSong has an existing instance to dispose.
            voiceover = tower_offense.CreateInstance();
            songInstance = tower_offense.CreateInstance();
            beginEdit = new SoundEffect[] { Content.Load<SoundEffect>("Sounds/Make Plan"),
                                            Content.Load<SoundEffect>("Sounds/Death to Happy"),
                                            Content.Load<SoundEffect>("Sounds/Laugh1"),
                                            Content.Load<SoundEffect>("Sounds/Laugh2"),
                                            Content.Load<SoundEffect>("Sounds/Misery of Glee"),};

            Viewport v = GraphicsDevice.Viewport;
            // Captures the viewport's bounds once, as they stand after the back-buffer settings
            // made in the constructor.
            viewportRec = new Rectangle(v.X, v.Y, v.Width, v.Height);

            // The first state, which is in place before the first Update runs.
            currentState = new MenuState();

            // This is expected to run LoadContent, which creates the SpriteBatch and starts the
            // opening voiceover; by then the voiceover instance already exists.
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Replaces the instance created in Initialize and starts tower_offense playing as the
            // opening voiceover.
            playVoiceover(tower_offense);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // A null state means the previous state's Update asked to quit.
            if (currentState == null)
            {
                this.Exit();
            }
            else
            {
                hasFocus = IsActive;
                // The state's Update returns the state for the next frame, which may be itself or
                // a new one.
                currentState = currentState.Update(gameTime);
            }
            // Snapshots are shifted after the state update, so during a state's Update, cur holds
            // the reading taken at the end of the last frame and prev the one taken before it.
            prevKeyState = curKeyState;
            prevMouseState = curMouseState;

            curKeyState = Keyboard.GetState();
            curMouseState = Mouse.GetState();
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Clears to a dark grey on every frame, including the frame in which no state remains.
            GraphicsDevice.Clear(new Color(29, 29, 29));
            if (currentState != null)
            {
                currentState.Draw(spriteBatch, graphics.GraphicsDevice.Viewport);
            }
        }

        /// <summary>
        /// Immediately draws the parameter string at the parameter anchor.  If the string has
        /// more characters than will fit from anchor, the overflow will be placed on the next line.
        /// The anchor represents the top right corner.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="anchor"></param>
        public static void drawString(SpriteBatch sprites, string msg, Point anchor, float scale, Color col)
        {
            // Kept as a float, so the truncation of each glyph rectangle to int does not build up
            // across the string.
            float newLeft = anchor.X; //acts as a moveable anchor

            // Walks the string from its last character to its first, placing each glyph to the
            // left of the one before. anchor.X is therefore the right edge of the text, and no
            // wrapping is done.
            for (int i = msg.Length - 1; i >= 0; i--)
            {
                // Upper-casing lets lower-case input use the same letter sprites.
                char c = char.ToUpper(msg[i]);
                int offset;
                Texture2D tex;

                if (c >= '0' && c <= '9')
                {
                    offset = c - '0';
                    tex = numbers[offset];
                }
                else if (c >= 'A' && c <= 'Z')
                {
                    offset = c - 'A';
                    tex = letters[offset];
                }
                else if (c == '.')
                {
                    tex = period;
                }
                else if (c == ' ')
                {
                    tex = space;
                }
                else
                {
                    // Any other character ends the call: glyphs to its right are already drawn,
                    // and it and everything to its left are not drawn at all.
                    return;
                }

                // Places the glyph so that its right edge sits at newLeft. For example, with
                // anchor.X 715, scale 1 and a 20-pixel glyph, it covers x 695 to 715, and newLeft
                // moves to 695 for the next character.
                Rectangle texBounds = new Rectangle((int)(newLeft - tex.Width*scale), anchor.Y, (int)(tex.Width*scale), (int)(tex.Height*scale));
                sprites.Draw(tex, texBounds, col);
                newLeft -= tex.Width*scale;
            }
        }

        /// <summary>
        /// Draws the status values at fixed pixel positions in the panels, each right-aligned at
        /// its point by drawString.
        /// </summary>
        public static void drawLevelStatus(SpriteBatch sprites, int mult, int creeps, int level, int score, double timeleft)
        {
            drawString(sprites, "" + mult, new Point(125, 100), 1f, Color.LightGreen);
            drawString(sprites, "" + creeps, new Point(130, 220), 1f, Color.LightGreen);
            drawString(sprites, "" + score, new Point(715, 25), 1f, Color.LightGreen);
            drawString(sprites, "" + level, new Point(945, 25), 1f, Color.LightGreen);
            // A timeleft of -1 means there is no timer, so nothing is drawn for it.
            if (timeleft != -1)
            {
                // The remaining time is formatted with no fractional digit placeholders, so it is
                // rounded to a whole number and padded to at least two digits.
                drawString(sprites, timeleft.ToString("00."), new Point(130, 370), 1f, Color.Red);
            }
        }

        /// <summary>
        /// Aborts whatever sound clip is currently playing and starts
        /// the parameter song.
        /// </summary>
        /// <param name="s"></param>
        public static void playVoiceover(SoundEffect s)
        {
            // Disposes whatever instance is current, whether playing or already stopped, before
            // making and starting a new one from s.
            voiceover.Dispose();
            voiceover = s.CreateInstance();
            voiceover.Play();
        }
        public static void stopVoiceover()
        {
            // Only disposes the instance; the next playVoiceover call replaces it.
            voiceover.Dispose();
        }

        /// <summary>
        /// Works like playVoiceover but on the music instance, leaving any voiceover untouched.
        /// </summary>
        public static void playSong(SoundEffect s)
        {
            songInstance.Dispose();
            songInstance = s.CreateInstance();
            songInstance.Play();
        }

        public static void stopSong()
        {
            songInstance.Dispose();
        }

        /// <summary>
        /// True only on the update where the button goes from released to pressed, so holding the
        /// button counts as one click.
        /// </summary>
        public static Boolean gotDiscreteLeftClick()
        {
            return curMouseState.LeftButton == ButtonState.Pressed && prevMouseState.LeftButton == ButtonState.Released && hasFocus;
        }

        public static Boolean gotDiscreteRightClick()
        {
            return curMouseState.RightButton == ButtonState.Pressed && prevMouseState.RightButton == ButtonState.Released && hasFocus;
        }

        /// <summary>
        /// True on every update while the button is held, for drag-style actions.
        /// </summary>
        public static Boolean gotAnyLeftClick()
        {
            return curMouseState.LeftButton == ButtonState.Pressed && hasFocus;
        }

        public static Boolean gotAnyRightClick()
        {
            return curMouseState.RightButton == ButtonState.Pressed && hasFocus;
        }

        /// <summary>
        /// Like the click tests, these fire once per key press, not on every frame while the key is
        /// down.
        /// </summary>
        public static Boolean gotDiscreteEsc()
        {
            return curKeyState.IsKeyDown(Keys.Escape) && prevKeyState.IsKeyUp(Keys.Escape) && hasFocus;
        }

        public static Boolean gotDiscreteEnter()
        {
            return curKeyState.IsKeyDown(Keys.Enter) && prevKeyState.IsKeyUp(Keys.Enter) && hasFocus;
        }

        public static Point curMousePt()
        {
            return new Point(curMouseState.X, curMouseState.Y);
        }

        /// <summary>
        /// The position from the update before, which can be compared with curMousePt to detect
        /// movement.
        /// </summary>
        public static Point prevMousePt()
        {
            return new Point(prevMouseState.X, prevMouseState.Y);
        }
    }
}
