/*
 * Stand-in for the game's mod loader: the Mod base class that mods override, and LoadAssets.
 */
using System.IO;
using UnityEngine;

namespace TLDLoader
{
    public abstract class Mod
    {
        public abstract string ID { get; }
        public abstract string Name { get; }
        public abstract string Author { get; }
        public abstract string Version { get; }
        public virtual bool UseAssetsFolder => false;
        public virtual bool LoadInMenu => false;
        public virtual bool LoadInDB => false;

        public virtual void OnLoad() { }
        public virtual void OnGUI() { }
        public virtual void Update() { }
        public virtual void OnMenuLoad() { }
        public virtual void dbLoad() { }
    }

    public static class LoadAssets
    {
        /// <summary>
        /// Opens the asset bundle Assets/&lt;mod ID&gt;/&lt;name&gt; in the folder of the mod's DLL.
        /// </summary>
        public static AssetBundle LoadBundle(Mod mod, string name)
        {
            return AssetBundle.LoadFromFile(Path.Combine(Path.GetDirectoryName(mod.GetType().Assembly.Location), "Assets", mod.ID, name));
        }
    }
}
