/*
 * Draws render objects with OpenGL ES 1.1 by copying their quads into one dynamic vertex buffer
 * and drawing them as indexed triangle strips. Consecutive quads that share a texture and a blend
 * state are drawn in one call. InitializeGraphics must run first: it sets a top-left-origin
 * projection, enables the vertex, color and texcoord arrays, and creates the buffer.
 * ContinueLoading is then called repeatedly, once to build a progress bar and once per texture
 * pack to upload it, until GameRoot.loaded is set. current_texture and blending mirror the bound
 * texture and the GL_BLEND state, which avoids redundant GL calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OpenTK.Graphics.ES11;
using Core.Classes.Render;
using Core.Classes.Render.Assets;
using Core.Classes.ZalviRelNetwork;

namespace Core.Classes.Platform
{
    public class OpenGLGame : GameRoot
    {
        protected int current_texture;
        /// <summary>
        /// Starts false to match GL.Disable(All.Blend) in InitializeGraphics, and is reset there as
        /// well.
        /// </summary>
        private bool blending = false;

        public static uint data_vbo_id;
        /// <summary>
        /// Counted in vertices, four per object; checkVBOSize doubles it as objects are added.
        /// </summary>
        int vbo_size = 4096;
        IntPtr vbo_size_ptr;

        PointStruct[] data_array;

        private List<short> indices = new List<short>();
        /// <summary>
        /// -1 means the loading bars still have to be built; otherwise it is the index of the next
        /// pack to upload.
        /// </summary>
        private int loading_progress;
        GameRenderObject loading_render_object;
        GameRenderObject loading_progress_render_object;
        private float items_to_load;
        private float items_loaded;

        public OpenGLGame()
        {
            data_array = new PointStruct[vbo_size * PointStruct.ObjectStride];
            vbo_size_ptr = new IntPtr(vbo_size * PointStruct.ObjectStride);
        }

        public override void removeItems(List<GameRenderObject> render_objects)
        {
            base.removeItems(render_objects);
        }

        public override void RemoveItem(GameRenderObject object_to_remove)
        {
            base.RemoveItem(object_to_remove);
        }

        public override void InitializeGraphics()
        {
            base.InitializeGraphics();

            try
            {
                string ext = GL.GetString(All.Extensions);
                System.Console.WriteLine("Extensions:" + ext);

                GL.MatrixMode(All.Projection);
                GL.LoadIdentity();
                // Bottom is ViewportHeight and top is 0, so y = 0 is the top edge and y grows
                // downward in pixels, for example 0..480 on a 320x480 viewport.
                GL.Ortho(0, GameBase.ViewportWidth, GameBase.ViewportHeight, 0, -1, 1);
                GL.MatrixMode(All.Modelview);

                GL.Viewport(0, 0, GameBase.ViewportWidth, GameBase.ViewportHeight);

                // With depth testing off, overlap is decided only by draw order.
                GL.Disable(All.DepthTest);
                GL.Disable(All.Blend);
                GL.BlendFunc(All.SrcAlpha, All.OneMinusSrcAlpha);
                GL.Enable(All.Texture2D);

                // Faces wound counter-clockwise are culled, so quads must be supplied in clockwise
                // order to be visible.
                GL.Enable(All.CullFace);
                GL.FrontFace(All.Cw);

                // These three client states are what the pointers set in UpdateBuffer feed.
                GL.EnableClientState(All.VertexArray);
                GL.EnableClientState(All.ColorArray);
                GL.EnableClientState(All.TextureCoordArray);

                GL.ShadeModel(All.Smooth);
                GL.Enable(All.Dither);

                GL.DepthMask(false);
                GL.Disable(All.Lighting);
                GL.Disable(All.AlphaTest);

                GL.Disable(All.StencilTest);
                GL.Disable(All.Fog);
                GL.Enable(All.LineSmooth);
                GL.Hint(All.LineSmoothHint, All.Nicest);
            }
            catch (Exception ex)
            {
                // GL errors are reported and swallowed, so setup continues with the buffer step
                // below.
                Network.SendError("OPENGL BIND", ex.ToString() , "Error Initializing OPENGL. Your device might not be supported.");
            }

            try
            {
                GL.GenBuffers(1, out data_vbo_id);
                GL.BindBuffer(All.ArrayBuffer, data_vbo_id);
                UpdateBuffer();
            }
            catch (Exception ex)
            {
                Network.SendError("VBO BIND", ex.ToString(), "Error Initializing Vertex Buffer. Your device might not be supported.");
            }

            // Resets the loading sequence so the next ContinueLoading rebuilds the bars, and
            // removes any bars left from an earlier load.
            loading_progress = -1;
            if (loading_render_object != null)
                RemoveItem(loading_render_object);
            if (loading_progress_render_object != null)
                RemoveItem(loading_progress_render_object);

            this.blending = false;
        }

        public void updateVBOBuffer(List<GameRenderObject> render_objects)
        {
            int c = 0;
            for (int i = 0; i < render_objects.Count; i++)
            {
                // Uses the same skip rule as DrawObjects, so the c-th packed quad belongs to the
                // c-th drawn object and the vertex indices built in DrawSprite line up.
                if (render_objects[i].Scale == Microsoft.Xna.Framework.Vector2.Zero || render_objects[i].TextureSourceRect == Microsoft.Xna.Framework.Rectangle.Empty)
                    continue;

                for (int j = 0; j < 4; j++)
                {
                    // Objects are packed densely: if the first of three objects is skipped, the
                    // second fills vertices 0-3 and the third fills 4-7.
                    data_array[c * 4 + j] = render_objects[i].render_struct[j];
                }

                c++;
            }

            GL.BufferData<PointStruct>(All.ArrayBuffer, new IntPtr(c * PointStruct.ObjectStride), data_array, All.DynamicDraw);
        }

        public void updateVBOBuffer(GameRenderObject render_object)
        {
            for (int j = 0; j < 4; j++)
            {
                // Overwrites the start of the array, so the uploaded buffer holds just this quad
                // at vertices 0-3, the range QuickDraw draws.
                data_array[j] = render_object.render_struct[j];
            }

            GL.BufferData<PointStruct>(All.ArrayBuffer, new IntPtr(PointStruct.ObjectStride), data_array, All.DynamicDraw);
        }

        /// <summary>
        /// The first call builds the bars. Each later call uploads one pack and redraws the bars
        /// straight away with QuickDraw instead of going through DrawObjects.
        /// </summary>
        public override void ContinueLoading()
        {
            if (loading_progress < 0)
            {
                // Both bars use GL texture id 0.
                AtlasTexture atlas = new AtlasTexture(new Microsoft.Xna.Framework.Rectangle(0, 0, 1, 1), new TextureInstance(0));
                atlas.dynamic = true;

                loading_render_object = new GameRenderObject();
                loading_render_object.texture = atlas;
                loading_render_object.scalable = false;
                // Centers the 200x40 background bar, for example at (60, 220) on a 320x480
                // viewport.
                loading_render_object.Position = new Microsoft.Xna.Framework.Vector2(GameBase.ViewportWidth / 2 - 100, GameBase.ViewportHeight / 2 - 20);
                loading_render_object.Scale = new Microsoft.Xna.Framework.Vector2(200, 40);
                loading_render_object.Color = Microsoft.Xna.Framework.Color.Gray;
                addItem(loading_render_object);

                loading_progress_render_object = new GameRenderObject();
                loading_progress_render_object.texture = atlas;
                loading_progress_render_object.scalable = false;
                loading_progress_render_object.Position = new Microsoft.Xna.Framework.Vector2(GameBase.ViewportWidth / 2 - 100, GameBase.ViewportHeight / 2 - 20);
                loading_progress_render_object.Scale = new Microsoft.Xna.Framework.Vector2(5, 40);
                loading_progress_render_object.Color = Microsoft.Xna.Framework.Color.White;
                addItem(loading_progress_render_object);

                items_to_load = packs_info.Count;
                items_loaded = 0;
            }
            else
            {
                int id;
                GL.GenTextures(1, out id);
                textureIds[loading_progress].gl_texture_id = id;

                items_loaded++;
                // The bar width grows in proportion to the packs done, for example 200 * (2 / 4) =
                // 100 pixels after the second of four packs.
                int progress = (int)(200.0f * (items_loaded / items_to_load));
                // The texture name is this prefix followed by the pack index.
                LoadTexture("hpstuffed" + loading_progress, textureIds[loading_progress], packs_info[loading_progress].compressed);

                loading_progress_render_object.Position = new Microsoft.Xna.Framework.Vector2(GameBase.ViewportWidth / 2 - 100, GameBase.ViewportHeight / 2 - 20);
                loading_progress_render_object.Scale = new Microsoft.Xna.Framework.Vector2(progress, 40);
                System.Console.WriteLine("UPDATED RENDER TEXTURE");
            }

            System.Console.WriteLine("START BIND TEXTURE");
            GL.Clear(ClearBufferMask.ColorBufferBit);
            // Binds texture 0, which the bars use, before drawing them.
            GL.BindTexture(All.Texture2D, 0);
            System.Console.WriteLine("END BIND TEXTURE");
            QuickDraw(loading_render_object);
            QuickDraw(loading_progress_render_object);

            System.Console.WriteLine("QUICKDRAW");
            // The first call moves from -1 to 0. With zero packs, that call already matches the
            // count and loading finishes with no upload.
            loading_progress++;

            if (loading_progress == packs_info.Count)
            {
                RemoveItem(loading_render_object);
                RemoveItem(loading_progress_render_object);
                // -1 matches no GL id, so the next draw always binds its texture.
                current_texture = -1;
                GameRoot.loaded = true;

                FinishLoading();
                System.Console.WriteLine("FINISH LOAD");
            }
        }

        private void checkVBOSize()
        {
            // The +1 leaves room for one more object. Starting at 4096, 1024 objects give 4100,
            // which doubles the size to 8192.
            if ((render_objects.Count + 1) * 4 >= vbo_size)
            {
                while ((render_objects.Count + 1) * 4 >= vbo_size)
                {
                    vbo_size *= 2;
                }
                System.Console.WriteLine("New VBO SIZE:" + vbo_size * PointStruct.ObjectStride + " bytes");
                vbo_size_ptr = new IntPtr(vbo_size * PointStruct.ObjectStride);
                // The new array starts empty; this is safe because updateVBOBuffer refills it from
                // the object list on every DrawObjects.
                data_array = new PointStruct[vbo_size * PointStruct.ObjectStride];
            }
        }

        /// <summary>
        /// Only makes room in the vertex buffer; storing the object in the draw list is done by
        /// GameBase.addItem.
        /// </summary>
        public override void addItem(GameRenderObject render_object)
        {
            checkVBOSize();
        }

        /// <summary>
        /// Draws one object at once. Its quad is uploaded alone, and its texture and blend state
        /// are applied only if they differ from the current state.
        /// </summary>
        public override void QuickDraw(GameRenderObject render_object)
        {
            updateVBOBuffer(render_object);
            int texture = render_object.texture.TextureInstance.gl_texture_id;

            if (this.current_texture != texture)
            {
                GL.BindTexture(All.Texture2D, texture);
            }

            if ((!render_object.texture.blending && this.blending) || (!this.blending && render_object.texture.blending))
            {
                this.blending = !this.blending;
                if (!this.blending)
                    GL.Disable(All.Blend);
                else
                    GL.Enable(All.Blend);
            }

            render_objects.IndexOf(render_object);

            GL.DrawArrays(All.TriangleStrip, 0, 4);
        }

        /// <summary>
        /// Joins counter quads, starting at quad last_counter, into one strip. It repeats the last
        /// vertex of one quad and the first vertex of the next, which makes zero-area triangles
        /// between them. For last_counter = 2 and counter = 2 the indices are
        /// 8,9,10,11,11,12,12,13,14,15.
        /// </summary>
        private void DrawSprite(int last_counter, int counter)
        {
            indices.Clear();
            for (int j = 0; j < 4 * counter; j += 4)
            {
                if (j > 0)
                {
                    indices.Add((short)(last_counter * 4 + j));
                }

                indices.Add((short)(last_counter * 4 + j));
                indices.Add((short)(last_counter * 4 + j + 1));
                indices.Add((short)(last_counter * 4 + j + 2));
                indices.Add((short)(last_counter * 4 + j + 3));

                if (j + 3 < 4 * counter - 1)
                {
                    indices.Add((short)(last_counter * 4 + j + 3));
                }
            }

            GL.DrawElements<short>(All.TriangleStrip, indices.Count, All.UnsignedShort, 
                indices.ToArray());
        }

        /// <summary>
        /// Each vertex interleaves 2 floats of position at offset 0, 4 color bytes at offset 8 and
        /// 2 floats of texture coordinates at offset 12. All pointers are offsets into the bound
        /// buffer, which is why it is bound first.
        /// </summary>
        private void UpdateBuffer()
        {
            GL.BindBuffer(All.ArrayBuffer, data_vbo_id);
            GL.VertexPointer(2, All.Float, PointStruct.Stride, IntPtr.Zero);
            GL.ColorPointer(4, All.UnsignedByte, PointStruct.Stride, new IntPtr(sizeof(float) * 2));
            GL.TexCoordPointer(2, All.Float, PointStruct.Stride, new IntPtr(sizeof(float) * 2 + sizeof(byte) * 4));
        }

        /// <summary>
        /// Draws runs of consecutive objects that share a texture and blend state in one DrawSprite
        /// call. last_counter is where the current run starts and counter is the number of drawn
        /// objects so far. For textures A, A, B, the third object flushes objects 0-1, and the
        /// final flush draws object 2.
        /// </summary>
        public override void DrawObjects(List<GameRenderObject> render_objects)
        {
            UpdateBuffer();
            updateVBOBuffer(render_objects);

            int last_counter = 0;
            int counter = 0;

            // Forces the first drawn object to bind its texture, because a texture may have been
            // bound elsewhere since the last frame.
            current_texture = -1;

            foreach (GameRenderObject render_object in render_objects)
            {
                if (render_object.Scale == Microsoft.Xna.Framework.Vector2.Zero || render_object.TextureSourceRect == Microsoft.Xna.Framework.Rectangle.Empty)
                    continue;

                int render_texture = render_object.texture.TextureInstance.gl_texture_id;

                // The pending run is drawn with the old state before that state changes below.
                if (counter > 0)
                    if ((current_texture != render_texture || (!render_object.texture.blending && this.blending) || (!this.blending && render_object.texture.blending)))
                    {
                        DrawSprite(last_counter, counter - last_counter);
                    }

                if (render_texture != current_texture)
                {
                    GL.BindTexture(All.Texture2D, render_texture);
                    current_texture = render_texture;
                    last_counter = counter;
                }

                if ((!render_object.texture.blending && this.blending) || (!this.blending && render_object.texture.blending))
                {
                    last_counter = counter;
                    this.blending = !this.blending;
                    if (!this.blending)
                        GL.Disable(All.Blend);
                    else
                        GL.Enable(All.Blend);
                }

                counter++;
            }

            // Draws the last run, which no state change has flushed.
            if(counter - last_counter > 0)
                DrawSprite(last_counter, counter - last_counter);
        }

        private void LoadTexture(string name, TextureInstance texture_instance, bool compressed)
        {
            int resId = texture_instance.gl_texture_id;
            GL.BindTexture(All.Texture2D, resId);
            // Called while this pack's texture is bound.
            PlatformFunctions.BindBitmap(name, compressed);

            GL.TexParameterx(All.Texture2D, All.TextureMagFilter, (int)All.Linear);
            GL.TexParameterx(All.Texture2D, All.TextureMinFilter, (int)All.Linear);
            GL.TexParameterx(All.Texture2D, All.TextureWrapS, (int)All.Repeat);
            GL.TexParameterx(All.Texture2D, All.TextureWrapT, (int)All.Repeat);
            GL.TexParameterx(All.Texture2D, All.GenerateMipmap, (int)All.True);
        }

        public override void FinishLoading()
        {
            // Points "outline" at GL texture id 0, the same texture the loading bars use.
            textures["outline"] = new AtlasTexture(new Microsoft.Xna.Framework.Rectangle(0, 0, 1, 1), new TextureInstance(0));
            base.FinishLoading();
        }

        public override void GameRender()
        {
            // GameBase.GameRender draws on top of this clear to opaque black.
            GL.ClearColor(0, 0, 0, 1.0f);
            GL.Clear(ClearBufferMask.ColorBufferBit);
        }
    }
}
