/*
 * Touch and mouse button that shrinks to 0.85 when pressed and springs back to 1 on release. It
 * fires its registered click actions only after the spring-back tween completes, and only if the
 * press ended on the button. On iPhone and Android, the shared ButtonInfo fields allow one pressed
 * button at a time. Update cancels the press when the first touch moves outside a screen rectangle
 * computed from the collider.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SmartLocalization;

public class MxButton : MonoBehaviour
{
	public bool IsLoadLevel;
	public string LevelName = string.Empty;

	private GameObject m_button;
	private exSprite m_buttonSprite;
	private float m_scaleValue;
	private bool m_isButtonClick; //檢查是否是按鈕觸發
	private bool m_isClicked;
	private Rect m_buttonRect; //按鈕範圍

	private List<Action<MxButton>> m_clickEvents;
	private BoxCollider m_collider;
	private Transform m_transform;

	// Use this for initialization
	void Awake ()
	{
		m_button = gameObject;
		m_buttonSprite = this.GetComponent<exSprite>();
		m_clickEvents = new List<Action<MxButton>>();
		m_collider = collider as BoxCollider;
		m_transform = transform;
		// The screen rectangle is built 0.1 s after Awake, so until then the bounds check in
		// Update uses an all-zero Rect.
		Invoke("getRect",0.1f);
	}

	void Start ()
	{
		if(IsLoadLevel)
		{
			// Clearing drops actions registered before this Start, leaving the scene load as the
			// only click action.
			m_clickEvents.Clear();
			AddClickEvent(a=>{
				Application.LoadLevel(LevelName);
			});
		}

		m_scaleValue = 1.0f;
		m_isButtonClick = false;
		m_isClicked = false;
	}

	void getRect()
	{
		// World-space collider bounds are scaled by MxUtils.ScreenRatio and offset by half the
		// screen, treating the world origin as the screen center.
		m_buttonRect = new Rect(
			(m_transform.position.x + m_collider.center.x - m_collider.size.x/2) * MxUtils.ScreenRatio + Screen.width/2,
			(m_transform.position.y + m_collider.center.y - m_collider.size.y/2) * MxUtils.ScreenRatio + Screen.height/2,
			m_collider.size.x*MxUtils.ScreenRatio,m_collider.size.y*MxUtils.ScreenRatio);
	}

	void Update ()
	{
		if(ButtonInfo.CurrentButton == m_button && Input.touches.Length>0)
		{
			Touch t = Input.touches[0];
			if(t.phase == TouchPhase.Moved)
			{
				if(t.position.x < m_buttonRect.x || t.position.x > m_buttonRect.xMax ||
				   t.position.y < m_buttonRect.y || t.position.y > m_buttonRect.yMax)
				{
					ButtonInfo.CurrentButton = null;
					OnMouseExit();
				}
			}
			else if(t.phase == TouchPhase.Ended)
			{
				OnMouseUp();
			}
			else if(t.phase == TouchPhase.Canceled)
			{
				ButtonInfo.CurrentButton = null;
				OnMouseExit();
			}
		}
	}

	public void AddClickEvent(Action<MxButton> p_clickEvent)
	{
		m_clickEvents.Add(p_clickEvent);
	}

	private void triggerEvent(List<Action<MxButton>> p_events)
	{
		foreach(Action<MxButton> a in p_events)
		{
			a(this);
		}
	}

	public void OnMouseDown()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android ){
			// Ignored while another button is held or a click is still finishing; ClickAble is
			// restored in CheckClick or OnMouseUp.
			if(ButtonInfo.CurrentButton || !ButtonInfo.ClickAble ) return;
			ButtonInfo.ClickAble = false;
			ButtonInfo.CurrentButton = gameObject;
		}

		m_isButtonClick = true;
		ScaleDown();
	}

	void OnMouseExit()
	{
		if(m_isButtonClick)
		{
			ButtonInfo.CurrentButton = null;
			m_isButtonClick = false;

			ScaleUp();
		}
	}

	void OnMouseUp()
	{
		ButtonInfo.CurrentButton = null;

		// Only a release after this button's own press counts as a click; a stray release just
		// unlocks ClickAble.
		if(m_isButtonClick)
		{
			m_isClicked = true;
			m_isButtonClick = false;
			ScaleUp();
		}
		else
		{
			ButtonInfo.ClickAble = true;
		}
	}

	private void ScaleDown()
	{
		iTween.ValueTo(m_button,iTween.Hash("from",m_scaleValue,"to",0.85f,"time",0.15f,"onupdate","UpdateScale","easetype","easeoutquart","ignoretimescale",true));
	}

	private void ScaleUp()
	{
		// On completion iTween calls CheckClick, so click actions run after the release animation
		// rather than at touch end.
		iTween.ValueTo(m_button,iTween.Hash("from",0.85f,"to",1.0f,"time",0.15f,"onupdate","UpdateScale","oncomplete","CheckClick","easetype","easeoutquart","ignoretimescale",true));
	}

	private void UpdateScale(float p_updatedValue)
	{
		m_scaleValue = p_updatedValue;
		m_buttonSprite.scale = Vector2.one*p_updatedValue;
	}

	private void CheckClick()
	{
		ButtonInfo.ClickAble = true;

		if(m_isClicked)
		{
			m_isClicked = false;
			triggerEvent(m_clickEvents);
		}
	}
}
