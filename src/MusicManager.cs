using UnityEngine;

public class MusicManager : MonoBehaviour {

	//Music on
	public bool musicStatus;
}
