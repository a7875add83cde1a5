// Stand-in for the .inputactions JSON form of Unity's Input System (UnityEngine.InputSystem), written for this project's scripts.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine.InputSystem
{
    // The plain JSON shape of an .inputactions file, in the property order the Input System writes.
    internal sealed class InputActionAssetJson
    {
        [JsonPropertyName("version")]
        public int? Version { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("maps")]
        public List<InputActionMapJson> Maps { get; set; }

        [JsonPropertyName("controlSchemes")]
        public List<JsonElement> ControlSchemes { get; set; }
    }

    internal sealed class InputActionMapJson
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("actions")]
        public List<InputActionJson> Actions { get; set; }

        [JsonPropertyName("bindings")]
        public List<InputBindingJson> Bindings { get; set; }
    }

    internal sealed class InputActionJson
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("expectedControlType")]
        public string ExpectedControlType { get; set; }

        [JsonPropertyName("processors")]
        public string Processors { get; set; }

        [JsonPropertyName("interactions")]
        public string Interactions { get; set; }

        [JsonPropertyName("initialStateCheck")]
        public bool InitialStateCheck { get; set; }
    }

    internal sealed class InputBindingJson
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("path")]
        public string Path { get; set; }

        [JsonPropertyName("interactions")]
        public string Interactions { get; set; }

        [JsonPropertyName("processors")]
        public string Processors { get; set; }

        [JsonPropertyName("groups")]
        public string Groups { get; set; }

        [JsonPropertyName("action")]
        public string Action { get; set; }

        [JsonPropertyName("isComposite")]
        public bool IsComposite { get; set; }

        [JsonPropertyName("isPartOfComposite")]
        public bool IsPartOfComposite { get; set; }
    }
}
