/*
 * Static fields shared by every scene; MxMainUI uses isSoundLoad so audio clips are loaded only
 * once per run.
 */
using UnityEngine;

public class MxGlobalVar
{
	public static float platformLimit = 683f;
	public static float aspectRatio = 1.778f;

	public static bool isFlying;
	public static bool isProtected;
	public static bool isPause;
	
	public static float currentScore;
	public static float behindScore;
	public static int highScore;
	public static int totalPlatform;

	public static bool isSoundLoad;
}
