// Replacement for Easy Save 2 (ES2), which no registry serves: written from its callers in src/.
// Values are kept as JSON in a file under Application.persistentDataPath, so they outlive the run.
using System.Text.Json;
using UnityEngine;

public static class ES2
{
    public static bool Exists(string identifier) => KeptValues.Get("ES2.json", identifier) != null;

    public static void Save<T>(T param, string identifier) => KeptValues.Set("ES2.json", identifier, JsonSerializer.Serialize(param));

    public static T Load<T>(string identifier) => JsonSerializer.Deserialize<T>(KeptValues.Get("ES2.json", identifier));
}
