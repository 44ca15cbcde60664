/*
 * Chooses and starts one mini-game. Start turns the music down, registers decideGame and at once
 * sends itself the GameDecider message, so the first game begins through the same path as later
 * ones. decideGame hides every game, the board and the oblong image, then asks AdManager whether
 * an ad should show. If not, OnStartGame reads the level from MainAppManager and stores it in
 * levelNum for DragScript. It then activates the matching entry of gameList and sends that game's
 * start message.
 */
using UnityEngine;
using com.ootii.Messages;
using System;
using System.Collections.Generic;

public class GameDecider : MonoBehaviour {

    /// <summary>
    /// Indexed by level number, so it needs entries 0 to 11 in level order; a shorter list throws
    /// when a higher level is started.
    /// </summary>
    public List<GameObject> gameList;
    public GameObject gameBoard;//backdrop for picking a game to play
    public GameObject oblong;//oblong image
    private int randomGame;
    private MainAppManager mainAppManager;
    /// <summary>
    /// Read by DragScript on every pointer event to route input to the active game.
    /// </summary>
    public int levelNum;
    bool start;
    // Use this for initialization
    void Start()
    {
        start = true;
        mainAppManager = GameObject.Find("MainAppManager").GetComponent<MainAppManager>();
        MessageDispatcher.AddListener("GameDecider", decideGame, true);
        if (GameObject.Find("MusicManager"))
        {
            // Lowers the background music to a tenth of full volume while games are played.
            GameObject.Find("MusicManager").GetComponent<AudioSource>().volume = 0.1f;
        }
        MessageDispatcher.SendMessage(this, "GameDecider", 1, 0);
    }
	
	
	void OnDisable () {
		
		MessageDispatcher.RemoveListener("GameDecider",decideGame,true);
	}

    void decideGame(IMessage rMessage)
    {
        


        oblong.SetActive(false);
        gameBoard.SetActive(false);
        for (int i = 0;  i < gameList.Count; i++)
        {
            gameList[i].SetActive(false);
        }

        // The flag is cleared before it is tested, so every call, the first included, goes through
        // the ad check below.
        if (start)
        {
            start = false;
        }
        if (!start)
        {
            if (!GameObject.Find("AdManager").GetComponent<AdManager>().OnCheckAds())
            {
                Debug.Log("not to ads");
                gameBoard.SetActive(true);
                OnStartGame();
            }
            else
            {
                // When an ad is due nothing is started here, and all games stay hidden until
                // decideGame or OnStartGame is called again.
                Debug.Log("toads");
            }

        }
        else
        {
            OnStartGame();
        }

    }


    public void OnStartGame()
    {

        gameBoard.SetActive(true);
        int decided = mainAppManager.levelNumber;
        if (decided == 12)
        {
            // Level 12 means random: the int overload of Random.Range excludes its upper bound, so
            // it picks 0 to 10 and never 11.
            decided = UnityEngine.Random.Range(0, 11);
        }
        levelNum = decided;
        switch (decided)
        {
            case 0://bubble
                oblong.SetActive(true);
                // Levels 0, 1, 2, 5 and 6 hide the board again right after it was shown; the
                // others keep it visible behind the game.
                gameBoard.SetActive(false);
                gameList[decided].SetActive(true);
                MessageDispatcher.SendMessage(this, "BubbleGame", 1, 0);
                break;
            case 1://size
                gameBoard.SetActive(false);
                gameList[decided].SetActive(true);
                MessageDispatcher.SendMessage(this, "SizeGame", 1, 0);
                break;
            case 2://most	least
                gameBoard.SetActive(false);
                gameList[decided].SetActive(true);
                MessageDispatcher.SendMessage(this, "MostLeastGame", 1, 0);
                break;
            case 3://missing num
                gameList[decided].SetActive(true);
                MessageDispatcher.SendMessage(this, "MissingNumGame", 1, 0);
                break;
            case 4://next pattern
                gameList[decided].SetActive(true);
                MessageDispatcher.SendMessage(this, "NextPatternGame", 1, 0);
                break;
            case 5://first letter
                gameBoard.SetActive(false);
                gameList[decided].SetActive(true);
                MessageDispatcher.SendMessage(this, "FirstLetterGame", 1, 0);
                break;
            case 6://spell
                gameBoard.SetActive(false);
                gameList[decided].SetActive(true);
                MessageDispatcher.SendMessage(this, "SpellGame", 1, 0);
                break;
            case 7:
                gameList[decided].SetActive(true);
                MessageDispatcher.SendMessage(this, "ShapeGame", 1, 0);
                break;
            case 8:
                gameList[decided].SetActive(true);
                MessageDispatcher.SendMessage(this, "NumberMatchGame", 1, 0);
                break;
            case 9:
                gameList[decided].SetActive(true);
                MessageDispatcher.SendMessage(this, "ObjectMatchGame", 1, 0);
                break;
            case 10:
                gameList[decided].SetActive(true);
                MessageDispatcher.SendMessage(this, "ColorMatchGame", 1, 0);
                break;
            case 11:
                gameList[decided].SetActive(true);
                MessageDispatcher.SendMessage(this, "PatternGame", 1, 0);
                break;


            default:
                break;
        }

    }
}
