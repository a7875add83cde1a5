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
        private int? _version;
        private readonly List<InputActionMap> _maps = new List<InputActionMap>();
        private readonly List<JsonElement> _controlSchemes = new List<JsonElement>();

        public static InputActionAsset FromJson(string json)
        {
            if (json == null)
            {
                throw new ArgumentNullException(nameof(json));
            }

            InputActionAssetJson parsed = JsonSerializer.Deserialize<InputActionAssetJson>(json, InputActionAssetJson.Options);

            if (parsed == null)
            {
                throw new ArgumentException("The input actions JSON is empty.", nameof(json));
            }

            InputActionAsset asset = CreateInstance<InputActionAsset>();
            asset.name = parsed.Name ?? string.Empty;
            asset._version = parsed.Version;

            foreach (InputActionMapJson map in parsed.Maps ?? new List<InputActionMapJson>())
            {
                asset._maps.Add(new InputActionMap(map, asset));
            }

            if (parsed.ControlSchemes != null)
            {
                asset._controlSchemes.AddRange(parsed.ControlSchemes);
            }

            return asset;
        }

        public string ToJson()
        {
            var json = new InputActionAssetJson
            {
                Version = _version,
                Name = name,
                Maps = new List<InputActionMapJson>(),
                ControlSchemes = new List<JsonElement>(_controlSchemes),
            };

            foreach (InputActionMap map in _maps)
            {
                json.Maps.Add(map.ToJson());
            }

            return JsonSerializer.Serialize(json, InputActionAssetJson.Options);
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            if (nameOrId == null)
            {
                throw new ArgumentNullException(nameof(nameOrId));
            }

            foreach (InputActionMap map in _maps)
            {
                if (map.Matches(nameOrId))
                {
                    return map;
                }
            }

            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action map '{nameOrId}' in asset '{name}'.", nameof(nameOrId));
            }

            return null;
        }

        /// <summary>Finds an action by "Map/Action", or by name or id in any map.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null)
            {
                throw new ArgumentNullException(nameof(actionNameOrId));
            }

            int slash = actionNameOrId.IndexOf('/');

            if (slash >= 0)
            {
                InputActionMap map = FindActionMap(actionNameOrId.Substring(0, slash));
                InputAction action = map?.FindAction(actionNameOrId.Substring(slash + 1));

                if (action != null)
                {
                    return action;
                }
            }
            else
            {
                foreach (InputActionMap map in _maps)
                {
                    InputAction action = map.FindAction(actionNameOrId);

                    if (action != null)
                    {
                        return action;
                    }
                }
            }

            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in asset '{name}'.", nameof(actionNameOrId));
            }

            return null;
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
