// Stand-in for HyphenationJpn, the Japanese line-breaking script: it leaves the text as it is, as breaking lines needs the renderer's font metrics, which the stand-in player doesn't have.
namespace CyvaDex
{
	public class HyphenationJpn : UnityEngine.MonoBehaviour
	{
		public void setText() { }
	}
}
