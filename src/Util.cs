/*
 * Static helpers shared by menus and gameplay: changing scenes, random picks, routing messages and
 * popups to the home screen or the in-game UI, loading resources for the selected ball and theme,
 * converting between song ids and board ids, and masking a texture to a circle.
 */
using UnityEngine;

public class Util : MonoBehaviour {

    public static void Move(GameObject obj,Vector3 movement)
    {
        obj.transform.position += movement;
    }


    public static void GoToGamePlay(string songID)
    {              
        // The scene name is Theme plus the selected theme, so theme 2 loads Theme2, and the song
        // id is handed to the fader.
        SceneFader.instance.FadeTo("Theme"+CoreData.GetSelectedTheme(), songID);
    }

    public static int Rand(int max)
    {
        // The int Range leaves out its upper bound, so max + 1 gives 0 to max, each as likely.
        return Random.Range(0, max + 1);
    }

    public static void ShowMessage(string msg,int setFunc = 0)
    {
        if (HomeManager.instance != null)
        {
            HomeManager.instance.messagePopup.Set(msg, setFunc);
        }        
        else
        {
            UIController.ui.messagePopup.Set(msg, setFunc);
        }
    }

    public static Material GetBallMaterial()
    {
        // Ball materials are numbered from 1, so selected ball 0 loads Balls/Materials/1.
        int level = CoreData.GetSelectedBall() + 1;
        return Resources.Load<Material>("Balls/Materials/" +level);
    }

    public static Sprite GetThemeDisk()
    {
        return Resources.Load<Sprite>("ThemeDisk/"+CoreData.GetSelectedTheme());
    }

    public static int RandomExclude(int start,int end, int exclude)
    {        
        // Requires start < end, exclude inside that range and at least two values, because the
        // array holds end - start - 1 numbers. For example, start 0, end 4, exclude 2 fills 0, 1,
        // 3 and picks one of them with equal chance.
        int[] array = new int[end - start - 1];

        int index = 0;
        for (int i = start; i < end; i++)
        {
            if (i != exclude)
            {
                array[index] = i;
                index++;
            }
        }

        return array[Random.Range(0, array.Length)] ;
    }

    public static string SongToBoardId(string songId)
    {
        return songId.Replace(".mp3", string.Empty);
    }

    public static string BoardToSongId(string boardId)
    {
        string boardName = string.Empty;

        // Total is the aggregate board, not a song, so it passes through without .mp3.
        if (boardId != "Total")
        {
            boardName = boardId + ".mp3";
        }
        else
        {
            boardName = boardId;
        }

        return boardName;
    }

    public static string GetAppUrl()
    {
        return "http://play.google.com/store/apps/details?id={0}".Replace("{0}", Application.identifier);
    }

    public static Texture2D RoundTexture(Texture2D sourceTex)
    {
        var newTextSize = sourceTex.height;
        Texture2D newTex = new Texture2D(sourceTex.width, newTextSize);

        // These are integer halves: a 100 by 100 texture gives r and both centers 49. Corner pixel
        // (0,0) then has a squared distance of 4802, which is above 2401, so it becomes clear.
        float r = sourceTex.height / 2 - 1;
        float centerW = sourceTex.width / 2 - 1;
        float centerH = sourceTex.height / 2 - 1;
        int y, x;
        Color[] curColor = sourceTex.GetPixels(0, 0, sourceTex.width, sourceTex.height);

        // i walks the pixels row by row, matching the order GetPixels returns, so curColor[i] is
        // the pixel at (x, y).
        for (int i = 0; i < newTextSize * sourceTex.width; i++)
        {
            y = Mathf.FloorToInt(i / sourceTex.width);
            x = Mathf.FloorToInt(i - y * sourceTex.width);

            if (r * r >= ((x - centerW) * (x - centerW) + (y - centerH) * (y - centerH)))
            {
                newTex.SetPixel(x, y, curColor[i]);
            }
            else
            {
                newTex.SetPixel(x, y, Color.clear);
            }
        }

        newTex.Apply();

        return newTex;
    }

    public static void ShowPopUp(string name)
    {
        // Later siblings draw on top, so each branch places the popup after TopBar. While a game
        // is running, no popup is created.
        var popup = Resources.Load<GameObject>(name);
        if (HomeManager.instance != null)
        {

            GameObject obj = Instantiate(popup, HomeManager.instance.transform);
            obj.transform.SetSiblingIndex(TopBar.instance.transform.GetSiblingIndex() + 2);

        } else if (!GameController.controller.game)
        {
            GameObject obj = Instantiate(popup, TopBar.instance.transform.parent);
            obj.transform.SetSiblingIndex(TopBar.instance.transform.GetSiblingIndex() + 1);
        }
    }

}
