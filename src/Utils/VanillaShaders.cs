using System.Reflection;
using UnityEngine;

namespace MagicalMounts.Utils;

public static class VanillaShaders
{
    /// <summary>
    /// Gives the materials of every effect prefab in Registration.Effect the game's own shader of
    /// the same name, in place of the copy the bundle carries. Materials whose shader the game
    /// lacks keep theirs, and a second run changes nothing.
    /// </summary>
    public static void AutoRegisterAllEffects()
    {
        foreach (PropertyInfo property in typeof(Registration.Effect).GetProperties(BindingFlags.Public | BindingFlags.Static))
        {
            if (property.GetValue(null) is not GameObject effect) continue;
            foreach (Renderer renderer in effect.GetComponentsInChildren<Renderer>(true))
            foreach (Material material in renderer.sharedMaterials)
            {
                Shader shader = material && material.shader ? Shader.Find(material.shader.name) : null;
                if (shader) material.shader = shader;
            }
        }
    }
}
