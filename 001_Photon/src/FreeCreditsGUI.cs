using UnityEngine;

/// <summary>
/// The free credits (earn cash) panel. It starts closed.
/// </summary>
public class FreeCreditsGUI : MonoBehaviour
{
	public static FreeCreditsGUI SP;

	public UIPanel mainPanel;

	void Awake()
	{
		SP = this;
		mainPanel.gameObject.SetActive(false);
	}

	public void OpenFreeCredits()
	{
		mainPanel.gameObject.SetActive(true);
	}

	public void CloseFreeCredits()
	{
		mainPanel.gameObject.SetActive(false);
	}
}
