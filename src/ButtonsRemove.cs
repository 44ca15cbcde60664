/*
 * Shows or hides the remove-ads and restore buttons according to the saved "RemoveAds" value and
 * purchase messages. On enable it saves 0 when the key is missing, then hides both buttons if the
 * value is 1. A purchase message saves 1 and hides both buttons; a restore message saves 0 and
 * shows them.
 */
using UnityEngine;
using com.ootii.Messages;

public class ButtonsRemove : MonoBehaviour {


	public GameObject RemoveAdsBtn;
	public GameObject RestoreAdsBtn;
	public bool IAPIsBought;



	void OnEnable()
	{
		print ("Ads buttons Awake");
		MessageDispatcher.AddListener("OnIAPBought", OnRemoveBtns, true);
		MessageDispatcher.AddListener("OnIAPBoughtRestore", OnRemoveBtnsRestore, true);


		if (ES2.Exists ("RemoveAds")) {
		
			if (ES2.Load<int> ("RemoveAds") == 1) {
			
				IAPIsBought = true;
			} else {

				IAPIsBought = false;
			}
		} else {
		
			ES2.Save<int>(0,"RemoveAds");
			IAPIsBought = false;
		}

		if (IAPIsBought) {
		
			RemoveAdsBtn.SetActive(false);
			RestoreAdsBtn.SetActive(false);
		} 
        // Whatever the saved value, the restore button starts hidden.
        RestoreAdsBtn.SetActive(false);


    }

	void OnDisable()
	{
		MessageDispatcher.RemoveListener("OnIAPBought", OnRemoveBtns, true);
		MessageDispatcher.RemoveListener("OnIAPBoughtRestore", OnRemoveBtnsRestore, true);
	}

	void OnRemoveBtns(IMessage rMessage)
	{
        print("remove Ads buttons");
        ES2.Save<int>(1, "RemoveAds");
        IAPIsBought = true;

        RemoveAdsBtn.SetActive(false);
        RestoreAdsBtn.SetActive(false);
	}

	void OnRemoveBtnsRestore(IMessage rMessage)
	{
        ES2.Save<int>(0, "RemoveAds");

        IAPIsBought = true;
        RemoveAdsBtn.SetActive(true);
		RestoreAdsBtn.SetActive(true);
	}

}
