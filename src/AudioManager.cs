/*
 * Keeps one AudioManager alive across scene loads and plays its AudioSource's clip on each
 * PopButton message; later copies destroy themselves in Awake.
 */
using UnityEngine;
using com.ootii.Messages;

public class AudioManager : MonoBehaviour {

	private static AudioManager _instance;
	private AudioSource audioPlayer;
	
	public static AudioManager instance {
		get {
			if (_instance == null){
				
				// Searches the scene when the property is read before any Awake has set the
				// instance.
				_instance = FindObjectOfType<AudioManager>();
				DontDestroyOnLoad(_instance.gameObject);
				
				
			}
			
			return _instance;
		}	
		
	}
	void Awake () {
		// Registered before the duplicate check, so a copy also listens until its OnDisable runs
		// when it is destroyed.
		MessageDispatcher.AddListener ("PopButton", OnplayPopButton, true);
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			if (this != _instance)
				
				Destroy(gameObject);
			
		}
		
		
		
	}
	void OnDisable(){
		MessageDispatcher.RemoveListener ("PopButton", OnplayPopButton, true);
		
		
	}
	
	
	
	
	
	// Use this for initialization
	void Start () {
		audioPlayer = gameObject.GetComponent<AudioSource>();
		
	}
	
	
	
	void OnplayPopButton(IMessage rMessage){
		audioPlayer.Play();
		
	}
	
	


  
}
