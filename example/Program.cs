using System;
using System.Globalization;
using UnityEngine;

// The start: builds the scene with the config server at the given address, runs its frames for the
// given seconds (the scripts print their log as they go) and tells whether the cross-promo got ready.
public static class Program {

	public static void Main(string[] args) {
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 8;
		string server = args.Length > 1 ? args[1] : "http://127.0.0.1:8000/";
		GameScene scene = new GameScene(server, 12);
		EngineHost.RunUntil(() => false, seconds);
		Console.WriteLine("Cross-promo ready: " + scene.crossPromo.IsReady + ", its button shown: " + scene.crossPromo.btnReady.activeSelf);
	}
}
