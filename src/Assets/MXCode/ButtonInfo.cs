/*
 * Shared static state: a current button and whether clicks are allowed.
 */
using UnityEngine;

public class ButtonInfo
{
	public static GameObject CurrentButton;
	public static bool ClickAble = true;
}
