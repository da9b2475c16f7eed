/*
 * Renders groups of game objects, and colored triangles, into square atlas textures through one
 * OES framebuffer, so they can later be drawn as one texture. Static state ties the calls
 * together. framebuffer is created once, and texture_packer places rectangles on the current page.
 * last_gl_texture_id is that page's texture, and last_framebuffer_texture is what the framebuffer
 * last had attached. StartFramebufferView and ResetFramebufferView switch projection and viewport
 * between page and screen. Reset clears the cached ids and the combination list.
 */
using System;
using System.Collections.Generic;
using OpenTK.Graphics.ES11;
using Core.Classes.Render;
using Core.Classes.Platform;
using Core.Classes.Media;
using Core.Classes.ZalviRelNetwork;
using Core.Classes.Logic;
using OpenTK;

namespace Core.Classes.Platform {
    public class RenderHelper
    {
        /// <summary>
        /// Zero means no framebuffer object exists yet; CombineTextures and MapVerticies generate
        /// it on first use.
        /// </summary>
        private static uint framebuffer = 0;
        private static int last_gl_texture_id = 0;
        /// <summary>
        /// Lets CombineTextures skip rebinding and reattaching while consecutive calls draw into
        /// the same page.
        /// </summary>
        private static int last_framebuffer_texture = 0;
        private static ArevaloRectanglePacker texture_packer;
        /// <summary>
        /// Finished combinations with their texture instance and rectangle. CombineTextures returns
        /// a cached entry whose CompareTo matches instead of drawing again.
        /// </summary>
        public static List<RenderHelperTextureCombination> combinations = new List<RenderHelperTextureCombination>();

        public static void Reset()
        {
            combinations = new List<RenderHelperTextureCombination>();
            last_gl_texture_id = 0;
            framebuffer = 0;
            last_framebuffer_texture = 0;
        }

        /// <summary>
        /// Splits a screen-sized texture into a 2 × 2 grid of half-screen tiles, each an
        /// AtlasTexture region placed at its own screen position. On an 800 × 480 screen the tiles
        /// are 400 × 240 at (0,0), (0,240), (400,0) and (400,240), in that order. Odd sizes lose a
        /// pixel to integer division.
        /// </summary>
        public static List<GameRenderObject> BreakBackground(TextureInstance texture)
        {
            List<GameRenderObject> result = new List<GameRenderObject>();

            for (int x = 0; x < 2; x++)
            for (int y = 0; y < 2; y++) {
                AtlasTexture atlas = new AtlasTexture(new Microsoft.Xna.Framework.Rectangle(x * (Platform.GameRoot.width / 2), y * (Platform.GameRoot.height / 2), GameRoot.width / 2, GameRoot.height / 2), texture);
                GameRenderObject go = new GameRenderObject() { texture = atlas };
                go.Position = new Microsoft.Xna.Framework.Vector2(x * (Platform.GameRoot.width / 2), y * (Platform.GameRoot.height / 2));
                result.Add(go);
            }

            return result;
        }


