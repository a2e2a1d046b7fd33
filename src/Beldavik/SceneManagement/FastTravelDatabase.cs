using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace Beldavik.SceneManagement
{
    /// <summary>
    /// Every fast travel point of the game, read from the XML text asset at Resources path
    /// "Data/FastTravelPoints" (src/Data/FastTravelPoints.xml): one FastTravelPoint element per
    /// point with the attributes sceneName, spawnLocation, group, positionOnMap ("x,y") and
    /// unlocked. The asset is parsed once and again only if it is replaced.
    /// </summary>
    public static class FastTravelDatabase
    {
        public const string ResourcePath = "Data/FastTravelPoints";

        private static TextAsset s_source;
        private static List<FastTravelPoint> s_points = new List<FastTravelPoint>();

        /// <summary>
        /// The points shown on the map of that group, in the order of the data.
        /// </summary>
        public static IEnumerable<FastTravelPoint> GetFastTravelPointsByGroup(int group)
        {
            Load();
            return s_points.FindAll(point => point.Group == group);
        }

        private static void Load()
        {
            TextAsset asset = Resources.Load<TextAsset>(ResourcePath);
            if (asset == s_source)
                return;

            s_source = asset;
            s_points.Clear();

            if (asset == null)
            {
                Debug.LogError("The fast travel database is missing: no text asset at Resources path " + ResourcePath);
                return;
            }

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(asset.text);

            foreach (XmlNode node in document.DocumentElement.SelectNodes("FastTravelPoint"))
            {
                string[] position = Attribute(node, "positionOnMap").Split(',');
                s_points.Add(new FastTravelPoint(
                    Attribute(node, "sceneName"),
                    Attribute(node, "spawnLocation"),
                    int.Parse(Attribute(node, "group"), CultureInfo.InvariantCulture),
                    new Vector2(float.Parse(position[0], CultureInfo.InvariantCulture), float.Parse(position[1], CultureInfo.InvariantCulture)),
                    bool.Parse(Attribute(node, "unlocked"))));
            }
        }

        private static string Attribute(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes[name];
            if (attribute == null)
                throw new FormatException("Fast travel data: a FastTravelPoint has no " + name);
            return attribute.Value;
        }
    }
}
