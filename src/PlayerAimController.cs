/*
 * Drives an AimIK solver on the current class model toward a point picked each frame. That point
 * is the locked enemy's marker if there is one; otherwise it is whatever the camera's reticle ray
 * hits, or the camera's own aim target when the ray hits nothing. Start creates a child transform
 * to act as the solver's target, subscribes to target changes on the combat controller, then binds
 * the solver. Update moves that transform and writes the solver weight. OnPlayerTargetChanged
 * caches the enemy transform that Update reads, and OnClassWeaponChanged points a given class's
 * solver at its weapon's aim bone and axis, or at the class defaults.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class PlayerAimController : MonoBehaviour, IPlayerAimController
{
    [SerializeField] private LayerMask m_aimCollisionMask;
    /// <summary>
    /// Evaluated with the player's distance to the combat target and multiplied into the IK weight;
    /// it is only used while a combat target exists.
    /// </summary>
    [SerializeField] private AnimationCurve m_aimStrengthByDistance;
    /// <summary>
    /// Maximum speed, in world units per second, of the aim target when smoothing is on.
    /// </summary>
    [SerializeField] private float m_aimSmoothness;
    [SerializeField] private bool m_smoothAiming;
    [SerializeField] private string m_aimMarkerName = "hit_marker";

    /// <summary>
    /// Created in Start; it is both the AimIK solver target and the point exposed through
    /// AimTarget.
    /// </summary>
    private Transform m_reticleAimTarget;
    /// <summary>
    /// Set by OnPlayerTargetChanged; while non-null it replaces reticle aiming in Update.
    /// </summary>
    private Transform m_enemyAimTarget;

    private PlayerCombatController m_combatController;
    private SimpleRpgCamera m_cameraController;
    private Camera m_camera;
    private AimIK m_aimIK;

    public Transform AimTarget
    {
        get { return m_reticleAimTarget; }
    }

    /// <summary>
    /// Base weight that Update multiplies by the distance factor before writing it to the solver;
    /// Start sets it to 1.
    /// </summary>
    public float IKWeight
    {
        get;
        set;
    }

    void Start()
    {
        PlayerController playerController = PlayerController.GetInstance();
        m_camera = playerController.Camera.GetComponent<Camera>();
        m_cameraController = m_camera.GetComponent<SimpleRpgCamera>();
        m_combatController = GetComponent<PlayerCombatController>();
        m_combatController.TargetChanged += OnPlayerTargetChanged;

        GameObject aimTargetGO = new GameObject("_aim_target");
        aimTargetGO.transform.SetParent(transform, false);
        m_reticleAimTarget = aimTargetGO.transform;

        IKWeight = 1f;

        // Must run after the aim target exists and the camera controller is assigned, because it
        // positions that target and hands it to the solver.
        OnPlayerClassChanged();
    }

    /// <summary>
    /// Unsubscribes so the combat controller no longer calls into a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        if (m_combatController != null)
        {
            m_combatController.TargetChanged -= OnPlayerTargetChanged;
        }
    }

    void Update()
    {
        // With no AimIK on the current model, nothing is updated, including the solver weight.
        if (m_aimIK != null)
        {
            Vector3 targetPosition = m_reticleAimTarget.position;
            float strengthModifier = 1f;

            // If we a locked target, then use that as our aim target instead of the camera's reticle
            if (m_enemyAimTarget != null)
            {
                targetPosition = m_enemyAimTarget.position;
            }
            else
            {
                // The preset's rayOffset is read as a viewport coordinate, where (0.5, 0.5) is the
                // screen centre; the z value is ignored when building the ray.
                Vector3 reticleCameraPosition = new Vector3(
                    m_cameraController.presets[m_cameraController.CurrentPreset].rayOffset.x,
                    m_cameraController.presets[m_cameraController.CurrentPreset].rayOffset.y,
                    0f);
                Ray ray = m_camera.ViewportPointToRay(reticleCameraPosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 1000f, m_aimCollisionMask))
                {
                    targetPosition = hit.point;
                }
                else
                {
                    targetPosition = m_cameraController.aimTarget.position;
                }
            }

            // Smooth out IK target
            if (m_smoothAiming)
            {
                // MoveTowards limits each step to m_aimSmoothness * deltaTime, e.g. 10 * 0.02 =
                // 0.2 units per frame, and lands exactly on the target once it is that close.
                m_reticleAimTarget.position = Vector3.MoveTowards(
                    m_reticleAimTarget.position,
                    targetPosition,
                    m_aimSmoothness * TimeManager.deltaTime);
            }
            else
            {
                m_reticleAimTarget.position = targetPosition;
            }

            // Scale the aim strength by the distance to an enemy target
            if (m_combatController.CurrentTarget != null)
            {
                // Example: if the curve gives 0.5 at 12 units, the solver weight becomes IKWeight
                // * 0.5.
                float dist = Vector3.Distance(transform.position, m_combatController.CurrentTarget.transform.position);
                strengthModifier *= m_aimStrengthByDistance.Evaluate(dist);
            }

            m_aimIK.solver.IKPositionWeight = IKWeight * strengthModifier;
        }
    }

    void OnPlayerTargetChanged()
    {
        if (m_combatController.CurrentTarget != null)
        {
            // Transform.Find searches by name or path below the target, so a marker nested deeper
            // needs a path in m_aimMarkerName; without a match the target's root is used.
            m_enemyAimTarget = m_combatController.CurrentTarget.transform.Find(m_aimMarkerName);
            if (m_enemyAimTarget == null)
            {
                m_enemyAimTarget = m_combatController.CurrentTarget.transform;
            }
        }
        else
        {
            m_enemyAimTarget = null;
        }
    }

    void OnPlayerClassChanged()
    {
        PlayerController playerController = PlayerController.GetInstance();
        // Rebinds to the new model's solver and snaps the target to the camera's aim target, so
        // the new solver does not start from an old point.
        m_aimIK = playerController.CurrentClass.model.GetComponent<AimIK>();
        if (m_aimIK != null)
        {
            if (m_cameraController != null)
            {
                m_reticleAimTarget.position = m_cameraController.aimTarget.position;
            }

            m_aimIK.solver.target = m_reticleAimTarget;
        }
    }

    /// <summary>
    /// Works on the class passed in, which need not be the current one. A null aim transform from
    /// the weapon lookup, or having no weapon, falls back to the class's default transform and
    /// axis.
    /// </summary>
    public void OnClassWeaponChanged(PlayerClass playerClass)
    {
        if (playerClass.weapon != null)
        {
            AimIK aimIK = playerClass.model.GetComponent<AimIK>();
            if (aimIK != null)
            {
                aimIK.solver.transform = playerClass.FindAimTransform(playerClass.weapon.aimTransform);
                if (aimIK.solver.transform != null)
                {
                    aimIK.solver.axis = playerClass.weapon.aimAxis;
                }
                else
                {
                    aimIK.solver.transform = playerClass.defaultAimTransform;
                    aimIK.solver.axis = playerClass.defaultAimAxis;
                }
            }
        }
        else
        {
            AimIK aimIK = playerClass.model.GetComponent<AimIK>();
            if (aimIK != null)
            {
                aimIK.solver.transform = playerClass.defaultAimTransform;
                aimIK.solver.axis = playerClass.defaultAimAxis;
            }
        }
    }
}
