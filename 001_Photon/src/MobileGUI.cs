/*
 * Turns screen touches into press and release messages for six on-screen buttons. Start projects
 * each button collider's bounds through guiCam into a screen rectangle. Update then tests every
 * touch against those rectangles, sending OnPress(true) when a button becomes held and
 * OnPress(false) when no touch covers it any longer. The pressed flags remember the last state
 * sent, so each change is sent only once, and OnDisable releases every button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class MobileGUI : MonoBehaviour {
	
	public static MobileGUI SP;
	public Camera guiCam;
	public GameObject shootButton;
	public GameObject leftButton;
	public GameObject rightButton;
	public GameObject gasButton;
	public GameObject reverseButton;
	public GameObject boostButton;
	
	/// <summary>
	/// The screen rectangles are static, so all instances share them and they keep the last values
	/// computed; they stay empty until Start runs.
	/// </summary>
	static Rect buttonShoot = new Rect(0f,0f,0f,0f);
	static Rect buttonLeft = new Rect(0f,0f,0f,0f);
	static Rect buttonRight = new Rect(0f,0f,0f,0f);
	static Rect buttonGas = new Rect(0f,0f,0f,0f);
	static Rect buttonReverse = new Rect(0f,0f,0f,0f);
	static Rect buttonBoost = new Rect(0f,0f,0f,0f);
	
	bool leftPressed = false;
	bool rightPressed = false;
	bool gasPressed = false;
	bool reversePressed = false;
	bool boostPressed = false;
	bool shootPressed = false;

	void Awake() 
	{
		SP = this;
	}
	
	IEnumerator Start() 
	{
		// Waits one frame so the button colliders have their first-frame positions before their
		// bounds are measured.
		yield return 0;
		
		buttonLeft = BoundsToScreenRect( guiCam, leftButton.GetComponent<Collider>().bounds );
		buttonRight = BoundsToScreenRect( guiCam, rightButton.GetComponent<Collider>().bounds);
		buttonGas = BoundsToScreenRect( guiCam, gasButton.GetComponent<Collider>().bounds);
		buttonReverse = BoundsToScreenRect( guiCam, reverseButton.GetComponent<Collider>().bounds);
		buttonBoost = BoundsToScreenRect( guiCam, boostButton.GetComponent<Collider>().bounds);
		buttonShoot = BoundsToScreenRect( guiCam, shootButton.GetComponent<Collider>().bounds);
		
		// The rectangles are still computed on other platforms, but Update then stops running
		// there.
		if ( !GameUtils.IsMobile() )
			enabled = false;
	}
	
	public void OnDisable()
	{
		// Releases every held button when the script turns off, so no button is left reporting a
		// press.
		if ( GameUtils.IsMobile() )
		{
			leftPressed = false;
			rightPressed = false;
			gasPressed = false;
			reversePressed = false;
			boostPressed = false;
			shootPressed = false;
			
			leftButton.SendMessage("OnPress", false);
			rightButton.SendMessage("OnPress", false);
			gasButton.SendMessage("OnPress", false);
			reverseButton.SendMessage("OnPress", false);
			boostButton.SendMessage("OnPress", false);
			shootButton.SendMessage("OnPress", false);
		}
	}
	
	void Update()
	{
		bool left = false;
		bool right = false;
		bool gas = false;
		bool reverse = false;
		bool boost = false;
		bool shoot = false;
		
		// Several touches on one button count as a single press, and a touch inside overlapping
		// rectangles presses each of those buttons.
		for (int i = 0;i < Input.touches.Length; i++) 
		{
			Touch touch = Input.touches[i];
			
			if ( PositionInsideRect( touch.position, buttonLeft) ) 
			{
				left = true;
				if( !leftPressed )
				{
					leftPressed = true;
					leftButton.SendMessage("OnPress", true);
				}
			}
			
			if ( PositionInsideRect( touch.position, buttonRight) ) 
			{
				right = true;
				if( !rightPressed )
				{
					rightPressed = true;
					rightButton.SendMessage("OnPress", true);
				}
			}
			
			if ( PositionInsideRect( touch.position, buttonGas) ) 
			{
				gas = true;
				if( !gasPressed )
				{
					gasPressed = true;
					gasButton.SendMessage("OnPress", true);
				}
			}
			
			if ( PositionInsideRect( touch.position, buttonReverse) ) 
			{
				reverse = true;
				if( !reversePressed )
				{
					reversePressed = true;
					reverseButton.SendMessage("OnPress", true);
				}
			}
			
			if ( PositionInsideRect( touch.position, buttonBoost) ) 
			{
				boost = true;
				if( !boostPressed )
				{
					boostPressed = true;
					boostButton.SendMessage("OnPress", true);
				}
			}	
			
			if ( PositionInsideRect( touch.position, buttonShoot) ) 
			{
				shoot = true;
				if( !shootPressed )
				{
					shootPressed = true;
					shootButton.SendMessage("OnPress", true);
				}
			}	
		}
		
		// A button flagged as pressed that no touch covered this frame is released.
		if( leftPressed && !left )
		{
			leftPressed = false;
			leftButton.SendMessage("OnPress", false);
		}
		if( rightPressed && !right )
		{
			rightPressed = false;
			rightButton.SendMessage("OnPress", false);
		}
		if( gasPressed && !gas )
		{
			gasPressed = false;
			gasButton.SendMessage("OnPress", false);
		}
		if( reversePressed && !reverse )
		{
			reversePressed = false;
			reverseButton.SendMessage("OnPress", false);
		}
		if( boostPressed && !boost )
		{
			boostPressed = false;
			boostButton.SendMessage("OnPress", false);
		}
		if( shootPressed && !shoot )
		{
			shootPressed = false;
			shootButton.SendMessage("OnPress", false);
		}
	}

	private static Rect BoundsToScreenRect(Camera cam, Bounds bounds)
	{
		// Projects opposite corners of the bounds. For example, min (100, 50) and max (300, 150)
		// give Rect(100, 50, 200, 100); this relies on max landing above and to the right of min
		// on screen.
		Vector3 max = bounds.center + bounds.extents;
		Vector3 min = bounds.center - bounds.extents;
	
		max = cam.WorldToScreenPoint(max);
		min = cam.WorldToScreenPoint(min);
		return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
	}
	
	bool PositionInsideRect(Vector3 pos, Rect rec)
	{
		// The comparisons are strict, so a touch exactly on an edge counts as outside.
		return ( (pos.x > rec.xMin) && (pos.x < rec.xMax) && (pos.y > rec.yMin) && (pos.y < rec.yMax) );
	}
	
	void OnPress_HornButton () 
	{
		if( GameManager.SP && GameManager.SP.GetPlayer() )
			GameManager.SP.GetPlayer().GetComponent<VehicleSound>().DoHorn();
	}
}
