/*
 * A menu screen that shows the world or local map with the player's position and the unlocked fast
 * travel points. OnEnter gets the current scene's marker, prefers its local map, and pauses time
 * until OnExit. Each map switch returns the previous point icons to a pool and rebuilds them for
 * that map's fast travel group. Clicking a point runs the travel checks, asks for confirmation,
 * stores the spawn location and loads the target scene.
 */
namespace Beldavik.UI
{
    using Beldavik.SceneManagement;
    using Beldavik.Saving;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class UIWorldMapScreen : MenuState
    {
        private enum MapType
        {
            World,
            Local
        }

        [SerializeField]
        [Header("Parameters")]
        private MenuStateMachine m_menuStateMachine = default;
        [SerializeField]
        private UIDialogBox m_dialogBox = default;
        [SerializeField]
        private ScrollRect m_scrollView = default;
        [SerializeField]
        private RectTransform m_playerIcon = default;
        [SerializeField]
        private Image m_questMarker = default;
        [SerializeField]
        private Image m_mapImage = default;
        [SerializeField]
        private Sprite m_worldMapTexture = default;
        [SerializeField]
        private int m_worldMapFastTravelGroup = default;
        [SerializeField]
        private GameObject m_fastTravelPointTemplate = default;
        [SerializeField]
        private RectTransform m_fastTravelPointRoot = default;

        /// <summary>
        /// Created in Start; icons handed out from it stay active until ClearFastTravelPoints frees
        /// them all.
        /// </summary>
        private Pool<UIFastTravelPoint> m_fastTravelPointPool = null;
        private MapSceneMarker m_sceneMarker = null;
        private MapType m_currentMapType = MapType.World;
        /// <summary>
        /// Scale applied to the map image; icons use its reciprocal so they keep their on-screen
        /// size.
        /// </summary>
        private float m_mapZoom;
        /// <summary>
        /// Normalized scroll position captured when a zoom gesture begins, then reapplied during
        /// and after it.
        /// </summary>
        private Vector2 m_scrollViewPosition;

        public void Open()
        {
            m_menuStateMachine.PushState(ID);
        }

        public void Close()
        {
            m_menuStateMachine.PopState();
        }

        public void ToggleLocalMap()
        {
            // Without a marker that has a local map, the toggle does nothing and the world map
            // stays.
            if (m_sceneMarker != null && m_sceneMarker.HasLocalMap)
            {
                if (m_currentMapType == MapType.Local)
                    ShowWorldMap();
                else
                    ShowLocalMap();
            }
        }

        public void OnMapZoomBegin()
        {
            m_scrollViewPosition = m_scrollView.normalizedPosition;
        }

        public void OnMapZoomEnd()
        {
            m_scrollView.normalizedPosition = m_scrollViewPosition;
        }

        public void OnMapZoomChanged(float zoom)
        {
            // The 0.1 floor keeps the reciprocal finite. A zoom of 2 gives the map a scale of 2
            // and every icon 0.5, while a zoom of 0 becomes 0.1 and gives the icons 10.
            m_mapZoom = Mathf.Max(zoom, 0.1f);

            m_mapImage.transform.localScale = Vector3.one * m_mapZoom;
            m_playerIcon.localScale = Vector3.one * (1f / m_mapZoom);

            m_fastTravelPointPool.ForEachActiveObject((UIFastTravelPoint uiFTP) =>
            {
                uiFTP.transform.localScale = Vector3.one * (1f / m_mapZoom);
            });
            // Moves to the top-left corner (0, 1) and then to the position saved in
            // OnMapZoomBegin, so each zoom step ends at that same normalized position.
            m_scrollView.normalizedPosition = Vector2.up;
            m_scrollView.normalizedPosition = m_scrollViewPosition;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Initialize
            m_sceneMarker = MapSceneMarker.FindMarker();
            // With no marker the world map is shown without a player icon.
            if (m_sceneMarker != null && m_sceneMarker.HasLocalMap)
                ShowLocalMap();
            else
                ShowWorldMap();

            TimeManager.Pause();
        }

        public override void OnExit()
        {
            base.OnExit();

            TimeManager.UnPause();
        }

        private void Start()
        {
            m_fastTravelPointPool = new Pool<UIFastTravelPoint>(m_fastTravelPointTemplate);

            m_playerIcon.gameObject.SetActive(false);

            m_sceneMarker = null;
            m_currentMapType = MapType.World;
            m_mapZoom = 1f;
        }

        private void Update()
        {
            // Opens on the "WorldMap" button. On mobile, MobileInputAdapter can press that button
            // and clears it every Update.
            if (!IsOpen && TeamUtility.IO.InputManager.GetButtonDown("WorldMap"))
                Open();
        }

        private void ShowWorldMap()
        {
            m_mapImage.sprite = m_worldMapTexture;
            m_mapImage.rectTransform.sizeDelta = m_worldMapTexture.rect.size;
            m_mapImage.transform.localScale = Vector3.one * m_mapZoom;

            if (m_sceneMarker != null)
            {
                m_playerIcon.gameObject.SetActive(true);
                // As the last sibling, the icon is drawn after the other children of its parent.
                m_playerIcon.SetAsLastSibling();
                m_playerIcon.anchoredPosition = m_sceneMarker.WorldPlayerPosition;
                m_playerIcon.rotation = m_sceneMarker.PlayerRotation;
                m_playerIcon.localScale = Vector3.one * (1f / m_mapZoom);
            }
            else
                m_playerIcon.gameObject.SetActive(false);

            UpdateFastTravelPoints(m_worldMapFastTravelGroup);
            m_currentMapType = MapType.World;
        }

        private void ShowLocalMap()
        {
            // Only reached when m_sceneMarker is set and HasLocalMap is true, because both callers
            // check this first.
            m_mapImage.sprite = m_sceneMarker.LocalMapTexture;
            m_mapImage.rectTransform.sizeDelta = m_sceneMarker.LocalMapTexture.rect.size;
            m_mapImage.transform.localScale = Vector3.one * m_mapZoom;

            m_playerIcon.gameObject.SetActive(true);
            m_playerIcon.SetAsLastSibling();
            m_playerIcon.anchoredPosition = m_sceneMarker.LocalPlayerPosition;
            m_playerIcon.rotation = m_sceneMarker.PlayerRotation;
            m_playerIcon.localScale = Vector3.one * (1f / m_mapZoom);

            UpdateFastTravelPoints(m_sceneMarker.FastTravelGroup);

            m_currentMapType = MapType.Local;
        }

        private void UpdateFastTravelPoints(int fastTravelGroup)
        {
            // Old icons are unhooked and returned to the pool first, so switching maps never
            // leaves the previous group's points on screen.
            ClearFastTravelPoints();

            var points = FastTravelDatabase.GetFastTravelPointsByGroup(fastTravelGroup);

            foreach (var fastTravelPoint in points)
            {
                if (fastTravelPoint.IsUnlocked)
                    CreateFastTravelPoint(fastTravelPoint);
            }
        }

        private UIFastTravelPoint CreateFastTravelPoint(FastTravelPoint fastTravelPoint)
        {
            var uiFTP = m_fastTravelPointPool.GetObject();
            var rtrans = uiFTP.transform as RectTransform;
            // Passing false keeps the icon's local layout values instead of preserving its world
            // position when it is reparented.
            rtrans.SetParent(m_fastTravelPointRoot, false);
            // The map's y is negated for the anchored position, so a point at (200, 150) on the
            // map is placed at (200, -150).
            rtrans.anchoredPosition = new Vector2(fastTravelPoint.PositionOnMap.x, -fastTravelPoint.PositionOnMap.y);
            rtrans.localScale = Vector3.one * (1f / m_mapZoom);
            uiFTP.FastTravelPoint = fastTravelPoint;
            // Each pooled icon gets this handler when it is created and loses it in
            // ClearFastTravelPoints, so a reused icon carries exactly one subscription.
            uiFTP.Clicked += HandleFastTravelPointClicked;

            return uiFTP;
        }

        private void ClearFastTravelPoints()
        {
            m_fastTravelPointPool.ForEachActiveObject((UIFastTravelPoint uiFTP) =>
            {
                uiFTP.Clicked -= HandleFastTravelPointClicked;
            });
            m_fastTravelPointPool.FreeAllObjects();
        }

        private void HandleFastTravelPointClicked(UIFastTravelPoint uiFTP)
        {
            var player = PlayerController.GetInstance();
            var combatController = player.GetComponent<PlayerCombatController>();

            // Checks run in order and only the first failing one is shown. The confirmation
            // appears only when travel is allowed here, the player is out of combat and the player
            // is not riding.
            if (!PlayerController.AllowFastTravel)
            {
                m_dialogBox.Open("You can't fast travel from this location!", UIDialogBox.ButtonLayout.OK);
            }
            else if (combatController.IsInCombat)
            {
                m_dialogBox.Open("You can't fast travel during combat!", UIDialogBox.ButtonLayout.OK);
            }
            else if (player.IsRiding)
            {
                m_dialogBox.Open("You can't fast travel while riding a mount!", UIDialogBox.ButtonLayout.OK);
            }
            else
            {
                var choice = m_dialogBox.Open("Are you sure you want to travel to this location?", UIDialogBox.ButtonLayout.AcceptAndDecline);
                choice.Finished += obj =>
                {
                    // The finished task carries the player's answer; declining does nothing.
                    if (((AsyncTask<bool>)obj).Value)
                    {
                        var ftp = uiFTP.FastTravelPoint;
                        // Store temporary data
                        SaveSystem.TempState.Set("DesiredSpawnLocation", ftp.SpawnLocation);

                        OnSceneLoading(SceneManager.LoadSceneAsync(ftp.SceneName));
                    }
                };
            }
        }

        private void OnSceneLoading(ILoadingOperation operation)
        {
            // If the load returns no operation, data is not preserved and the screen stays open.
            if (operation != null)
            {
                operation.AboutToStart += obj =>
                {
                    // Save actors data 
                    SaveSystem.PreserveData();
                    Close();
                };
            }
        }

        private void Reset()
        {
            // Unity calls Reset in the editor when the component is added or reset, which gives
            // the state a default ID.
            ID = "UIWorldMapScreen";
        }
    }

}
