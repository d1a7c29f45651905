/*
 * Plays the transition effect for the current world each time the object is enabled, and after a
 * short delay switches the game state to Playing. PlayingUI destroys itself at the end of a life,
 * so a new one is made under the Playing page when a life begins and the page holds none.
 */
using UnityEngine;

public class CutToUi : MonoBehaviour
{
    public GameObject[] CutToObj;
    public GameObject PlayingObj;

    private void OnEnable()
    {
        CutToFunc();
    }

    void CutToFunc()
    {
        Transform playing = GameMgr.Instance.GamePage[5].transform;
        if (playing.Find(PlayingObj.name + "(Clone)") == null)
            Instantiate(PlayingObj, playing);
        // World 3 uses the first prefab, and worlds 1 and 2 use their own index. Any other value
        // spawns nothing and leaves the state unchanged.
        switch (GameMgr.Instance.WorldIndex)
        {
            case 1:
                Instantiate(CutToObj[1], transform);
                Invoke("OffCutToFunc", 0.7f);
                break;
            case 2:
                Instantiate(CutToObj[2], transform);
                Invoke("OffCutToFunc", 1f);
                break;
            case 3:
                Instantiate(CutToObj[0], transform);
                Invoke("OffCutToFunc", 1f);
                break;
        }
    }
    void OffCutToFunc()
    {
        
        GameMgr.Instance._gameStates = Tools.GameStates.Playing;
    }
}
