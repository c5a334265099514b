/*
 * Acts as one selectable entry of the cursor-driven menu. Every frame it checks whether its own
 * rect overlaps a box around manager_menu's cursor, switches to the hover color when it does, and
 * runs its action string when Thrust is pressed while the shared timerInput is 0. After acting it
 * sets that timer to five times timerInputMax, so one press cannot also trigger an item on a newly
 * shown panel.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class menu_item : MonoBehaviour
{
    public string title, desc, action;
    public Image img;
    public Text txt;
    public RectTransform itemRect;
    
    public Color colorIdle, colorHover;

    public GameObject parentPanel, dest;
    public manager_menu menuManager;

    void Start ()
    {
        img.color = colorIdle;
    }
    
    void Update ()
    {
        // Both boxes use localPosition, so item and cursor must share comparable parent space. The
        // cursor box is shifted up by its own height and is 0.8 of it tall.
        Rect rtBox = new Rect(itemRect.localPosition.x, itemRect.localPosition.y, itemRect.rect.width, itemRect.rect.height);
        Rect curBox = new Rect(menuManager.cur.localPosition.x, menuManager.cur.localPosition.y + menuManager.cur.rect.height * 1f, menuManager.cur.rect.width, menuManager.cur.rect.height * 0.8f);

        if(rtBox.Overlaps(curBox))
        {
            Hover(true);

            if(menuManager.timerInput == 0f && Input.GetAxisRaw("Thrust") > 0f)
            {
                Execute(action);
                menuManager.timerInput = menuManager.timerInputMax * 5f;
            }
        }
        else
        {
            Hover(false);
        }
    }

    public void Hover(bool isHover)
    {
        if(isHover) img.color = colorHover;
        else img.color = colorIdle;
    }

    public void Execute(string ex)
    {
        // An unknown action string does nothing. "nav" hides parentPanel and shows dest.
        switch(ex)
        {
            case "nav": Hover(false); parentPanel.SetActive(false); dest.SetActive(true); break;
            case "race": menuManager.RaceStart(); break;
            case "quit": menuManager.RaceQuit(); break;
            case "resume": Hover(false); menuManager.RaceResume(); break;
            case "exit": Application.Quit(); break;
        }
    }
}
