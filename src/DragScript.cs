/*
 * Lets a UI element be pressed and dragged with the mouse, and routes each press, drag and release
 * by the current GameDecider level. Levels 3, 5 and 6 move the element directly and report its
 * spriteNumber on release. Levels 7 to 10 leave movement to their game: they send the element on
 * press and the pointer-plus-offset position on drag and release. Other levels ignore input. The
 * level is read fresh from the GameDecider object at every event, so a level change takes effect
 * on the next press, drag or release.
 */
using UnityEngine;
using com.ootii.Messages;

/// <summary>
/// OnMouseDown, OnMouseDrag and OnMouseUp only fire on objects with a collider, so this makes sure
/// one is present.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]


public class DragScript : MonoBehaviour {
   
	private Vector3 screenPoint;
	/// <summary>
	/// World-space gap between the object and the pointer at press time, added back on every drag
	/// so the grab point stays under the pointer.
	/// </summary>
	private Vector3 offset;
    /// <summary>
    /// Sent as message data on release in levels 3, 5 and 6 to identify this element to the
    /// listening game.
    /// </summary>
    public int spriteNumber;
    public string name;
    private MainAppManager mainAppManager;
	
	
	
	
	void Awake(){
		// Requires an active scene object named MainAppManager carrying that component.
		mainAppManager = GameObject.Find("MainAppManager").GetComponent<MainAppManager>();
		float width = gameObject.GetComponent<RectTransform>().rect.width;
		float height = gameObject.GetComponent<RectTransform>().rect.height;
		// Sizes the collider to the element's rect so the whole visible area receives mouse
		// events; the rect is read only here in Awake.
		gameObject.GetComponent<BoxCollider2D>().size = new Vector2(width, height);
	}
	
	void OnMouseDown(){
		// Example: an object at world (2.5, 1, 0) pressed with the pointer at (2, 1, 0) gives an
		// offset of (0.5, 0, 0).
		offset = gameObject.transform.position-Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
		Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);

             Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;

             // Only levels 7 to 10 react to a press, each sending this game object so its game
             // knows which element is held.
             switch (GameObject.Find("GameDecider").GetComponent<GameDecider>().levelNum)
             {
                 case 0://bubble
                     break;
                 case 1://size
                     break;
                 case 2://most	least 
                     break;
                 case 3://missing num
                     break;
                 case 4://next pattern 
                     break;
                 case 5://first letter
                     break;
                 case 6://spell
                     break;
                 case 7:
                     MessageDispatcher.SendMessage(this, "ShapeGameDown", gameObject, 0f);
                     break;
                 case 8:
                     MessageDispatcher.SendMessage(this, "NumberMatchGameDown", gameObject, 0f);
                     break;
                 case 9:
                     MessageDispatcher.SendMessage(this, "ObjectMatchGameDown", gameObject, 0f);
                     break;
                 case 10:
                     MessageDispatcher.SendMessage(this, "ColorMatchGameDown", gameObject, 0f);
                     break; 

                 default:
                     break;
             }
	}
	
	void OnMouseDrag(){
		
		Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);

             // Continuing the example, a pointer at (4, 1, 0) yields (4.5, 1, 0), keeping the same
             // half-unit gap.
             Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;
             int num = GameObject.Find("GameDecider").GetComponent<GameDecider>().levelNum;
             print(num);
             switch (num)
             {
                 case 0://bubble
                     break;
                 case 1://size
                     break;
                 case 2://most	least 
                     break;
                 case 3://missing num
                     // Levels 3, 5 and 6 move the element themselves; in levels 7 to 10 the
                     // position is only sent, so the listening game decides whether anything
                     // moves.
                     transform.position = curPosition;
                     break;
                 case 4://next pattern 
                     break;
                 case 5://first letter
                     transform.position = curPosition;
                     break;
                 case 6://spell
                     transform.position = curPosition;
                     break;
                 case 7:
                     MessageDispatcher.SendMessage(this, "ShapeGameDrag", curPosition, 0f);
                     break;
                 case 8:
                     MessageDispatcher.SendMessage(this, "NumberMatchGameDrag", curPosition, 0f);
                     break;
                 case 9:
                     MessageDispatcher.SendMessage(this, "ObjectMatchGameDrag", curPosition, 0f);
                     break;
                 case 10:
                     MessageDispatcher.SendMessage(this, "ColorMatchGameDrag", curPosition, 0f);
                     break; 

                 default:
                     break;
             }
	}
	
	void OnMouseUp(){
		Debug.Log("sticker placed");
		// The level is read again at release; if it changed during the drag, the release goes to
		// the new level's handler.
		switch (GameObject.Find("GameDecider").GetComponent<GameDecider>().levelNum)
                 {
                     case 0://bubble
                         break;
                     case 1://size
                         break;
                     case 2://most	least 
                         break;
                     case 3://missing num
                         // Levels 3, 5 and 6 report only spriteNumber; where the element was
                         // dropped is not part of the message.
                         MessageDispatcher.SendMessage(this,"dropNumber",spriteNumber,0f);
                         break;
                     case 4://next pattern 
                         break;
                     case 5://first letter
                         MessageDispatcher.SendMessage(this, "FistLetterDrop", spriteNumber, 0f);
                         break;
                     case 6://spell
                         MessageDispatcher.SendMessage(this, "SpellingDrop", spriteNumber, 0f);
                         break;
                     case 7:
                         Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);

                         // Recomputes the release position with the press offset, the same way
                         // OnMouseDrag does.
                         Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;
                         MessageDispatcher.SendMessage(this, "ShapeGameUp", curPosition, 0f);
                         break;
                     case 8:
                         Vector3 curScreenPoint2 = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);

                         Vector3 curPosition2 = Camera.main.ScreenToWorldPoint(curScreenPoint2) + offset;
                         MessageDispatcher.SendMessage(this, "NumberMatchGameUp", curPosition2, 0f);
                         break;
                     case 9:
                         Vector3 curScreenPoint3 = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);

                         Vector3 curPosition3 = Camera.main.ScreenToWorldPoint(curScreenPoint3) + offset;
                         MessageDispatcher.SendMessage(this, "ObjectMatchGameUp", curPosition3, 0f);
                         break;
                     case 10:
                         Vector3 curScreenPoint4 = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);

                         Vector3 curPosition4 = Camera.main.ScreenToWorldPoint(curScreenPoint4) + offset;
                         MessageDispatcher.SendMessage(this, "ColorMatchGameUp", curPosition4, 0f);
                         break; 

                     default:
                         break;
                 }
	}
	

}