        /// <summary>
        /// Draws merge_objects into free space on an atlas page, returns the rectangle they occupy
        /// and sets instance.gl_texture_id to the page's texture. With unbind false the framebuffer
        /// and page view stay bound for the next call; pass true to restore the screen view
        /// afterwards. Errors are reported through Network.SendError, and the rectangle reached so
        /// far is still returned.
        /// </summary>
        public static Microsoft.Xna.Framework.Rectangle CombineTextures(List<GameRenderObject> merge_objects, TextureInstance instance, bool unbind, RenderHelperTextureCombination combination)
        {
            // A matching cached combination is answered without any GL work.
            if (combination != null)
                foreach (RenderHelperTextureCombination comb in combinations) {
                    if (comb.CompareTo(combination)) {
                        instance.gl_texture_id = comb.instance.gl_texture_id;
                        return comb.rectangle;
                    }
                }

            // The bounds start at zero, so only negative positions lower minx and miny, and maxw
            // and maxh are right and bottom extents rather than widths. Objects at (10,5) sized 20
            // × 30 and (40,0) sized 10 × 10 give minx 0, miny 0, maxw 50 and maxh 35.
            int minx = 0;
            int miny = 0;
            int maxw = 0;
            int maxh = 0;
            foreach (GameRenderObject go in merge_objects) {
                if (go.Position.X < minx)
                    minx = (int)go.Position.X;
                if (go.Position.Y < miny)
                    miny = (int)go.Position.Y;
                if (go.Position.X + go.texture.Width > maxw)
                    maxw = (int)(go.Position.X + go.texture.Width);
                if (go.Position.Y + go.texture.Height > maxh)
                    maxh = (int)(go.Position.Y + go.texture.Height);
            }
            Microsoft.Xna.Framework.Rectangle at = new Microsoft.Xna.Framework.Rectangle(minx, miny, maxw, maxh);
            Microsoft.Xna.Framework.Point atp = Microsoft.Xna.Framework.Point.Zero;

            try
            {
                if (texture_packer == null) {
                    texture_packer = new ArevaloRectanglePacker(AtlasTexture.PageSize, AtlasTexture.PageSize);
                }
                // Each block is requested with three pixels of padding, 53 × 38 in the example
                // above. When the page is full, a fresh packer starts a new page, and zeroing
                // last_gl_texture_id makes the code below create a texture for it.
                if (!texture_packer.TryPack(at.Width + 3, at.Height + 3, out atp))
                {
                    texture_packer = new ArevaloRectanglePacker(AtlasTexture.PageSize, AtlasTexture.PageSize);
                    atp = texture_packer.Pack(at.Width + 3, at.Height + 3);
                    last_gl_texture_id = 0;
                }
                // The returned rectangle takes the packed position but uses maxw and maxh as its
                // size, without the padding.
                at = new Microsoft.Xna.Framework.Rectangle(atp.X, atp.Y, maxw, maxh);

                int attachment_to = 0;
                // A new page is an empty PageSize-square RGBA texture with linear filtering and
                // mipmap generation turned on.
                if (last_gl_texture_id == 0)
                {
                    GL.GenTextures(1, out attachment_to);
                    GL.BindTexture(All.Texture2D, attachment_to);
                    GL.TexImage2D(All.Texture2D, 0, (int)All.Rgba, AtlasTexture.PageSize, AtlasTexture.PageSize, 0, All.Rgba, All.UnsignedByte, System.IntPtr.Zero);
                    GL.TexParameterx(All.Texture2D, All.TextureMinFilter, (int)All.Linear);
                    GL.TexParameterx(All.Texture2D, All.TextureMagFilter, (int)All.Linear);
                    GL.TexParameterx(All.Texture2D, All.GenerateMipmap, 1);
                }
                else
                    attachment_to = last_gl_texture_id;

                GL.ClearColor(0f, 0f, 0f, 0f);
                GL.Clear(ClearBufferMask.ColorBufferBit);
                if (framebuffer == 0)
                    GL.Oes.GenFramebuffers(1, out framebuffer);
                // The framebuffer is rebound and the page attached when the caller asked to unbind
                // or the target page changed; otherwise the previous call left it attached.
                if (unbind || last_framebuffer_texture != attachment_to)
                    StartFramebufferView();

                if (unbind || last_framebuffer_texture != attachment_to) {
                    GL.Oes.FramebufferTexture2D(All.FramebufferOes, All.ColorAttachment0Oes, All.Texture2D, attachment_to, 0);
                    // Only a brand-new page is cleared after attaching, so blocks already packed
                    // onto an existing page are kept.
                    if (last_gl_texture_id == 0)
                    {
                        GL.ClearColor(0f, 0f, 0f, 0f);
                        GL.Clear(ClearBufferMask.ColorBufferBit);
                    }

                    // An incomplete framebuffer throws, and the catch below turns that into an
                    // error report.
                    OpenTK.Graphics.ES11.All status = GL.Oes.CheckFramebufferStatus(All.FramebufferOes);
                    if (status != All.FramebufferCompleteOes)
                        throw new Exception("Error creating framebuffer: " + status);
                    last_framebuffer_texture = attachment_to;
                }
                // For the draw, objects are shifted by the packed offset and made non-scalable.
                // Afterwards they are moved back and made scalable again, so callers see their
                // positions unchanged after a successful call.
                foreach (GameRenderObject go in merge_objects) {
                    go.scalable = false;
                    go.Position = new Microsoft.Xna.Framework.Vector2(go.Position.X + atp.X, go.Position.Y + atp.Y);
                }
                GameBase.Instance.DrawObjects(merge_objects);
                foreach (GameRenderObject go in merge_objects) {
                    go.scalable = true;
                    go.Position = new Microsoft.Xna.Framework.Vector2(go.Position.X - atp.X, go.Position.Y - atp.Y);
                }
                if (unbind)
                    ResetFramebufferView();

                instance.gl_texture_id = attachment_to;
                last_gl_texture_id = attachment_to;
                // The combination is cached only after a successful draw, so a failed one is drawn
                // again on its next request.
                if (combination != null)
                {
                    combination.instance = instance;
                    combination.rectangle = at;
                    combinations.Add(combination);
                }
            } catch (Exception e)
            {
                Network.SendError("Framebuffer Binding (texture)", e.Message, "Error Rendering to Texture. Your phone might not support OpenGL framebuffer extension.");
            }
            return at;
        }

