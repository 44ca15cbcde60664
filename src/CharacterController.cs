/*
 * Plays the Animator's "Yes" state when an "OnCorrect" message arrives and "No" on "OnWrong". It
 * listens only while the object is enabled.
 */
using UnityEngine;
using com.ootii.Messages;

public class CharacterController : MonoBehaviour {

	// Use this for initialization
	void OnEnable () {
		MessageDispatcher.AddListener("OnCorrect",OnCorrect,true);
		MessageDispatcher.AddListener("OnWrong",OnWrong,true);
	}
	
	void OnDisable () {
		MessageDispatcher.RemoveListener("OnCorrect",OnCorrect,true);
		MessageDispatcher.RemoveListener("OnWrong",OnWrong,true);
	}

	void OnCorrect(IMessage rMessage){
	
		gameObject.GetComponent<Animator>().Play("Yes");
		
	}

	void OnWrong(IMessage rMessage){
		
		gameObject.GetComponent<Animator>().Play("No");
		
	}
}
