using UnityEngine;

/// <summary>
/// The inventory on "GUI/Inventory"; here only the distance travelled that the terrain save sends
/// to the leaderboard.
/// </summary>
public class inventoryManager : MonoBehaviour
{
	/// <summary>
	/// Whole units travelled in the current save slot: the player's recorded x.
	/// </summary>
	public virtual int getDistanceTraveled()
	{
		int saveNum = PlayerPrefs.GetInt("saveNum");
		return (int)PlayerPrefs.GetFloat("playerX" + saveNum);
	}
}
