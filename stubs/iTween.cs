// Replaces the iTween plug-in: ValueTo and ScaleTo tween over the frames, with the two ease curves the game uses.
// Each tween is a component on its target; a new one ends the one of the same kind running there.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeOutQuart,
		easeOutExpo
	}

	private Hashtable m_args;
	private float m_start;
	private bool m_begun;
	private Vector3 m_from;
	private Vector3 m_to;

	public static Hashtable Hash(params object[] p_args)
	{
		Hashtable args = new Hashtable();
		for (int i = 0; i < p_args.Length; i += 2)
		{
			args[p_args[i]] = p_args[i + 1];
		}
		return args;
	}

	public static void ValueTo(GameObject p_target, Hashtable p_args)
	{
		Launch(p_target, p_args).m_to = new Vector3((float)p_args["to"], 0, 0);
	}

	public static void ScaleTo(GameObject p_target, Hashtable p_args)
	{
		Launch(p_target, p_args).m_to = (Vector3)p_args["scale"];
	}

	private static iTween Launch(GameObject p_target, Hashtable p_args)
	{
		iTween old = p_target.GetComponent<iTween>();
		if (old && old.m_args.ContainsKey("scale") == p_args.ContainsKey("scale"))
		{
			Destroy(old);
		}
		iTween tween = p_target.AddComponent<iTween>();
		tween.m_args = p_args;
		tween.m_start = tween.Now();
		return tween;
	}

	private float Now()
	{
		return m_args.ContainsKey("ignoretimescale") ? Time.realtimeSinceStartup : Time.time;
	}

	private float Get(string p_key)
	{
		return m_args.ContainsKey(p_key) ? Convert.ToSingle(m_args[p_key]) : 0;
	}

	void Update()
	{
		float t = (Now() - m_start - Get("delay")) / Get("time");
		if (t < 0)
		{
			return;
		}
		if (!m_begun)
		{
			m_begun = true;
			m_from = m_args.ContainsKey("from") ? new Vector3(Get("from"), 0, 0) : transform.localScale;
		}
		float e = Math.Min(t, 1);
		// Any ease type other than easeOutQuart gets the easeOutExpo curve here, unlike the iTween
		// plug-in, which has its own curve for each type.
		e = string.Equals(m_args["easetype"]?.ToString(), "easeOutQuart", StringComparison.OrdinalIgnoreCase)
			? 1 - (float)Math.Pow(1 - e, 4) : e == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * e);
		Vector3 value = m_from * (1 - e) + m_to * e;
		if (m_args.ContainsKey("scale"))
		{
			transform.localScale = value;
		}
		else
		{
			gameObject.SendMessage((string)m_args["onupdate"], value.x);
		}
		if (t >= 1)
		{
			Destroy(this);
			if (m_args.ContainsKey("oncomplete"))
			{
				((GameObject)m_args["oncompletetarget"] ?? gameObject).SendMessage((string)m_args["oncomplete"]);
			}
		}
	}
}