        /// <summary>
        /// Binds the framebuffer and sets a PageSize-square orthographic view with y growing
        /// downward and an identity modelview, so objects draw in page pixel coordinates.
        /// </summary>
        public static void StartFramebufferView (){
            GL.Oes.BindFramebuffer(All.FramebufferOes, framebuffer);
            GL.MatrixMode(All.Projection);
            GL.LoadIdentity();
            GL.Ortho(0, AtlasTexture.PageSize, AtlasTexture.PageSize, 0, -1, 1);
            GL.MatrixMode(All.Modelview);

            GL.Viewport(0, 0, AtlasTexture.PageSize, AtlasTexture.PageSize);
            GL.LoadIdentity();
        }

        /// <summary>
        /// Binds the default framebuffer and restores the screen-sized orthographic projection and
        /// viewport from GameBase.
        /// </summary>
        public static void ResetFramebufferView () {
            GL.Oes.BindFramebuffer(All.FramebufferOes, 0);
            GL.MatrixMode(All.Projection);
            GL.LoadIdentity();
            GL.Ortho(0, GameBase.ViewportWidth, GameBase.ViewportHeight, 0, -1, 1);
            GL.MatrixMode(All.Modelview);
            GL.Viewport(0, 0, GameBase.ViewportWidth, GameBase.ViewportHeight);
        }

        /// <summary>
        /// Returns only the widths, truncated to int, in the same order as text.
        /// </summary>
        public static int[] MeasureStrings(string[] text, Render.Font font)
        {
            int[] result = new int[text.Length];
            for (int i = 0; i < text.Length; i++)
                result[i] = (int)MeasureString(text[i], font).X;
            return result;
        }
        /// <summary>
        /// Builds a FontInstance at the origin and reads its width and height.
        /// </summary>
        public static Microsoft.Xna.Framework.Vector2 MeasureString(string text, Render.Font font)
        {
            FontInstance finfo = font.Create(text, Microsoft.Xna.Framework.Vector2.Zero);
            return new Microsoft.Xna.Framework.Vector2(finfo.width, finfo.height);
        }

        //this will reset viewport and modelview matrix, so call after rendering BEFORE drawing objects
        public static void MapVerticies (TextureInstance instance, Microsoft.Xna.Framework.Graphics.VertexPositionColor[] vertexPositionColor) {
            // Renders the given vertices as colored triangles into instance's texture. The whole
            // attached texture is cleared first, including any other blocks packed onto the same
            // page.
            try {
                int attachment_id = instance.gl_texture_id;
                // No texture stays bound while instance's texture becomes the render target.
                GL.BindTexture(All.Texture2D, 0);
                if (framebuffer == 0)
                    GL.Oes.GenFramebuffers(1, out framebuffer);
                StartFramebufferView();

                GL.Oes.FramebufferTexture2D(All.FramebufferOes, All.ColorAttachment0Oes, All.Texture2D, attachment_id, 0);

                GL.ClearColor(0, 0, 0, 0);
                GL.Clear(ClearBufferMask.ColorBufferBit);
                All status = GL.Oes.CheckFramebufferStatus(All.FramebufferOes);
                if (status != All.FramebufferCompleteOes)
                    throw new Exception("Error creating framebuffer: " + status);
                GameBase.Instance.DrawObjects(new List<GameRenderObject>());

                // Vertices are copied into PointStruct with their color and x, y only, dropping Z.
                // DrawArrays with Triangles uses them in groups of three.
                PointStruct[] verticies = new PointStruct[vertexPositionColor.Length];
                for (int i = 0; i < vertexPositionColor.Length; i++)
                {
                    verticies[i] = new PointStruct()
                    {
                        colorR = vertexPositionColor[i].Color.R,
                        colorG = vertexPositionColor[i].Color.G,
                        colorB = vertexPositionColor[i].Color.B,
                        colorA = vertexPositionColor[i].Color.A,
                        positionX = vertexPositionColor[i].Position.X,
                        positionY = vertexPositionColor[i].Position.Y,
                    };
                }
                GL.Enable(All.Blend);
                GL.BindTexture(All.Texture2D, 0);
                // The data goes into whatever buffer is bound to ArrayBuffer, sized as count ×
                // PointStruct.Stride. No texture is bound, so only the vertex colors draw.
                GL.BufferData<PointStruct>(All.ArrayBuffer, new System.IntPtr(verticies.Length * PointStruct.Stride), verticies, All.DynamicDraw);
                GL.DrawArrays(All.Triangles, 0, verticies.Length);
                // Returns to the screen view and turns texturing back on for normal drawing.
                ResetFramebufferView();
                GL.Enable(All.Texture2D);
                instance.gl_texture_id = attachment_id;
            } catch (Exception e) {
                Network.SendError("Framebuffer Binding (verticies)", e.Message, "Error Rendering to Texture. Your phone might not support OpenGL framebuffer extension.");
            }
        }
    }
}
