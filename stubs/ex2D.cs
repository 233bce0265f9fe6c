// Replaces ex2D's sprite and atlas. There is no art here: an atlas carries only its element names.
using System;
using UnityEngine;

public class exAtlas
{
	public string[] elements;

	public int GetIndexByName(string p_name)
	{
		return Array.IndexOf(elements, p_name);
	}
}

public class exSprite : MonoBehaviour
{
	public exAtlas atlas;
	public int index;
	public Vector2 scale = Vector2.one;
	public Color color = new Color(1, 1, 1, 1);

	public void SetSprite(exAtlas p_atlas, int p_index)
	{
		atlas = p_atlas;
		index = p_index;
	}
}
