// Stand-in for Unity's UI components (UnityEngine.UI: Text, Image, InputField, LayoutElement). Unity
// is not rebuilt here and nothing is drawn: each holds what the scripts set and the host reads.
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public class InputField : Behaviour
	{
		public string text = "";
	}

	public class LayoutElement : Behaviour
	{
		public bool ignoreLayout;
	}
}
