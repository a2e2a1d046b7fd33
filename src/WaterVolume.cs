using UnityEngine;

/// <summary>
/// A trigger volume of water. Its transform sits on the water surface; the trigger collider reaches
/// down to the bottom. The player and horses that enter or leave the trigger are told with
/// OnWaterVolumeEnter/OnWaterVolumeExit.
/// </summary>
[RequireComponent(typeof(Collider))]
public class WaterVolume : MonoBehaviour
{
    /// <summary>
    /// World height of the water surface.
    /// </summary>
    public float WaterLevel
    {
        get { return transform.position.y; }
    }

    /// <summary>
    /// The point on the water surface straight above or below a position.
    /// </summary>
    public Vector3 GetPosition(Vector3 position)
    {
        position.y = WaterLevel;
        return position;
    }

    private void OnTriggerEnter(Collider other)
    {
        // The player is checked first: a rider's collider has the horse among its parents.
        PlayerController player = other.GetComponentInParent<PlayerController>();
        if (player != null)
        {
            player.OnWaterVolumeEnter(this);
            return;
        }

        HorseController horse = other.GetComponentInParent<HorseController>();
        if (horse != null)
        {
            horse.OnWaterVolumeEnter(this);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        PlayerController player = other.GetComponentInParent<PlayerController>();
        if (player != null)
        {
            player.OnWaterVolumeExit(this);
            return;
        }

        HorseController horse = other.GetComponentInParent<HorseController>();
        if (horse != null)
        {
            horse.OnWaterVolumeExit(this);
        }
    }
}
