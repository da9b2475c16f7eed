/*
 * Opens the system share chooser with a plain-text body of Message, a space and LinkUri. Message
 * also serves as the chooser's title.
 */
using System;
using Core.Classes.Platform;
using Android.Content;

namespace Core.Classes.Platform
{
	public class ShareLinkTask
	{
		public string Title;
		public Uri LinkUri;
		public string Message;

		public ShareLinkTask ()
		{
			
		}
		
		public void Show () {
			string shareBody = this.Message + " " + this.LinkUri;
		    Intent sharingIntent = new Intent(Intent.ActionSend); 
		    sharingIntent.SetType("text/plain");
		    
		    sharingIntent.PutExtra(Intent.ExtraText, shareBody); 
		    AndroidBase.AndroidWindow.context.StartActivity(Intent.CreateChooser(sharingIntent, Message));
		}
	}
}
