/*
 * Turns a credits tap into a PopButton sound and a PARENTGATE request, and opens a web page when a
 * PARENTGATERETURN message carries the matching value.
 */
using UnityEngine;
using com.ootii.Messages;

public class CreditController : MonoBehaviour {
	
	void OnEnable(){
		MessageDispatcher.AddListener("PARENTGATERETURN",OnParentGateReturn,true);
	}

	void OnDisable(){
		MessageDispatcher.RemoveListener("PARENTGATERETURN",OnParentGateReturn,true);
	}
	
	public void creditEvent(int numTapped){
		MessageDispatcher.SendMessage(this,"PopButton",1,0f);

		MessageDispatcher.SendMessage(this,"PARENTGATE","FPSITE",0f);
	}

	void OnParentGateReturn(IMessage rMessage){
		Debug.Log ("fired PGreturn");
		string returnData = (string)rMessage.Data;
		// String comparison is case-sensitive, so only the exact lowercase value opens the page.
		if(returnData == "fpsite"){
			Application.OpenURL("http://kidsapps.example");
		}else{
		
		}

	}

}
