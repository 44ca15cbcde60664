/*
 * Shows a rate-us panel when a RATEUSPOPUP message arrives and lets the star buttons set a
 * zero-based rating. RateBtn turns that rating into a PARENTGATERETURN message: ratings 3 and 4
 * send "rateme", lower ones send "contactus".
 */
using UnityEngine;
using UnityEngine.UI;
using com.ootii.Messages;

public class RatePopup : MonoBehaviour {
	public GameObject RateUsPanel;
    public GameObject[] stars;
    public Sprite fillStar;
    public Sprite emptyStar;
    private int rateNum;
	
	void Awake(){
		// Hidden in Awake so the panel only appears through the message.
		RateUsPanel.SetActive(false);
	}
	
	void OnEnable(){
		MessageDispatcher.AddListener ("RATEUSPOPUP", OnShowRatePopup, true);
		
	}
	
	void OnDisable(){
		MessageDispatcher.RemoveListener ("RATEUSPOPUP", OnShowRatePopup, true);
		
	}

	void OnShowRatePopup(IMessage rMessage){
		RateUsPanel.SetActive(true);
		MessageDispatcher.SendMessage (this, "PARENTGATEHIDE",0, 0f);
	}
	

	public void hideRatePopup(){
		RateUsPanel.SetActive(false);	
	}
    /// <summary>
    /// numStar is zero-based, so 2 fills stars 0 to 2, three in all, and empties the other two.
    /// Values outside 0 to 4 change no sprite but are still stored. Requires at least five entries
    /// in stars.
    /// </summary>
    public void goRateStar(int numStar)
    {
        if (numStar == 0)
        {
            stars[0].GetComponent<Image>().sprite = fillStar;
            stars[1].GetComponent<Image>().sprite = emptyStar;
            stars[2].GetComponent<Image>().sprite = emptyStar;
            stars[3].GetComponent<Image>().sprite = emptyStar;
            stars[4].GetComponent<Image>().sprite = emptyStar;
        }else if (numStar == 1)
        {
            stars[0].GetComponent<Image>().sprite = fillStar;
            stars[1].GetComponent<Image>().sprite = fillStar;
            stars[2].GetComponent<Image>().sprite = emptyStar;
            stars[3].GetComponent<Image>().sprite = emptyStar;
            stars[4].GetComponent<Image>().sprite = emptyStar;
        }else if (numStar == 2)
        {
            stars[0].GetComponent<Image>().sprite = fillStar;
            stars[1].GetComponent<Image>().sprite = fillStar;
            stars[2].GetComponent<Image>().sprite = fillStar;
            stars[3].GetComponent<Image>().sprite = emptyStar;
            stars[4].GetComponent<Image>().sprite = emptyStar;
        }else if (numStar == 3)
        {
            stars[0].GetComponent<Image>().sprite = fillStar;
            stars[1].GetComponent<Image>().sprite = fillStar;
            stars[2].GetComponent<Image>().sprite = fillStar;
            stars[3].GetComponent<Image>().sprite = fillStar;
            stars[4].GetComponent<Image>().sprite = emptyStar;
        }else if (numStar == 4)
        {
            stars[0].GetComponent<Image>().sprite = fillStar;
            stars[1].GetComponent<Image>().sprite = fillStar;
            stars[2].GetComponent<Image>().sprite = fillStar;
            stars[3].GetComponent<Image>().sprite = fillStar;
            stars[4].GetComponent<Image>().sprite = fillStar;
        }

        // Stays 0 until a star is chosen, so pressing rate first counts as the lowest rating and
        // sends "contactus".
        rateNum = numStar;
	}

    public void RateBtn()
    {
        // 3 and 4 are the four- and five-star choices; any stored value outside 0 to 4 sends
        // nothing.
        if (rateNum == 4 || rateNum == 3)
        {

			MessageDispatcher.SendMessage(this,"PARENTGATERETURN","rateme",0f);
        }else if (rateNum == 1 || rateNum == 2 || rateNum == 0){
			
			MessageDispatcher.SendMessage(this,"PARENTGATERETURN","contactus",0f);
        }
    }
}
