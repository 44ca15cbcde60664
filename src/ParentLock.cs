/*
 * Guards outbound actions behind a birth-year check. A "PARENTGATE" message carries a destination
 * key. If the gate flag for the current platform is off, the request is approved at once.
 * Otherwise the panel opens, and checkYearBirth must accept a four-digit year within [oldestYear,
 * validYear]. Each failed entry sends "OnShakeParent", which shakes the panel and then closes it.
 * Approval hides the panel and forwards the key as a lowercase word on "PARENTGATERETURN" or
 * "OnParentRemoveAds", or sends "OnGoToLink".
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using com.ootii.Messages;



public class ParentLock : MonoBehaviour {
	
	public GameObject popUpPanel;
	public InputField textInput;
	AudioSource audioPlayer;
	public int oldestYear; 
	public int validYear; 
	public bool AndroidParentGate;
	public bool IOSParentGate;

	/// <summary>
	/// Destination key from the last PARENTGATE message; parentGateApproved reads it to choose the
	/// outgoing message.
	/// </summary>
	private string goingTo;



	/// <summary>
	/// Duration, per-axis strength and vibrato passed to DOShakePosition when a wrong year is
	/// entered.
	/// </summary>
	public float ShakeTime = 0.5f;
	public int vibration = 100;
	public Vector3 positionVibrate = new Vector3(1f,0f,0f);

	// Use this for initialization
	void Start () {
		popUpPanel.SetActive(false);
        audioPlayer = gameObject.GetComponent<AudioSource>();
		
	}	
	
	void OnEnable(){
		MessageDispatcher.AddListener ("OnShakeParent", OnShakeParent, true);
		MessageDispatcher.AddListener("PARENTGATE",OnShowParentGate,true);
		MessageDispatcher.AddListener("PARENTGATEHIDE",OnHideParentGate,true);
		
	}
	void OnDisable(){
		MessageDispatcher.RemoveListener("OnShakeParent", OnShakeParent,true);
		MessageDispatcher.RemoveListener("PARENTGATE",OnShowParentGate,true);
		MessageDispatcher.RemoveListener("PARENTGATEHIDE",OnHideParentGate,true);
	}

	public void OnShakeParent(IMessage rMessage)
	{
		print("shake");
		popUpPanel.transform.DOShakePosition( ShakeTime, positionVibrate, vibration ).OnComplete(closeParent);
		return;
	}

	void OnHideParentGate(IMessage rMessage){
		popUpPanel.SetActive(false);
	}

	public void checkYearBirth(){
		int year;

		// Both checks must pass: "1985" qualifies, while "85" parses but fails the length test and
		// shakes the panel.
		if(Int32.TryParse(textInput.text, out year) && textInput.text.Length == 4){
			year = int.Parse(textInput.text);
			// Bounds are inclusive: with oldestYear 1900 and validYear 2005, 2005 passes and 2006
			// shakes.
			if(year >= oldestYear && year <= validYear){
				parentGateApproved();
				textInput.text = string.Empty;
			}else{
				MessageDispatcher.SendMessage (this, "OnShakeParent", 0, 0f);
				Debug.Log("Year Entered Wrong");
			}
		}else{
			MessageDispatcher.SendMessage (this, "OnShakeParent", 0, 0f);
		}
	}

	void OnShowParentGate(IMessage rMessage){
		textInput.text = string.Empty;
		goingTo = (string)rMessage.Data;
		// Every platform other than iPhone, including the editor, uses the Android flag.
		if((Application.platform == RuntimePlatform.IPhonePlayer ? IOSParentGate : AndroidParentGate)==false){
			parentGateApproved();
			return;
		}else{
			popUpPanel.SetActive(true);
		}
	}

	void closeParent(){
		popUpPanel.SetActive(false);
	}

	/// <summary>
	/// Uses the AudioSource fetched in Start, so Start must have run first.
	/// </summary>
	public void closeTapped(){
        audioPlayer.Play();

		popUpPanel.SetActive(false);
	}

	void parentGateApproved(){
        
		
		popUpPanel.SetActive(false);

		// A key matching none of these branches sends nothing, though the panel is already hidden.
		if(goingTo == ("FPSITE")){
			
			MessageDispatcher.SendMessage (this, "PARENTGATERETURN","fpsite", 0f);
		}else if(goingTo == ("RATING")){
			Debug.Log("opening rating");
			MessageDispatcher.SendMessage (this, "PARENTGATERETURN","rateme", 0f);
		}else if(goingTo == ("PRIVACY")){
			Debug.Log("opening privacy");
			MessageDispatcher.SendMessage (this, "PARENTGATERETURN","privacy", 0f);
		}else if(goingTo == ("LIKEUS")){
			Debug.Log("opening likeus");
			MessageDispatcher.SendMessage (this, "PARENTGATERETURN","likeus", 0f);
		}else if(goingTo == ("CONTACTUS")){
			Debug.Log("opening contactus");
			MessageDispatcher.SendMessage (this, "PARENTGATERETURN","contactus", 0f);
		}else if(goingTo == ("MOREGAMES")){
			Debug.Log("opening moregames");
 			MessageDispatcher.SendMessage (this, "PARENTGATERETURN","moregames", 0f);
		}else if(goingTo == ("REMOVEADS")){
			Debug.Log("opening removeads");
			MessageDispatcher.SendMessage (this, "OnParentRemoveAds","removeads", 0f);
		}else if(goingTo == ("RESTOREADS")){
			Debug.Log("opening restoreads");
			MessageDispatcher.SendMessage (this, "OnParentRemoveAds","restoreads", 0f);
		}else if(goingTo == ("CROSSPROMO")){
			Debug.Log("opening restoreads");
			MessageDispatcher.SendMessage (this, "OnGoToLink",0, 0f);
		}


	}
}
