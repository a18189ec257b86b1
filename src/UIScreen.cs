using UnityEngine;

public abstract class UIScreen : MonoBehaviour
{
    public abstract void show();

    public abstract void hide();

    // close button and back key: back to the main menu
    public void close()
    {
        hide();
        TouchListener.screen = TouchListener.GameScreen.MAINMENU;
    }
}
