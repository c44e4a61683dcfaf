// Stand-in for the video-recording SDK: it records nothing, and counts the frames that the camera offers it.
namespace Beltelio.Lobi.SDK
{
	public class LobiRec
	{
		public static int frames;

		public static void CameraPreRender()
		{
			frames++;
		}
	}
}
