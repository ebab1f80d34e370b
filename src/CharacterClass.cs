using UnityEngine;

/// <summary>
/// A character. crownLevel indexes BannerProgressController.crownList; charType indexes
/// PlayerController.CharacterColorUIList.
/// </summary>
public class CharacterClass : MonoBehaviour
{
    public enum CrownLevel { noCrown, crownBronze, crownSilver, crownGold }
    public enum CharacterType { charRed, charBlue, charGreen }

    public CharacterType charType;
    public CrownLevel crownLevel;
    public int charScoreProgress;
    public int nextCrownRequirement;
}
