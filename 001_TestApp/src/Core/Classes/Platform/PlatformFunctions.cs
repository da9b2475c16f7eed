/*
 * Android-side helpers for the game: background music through one shared MediaPlayer with
 * cross-fades, short effects through a SoundPool that caches one id per path, store and web links
 * opened through intents, and PNG assets decoded and uploaded as GL ES 1.1 textures. PlayMusic
 * writes the static music state, and UpdateMusicVolume, PauseMusic and ResumeMusic act on the same
 * player. Asset, intent and service access all go through AndroidWindow.context, so that must be
 * set before those calls.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Android.Content;
using Android.Media;
using Android.Content.Res;
using Core.Classes.Render;
using Core.Classes.Platform;
using Core.Classes.Media;
using Core.Classes.Platform.AndroidBase;
using Core.Classes.ZalviRelNetwork;
using OpenTK.Graphics.ES11;
using Android.Graphics;

namespace Core.Classes.Platform {
	public class PlatformFunctions
	{
		public static Dictionary<string, Song> loaded_music = new Dictionary<string, Song>();

		public static bool HasVIPUpgrade = false; 
		public static bool NoVIPUpgrade = false;
#region Audio
		private static SoundPool soundpool = new SoundPool(4,Stream.Music,100);	//up to 4 simultaneous sounds

		/// <summary>
		/// These hold the arguments of the latest PlayMusic request and are written before the
		/// GameBase.can_play_music check, so they change even when music is off.
		/// </summary>
		public static String last_music;
		public static float last_volume_multiplier = 0.0f;
		public static bool last_repeating;

		/// <summary>
		/// Applies the global multiplier directly, without the fade factor. A call during a
		/// PlayMusic fade sets the full level until the next fade step overwrites it.
		/// </summary>
		public static void UpdateMusicVolume()
		{
			if (_androidPlayer != null) {
				_androidPlayer.SetVolume (GameBase.volume_multiplier, GameBase.volume_multiplier);
			}
		}

		public static MediaPlayer _androidPlayer = null;
		static readonly object music_lock = new object();
		/// <summary>
		/// Returns at once and does the work on a thread-pool thread, where music_lock serializes
		/// requests so two tracks never fade on the player together. Fading out takes about 100
		/// steps of 0.01 with 10 ms sleeps, roughly a second, and fading in takes the same.
		/// </summary>
		public static void PlayMusic (string path, float volume_multiplier, bool repeating) {

			ThreadPool.QueueUserWorkItem (delegate {
				last_music = path;
				last_volume_multiplier = volume_multiplier;
				last_repeating = repeating;

				if(!GameBase.can_play_music) return;

				lock (music_lock) {
					// vol stays 1 when the player is new, so the first track starts at full level
					// and skips the fade-in loop below. After a fade-out vol is at or below zero,
					// so the new track fades in.
					float vol = 1;
				
					if(_androidPlayer != null) {
						while(vol > 0) {
							vol-=0.01f;
							_androidPlayer.SetVolume(vol * GameBase.volume_multiplier,vol * GameBase.volume_multiplier);
							Thread.Sleep(10);
						}
						_androidPlayer.Stop();
					} else {
						_androidPlayer = new MediaPlayer();
						_androidPlayer.Reset();
					}
					// The asset read is Audio/Music/ plus path plus ".mp3".
					AssetFileDescriptor afd = AndroidWindow.context.Assets.OpenFd ("Audio/Music/" + path + ".mp3");
					if (afd != null) {
						// Reset returns the stopped or fresh player to its idle state, so
						// SetDataSource and the synchronous Prepare can run. The descriptor is
						// closed only after Prepare has returned.
						_androidPlayer.Reset ();
						_androidPlayer.SetDataSource (afd.FileDescriptor, afd.StartOffset, afd.Length);
						_androidPlayer.Prepare ();
						afd.Close ();
						_androidPlayer.SetVolume (vol * GameBase.volume_multiplier, vol * GameBase.volume_multiplier);
						_androidPlayer.Looping = repeating;
						_androidPlayer.Start ();
				
						while (vol < 1) {
							vol += 0.01f;
							_androidPlayer.SetVolume (vol * GameBase.volume_multiplier, vol * GameBase.volume_multiplier);
							Thread.Sleep (10);
						}
					}
				}
			});
		}
		public static void PauseMusic () {
			if (_androidPlayer != null) {
				_androidPlayer.Pause ();
			}
		}
		public static void ResumeMusic () {
			if (_androidPlayer != null) {
				_androidPlayer.Start ();
			}
		}
		
		static Dictionary<string, int> loaded_sound = new Dictionary<string, int>();	
		/// <summary>
		/// LoadSound runs on the calling thread, so the first play of a path loads it
		/// synchronously; only the volume lookup and Play go to the pool. Volume is the music
		/// stream's current level over its maximum, times volume_multiplier, e.g. 10/15 × 0.6 =
		/// 0.4. Play uses priority 1, no loop and normal rate.
		/// </summary>
		public static void PlaySound (string path,float volume_multiplier) {
			LoadSound(path);
			int sound_id = loaded_sound[path];
			ThreadPool.QueueUserWorkItem (delegate {
				AudioManager audio_manager = (AudioManager)AndroidWindow.context.GetSystemService(Context.AudioService);
				float stream_volume = audio_manager.GetStreamVolume(Stream.Music);
				float max_volume = audio_manager.GetStreamMaxVolume(Stream.Music);
				float fx_vol = stream_volume / max_volume * volume_multiplier;
				soundpool.Play(sound_id,fx_vol,fx_vol,1,0,1f);
			});
		}
		
		/// <summary>
		/// Caches the SoundPool id per path, so each Audio/Sounds/&lt;path&gt;.wav asset is loaded
		/// once and later calls only look it up.
		/// </summary>
		public static void LoadSound(string path) {
			if(!loaded_sound.ContainsKey(path)) {
				AssetFileDescriptor afd = AndroidWindow.context.Assets.OpenFd ("Audio/Sounds/" + path + ".wav");
				loaded_sound[path] = soundpool.Load(afd,1);
				afd.Close();
			}
		}
#endregion Audio

		/// <summary>
		/// Parses path as a URI and hands it to whatever activity handles ActionView.
		/// </summary>
		public static void OpenWebsite (string path) {
			Android.Net.Uri uri = Android.Net.Uri.Parse (path);
			Intent i = new Intent (Intent.ActionView);
			i.SetData (uri);
			AndroidWindow.context.StartActivity (i);
		}
		/// <summary>
		/// Builds the store details link from the package name; Config.AmazonBuild swaps it for the
		/// other store's web link.
		/// </summary>
		public static void ShowReviews () {
			Android.Net.Uri uri = Android.Net.Uri.Parse ("market://details?id=" + AndroidWindow.context.PackageName);
			if (Config.AmazonBuild) {
				uri = Android.Net.Uri.Parse("http://www.amazon.com/gp/mas/dl/android?p=" + AndroidWindow.context.PackageName);
			}
			Intent i = new Intent (Intent.ActionView, uri);
			AndroidWindow.context.StartActivity (i);
		}

		/// <summary>
		/// Starts the purchase flow through BaseActivity.BillCenter.
		/// </summary>
		public static void UnlockInApp (string unlock_name) {
			Core.Platform.AndroidBase.BaseActivity.BillCenter.Purchase ();
		}

		/// <summary>
		/// Returns an open asset stream, which the caller must close.
		/// </summary>
		public static System.IO.Stream OpenStream(string stream_name) {
			return AndroidWindow.context.Assets.Open (stream_name);
		}

		public static void BindBitmap (string name, bool compressed) {
			compressed = false;
			if (compressed) {
				System.IO.Stream stream = AndroidWindow.context.Assets.Open (name + ".mp3");
				BitmapData data = Media.ContentLoaders.ConvertPVRTCStream (stream);
				stream.Close ();
				
				OpenTK.Graphics.ES11.GL.CompressedTexImage2D (OpenTK.Graphics.ES11.All.Texture2D, 0, OpenTK.Graphics.ES11.All.CompressedRgbaPvrtc4Bppv1Img, data.width, data.height, 0, data.size, data.pointer);
				data.handle.Free ();
			} else
				BindPNGBitmap (name);
		}
		
		/// <summary>
		/// Decodes &lt;name&gt;.png from assets and uploads it with TexImage2D to whatever texture
		/// is bound to Texture2D, so the caller must bind the target first. Decode and upload
		/// failures are reported separately through Network.SendError. After a decode failure the
		/// upload still runs with the empty BitmapData.
		/// </summary>
		public static void BindPNGBitmap (string name) {
			name = name + ".png"; 
			Android.Graphics.BitmapFactory.Options options = new BitmapFactory.Options ();
			BitmapData data = new BitmapData();
			try{
				using System.IO.Stream stream = AndroidWindow.context.Assets.Open (name);
				Bitmap bitmap = BitmapFactory.DecodeStream (stream, null, options);
				int bitmapWidth = bitmap.Width, bitmapHeight = bitmap.Height;

				int[] pixels = new int[bitmapWidth * bitmapHeight];

				// A start offset at the last row and a stride of -width write the rows bottom-up,
				// which flips the image vertically. With width 4 and height 2, source row 0 lands
				// in pixels[4..7] and row 1 in pixels[0..3].
				bitmap.GetPixels(pixels, pixels.Length - bitmapWidth, -bitmapWidth, 0, 0, bitmapWidth, bitmapHeight);
				// Android returns each pixel as an ARGB int. Swapping its lowest and third bytes,
				// while the mask keeps the rest, makes its little-endian bytes read R, G, B, A,
				// the order the Rgba/UnsignedByte upload expects.
				if ( BitConverter.IsLittleEndian)
				{
					for (int i = 0; i < pixels.Length; i++)
					{
						int pixel = pixels[i];
						pixels[i] = (pixel & -16711936) | (pixel & 255) << 16 | (pixel >> 16 & 255);
					}
				}
				// The bitmap is disposed once its pixels are copied; only the int array is kept
				// for the upload.
				bitmap.Dispose();
				
				data.pixels = pixels;
				data.width = bitmapWidth;
				data.height = bitmapHeight;
			} catch (Exception e) {
				Network.SendError ("Texture Loading: " + name, e.Message, "Error Loading Texture. Please re-install the game.");
			}
			try {
				OpenTK.Graphics.ES11.GL.TexImage2D (OpenTK.Graphics.ES11.All.Texture2D, 0, (int)OpenTK.Graphics.ES11.All.Rgba, data.width, data.height, 0, OpenTK.Graphics.ES11.All.Rgba, OpenTK.Graphics.ES11.All.UnsignedByte, data.pixels);
			} catch (Exception e) {
				Network.SendError ("Texture Binding: " + name, e.Message, "Error Binding Texture. Please re-install the game.");
			}
		}

		public static void CheckUnlock () {
		}
	}
}
