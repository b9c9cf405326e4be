/*
 * Keeps a UI object alive across scene loads with a portrait phone canvas and a tablet canvas.
 * InitCanvas activates the one matching Main.instance.IsPortrait, deactivates the other, and finds
 * and hides the achievement notification in the active one.
 */
using UnityEngine;

public class PersistentUI : MonoBehaviour {

    public Canvas TabletCanvas;
    public Canvas PhoneCanvas;

    [HideInInspector]
    public AchievementNotif AchievementNotif;


    public Canvas ActiveCanvas {
        get {
            return Main.instance.IsPortrait ? PhoneCanvas : TabletCanvas;
        }
    }

	public void Awake () {
        DontDestroyOnLoad(gameObject);
	}

    public void OnDestroy() {
        TabletCanvas = null;
        PhoneCanvas = null;
    }

    public void InitCanvas() {
        if(TabletCanvas != null) {
            TabletCanvas.gameObject.SetActive(!Main.instance.IsPortrait);
        }
        if(PhoneCanvas != null) {
            PhoneCanvas.gameObject.SetActive(Main.instance.IsPortrait);
        }

        // Activating the canvas first matters: GetComponentInChildren without arguments skips
        // components on inactive GameObjects.
        Canvas activeCanvas = ActiveCanvas;
        AchievementNotif = activeCanvas.GetComponentInChildren<AchievementNotif>();
        if (AchievementNotif != null) {
            AchievementNotif.gameObject.SetActive(false);
        } else {
            Debug.LogWarning("[PersistentUI] Can't get the AchievementNotif when initing the persistent UI");
        }
    }
}
