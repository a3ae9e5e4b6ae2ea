// Stand-in for the engine's Material, Shader and MaterialPropertyBlock: keep what is set on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

		/// <summary>
		/// Any name gives a shader, made on first request; the engine's Find gives null for a name
		/// with no shader.
		/// </summary>
		public static Shader Find( string name )
		{
			Shader shader;
			if ( !byName.TryGetValue( name, out shader ) )
			{
				shader = new Shader();
				shader.name = name;
				byName[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material( Shader shader )
		{
			this.shader = shader;
			name = shader == null ? "" : shader.name;
		}

		public void SetFloat( string propertyName, float value )
		{
			floats[propertyName] = value;
		}

		public bool SetPass( int pass )
		{
			return true;
		}
	}

	public class MaterialPropertyBlock
	{
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public void Clear()
		{
			colors.Clear();
			floats.Clear();
		}

		public void AddColor( string name, Color value )
		{
			colors[name] = value;
		}

		public void AddFloat( string name, float value )
		{
			floats[name] = value;
		}
	}
}
