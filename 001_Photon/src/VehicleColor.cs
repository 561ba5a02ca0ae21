using UnityEngine;

/// <summary>
/// Paints the body with the player's two colours and camo (PlayerManager color1, color2, camo).
/// Wheels keep their own look. A vehicle is painted when it appears.
/// </summary>
public class VehicleColor : MonoBehaviour
{
	void Awake()
	{
		UpdateColors();
	}

	public void UpdateColors()
	{
		PlayerManager pm = PlayerManager.SP;
		if (pm == null || pm.allColors == null || pm.allColors.Length == 0)
		{
			return;
		}
		Color color1 = pm.allColors[pm.color1 % pm.allColors.Length];
		Color color2 = pm.allColors[pm.color2 % pm.allColors.Length];
		Texture camo = (pm.allCamo != null && pm.allCamo.Length > 0) ? pm.allCamo[pm.camo % pm.allCamo.Length] : null;

		foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
		{
			if (renderer.GetComponent<Wheel>())
			{
				continue;
			}
			foreach (Material mat in renderer.materials)
			{
				mat.color = color1;
				mat.SetColor("_Color2", color2);
				mat.SetTexture("_Camo", camo);
			}
		}
	}
}
