using UnityEngine;

public class MainAppManager : MonoBehaviour {

	//Game to play: 0-11 a game, 12 a random one
	public int levelNumber;
}
