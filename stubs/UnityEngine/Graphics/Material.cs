// Engine stand-in: UnityEngine.Material and Shader (plain: they keep their properties, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		Shader() { }
		// Every name is taken as a built-in shader; the same name gives the same shader.
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s) || s == null) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;

		public Material(Shader shader) { }
		public Material(Material source)
		{
			color = source.color; mainTexture = source.mainTexture; name = source.name;
		}
	}
}
