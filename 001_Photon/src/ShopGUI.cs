/*
 * A shop window with cash, booster and bundle tabs. OpenShopWindow shows it on the cash tab with
 * the player's cash, hides the ad text once ad removal has been bought, and hides bundles and
 * boosters on OSXPlayer.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopGUI : MonoBehaviour 
{
	
	public enum PanelState
	{
		cash,
		booster,
		bundles
	}
	
	public static ShopGUI SP;
	
	public GameObject adTextGO;
	
	public UIPanel mainPanel;
	public UILabel cashText;
	public UIPanel boosterPanel;
	public UIPanel cashPanel;
	public UIPanel bundlesPanel;
	public GameObject bundlesGO;
	public GameObject boosterGO;
	
	public PanelState panelState = PanelState.cash;
	
	public bool isVisible
	{
		get{ return mainPanel.gameObject.activeInHierarchy; }
	}
		
	void Awake()
	{
		SP = this;
		// The window starts hidden, so isVisible is false until OpenShopWindow runs.
		mainPanel.gameObject.SetActive(false);
	}
	
	public void OpenShopWindow()
	{
		mainPanel.gameObject.SetActive(true);
		SwitchPanel(PanelState.cash);
		UpdateCash();
		
		adTextGO.SetActive(!M2HIAP.hasBoughtAdRemove);
		
		if( UnityEngine.Application.platform == RuntimePlatform.OSXPlayer )
		{
			bundlesGO.SetActive( false );
			boosterGO.SetActive( false );
		}
	}
	
	public void CloseShopWindow()
	{
		GUIUtils.SP.Deactivate(mainPanel.gameObject, 0);
	}
	
	public void UpdateCash()
	{
		// N0 adds group separators and no decimals, so 12345 shows as 12,345 under English
		// formatting.
		cashText.text = PlayerManager.SP.GetCash().ToString("N0");
	}
	
	public void SwitchPanel(PanelState panel)
	{
		// Exactly one panel stays active, and every switch also sends an OpenShop tracking event
		// that names the panel.
		cashPanel.gameObject.SetActive(panel == PanelState.cash);
		boosterPanel.gameObject.SetActive(panel == PanelState.booster);
		bundlesPanel.gameObject.SetActive(panel == PanelState.bundles);
		
		panelState = panel;
		M2HMobileAds.SP.TrackEvent("OpenShop", new Dictionary<string, string>{ {"Panel", panel.ToString()} } );
	}
}
