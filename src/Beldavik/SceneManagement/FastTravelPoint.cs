using UnityEngine;

namespace Beldavik.SceneManagement
{
    /// <summary>
    /// A place the player can fast travel to from a map: the scene to load, the ID of the
    /// PlayerSpawnLocation to start at there, the group of the map that shows it (the world map's
    /// or a scene's local map) and its position on that map in map pixels, y counted downward.
    /// Only unlocked points are shown.
    /// </summary>
    public class FastTravelPoint
    {
        public FastTravelPoint(string sceneName, string spawnLocation, int group, Vector2 positionOnMap, bool isUnlocked)
        {
            SceneName = sceneName;
            SpawnLocation = spawnLocation;
            Group = group;
            PositionOnMap = positionOnMap;
            IsUnlocked = isUnlocked;
        }

        public string SceneName { get; private set; }
        public string SpawnLocation { get; private set; }
        public int Group { get; private set; }
        public Vector2 PositionOnMap { get; private set; }
        public bool IsUnlocked { get; private set; }
    }
}
