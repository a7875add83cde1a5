// Stand-in for Unity's InputBinding data (UnityEngine.InputSystem), written for this project's scripts.
using System;

namespace UnityEngine.InputSystem
{
    /// <summary>One binding of a map as read from JSON: a control path, a composite, or a composite's part.</summary>
    [Serializable]
    internal sealed class InputBinding
    {
        internal string Name { get; set; }
        internal string Id { get; set; }
        internal string Path { get; set; }
        internal string Interactions { get; set; }
        internal string Processors { get; set; }
        internal string Groups { get; set; }
        internal string Action { get; set; }
        internal bool IsComposite { get; set; }
        internal bool IsPartOfComposite { get; set; }

        internal static InputBinding FromJson(InputBindingJson json)
        {
            return new InputBinding
            {
                Name = json.Name ?? string.Empty,
                Id = string.IsNullOrEmpty(json.Id) ? Guid.NewGuid().ToString() : json.Id,
                Path = json.Path ?? string.Empty,
                Interactions = json.Interactions ?? string.Empty,
                Processors = json.Processors ?? string.Empty,
                Groups = json.Groups ?? string.Empty,
                Action = json.Action ?? string.Empty,
                IsComposite = json.IsComposite,
                IsPartOfComposite = json.IsPartOfComposite,
            };
        }

        internal InputBindingJson ToJson()
        {
            return new InputBindingJson
            {
                Name = Name,
                Id = Id,
                Path = Path,
                Interactions = Interactions,
                Processors = Processors,
                Groups = Groups,
                Action = Action,
                IsComposite = IsComposite,
                IsPartOfComposite = IsPartOfComposite,
            };
        }
    }
}
