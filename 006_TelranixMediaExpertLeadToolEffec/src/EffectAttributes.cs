using System;

namespace Telranix.MediaExpert.LeadToolEffects
{
    /// <summary>
    /// Names the popup layouts (files in the editor's property-editor set) that edit an effect's
    /// properties: the shared effect editor first, then the effect's own layout.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PropertyEditorAttribute : Attribute
    {
        public PropertyEditorAttribute(string editorLayout, string effectLayout)
        {
            EditorLayout = editorLayout;
            EffectLayout = effectLayout;
        }

        public string EditorLayout { get; private set; }
        public string EffectLayout { get; private set; }
    }

    /// <summary>
    /// Where the property editor reads its translated strings: the resource class, and the class that
    /// names the keys it looks up there.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PropertyEditorTranslationAttribute : Attribute
    {
        public PropertyEditorTranslationAttribute(Type resourceSource, Type resourceKeys)
        {
            ResourceSource = resourceSource;
            ResourceKeys = resourceKeys;
        }

        public Type ResourceSource { get; private set; }
        public Type ResourceKeys { get; private set; }
    }

    /// <summary>
    /// The category an item is listed under and the resource key of its display name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AxDisplayNameAttribute : Attribute
    {
        public string Category { get; set; }
        public string ResourceKey { get; set; }
    }

    /// <summary>
    /// The resource keys of this part's property-editor strings (Properties.Resources).
    /// </summary>
    public static class PropertyEditorResourcesKeys
    {
    }
}
