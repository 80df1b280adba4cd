/*
 * Shows cross-promotion content for the app named in settings and handles its buttons. On
 * injection it enables the FARMAWAY popup and button when the plugin supports that app, otherwise
 * the generic more-games ones. DoCrossPromo opens the app if it is installed, else opens the
 * cross-promotion menu.
 */
using UnityEngine;
using Zenject;
using Fabric;


public class XPromoManager : MonoBehaviour {

    [Inject]
    GameService game;

	public GameObject FARMAWAYPopupContent;
	public GameObject FARMAWAYButonContent;
	public GameObject MOREGAMESPopupContent;
	public GameObject MOREGAMESButonContent;
    [Inject]
    UIState uiState;

    [Inject]
    void Init()
    {
        setupXPromo();
    }

    public void setupXPromo() {
        // Any other supported app name also falls through to the more-games content.
        if (XPromoPlugin.isAppSupported(game.settings.XPromotedApp))
        {
            switch (game.settings.XPromotedApp)
            {
                case "FARMAWAY":
					FARMAWAYPopupContent.SetActive(true);
					FARMAWAYButonContent.SetActive(true);
                    return;
            }
        }
        MOREGAMESPopupContent.SetActive(true);
        MOREGAMESButonContent.SetActive(true);
    }

    void Start () {

	}

	public void DoCrossPromo()
    {
        if(XPromoPlugin.checkForExternalApp(game.settings.XPromotedApp))
        {
            XPromoPlugin.openAppOnDevice(game.settings.XPromotedApp);
        } else
        {
            uiState.MenuOpen.Value = Menu.CrossPromo;        
        }
    }

    public void GotoStoreForXPromoGame()
    {
        XPromoPlugin.openAppOnDevice(game.settings.XPromotedApp);
    }

    public void GotoFBPage()
    {
        XPromoPlugin.openURL(game.settings.FacebookPage);
    }
}
