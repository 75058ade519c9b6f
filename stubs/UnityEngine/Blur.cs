// Stand-in for Unity's standard asset image effect Blur (the engine stand-in draws no camera image, so it only keeps its settings).
namespace UnityStandardAssets.ImageEffects
{
	public class Blur : UnityEngine.MonoBehaviour
	{
		public int iterations = 3;
		public float blurSpread = 0.6f;
		public UnityEngine.Shader blurShader;
	}
}
