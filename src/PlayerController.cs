using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The UI sprites of every car edition and character, indexed by CarType and CharacterType.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public List<Sprite> CarBasicUIList;
    public List<Sprite> CarSilverUIList;
    public List<Sprite> CarGoldUIList;
    public List<Sprite> CharacterColorUIList;
}
