/*
 * Forwards this camera's pre-render callback to LobiRec.CameraPreRender.
 */
using UnityEngine;

namespace Beltelio.Lobi.SDK
{
	public class LobiRecCamera : MonoBehaviour
	{
		void OnPreRender()
		{
			LobiRec.CameraPreRender();
		}
	}
}
