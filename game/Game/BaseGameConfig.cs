/*
 * Loads a named game config from JSON. Subclasses supply the name, the JSON writer and the JSON
 * parser. LoadInGame tries three sources in order: the server config controller, then a file in
 * the A/B testing configs directory, then a Resources text asset. Each later source is tried only
 * when the earlier ones gave null or empty text. The editor path reads only Resources, and the two
 * save methods write the subclass's JSON under asset folders.
 */
using System;
using System.IO;
using UnityEngine;
using Core;
using Server;
using Quests;

namespace Game
{
    public abstract class BaseGameConfig
    {
        public abstract string GetName();
        public abstract string GetJsonData();
        public abstract void ParseJsonData(string jsonData);

        public virtual void LoadInGame()
        {
            string data = string.Empty;

            data = ServerIO.Instance.ServerGameConfigController.GetConfig(GetName());

            if(String.IsNullOrEmpty(data))
                data = TryGetFromAbTest();
            
            if(String.IsNullOrEmpty(data))
                data = TryGetFromResources();

            // This is reached even when all three sources fail, so ParseJsonData must cope with an
            // empty string.
            ParseJsonData(data);
        }

        public void SaveToJson()
        {
            File.WriteAllText("Assets/Resources/" + GetName() + ".json", GetJsonData());
        }

        public void SaveToRenvevoJson()
        {
            File.WriteAllText("Assets/Renvevo/Resources/" + GetName() + ".json", GetJsonData());
        }

        public virtual void LoadInEditor()
        {
            var data = TryGetFromResources();
            ParseJsonData(data);
        }

        protected virtual string TryGetFromAbTest()
        {
            string path = ABTestingData.GetPathToRootConfigsDirectory();
            // The file is looked up as the config name plus ".json" inside the A/B root directory.
            path = Path.Combine (path, string.Format ("{0}.json", GetName ()));
            if (File.Exists (path))
            {
                return File.ReadAllText(path);
            }

            return string.Empty;
        }

        protected virtual string TryGetFromResources()
        {
            // Resources.Load is given the bare config name, with no extension. A missing asset
            // gives an empty string, not null.
            TextAsset asset = UnityEngine.Resources.Load<TextAsset>(GetName());
            if (asset == null)
                return string.Empty;

            return asset.text;
        }
    }
}
