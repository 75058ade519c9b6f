namespace bririlin.unity.graphics
{
	// The depth that the meshes drawn next are sorted by.
	public class MeshManager
	{
		internal const int DEPTH_FRONT = int.MaxValue;

		int depth_;

		public void SetDepth(int depth, bool relative)
		{
			depth_ = relative ? depth_ + depth : depth;
		}

		public void SetDepthFront() { depth_ = DEPTH_FRONT; }

		internal int GetDepth() { return depth_; }
	}
}
