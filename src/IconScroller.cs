/*
 * Drives a horizontal carousel of level objects from one-finger touch input. Update moves the
 * objects by each drag delta, and when no single touch is active it snaps the centered object back
 * to x = 0. updateLevelObjects is the one place that moves objects and decides which index counts
 * as centered; it also reports that index to dialogRequest. toCenterStartPos records where the
 * centered object was when a gesture ended, and its side of x = 0 sets the snap direction. Setting
 * LastSelectedObjectIndex starts a coroutine that slides the carousel until that index is
 * centered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using dialogrequest;

public class IconScroller : MonoBehaviour 
{
	/// <summary>
	/// Drag distance is measured in screen pixels, while the objects' positions are in world units.
	/// </summary>
	private int selected = 1;
	[SerializeField] private float slideMagnitude;
	
	Vector2 leftFingerPos = Vector2.zero;
	Vector2 leftFingerLastPos = Vector2.zero;
	Vector2 leftFingerMovedBy = Vector2.zero;
	
	public GameObject[] levelObjects;

	[SerializeField]
	private AppsDialogRequest dialogRequest;
	
	Vector3 frontMiddle; 
    Vector3 leftMiddle; 
	Vector3 rightMiddle;
	float scrollVelocity;
	float timeTouchPhaseEnded;
	
	float slideMagnitudeX;
	float slideMagnitudeY;
    float inertiaDuration = 1f;

	float snapVelocity = 120f;	
		
	Vector3 toCenterStartPos;
	
	/// <summary>
	/// Update and updateLevelObjects do nothing until an outside caller sets Initialized to true.
	/// </summary>
	bool initialized = false;
	/// <summary>
	/// This is cleared when a touch begins outside the central rectangle, so Moved and Stationary
	/// phases are ignored until Ended or Canceled sets it again.
	/// </summary>
	bool canScroll = true;
	short lastCenteredObjectIndex = 0;
	short lastSelectedObjectIndex = 0;


    /// <summary>
    /// While this is true, Update's idle snapping is held off so that it does not fight
    /// moveToSelectedObject.
    /// </summary>
    bool isSelected = false;
    public bool isScrolling = false;

	public short LastSelectedObjectIndex
	{ 
		get 
		{ 
			return lastSelectedObjectIndex; 
		} 
		// StopCoroutine by string only stops coroutines that were started by string, which is why
		// both calls here use the name.
		set 
		{ 
			isSelected = true;
			this.lastSelectedObjectIndex = value; 
			
			StopCoroutine("moveToSelectedObject");
			StartCoroutine("moveToSelectedObject");
		} 
	}

	public short LastCenteredObjectIndex
	{ 
		get 
		{ 
			return lastCenteredObjectIndex;
		} 
		// This does not move anything; it only records where the new center object is now, which
		// snapToCenter later uses as the snap reference.
		set 
		{ 
			this.lastCenteredObjectIndex = value; 
			toCenterStartPos = levelObjects[lastCenteredObjectIndex].transform.position;
		} 
	}

    public bool IsScrolling
    {
        get
        {
            return isScrolling;
        }
        set
        {
            isScrolling = value;
        }
    }

	public bool Initialized
	{
		set
		{
			initialized = value;
		}
		get
		{
			return initialized;
		}
	}    
  
  
    void Start () 
    {
		// The three anchor points are 82 units apart on x and sit 0.1 closer to the camera on z
		// than this object. Because toCenterStartPos starts on the right, the first snap moves the
		// objects leftward.
		frontMiddle = new Vector3(0, 0, transform.position.z - 0.1f);
		leftMiddle = new Vector3(-82, 0, transform.position.z - 0.1f);
		rightMiddle = new Vector3(82, 0, transform.position.z - 0.1f);
		toCenterStartPos = rightMiddle;

    }//end void


    void Update() 
    {
		if (!initialized) { return; }
        
        if (Input.touchCount == 1)
        {
			Touch touch = Input.GetTouch(0);

			// Converting to world space lets the hit test below use scene units rather than
			// pixels.
			Vector3 touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0) );
			
			// Inertia is cleared on every frame that has exactly one touch; only the Ended branch
			// can set it again.
			scrollVelocity = 0;
			
			if (touch.phase == TouchPhase.Began) 
			{
				// A touch that begins inside this fixed world rectangle around the center snaps
				// once and allows dragging. A touch that begins anywhere else blocks dragging for
				// that whole gesture.
				if(touchWorldPos.x <= 39 && touchWorldPos.x >= -39 && touchWorldPos.y <= 17 && touchWorldPos.y >= -13)
                {
                    snapToCenter();
				}
				else
                {
					canScroll = false;
				}

				leftFingerPos = Vector2.zero;
				leftFingerLastPos = Vector2.zero;
				leftFingerMovedBy = Vector2.zero;
				
				slideMagnitudeX = 0;
				slideMagnitudeY = 0;
				
				leftFingerPos = touch.position;

			}//TouchPhase.Began
			else if ((canScroll) && (touch.phase == TouchPhase.Moved))
            {				

				// This is the delta since the last recorded position, so each frame moves the
				// objects by that frame's motion only.
				leftFingerMovedBy = touch.position - leftFingerPos;
				leftFingerLastPos = leftFingerPos;
				leftFingerPos = touch.position;
				
				slideMagnitudeX = leftFingerMovedBy.x;
				slideMagnitudeY = leftFingerMovedBy.y;
                // Only a rightward move of more than 100 px within one frame sets this flag;
                // leftward drags never set it.
                if(slideMagnitudeX > 100)
                {
                    isScrolling = true;
                }
				
				// The 0.1 scale turns pixels into world units, so a 50 px drag moves the objects 5
				// units.
				updateLevelObjects( slideMagnitudeX * 0.1f );
				
			}//TouchPhase.Moved
			else if ((canScroll) && (touch.phase == TouchPhase.Stationary))
            {

				leftFingerLastPos = leftFingerPos;
				leftFingerPos = touch.position;
				
				slideMagnitudeX = 0;
				slideMagnitudeY = 0;

			}//TouchPhase.Stationary
			else if ( (touch.phase == TouchPhase.Ended) || (touch.phase == TouchPhase.Canceled) )
            {
				canScroll = true;
                isScrolling = false;
				
				slideMagnitudeX = 0;
				slideMagnitudeY = 0;
				
				// The delta kept from the last Moved frame becomes the release speed. For example,
				// 10 px over a deltaTime of 0.02 s gives 500, and 500 × 0.01 = 5.
				slideMagnitudeX = leftFingerMovedBy.x;
				
				if (Mathf.Abs(slideMagnitudeX) >= 4f) 
				{
					scrollVelocity = ((int)(slideMagnitudeX / touch.deltaTime)) * 0.01f;
				}
				
				// Recording the center object's position on release sets which side snapToCenter
				// will approach x = 0 from.
				toCenterStartPos = levelObjects[lastCenteredObjectIndex].transform.position;
				timeTouchPhaseEnded = Time.time;

			}//TouchPhase.Ended
			
		}//if (Input.touchCount == 1)
		//free run
		else 
		{
          	// With zero touches or two or more, this runs every frame until the center object sits
          	// exactly at x = 0.
          	if(levelObjects[lastCenteredObjectIndex].transform.position.x != frontMiddle.x && !isSelected)
            {
                snapToCenter();
            }
        }//else - if no touches found
		
    }//Update
    
    
    

	private IEnumerator moveToSelectedObject()
	{
		// Each frame moves the carousel by 120 units per second toward the target. The loop ends
		// when updateLevelObjects changes lastCenteredObjectIndex to the selected index.
		while(LastSelectedObjectIndex != lastCenteredObjectIndex)
		{
		

			// A lower target index lies to the left, so the objects move right (+x) to bring it to
			// the center, and the reverse holds for a higher index.
			if(LastSelectedObjectIndex < lastCenteredObjectIndex)
			{
				updateLevelObjects( snapVelocity * Time.deltaTime );
			}
			else if(LastSelectedObjectIndex > lastCenteredObjectIndex)
			{
				updateLevelObjects( -snapVelocity * Time.deltaTime );
			}

			
			yield return null;
		}

        isSelected = false;
	}//end void


    private IEnumerator touchDelay()
    {
        yield return new WaitForSeconds(0.5f);
    }
    

	/// <summary>
	/// This advances one frame of snapping. It passes false so the center index cannot change
	/// mid-snap, and it calls setItemsPositions to place the object exactly once it has crossed x =
	/// 0. If toCenterStartPos.x is exactly 0, it does nothing.
	/// </summary>
	private void snapToCenter()
    {
		if (toCenterStartPos.x < frontMiddle.x) 
		{
            Vector3 currObjectPos = levelObjects[lastCenteredObjectIndex].transform.position;
            if (currObjectPos.x < 0)
            {
				updateLevelObjects( snapVelocity * Time.deltaTime, false );
			}
			else
            {
				setItemsPositions();
			}
		}
		else if (toCenterStartPos.x > frontMiddle.x) 
		{
            if (levelObjects[lastCenteredObjectIndex].transform.position.x > 0)
            {
				updateLevelObjects( -snapVelocity * Time.deltaTime, false );
			}
			else
            {
				setItemsPositions();
			}
        }
        
    }//end void
    
    
    public void setItemsPositions()
    {
		// Every lower-index object is set 82 units left of the center, and every higher-index
		// object 82 units right of it, with the same y and z as the center.
		levelObjects[lastCenteredObjectIndex].transform.position = frontMiddle;
		toCenterStartPos = frontMiddle;
			
		
		for (int i = lastCenteredObjectIndex; i > 0; i--) 
		{
			levelObjects[i - 1].transform.position = new Vector3(levelObjects[lastCenteredObjectIndex].transform.position.x +
			                                                     (leftMiddle.x - frontMiddle.x),
			                                                     levelObjects[lastCenteredObjectIndex].transform.position.y,
			                                                     levelObjects[lastCenteredObjectIndex].transform.position.z);
		}
		
		for (int i = lastCenteredObjectIndex; i < levelObjects.Length - 1; i++) 
		{
			levelObjects[i + 1].transform.position = new Vector3(levelObjects[lastCenteredObjectIndex].transform.position.x +
			                                                     (rightMiddle.x - frontMiddle.x),
			                                                     levelObjects[lastCenteredObjectIndex].transform.position.y, 
			                                                     levelObjects[lastCenteredObjectIndex].transform.position.z);
		}
    }//end void


	/// <summary>
	/// The three coroutines run at once, and their timers decide the order of the simulated
	/// movement.
	/// </summary>
	public void startScrollSimulation()
	{
		StartCoroutine("swipeSimulation");
		StartCoroutine("swipeSimulationReverse");
		StartCoroutine("swipeSimulationStop");
	}

	IEnumerator swipeSimulation()
	{
		while(true)
		{
			// The 0.01 s wait lasts at least one frame, so the speed of this drift depends on the
			// frame rate.
			yield return new WaitForSeconds(0.01f);
			updateLevelObjects(-0.5f);
		}
	}

	IEnumerator swipeSimulationReverse()
	{
		yield return new WaitForSeconds(8f);
		StopCoroutine("swipeSimulation");

		while(true)
		{
			yield return new WaitForSeconds(0.01f);
			updateLevelObjects(0.5f);
		}
	}

	IEnumerator swipeSimulationStop()
	{
		// At 7 s this stops both the forward loop and the reverse coroutine, then records the
		// center object's position as the snap reference.
		yield return new WaitForSeconds(7f);

		StopCoroutine("swipeSimulation");
		StopCoroutine("swipeSimulationReverse");

		toCenterStartPos = levelObjects[lastCenteredObjectIndex].transform.position;
	}

	private void updateLevelObjects(float slideMagnitudeX, bool updateCenterIndex = true)
    {
		if (!initialized)
			return;

		
		//---check for left box
		if (lastCenteredObjectIndex == 0 && slideMagnitudeX > 0) 
		{
			Vector3 firstItemPos = levelObjects[0].transform.position;
			if (firstItemPos.x > (frontMiddle.x + 1) )
				return;
		}//---left box.
		
		
		//---check for right box
		if (lastCenteredObjectIndex == levelObjects.Length - 1 && slideMagnitudeX < 0) 
		{
			Vector3 lastItemPos = levelObjects[lastCenteredObjectIndex].transform.position;
			if (lastItemPos.x < (frontMiddle.x - 1) )
				return;
		}//---right box
		

        

		// The moved range grows outward from the center. For example, with the center at index 2
		// and x = 0, index 1 at -82 and index 3 at 82, bottom becomes 1 and top becomes 3, so only
		// those three objects move.
		int bottomArrayIndex = lastCenteredObjectIndex;
		int topArrayIndex = lastCenteredObjectIndex;
		
        for (int i = lastCenteredObjectIndex; i > 0; i--)
        {
            Vector3 pos = levelObjects[i].transform.position;
            if (pos.x >= frontMiddle.x)
            {
                bottomArrayIndex--;
            }

        }//for (int i = lastCenteredObjectIndex; i > 0; i--)


        for (int i = lastCenteredObjectIndex; i < levelObjects.Length - 1; i++)
        {
            Vector3 pos = levelObjects[i].transform.position;
            if (pos.x <= frontMiddle.x)
            {
                topArrayIndex++;
            }

        }//for (int i = lastCenteredObjectIndex; i < levelObjects.Length - 1; i++)

        if (topArrayIndex < bottomArrayIndex)
        {
            topArrayIndex = bottomArrayIndex;
        }


        for (short i = (short)bottomArrayIndex; i <= (short)topArrayIndex; i++)
        {
            GameObject obj = levelObjects[i];
            Vector3 pos = obj.transform.position;

            pos.x += slideMagnitudeX;
            obj.transform.position = pos;
			
			if (updateCenterIndex)
			{
				// Objects are compared one by one as they move, so the center passes to whichever
				// object is now closest to x = 0. That updates the snap reference and the icon set
				// that dialogRequest shows.
				if ( Mathf.Abs(frontMiddle.x - obj.transform.position.x) <
				        Mathf.Abs(frontMiddle.x - levelObjects[lastCenteredObjectIndex].transform.position.x) ) 
				{
					lastCenteredObjectIndex = i;


                    Debug.Log(""+lastCenteredObjectIndex+"~~~~~~~~~~~~~");
					Debug.Log("Center Vector:" + toCenterStartPos);
                   

					toCenterStartPos = obj.transform.position;

                    dialogRequest.CurrentIconSet = lastCenteredObjectIndex;
				}
			}//if (updateCenterIndex)
        }//for (int i = bottomArrayIndex; i <= topArrayIndex; i++)
    }//end void 

    
}//
