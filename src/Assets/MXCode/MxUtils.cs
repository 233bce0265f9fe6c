/*
 * Pixels per world unit: screen height over the orthographic camera's visible height.
 */
using UnityEngine;

public class MxUtils
{
	public static float ScreenRatio
	{
		get
		{
			return Screen.height / (2f * Camera.main.orthographicSize);
		}
	}
}
