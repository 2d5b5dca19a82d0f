/*
 * One lazily created shared instance holds four public boolean flags, all false at start, that any
 * caller can set and read.
 */
using UnityEngine;

public class GameNotifiManager 
{
    private static GameNotifiManager instance;
    public static GameNotifiManager GetInstance()
    {
        if(instance == null)
        {
            instance = new GameNotifiManager();
        }
        return instance;
    }
    public bool changeItem = false;
    public bool changeItemRecipe = false;
    public bool changeHero = false;
    public bool changeAllies = false;
}
