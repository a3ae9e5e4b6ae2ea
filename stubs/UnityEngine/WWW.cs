// Stand-in for the engine's WWW and WWWForm: reads a file:// address, or makes the real http(s) request in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient();

		private volatile bool done;
		private byte[] result = new byte[0];
		private string failure;
		private readonly string url;

		public WWW( string url ) : this( url, (byte[])null )
		{
		}

		public WWW( string url, WWWForm form ) : this( url, form.data )
		{
		}

		private WWW( string url, byte[] postData )
		{
			this.url = url;
			if ( url.StartsWith( "file://", StringComparison.OrdinalIgnoreCase ) )
			{
				string path = url.Substring( "file://".Length );
				try
				{
					result = File.ReadAllBytes( path );
				}
				catch ( Exception e )
				{
					failure = "Couldn't open file " + path + ": " + e.Message;
				}
				done = true;
			}
			else
				Task.Run( () => Request( postData ) );
		}

		private async Task Request( byte[] postData )
		{
			try
			{
				HttpResponseMessage response;
				if ( postData == null )
					response = await client.GetAsync( url );
				else
				{
					ByteArrayContent content = new ByteArrayContent( postData );
					content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue( "application/x-www-form-urlencoded" );
					response = await client.PostAsync( url, content );
				}
				using ( response )
				{
					result = await response.Content.ReadAsByteArrayAsync();
					if ( !response.IsSuccessStatusCode )
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch ( Exception e )
			{
				failure = e.GetBaseException().Message;
			}
			done = true;
		}

		public bool isDone { get { return done; } }
		/// <summary>
		/// Jumps from 0 to 1 on completion; the engine reports fractions while data arrives.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done ? result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString( bytes ); } }

		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D( 2, 2 );
				tex.LoadImage( bytes );
				return tex;
			}
		}

		public AudioClip audioClip
		{
			get
			{
				// Holds none of the downloaded data, unlike the engine, which decodes the bytes
				// into the clip.
				AudioClip clip = new AudioClip();
				clip.name = url;
				return clip;
			}
		}

		public void Dispose()
		{
		}
	}

	public class WWWForm
	{
		private readonly StringBuilder fields = new StringBuilder();

		public void AddField( string fieldName, string value )
		{
			if ( fields.Length > 0 )
				fields.Append( '&' );
			fields.Append( Uri.EscapeDataString( fieldName ) ).Append( '=' ).Append( Uri.EscapeDataString( value ?? "" ) );
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes( fields.ToString() ); } }
	}
}
