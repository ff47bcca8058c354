// Engine stand-in: UnityEngine.TextMesh and Font (plain: they keep their settings, nothing is drawn).
namespace UnityEngine
{
	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public Material material;
		public string[] fontNames = new string[0];
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public float characterSize = 1f;
		public int fontSize;
		public float offsetZ;
		public float lineSpacing = 1f;
		public float tabSize = 4f;
		public bool richText = true;
		public Font font;
	}
}
