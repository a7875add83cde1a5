// Stand-in for Unity's InputActionAsset (UnityEngine.InputSystem), written for this project's scripts.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Maps of actions read from and written to the plain .inputactions JSON.
    /// </summary>
    public class InputActionAsset : ScriptableObject
    {
        private InputActionAssetJson _json;
        private readonly List<InputActionMap> _maps = new List<InputActionMap>();

        public static InputActionAsset FromJson(string json)
        {
            InputActionAssetJson parsed = JsonSerializer.Deserialize<InputActionAssetJson>(json);
            InputActionAsset asset = CreateInstance<InputActionAsset>();
            asset.name = parsed.Name;
            asset._json = parsed;

            foreach (InputActionMapJson map in parsed.Maps)
            {
                asset._maps.Add(new InputActionMap(map));
            }

            return asset;
        }

        // Maps are never edited here, so what was read is written back, under the asset's current name.
        public string ToJson()
        {
            _json.Name = name;
            return JsonSerializer.Serialize(_json);
        }

        public InputActionMap FindActionMap(string mapName)
        {
            return _maps.Find(map => string.Equals(map.Name, mapName, StringComparison.OrdinalIgnoreCase));
        }

        // Unity disables an asset's actions when the asset is destroyed.
        private void OnDestroy()
        {
            foreach (InputActionMap map in _maps)
            {
                map.Disable();
            }
        }
    }
}
