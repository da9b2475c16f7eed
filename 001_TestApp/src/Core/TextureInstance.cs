/*
 * Owns one OpenGL ES texture name. CreateTexture allocates an empty PageSize-square RGBA texture
 * with linear filtering and leaves it bound. Dispose deletes it and resets the id to 0, so a
 * second Dispose does nothing. Both need a current GL context.
 */
using System;
using Android.Graphics;
using OpenTK.Graphics.ES11;
using Android.Content;
using Android.Runtime;
using Java.IO;

namespace Core
{
	public class TextureInstance : IDisposable
	{
		public int gl_texture_id;
		
		public TextureInstance ()
		{
		}

		public TextureInstance(int texture_id)
		{
			this.gl_texture_id = texture_id;
		}
		
		public void Dispose(){
			if(gl_texture_id != 0){
				GL.DeleteTextures(1, ref gl_texture_id);
				gl_texture_id = 0;
			}
			
		}
		
		public void CreateTexture(){
			int texture_id = 0;
			GL.GenTextures(1, out texture_id);
			GL.BindTexture(All.Texture2D, texture_id);

			GL.TexImage2D(All.Texture2D, 0, (int)All.Rgba, Classes.Render.AtlasTexture.PageSize, Classes.Render.AtlasTexture.PageSize, 0,
			                      All.Rgba, All.UnsignedByte, IntPtr.Zero);

			GL.TexParameterx(All.Texture2D, All.TextureMinFilter, (int)All.Linear);
			GL.TexParameterx(All.Texture2D, All.TextureMagFilter, (int)All.Linear);
			gl_texture_id = texture_id;
		}
		
	}
}
