/*
 * Sets up the game: it reads the texture atlas index, keeps the ordered list of objects that get
 * drawn each frame, and holds shared settings for sound and music. Initialize reads
 * "textures.pack" into per-pack and per-texture tables, where every texture in one pack shares a
 * single TextureInstance. Adding, inserting, hiding and showing objects all go through
 * render_objects, and the order of that list is the draw order that GameRender passes to
 * DrawObjects. The constructor publishes itself in Instance, and InitializeGraphics marks the game
 * initialized before FinishInitializeGraphics runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK.Graphics.ES11;
using System.IO;
using Core.Classes.Render;
using Core.Classes.Render.Assets;
using System.Globalization;
using Core.Classes.ZalviRelNetwork;

namespace Core.Classes.Platform
{
    public class GameBase : OpenGLGame
    {
        /// <summary>
        /// Used by OpenGLGame for the orthographic projection and the viewport, and to center the
        /// loading bars.
        /// </summary>
        public static int ViewportWidth = 320;
        public static int ViewportHeight = 480;
        public static int PreferredWidth = 480;
        public static int PreferredHeight = 800;
        public static MouseStatePort mouse_state;
        public static Random rand = new Random();
        /// <summary>
        /// Set by the constructor, so it refers to the most recently built game.
        /// </summary>
        public static GameBase Instance;
        public static float volume_multiplier = 1.0f;
        public static float sound_volume_multiplier = 1.0f;
        public static bool can_play_music = true;
        public static string current_music = "";
        private static string last_music;
        public static Dictionary<string, NetworkAchievement> achievements;
        public static Config config;

        public GameBase()
        {
            initalized = false;
            render_objects = new List<GameRenderObject>();
            hidden_assets = new List<GameRenderObject>();

            CacheObjects.init();
            mouse_state = new MouseStatePort();

            Instance = this;
        }

        private void loadSpriteSheets()
        {
            Stream stream = PlatformFunctions.OpenStream("textures.pack");
            StreamReader reader = new StreamReader(stream);

            // The first line of the pack file is read and discarded.
            reader.ReadLine();

            // A count of packs comes first, then one line per pack, where "1" means compressed and
            // any other integer means uncompressed.
            int num_packs = int.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
            for (int i = 0; i < num_packs; i++)
            {
                int compressed = int.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);

                packs_info.Add(new PackInfo() { compressed = compressed == 1 });
            }

            int num_textures = int.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
            // One TextureInstance is created per pack; each texture record below points at the
            // instance of its pack, so its GL id can be filled in later while loading.
            textureIds = new TextureInstance[packs_info.Count];

            for (int i = 0; i < textureIds.Length; i++)
            {
                textureIds[i] = new TextureInstance();
            }

            // Each texture record is eight lines, in this order: crc, name, alpha, x, y, width and
            // height of the atlas rectangle, and pack index.
            for (int i = 0; i < num_textures; i++)
            {
                string crc = reader.ReadLine();
                // Backslashes become forward slashes, so lookups by name must use '/'.
                string name = reader.ReadLine().Replace("\\", "/");
                string alpha = reader.ReadLine();
                int x = int.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
                int y = int.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
                int width = int.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
                int height = int.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
                int pack = int.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);

                // Writing through the dictionary indexer means a repeated name replaces the
                // earlier record instead of throwing.
                textures_info[name] = new TextureInfo()
                {
                    file_crc = crc,
                    name = name,
                    alpha = alpha,
                    x = x,
                    y = y,
                    width = width,
                    height = height,
                    pack = pack,
                    TextureInstance = textureIds[pack]
                };
                textures[name] = new AtlasTexture(new Microsoft.Xna.Framework.Rectangle(x, y, width, height), textureIds[pack]);
                textures[name].name = name;
            }
            reader.Close();
        }

        public virtual void Initialize()
        {
            // "outline" is registered as a 1x1 dynamic texture before the atlas loads;
            // FinishLoading in OpenGLGame later replaces it.
            textures["outline"] = new AtlasTexture(new Microsoft.Xna.Framework.Rectangle(0, 0, 1, 1), new TextureInstance());
            textures["outline"].dynamic = true;
            textures["outline"].Update();

            loadSpriteSheets();

            // The language code comes from the UI culture and is upper-cased, for example "en"
            // becomes "EN".
            TestApp.Classes.Languages.Strings.SetLanguage(System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToUpperInvariant());
        }
        
        public override void InitializeGraphics()
        {
            base.InitializeGraphics();
            // Set after the base GL setup has run and before FinishInitializeGraphics.
            initalized = true;
            FinishInitializeGraphics();
        }

        private void LoadContent()
        {

        }

        /// <summary>
        /// Duplicate objects are ignored. The base call only grows the vertex buffer to fit the new
        /// count, so the object must already be in render_objects at that point.
        /// </summary>
        public override void addItem(GameRenderObject render_object)
        {
            if (render_objects.Contains(render_object))
                return;
            render_objects.Add(render_object);
            base.addItem(render_object);
        }

        /// <summary>
        /// The index sets draw order: depth testing is off, so objects later in the list are
        /// painted over earlier ones.
        /// </summary>
        public void InsertItem(int index, GameRenderObject render_object)
        {
            if (render_objects.Contains(render_object))
                return;
            render_objects.Insert(index, render_object);
            base.addItem(render_object);
        }

        public virtual void addItems(List<GameRenderObject> objects_to_add)
        {
            foreach (GameRenderObject game_render_object in objects_to_add)
            {
                addItem(game_render_object);
            }
        }

        /// <summary>
        /// Objects that are not in the list are passed over by Remove without error.
        /// </summary>
        public override void removeItems(List<GameRenderObject> objects_to_remove)
        {
            foreach (GameRenderObject game_render_object in objects_to_remove)
            {
                render_objects.Remove(game_render_object);
            }
            base.removeItems(objects_to_remove);
        }

        /// <summary>
        /// Hidden objects are kept in hidden_assets and are no longer drawn until ShowItems returns
        /// them to the list.
        /// </summary>
        public override void HideItems(List<GameRenderObject> objects_to_hide)
        {
            hidden_assets.AddRange(objects_to_hide);
            removeItems(objects_to_hide);
        }

        public override void ShowItems(List<GameRenderObject> objects_to_show)
        {
            foreach (GameRenderObject game_render_object in objects_to_show)
            {
                hidden_assets.Remove(game_render_object);
            }
            // addItems skips any object that is already in the render list.
            addItems(objects_to_show);
        }

        public override void RemoveItem(GameRenderObject object_to_remove)
        {
            render_objects.Remove(object_to_remove);
            base.RemoveItem(object_to_remove);
        }

        public FontInstance renderFont(string text, Font font, Microsoft.Xna.Framework.Vector2 vector)
        {
            // Each glyph object of the centered text is added to the draw list; the returned
            // instance holds them so the caller can remove them later.
            FontInstance instance = font.Create(text, vector, Asset.RenderAlign.Center);
            foreach(GameRenderObject render_object in instance.objects)
            {
                addItem(render_object);
            }

            return instance;
        }

        /// <summary>
        /// The base call clears the screen to black. All listed objects are then drawn in one
        /// batched pass, and the frame is counted.
        /// </summary>
        public override void GameRender()
        {
            base.GameRender();
            DrawObjects(render_objects);
            CalculateFrameRate();
        }

        public virtual void GameUpdate()
        {
            
        }

        /// <summary>
        /// frameRate counts frames since the last reset. Once 1000 ms or more have passed it drops
        /// to 0 and this frame is then counted, so it holds the running count for the current
        /// window of about one second.
        /// </summary>
        public void CalculateFrameRate()
        {
            if (Environment.TickCount - lastTick >= 1000)
            {
                frameRate = 0;
                lastTick = Environment.TickCount;
            }
            frameRate++;
        }

        public virtual void Foreground()
        {
        }

        public virtual void Background()
        {
        }

        /// <summary>
        /// The per-call volume is scaled by the global sound multiplier, for example 0.8 * 0.5
        /// gives 0.4.
        /// </summary>
        public static void PlaySound(string path, float volume)
        {
            PlatformFunctions.PlaySound(path, GameBase.sound_volume_multiplier * volume);
        }

        public static void PlayMusic(string path, bool repeating)
        {
            // A request for the track already recorded as current returns early, so the same track
            // is not restarted.
            if (path == current_music)
                return;

            // The path is recorded before can_play_music is checked, so a later request for this
            // path returns early even when playback was off.
            current_music = path;
            last_music = path;

            if (can_play_music)
                PlatformFunctions.PlayMusic(path, volume_multiplier, repeating);
        }
    
    }
}
