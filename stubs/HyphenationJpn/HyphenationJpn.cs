// Stand-in for HyphenationJpn, the Japanese line-breaking script: breaking lines needs the renderer's
// font metrics, which the stand-in player doesn't have, so the text is left as it is.
namespace CyvaDex
{
	public class HyphenationJpn : UnityEngine.MonoBehaviour
	{
		public void setText() { }
	}
}
