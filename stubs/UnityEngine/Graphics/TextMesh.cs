// Engine stand-in: UnityEngine.TextMesh and Font (plain: they keep their settings, nothing is drawn).
namespace UnityEngine
{
	public sealed class Font : Object
	{
		public Font(string name) { this.name = name; }
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
	}
}
