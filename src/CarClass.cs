using UnityEngine;

/// <summary>
/// A car. carLevel is the edition owned, selectedCarLevel the edition in use; carType indexes the
/// PlayerController sprite lists.
/// </summary>
public class CarClass : MonoBehaviour
{
    public enum CarLevel { carBasic, carSilver, carGold }
    public enum CarType { carSedan, carPickup, carVan }

    public CarType carType;
    public CarLevel carLevel;
    public CarLevel selectedCarLevel;
    public int carScoreProgress;
    public int nextCarLevelRequirement;
}
