/*
 * Spawns blood drops and footprints on the battlefield floor. The static methods reach the scene's
 * single instance, which is set in Awake and cleared in OnDestroy, so they work only while that
 * component is alive.
 */
using UnityEngine;

public class BattleFieldEffectsManager : MonoBehaviour
{
    #region Static Fields

    private static BattleFieldEffectsManager instance;

    #endregion

    #region Private Fields

    [SerializeField]
    private BloodDrop BloodSmallTemplate;
    [SerializeField]
    private BloodDrop BloodLargeTemplate;
    [SerializeField]
    private FootPrint FootStepTemplate;

    #endregion

    #region Methods

    public static void AddBlood(int x, int y, bool isLarge, int bloodlossTurnsTillDeath)
    {
        Vector3 pos = CellData.GetCellWorldPos3D(x, y);

        BloodDrop template = isLarge ? instance.BloodLargeTemplate : instance.BloodSmallTemplate;
        // Lifts the drop 0.005 above the cell's world position so it sits over the floor, and
        // gives it a random yaw so repeated drops look different.
        var bloodDrop = Instantiate(template, pos + new Vector3(0, 0.005f, 0), Quaternion.Euler(0, Random.Range(-180, 180), 0));

        bloodDrop.Initilize(GetBloodScale(bloodlossTurnsTillDeath));
    }

    public static void AddFootPrint(Vector3 position, Quaternion rotation, bool isLeft)
    {
        var footPrint = Object.Instantiate(instance.FootStepTemplate);

        // The incoming height is discarded, and every footprint sits at the fixed height 0.004.
        position.y = 0.004f;

        footPrint.transform.position = position;
        footPrint.transform.rotation = rotation;
    }

    private static float GetBloodScale(int bloodlossTurnsTillDeath)
    {
        // Fewer turns left gives a bigger drop, from scale 1 up to 2. For example, 5 or more turns
        // gives 1, 3 turns gives 1 + 0.4 = 1.4, 0 gives 2, and negative counts are clamped to 2.
        return 1 + Mathf.Clamp01((5.0f - bloodlossTurnsTillDeath) / 5.0f);
    }

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    #endregion
}
