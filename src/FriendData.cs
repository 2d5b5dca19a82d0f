/*
 * Holds one friend's identifiers, picture, level and avatar object, with empty defaults.
 */
using UnityEngine;

public class FriendData 
{
    public string userID;
    public string FacebookID;
    public Sprite picture  = null;
    public int level = 0;
    public GameObject avatar = null;
}
